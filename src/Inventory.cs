/*
 * Keeps one inventory alive across loads. Counts are stored in a dictionary keyed by the Item
 * objects of its own ItemDatabase, and since Item does not override equality, keys match by
 * reference. Every static member goes through Instance, so Awake must have run first. The
 * overloads that take a name look the item up by display name, and for an unknown name they only
 * log an error.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton kept across loads holding the quantity of each item, gold included. Every change is
/// announced (OnLootReceived, OnItemRemoved) for the HUD pop-ups and the gathering tasks.
/// </summary>
public class Inventory : MonoBehaviour
{
    public static Inventory Instance { get; private set; }

    public ItemDatabase ItemDatabase = new ItemDatabase();

    private Dictionary<Item, int> items = new Dictionary<Item, int>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void AddItem(string name, int quantity)
    {
        Item item = Find(name);
        if (item != null)
            AddItem(item, quantity);
    }

    public static void AddItem(Item item, int quantity)
    {
        // An absent item reads as zero, so the first add creates the entry. The event carries the
        // amount added, not the new total.
        Instance.items[item] = GetItemCount(item) + quantity;
        EventManager.TriggerEvent("OnLootReceived", new ParamList { { "item", item }, { "quantity", quantity } });
    }

    public static void RemoveItem(string name, int quantity)
    {
        Item item = Find(name);
        if (item != null)
            RemoveItem(item, quantity);
    }

    /// <summary>
    /// Never goes below zero; a stack that runs out leaves the inventory.
    /// </summary>
    public static void RemoveItem(Item item, int quantity)
    {
        int count = GetItemCount(item);
        // Example: with 3 held, removing 5 removes 3, deletes the stack and reports 3, while
        // removing 2 leaves 1. With none held, 0 is removed and 0 is reported.
        int removed = Mathf.Min(count, quantity);

        if (removed == count)
            Instance.items.Remove(item);
        else
            Instance.items[item] = count - removed;

        EventManager.TriggerEvent("OnItemRemoved", new ParamList { { "item", item }, { "quantity", removed } });
    }

    public static Dictionary<Item, int> GetItems()
    {
        // Returns the live dictionary, so callers see later changes, and any edit they make raises
        // no event.
        return Instance.items;
    }

    public static int GetItemCount(Item item)
    {
        if (item == null || !Instance.items.TryGetValue(item, out int count))
            return 0;
        return count;
    }

    public static int GetGoldCount()
    {
        return GetItemCount(Gold);
    }

    public static bool HasEnoughtGold(int amount)
    {
        return GetGoldCount() >= amount;
    }

    public static void RemoveGold(int amount)
    {
        RemoveItem(Gold, amount);
    }

    /// <summary>
    /// Searched again on every use. If no item has ID "gold", this is null, and GetItemCount reads
    /// that as zero.
    /// </summary>
    private static Item Gold => Instance.ItemDatabase.items.Find(x => x.ID == "gold");

    private static Item Find(string name)
    {
        Item item = Instance.ItemDatabase.items.Find(x => x.name == name);
        if (item == null)
            Debug.LogError("Item not found in the database: " + name);
        return item;
    }
}
