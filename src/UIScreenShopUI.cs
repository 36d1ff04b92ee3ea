/*
 * Runs the in-game shop. Init fills the item list from the inventory's item database, then wires
 * the buttons, labels and purchase notification. Clicking a slot stores it as the selection, which
 * drives the name and description labels and what the buy button purchases. A purchase moves gold
 * and the item through Inventory, raises OnItemBought and starts three timed animations: the
 * expense label, the notification and a gold counter that counts down. Opening the shop hides the
 * player's renderers and pauses after a delay. Closing shows them again, raises OnShopClosed and
 * plays a pop-out before hiding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UIElements;



public class UIScreenShopUI : UIScreen
{
    /// <summary>
    /// Inner "Screen" element that carries PopFromBottom; the root element is not animated itself.
    /// </summary>
    private VisualElement screen;
    private AutoButton BuyButton;
    private AutoButton ExitButton;

    private List<BuyableItem> buyableItems = new List<BuyableItem>();
    /// <summary>
    /// A default struct has a null item, which means nothing is selected. BuyItem and
    /// UpdateItemLabels both check for that.
    /// </summary>
    private BuyableItem selectedItem;
    private Label ItemName;
    private Label ItemDescription;

    /// <summary>
    /// Pairs an item's data with the slot element that was cloned for it.
    /// </summary>
    struct BuyableItem
    {
        public Item item;
        public VisualElement ShopSlot;
    }

    private Label GoldCounter;
    private Label Expense;

    struct BuyNotification
    {
        public VisualElement notification;
        public Label text;
    }

    BuyNotification buyNotification;

    

    public class UxmlFactory : UxmlFactory<UIScreenShopUI, UxmlTraits> { }

    public class UxmlTraits : VisualElement.UxmlTraits { }

    public UIScreenShopUI()
    {
        this.CloneFromVisualTree("ShopUI");
        AddStyleSheet("Shop");
        AddStyleSheet("Text");
        AddStyleSheet("ScreenTransitions");
        this.screen = this.Q<VisualElement>("Screen");
        // The screen starts in its popped-out pose, so the first opening can animate it in.
        screen.AddToClassList("PopFromBottom");
        priority = Priority.Medium;
    }

    /// <summary>
    /// OnScreenEnabled calls UpdateItemLabels, which uses the labels set in InitItemLabels, so Init
    /// must run before the shop is first opened.
    /// </summary>
    public override void Init()
    {
        InitBuyableItems();
        InitButtons();
        InitItemLabels();
        InitNotification();
    }

    public override void Update()
    {
        // Each press of the 0 key adds 50 Gold.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha0))
        {
            Inventory.AddItem("Gold", 50);
        }
    }

    /// <summary>
    /// The argument becomes the enabled flag of every skinned and plain mesh renderer under the
    /// Player-tagged object, so false hides the player and true shows it.
    /// </summary>
    void HidePlayer(bool visible)
    {
        SkinnedMeshRenderer[] skinnedmeshrenderer = UnityEngine.GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<SkinnedMeshRenderer>();
        MeshRenderer[] meshrenderer= UnityEngine.GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<MeshRenderer>();
        foreach(var rend in skinnedmeshrenderer)
        {
            rend.enabled = visible;
        }
        foreach (var rend in meshrenderer)
        {
            rend.enabled = visible;
        }
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();
        // Pause and shop sounds are delayed 400 ms, while the player is hidden at once; a shop closed
        // by then does not pause.
        schedule.Execute(() =>
        {
            if (UIController.Instance.currentScreen == this)
                GameManager.SetState(GameManager.States.Paused);
            UIController.PlayOpenMenuSound();
            UIController.PlayShopEntered();
            UIController.PlayShopEnteredVoice();
        }).StartingIn(400);
        HidePlayer(false);

        // Refreshes the gold count on each opening, since gold may have changed while the shop was
        // closed.
        UpdateItemLabels();
        screen.RemoveFromClassList("PopFromBottom");
        schedule.Execute(() =>
        {
            screen.RemoveFromClassList("PopFromBottom");
        }).StartingIn(400);

    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        HidePlayer(true);
        UIController.PlayCloseMenuSound();
        UIController.PlayShopExited();

        var screen = this.Q<VisualElement>("Screen");
        EventManager.TriggerEvent("OnShopClosed");

        // Pop-out starts after 100 ms; display is set to None at 1100 ms so the pop-out has about
        // a second to play, unless the shop was reopened by then.
        schedule.Execute(() =>
        {
            screen.AddToClassList("PopFromBottom");
        }).StartingIn(100);
        HideUnlessReopened(1100);
    }

    private void InitButtons()
    {
        BuyButton = this.Q<AutoButton>("BuyButton");
        ExitButton = this.Q<AutoButton>("ExitButton");

        BuyButton.RegisterCallback<ClickEvent>(BuyItem);
        BuyButton.RegisterCallback<MouseOverEvent>(ev =>
        {
            UIController.PlayOverSound();
        });
        ExitButton.RegisterCallback<ClickEvent>(ev =>
        {
            UIController.Instance.ToggleScreen(this);
            UIController.PlayClickSound();
        });
        ExitButton.RegisterCallback<MouseOverEvent>(ev =>
        {
            UIController.PlayOverSound();
        });
    }

    /// <summary>
    /// Refuses the purchase when nothing is selected or gold is short; in both cases only an error
    /// is logged. The item is added before the gold is removed.
    /// </summary>
    private void BuyItem(ClickEvent ev)
    {
        UIController.PlayClickSound();
        if (selectedItem.item == null)
        {
            Debug.LogError("No item selected");
            return;
        }

        if (Inventory.HasEnoughtGold(selectedItem.item.price) == false)
        {
            Debug.LogError("Not enough gold");
            return;
        }
        Inventory.AddItem(selectedItem.item, 1);
        Inventory.RemoveGold(selectedItem.item.price);

        ParamList parameters = new ParamList();
        parameters.Add("item", selectedItem.item);
        EventManager.TriggerEvent("OnItemBought", parameters);
        UIController.PlayItemBought();
        // StartCurrentCoinChange rebuilds the pre-purchase total by adding the price back to the
        // current gold, so it must run after RemoveGold.
        StartExpenseLabel();
        UpdateItemLabels();
        StartNotification();
        StartCurrentCoinChange();
    }

    private void InitBuyableItems()
    {
        AddItem("Minor Health Potion");
        AddItem("Superior Health Potion");
        AddItem("Minor Mana Potion");
        AddItem("Superior Mana Potion");
        AddItem("Green Apple");
        AddItem("Red Apple");
        AddItem("Yellow Apple");
        AddItem("Golden Apple");
    }

    private void AddItem(string name)
    {
        // Matches the database by exact name. A name that is not found is logged and skipped, so
        // the shop can show fewer than eight items.
        Item item = Inventory.Instance.ItemDatabase.items.Find(x => x.name == name);
        if (item == null)
        {
            Debug.LogError("Item not found in the database");
            return;
        }
        AddItem(item);

    }

    private void AddItem(Item itemToAdd)
    {

        var itemList = this.Q<VisualElement>("ItemList");

        // The ShopItem template is loaded and cloned once per item.
        var shopItemTemplate = Resources.Load<VisualTreeAsset>("Template/ShopItem");
        var shopItem = shopItemTemplate.CloneTree();

        shopItem.Q<Label>("Price").text = itemToAdd.price.ToString();
        shopItem.Q<AutoButton>("Item").style.backgroundImage = new StyleBackground(itemToAdd.Icon);

        // The closure below captures this copy, so a click on the slot selects exactly this item.
        BuyableItem buyableItem = new BuyableItem { item = itemToAdd, ShopSlot = shopItem };

        shopItem.RegisterCallback<MouseOverEvent>(ev =>
        {
            UIController.PlayOverSound();
        });
        shopItem.RegisterCallback<ClickEvent>(ev =>
        {
            
            UIController.PlayClickSound();
            OnItemClicked(buyableItem);
        });

        itemList.Add(shopItem);
        buyableItems.Add(buyableItem);

    }

    private void OnItemClicked(BuyableItem buyable)
    {
        selectedItem = buyable;
        UpdateItemLabels();

    }

    private void InitItemLabels()
    {
        ItemName = this.Q<Label>("ItemName");
        ItemDescription = this.Q<Label>("ItemDescription");
        GoldCounter = this.Q<Label>("GoldCounter");
        Expense = this.Q<Label>("ExpenseLabel");

        // A missing label is only logged here; the lines after it still use the labels.
        if (ItemName == null || ItemDescription == null || GoldCounter == null || Expense == null)
        {
            Debug.LogError("ItemName or ItemDescription or GoldCounter is null");
        }
        Expense.style.display = DisplayStyle.None;
    }

    private void UpdateItemLabels()
    {
        UpdateGoldCount();
        if (selectedItem.item == null)
        {
            ItemName.text = "";
            ItemDescription.text = "";
            return;
        }

        ItemName.text = selectedItem.item.name;
        ItemDescription.text = selectedItem.item.description;
    }

    /// <summary>
    /// -1 acts as "not given" and reads the live count from Inventory. An actual gold value of -1
    /// would also be replaced by the live count.
    /// </summary>
    private void UpdateGoldCount(int gold = -1)
    {
        if (gold == -1)
        {
            gold = Inventory.GetGoldCount();
        }


        GoldCounter.text = gold.ToString() + " golds";
    }

    /// <summary>
    /// Timeline: the label shows at once, for example "- 45" for a price of 45. At 100 ms
    /// ExpenseOut is removed so the label animates in. At 2000 ms ExpenseOut is added again, and at
    /// 3000 ms the label is hidden.
    /// </summary>
    private void StartExpenseLabel()
    {
        Expense.text = "- " + selectedItem.item.price.ToString();
        Expense.style.display = DisplayStyle.Flex;

        Expense.schedule.Execute(() =>
        {
            Expense.RemoveFromClassList("ExpenseOut");
        }).StartingIn(100);

        Expense.schedule.Execute(() =>
        {
            Expense.AddToClassList("ExpenseOut");
        }).StartingIn(2000);
        Expense.schedule.Execute(() =>
        {
            Expense.style.display = DisplayStyle.None;
        }).StartingIn(3000);
    }

    private void StartCurrentCoinChange()
    {
        int gold = Inventory.GetGoldCount();
        int currentGold = gold + selectedItem.item.price;
        // Counts down from the old total in about 15 steps. Example: 100 gold left after a 45
        // purchase gives currentGold 145 and step |(int)(-45/15)| = 3, so the counter ticks 142,
        // 139 and so on every 100 ms. A price of 10 truncates to 0 and falls back to a step of 1.
        int step = Mathf.Max(1, Mathf.Abs( (int)((gold - currentGold)/15.0f) ));

        this.schedule.Execute(() =>
        {
            currentGold -= step;
            // Clamping stops an overshoot, so the Until check can match the live count exactly and
            // end the ticking.
            if (currentGold < Inventory.GetGoldCount())
            {
                currentGold = Inventory.GetGoldCount();
            }
            UpdateGoldCount(currentGold);
        }).Every(100).Until(() => currentGold == Inventory.GetGoldCount());


        RegisterCallback<TransitionEndEvent>(ev =>
        {
            Debug.Log(ev.target);
        });

    }

    private void InitNotification()
    {
        buyNotification = new BuyNotification();
        buyNotification.notification = this.Q<VisualElement>("BuyNotification");

        buyNotification.text = this.Q<Label>("BuyNotificationText");
        buyNotification.notification.AddToClassList("BuyNotifIn");
        
        // The notification ignores the pointer, so it does not receive clicks or hovers aimed at
        // the shop while it is on screen.
        buyNotification.notification.pickingMode = PickingMode.Ignore;

    }

    private void StartNotification()
    {
        // Removing BuyNotifIn shows the notification. At 1500 ms BuyNotifOut animates it away, and
        // at 2000 ms the classes are reset to BuyNotifIn ready for the next purchase.
        buyNotification.notification.RemoveFromClassList("BuyNotifIn");

        buyNotification.notification.schedule.Execute(() =>
        {
            buyNotification.notification.AddToClassList("BuyNotifOut");
        }).StartingIn(1500);

        buyNotification.notification.schedule.Execute(() =>
        {
            buyNotification.notification.RemoveFromClassList("BuyNotifOut");
            buyNotification.notification.AddToClassList("BuyNotifIn");

        }).StartingIn(2000);




    }



}
