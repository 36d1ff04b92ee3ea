/*
 * Maps each ActionKey to one fixed KeyCode and passes the query to Unity's legacy Input class.
 * GetKeyDown is true only on the frame the key goes down, while GetKey stays true as long as it is
 * held. Some actions share a key: Attack and Click are both Mouse0, and Dash and FishingSpam are
 * both Space, so one press is seen by every reader of either action.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads game actions through their default key bindings.
/// </summary>
public static class Inputs
{
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an ActionKey that has no entry here,
    /// so each action that is read needs a binding.
    /// </summary>
    private static readonly Dictionary<ActionKey, KeyCode> bindings = new Dictionary<ActionKey, KeyCode>
    {
        { ActionKey.None, KeyCode.None },
        { ActionKey.MoveForward, KeyCode.W },
        { ActionKey.MoveBackward, KeyCode.S },
        { ActionKey.MoveLeft, KeyCode.A },
        { ActionKey.MoveRight, KeyCode.D },
        { ActionKey.Dash, KeyCode.Space },
        { ActionKey.Attack, KeyCode.Mouse0 },
        { ActionKey.Interact, KeyCode.E },
        { ActionKey.Sprint, KeyCode.LeftShift },
        { ActionKey.Spell1, KeyCode.Alpha1 },
        { ActionKey.Spell2, KeyCode.Alpha2 },
        { ActionKey.Spell3, KeyCode.Alpha3 },
        { ActionKey.Spell4, KeyCode.Alpha4 },
        { ActionKey.Inventory, KeyCode.I },
        { ActionKey.Map, KeyCode.M },
        { ActionKey.QuestBoard, KeyCode.J },
        { ActionKey.Click, KeyCode.Mouse0 },
        { ActionKey.Return, KeyCode.Escape },
        { ActionKey.HideUI, KeyCode.H },
        { ActionKey.Aim, KeyCode.Mouse1 },
        { ActionKey.SkillTree, KeyCode.K },
        { ActionKey.Shop, KeyCode.B },
        { ActionKey.ConsumableHealth, KeyCode.R },
        { ActionKey.ConsumableMana, KeyCode.F },
        { ActionKey.ForceUIToInGameUI, KeyCode.F1 },
        { ActionKey.StartGame, KeyCode.Return },
        { ActionKey.Spell5, KeyCode.Alpha5 },
        { ActionKey.FishingUp, KeyCode.UpArrow },
        { ActionKey.FishingLeft, KeyCode.LeftArrow },
        { ActionKey.FishingDown, KeyCode.DownArrow },
        { ActionKey.FishingRight, KeyCode.RightArrow },
        { ActionKey.FishingSpam, KeyCode.Space }
    };

    public static bool GetKeyDown(ActionKey key)
    {
        return Input.GetKeyDown(bindings[key]);
    }

    public static bool GetKey(ActionKey key)
    {
        return Input.GetKey(bindings[key]);
    }
}
