using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
///     UIScreen class for the screenInventory.
/// </summary>
public class UIScreenInventory : UIScreen
{
    #region Fields && Properties
    /// <summary>
    /// Holds the two equipped-potion slots: first shows the Health buff, second shows the Mana
    /// buff.
    /// </summary>
    private struct EquipedItems
    {
        public VisualElement slots;
        public VisualElement first;
        public VisualElement second;
    }

    private VisualElement screen;

    // Visual Elements of the screenInventory
    private VisualElement inventoryPanel;

    /// <summary>
    /// Remembers the handlers added to each item box so they can be unregistered on the next
    /// refresh; without this each reopen would stack another handler on the same box.
    /// </summary>
    private Dictionary<VisualElement, EventCallback<MouseOverEvent>> mouseOverCallbacks = new Dictionary<VisualElement, EventCallback<MouseOverEvent>>();
    private Dictionary<VisualElement, EventCallback<ClickEvent>> clickCallbacks = new Dictionary<VisualElement, EventCallback<ClickEvent>>();

    // Slots of the inventory
    private List<VisualElement> inventorySlots;

    // Item name and description labels
    private Label itemName;
    private Label itemDescription;

    private Label coinCount;

    private VisualElement playerPreviewScreen;
    private RenderTexture playerPreview;

    private EquipedItems equipedItems;
    #endregion

    #region  Methods functions

    public UIScreenInventory() : base()
    {
        // Clones the layout before any query, since Init looks up elements by name in this tree.
        this.CloneFromVisualTree("InventoryUI");
        this.AddToClassList("UIScreenInventory");

        AddStyleSheet("Inventory");
        AddStyleSheet("Text");

        // Starts hidden; OnScreenDisabled sets this again after the close animation.
        this.style.display = DisplayStyle.None;

        priority = Priority.Medium;
    }

    /// <summary>
    ///     Initialize the screenInventory.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Initialize the different components
        InitItemLabels();
        InitInventorySlots();
        InitEquipedItems();

        screen = this.Q<VisualElement>("Screen");
        // Starts the panel off screen so removing this class on open animates it in.
        screen.AddToClassList("PopFromBottom");

        playerPreviewScreen = this.Q<VisualElement>("PlayerPreviewScreen");
        playerPreview = Resources.Load("RenderTextures/PlayerPreviewRT") as RenderTexture;

