/*
 * Builds a fresh item list for each ItemDatabase created. Inventory owns one, and QuestManager
 * reads that same instance, so the Item objects the inventory counts are the ones quests look up
 * by ID. Both lookups take the first match in list order, so names and IDs need to stay unique.
 */
using System.Collections.Generic;

/// <summary>
/// Every item of the game. The shop and the inventory look items up by name, the quests by ID.
/// </summary>
public class ItemDatabase
{
    /// <summary>
    /// Other code matches these strings exactly: FishingSpot adds "Guppy" by name, and the
    /// gathering tasks use "crab_claws", "guppy", "green_slime" and "pearl". Inventory finds gold
    /// by the ID "gold".
    /// </summary>
    public List<Item> items = new List<Item>
    {
        new Item { ID = "gold", name = "Gold", description = "Coins every merchant accepts.", price = 1 },
        Buff("minor_health_potion", "Minor Health Potion", "Restores 25 health.", 10, Item.Buff.Type.Health, 25),
        Buff("superior_health_potion", "Superior Health Potion", "Restores 60 health.", 25, Item.Buff.Type.Health, 60),
        Buff("minor_mana_potion", "Minor Mana Potion", "Restores 25 mana.", 10, Item.Buff.Type.Mana, 25),
        Buff("superior_mana_potion", "Superior Mana Potion", "Restores 60 mana.", 25, Item.Buff.Type.Mana, 60),
        Buff("green_apple", "Green Apple", "A sour apple. Restores 5 health.", 2, Item.Buff.Type.Health, 5),
        Buff("red_apple", "Red Apple", "A sweet apple. Restores 10 health.", 4, Item.Buff.Type.Health, 10),
        Buff("yellow_apple", "Yellow Apple", "A ripe apple. Restores 15 health.", 6, Item.Buff.Type.Health, 15),
        Buff("golden_apple", "Golden Apple", "A rare apple. Restores 50 health.", 20, Item.Buff.Type.Health, 50),
        new Item { ID = "crab_claws", name = "Crab claws", description = "Strong and sharp claws of a crab.", price = 3 },
        new Item { ID = "guppy", name = "Guppy", description = "A small fish from the shore.", price = 2 },
        new Item { ID = "green_slime", name = "Piece of green Slime", description = "Sticky goo left by a slime.", price = 1 },
        new Item { ID = "orange_slime", name = "Piece of orange Slime", description = "Warm goo left by a lava slime.", price = 2 },
        new Item { ID = "pearl", name = "Pearl", description = "A white pearl found in a clam.", price = 15 }
    };

    /// <summary>
    /// Builds a Buff item. The value is stored as the float BuffValue, so a call with Health and 25
    /// yields a Health buff of 25f.
    /// </summary>
    private static Item.Buff Buff(string id, string name, string description, int price, Item.Buff.Type type, float value)
    {
        return new Item.Buff { ID = id, name = name, description = description, price = price, BuffType = type, BuffValue = value };
    }
}
