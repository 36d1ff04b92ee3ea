/*
 * When the player triggers the merchant, it offers a two-option choice. Accepting turns the
 * merchant to a fixed yaw and raises OnShopOpened, while declining only logs an empty message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableMerchant : Interactable
{
    private DialogChoice choice;
    protected override void Start()
    {
        // The choice is built once, before base.Start runs, and the same object is sent on every
        // trigger.
        choice = new DialogChoice
        {
            dialog = new Dialog("Merchant", "Look at what I have for sale !"),
            choice = new List<DialogChoice.Choice> {
                new DialogChoice.Choice { text = "I'm interested.", action = OnRequestShopOpen },
                new DialogChoice.Choice { text = "No, thank you.", action = () => Debug.Log("") }
            }
        };
        base.Start();
    }

    public void OnRequestShopOpen()
    {
        transform.rotation = Quaternion.Euler(0, -80, 0);
        EventManager.TriggerEvent("OnShopOpened");
    }

    public override IEnumerator OnTrigger()
    {
        // Because this method yields, the event fires when the enumerator is first advanced, and
        // the base enumerator then runs nested.
        EventManager.TriggerEvent("OnAddChoice", new ParamList { { "choice", choice } });
        yield return base.OnTrigger();
    }

    public override IEnumerator OffTrigger()
    {
        return base.OffTrigger();
    }

}