        // Each Init adds two of each potion to the Inventory, so calling Init again adds more.
        Inventory.AddItem("Minor Health Potion", 2);
        Inventory.AddItem("Minor Mana Potion", 2);
        Inventory.AddItem("Superior Health Potion", 2);
        Inventory.AddItem("Superior Mana Potion", 2);
    }

    /// <summary>
    ///     Initialize the events of the screenInventory.
    /// </summary>
    public override void InitEvents()
    {
        EventManager.AddListener("OnItemsUsed", OnItemsUsed);
    }

    public override void Update()
    {
        // Reassigns the preview texture every frame so the panel keeps showing the current render
        // texture.
        playerPreviewScreen.style.backgroundImage = Background.FromRenderTexture(playerPreview);
    }

    /// <summary>
    ///     Actions to do when the screenInventory is enabled.
    /// </summary>
    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();

        GameManager.SetState(GameManager.States.Paused);

        // Sound and slide-in both wait 400 ms so they start together.
        schedule.Execute(UIController.PlayOpenMenuSound).StartingIn(400);
        schedule.Execute(() => screen.RemoveFromClassList("PopFromBottom")).StartingIn(400);

        UpdateInventorySlots();
    }

    /// <summary>
    ///     Actions to do when the screenInventory is disabled.
    /// </summary>
    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();

        UIController.PlayCloseMenuSound();
        // The slide-out starts 100 ms after closing and the element is hidden at 1100 ms, leaving
        // about one second for the transition to play before display becomes None; a screen
        // reopened by then stays.
        schedule.Execute(() => screen.AddToClassList("PopFromBottom")).StartingIn(100);
        HideUnlessReopened(1100);
    }
    #endregion

    #region Private Functions

    /// <summary>
    ///     Initialize the slots of the screenInventory.
    /// </summary>
    private void InitInventorySlots()
    {
        inventoryPanel = this.Q<VisualElement>("InventoryPanel");
        // Every direct child of InventoryPanel counts as a slot, in layout order; slot order
        // decides which item lands where.
        inventorySlots = new List<VisualElement>(inventoryPanel.Children());

        coinCount = this.Q<Label>("CoinCount");

        foreach (var slot in inventorySlots)
        {
            var itemPreview = slot.Q<VisualElement>("ItemPreview");
            itemPreview.style.backgroundImage = default;

            // Register callback for item preview
            var itemBox = slot.Q<VisualElement>("ItemBox");
            // These initial handlers pass null, so they do nothing until UpdateInventorySlots
            // replaces the slot's handlers with item ones.
            itemBox.RegisterCallback<MouseOverEvent>((ev) => OnItemClicked(null));
            itemBox.RegisterCallback<ClickEvent>((ev) => OnItemClicked(null));
        }
    }

    /// <summary>
    ///     Update the slots of the screenInventory with the items of the Inventory.
    /// </summary>
    private void UpdateInventorySlots()
    {
        var items = Inventory.GetItems();

        if (items == null)
            return;

        int coins = 0;
        int index = 0;
        // Fills slots in item order; index moves only for shown items, so gold and null entries
        // take no slot.
        foreach (var (item, quantity) in items)
        {
            if (item == null)
                continue;

            // Gold entries are summed into the coin label instead of taking a slot; two gold
            // entries of 5 and 3 show "x8 golds".
            if (item.ID == "gold")
            {
                coins += quantity;
                continue;
            }

            var slot = inventorySlots[index];

            var itemPreview = slot.Q<VisualElement>("ItemPreview");
            itemPreview.style.backgroundImage = Background.FromTexture2D(item.Icon);

            var itemBox = slot.Q<VisualElement>("ItemBox");
            itemBox.Q<Label>("ItemAmount").text = quantity.ToString();

            // Drops the previous item's handlers before adding new ones, so each box answers only
            // for its current item.
            if (mouseOverCallbacks.ContainsKey(itemBox))
            {
                itemBox.UnregisterCallback<MouseOverEvent>(mouseOverCallbacks[itemBox]);
                mouseOverCallbacks.Remove(itemBox);
            }
            if (clickCallbacks.ContainsKey(itemBox))
            {
                itemBox.UnregisterCallback<ClickEvent>(clickCallbacks[itemBox]);
                clickCallbacks.Remove(itemBox);
            }

            EventCallback<MouseOverEvent> mouseOverCallback = (ev) =>
            {
                OnItemHovered(item);
                UIController.PlayOverSound();
            };
            EventCallback<ClickEvent> clickCallback = (ev) =>
            {
                OnItemClicked(item);
                UIController.PlayClickSound();
            };

            // Register callback for item preview
            itemBox.RegisterCallback<MouseOverEvent>(mouseOverCallback);
            itemBox.RegisterCallback<ClickEvent>(clickCallback);

            mouseOverCallbacks[itemBox] = mouseOverCallback;
            clickCallbacks[itemBox] = clickCallback;
            index++;
        }

        // Clears every slot past the last filled one, so items that left the inventory do not keep
        // their icon, count or handlers.
        for (var i = index; i < inventorySlots.Count; i++)
        {
            var slot = inventorySlots[i];

            var itemPreview = slot.Q<VisualElement>("ItemPreview");
            itemPreview.style.backgroundImage = default;

            var itemBox = slot.Q<VisualElement>("ItemBox");
            itemBox.Q<Label>("ItemAmount").text = "";

            if (mouseOverCallbacks.ContainsKey(itemBox))
            {
                itemBox.UnregisterCallback<MouseOverEvent>(mouseOverCallbacks[itemBox]);
                mouseOverCallbacks.Remove(itemBox);
            }
            if (clickCallbacks.ContainsKey(itemBox))
            {
                itemBox.UnregisterCallback<ClickEvent>(clickCallbacks[itemBox]);
                clickCallbacks.Remove(itemBox);
            }
        }

        coinCount.text = "x" + coins + " golds";
    }

    /// <summary>
    ///     Initialize the item labels of the screenInventory.
    /// </summary>
    private void InitItemLabels()
    {
        itemName = this.Q<Label>("ItemName");
        itemDescription = this.Q<Label>("ItemDescription");
    
        ResetItemLabels();
    }

    /// <summary>
    ///     Reset the item labels of the screenInventory with the given name and description.
    /// </summary>
    /// <param name="name"> The name of the item to display. (default: empty string) </param>
    /// <param name="description"> The description of the item to display. (default: empty string) </param>
    private void ResetItemLabels(string name = "", string description = "")
    {
        itemName.text = name;
        itemDescription.text = description;
    }

    /// <summary>
    ///     Update the item labels of the screenInventory when an item is hovered.
    /// </summary>
    private void OnItemHovered(Item item)
    {
        if (item == null)
        {
            ResetItemLabels();
            return;
        }

        ResetItemLabels(item.name, item.description);
    }

    /// <summary>
    ///     Handle the selection of an item of the screenInventory.
    /// </summary>
    private void OnItemClicked(Item item)
    {
        if (item == null)
        {
            return;
        }

        Debug.Log("Item clicked: " + item.name);

        // Only Buff items can be used; Health and Mana are sent to the assign event and shown in
        // their equipped slot, while Attack and Defense only log.
        if(item is Item.Buff)
        {
            Item.Buff buff = item as Item.Buff;

            switch(buff.BuffType)
            {
                case Item.Buff.Type.Health:
                    // Assignation, assigned by default by the InventoryManager
                    EventManager.TriggerEvent("OnItemsAssigned", new ParamList().Add("buff", buff));
                    UpdateEquipedItem(buff);
                    break;
                case Item.Buff.Type.Mana:
                    // Assignation, assigned by default by the InventoryManager
                    EventManager.TriggerEvent("OnItemsAssigned", new ParamList().Add("buff", buff));
                    UpdateEquipedItem(buff);
                    break;
                case Item.Buff.Type.Attack:
                    Debug.Log("Attack buff");
                    break;
                case Item.Buff.Type.Defense:
                    Debug.Log("Defense buff");
                    break;
            }
        }
        else
        {
            Debug.LogError("Item is not a buff!");
        }
    }

    private void InitEquipedItems()
    {
        equipedItems.slots = this.Q<VisualElement>("EquipedItems");
        equipedItems.first = equipedItems.slots.Q<VisualElement>("FirstItem");
        equipedItems.second = equipedItems.slots.Q<VisualElement>("SecondItem");

        if (equipedItems.first == null || equipedItems.second == null)
        {
            Debug.LogError("Equiped items slots are null");
            return;
        }
    }

    private void UpdateEquipedItem(Item.Buff buff)
    {
        // Health always goes in the first slot and Mana in the second; other buff types change
        // nothing.
        if(buff.BuffType == Item.Buff.Type.Health)
        {
            equipedItems.first.style.backgroundImage = Background.FromTexture2D(buff.Icon);
            UIController.PlayEquipePotion();
        }
        else if(buff.BuffType == Item.Buff.Type.Mana)
        {
            equipedItems.second.style.backgroundImage = Background.FromTexture2D(buff.Icon);
            UIController.PlayEquipePotion();
        }
    }

    private void OnItemsUsed(ParamList param)
    {
        // Expects an array indexed like the equipped slots: index 0 for the first slot, index 1
        // for the second.
        var items = param["items"] as Item.Buff[];


        if (items == null)
        {
            return;
        }

        foreach(var item in items)
        {
            if(item == null)
            {
                // A null entry clears the slot whose index holds null; with two null entries both
                // slots are cleared.
                if(item == items[0])
                {
                    equipedItems.first.style.backgroundImage = default;
                }

                if(item == items[1])
                {
                    equipedItems.second.style.backgroundImage = default;
                }
            }
        }

    }
    #endregion

    #region Factory
    public new class UxmlFactory : UxmlFactory<UIScreenInventory, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
    #endregion
}
