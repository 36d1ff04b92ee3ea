/*
 * A serializable enum of input actions; values follow declaration order, so inserting a member
 * shifts every later value.
 */
using System;

[Serializable]
public enum ActionKey {
    /// <summary>
    /// Being first, None is the zero default of any unset ActionKey.
    /// </summary>
    None,
    MoveForward,
    MoveBackward,
    MoveLeft,
    MoveRight,
    Dash,
    Attack,
    Interact,
    Sprint,
    Spell1,
    Spell2,
    Spell3,
    Spell4,
    Inventory,
    Map,
    QuestBoard,
    Click,
    Return,
    HideUI,
    Aim,
    SkillTree,
    Shop,
    ConsumableHealth,
    ConsumableMana,
    ForceUIToInGameUI,
    StartGame,
    Spell5,
    FishingUp,
    FishingLeft,
    FishingDown,
    FishingRight,
    FishingSpam
}
