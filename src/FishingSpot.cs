using System.Collections;
using UnityEngine;

/// <summary>
/// Fishing place: interacting opens the fishing overlay, prompts each key in turn (the spam key
/// several times) and gives a Guppy when every prompt is answered in time.
/// </summary>
public class FishingSpot : Interactable
{
    [SerializeField] private ActionKey[] prompts = { ActionKey.FishingUp, ActionKey.FishingLeft, ActionKey.FishingDown, ActionKey.FishingRight, ActionKey.FishingSpam };
    [SerializeField] private int spamPresses = 5;

    /// <summary>
    /// Seconds each prompt waits for its presses before the fish is lost.
    /// </summary>
    [SerializeField] private float promptTime = 3f;

    public override IEnumerator OnTrigger()
    {
        // The player stays put while fishing; the spam key is also the dash key.
        PlayerController.Instance.blockInputs = true;
        EventManager.TriggerEvent("OnFishingStart");

        // The overlay's start banner lasts two seconds.
        yield return new WaitForSeconds(2);

        bool caught = true;
        foreach (ActionKey key in prompts)
        {
            EventManager.TriggerEvent("OnFishingQTE", new ParamList { { "key", key } });

            int presses = key == ActionKey.FishingSpam ? spamPresses : 1;
            for (float timer = 0; timer < promptTime && presses > 0; timer += Time.deltaTime)
            {
                yield return null;
                if (Inputs.GetKeyDown(key))
                    presses--;
            }

            EventManager.TriggerEvent("OnFishingQTEEnd");
            if (presses > 0)
            {
                caught = false;
                break;
            }
        }

        if (caught)
            Inventory.AddItem("Guppy", 1);

        // Only from the overlay: showing the in-game screen over itself would hide it a second
        // later, and another screen opened meanwhile stays open.
        UIController ui = UIController.Instance;
        if (ui.IsScreenVisible(ui.fishingScreen))
            ui.ShowScreen(ui.inGameUI);
        PlayerController.Instance.blockInputs = false;
    }
}
