/*
 * Holds Wwise event references set in the Inspector for menu, shop, progression, item and quest
 * sounds; it has no methods, so posting an event is left to whatever reads these fields.
 */
using UnityEngine;

public class UiSoundEvent : MonoBehaviour
{
    //Variables
    [SerializeField] public AK.Wwise.Event ClicSound;
    [SerializeField] public AK.Wwise.Event OverSound;
    [SerializeField] public AK.Wwise.Event OpenMenu;
    [SerializeField] public AK.Wwise.Event CloseMenu;
    [SerializeField] public AK.Wwise.Event OnShopEntered;
    [SerializeField] public AK.Wwise.Event OnShopEnteredVoice;
    [SerializeField] public AK.Wwise.Event OnItemBought;
    [SerializeField] public AK.Wwise.Event OnShopExited;
    [SerializeField] public AK.Wwise.Event LevelUp;
    [SerializeField] public AK.Wwise.Event GainGold;
    [SerializeField] public AK.Wwise.Event EatApple;
    [SerializeField] public AK.Wwise.Event EquipePotion;

    [SerializeField] public AK.Wwise.Event QuestAcceptation;
    [SerializeField] public AK.Wwise.Event QuestCompletion;
}
