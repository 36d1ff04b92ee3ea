using System;
using UnityEngine;

/// <summary>
/// One kind of item. The database holds a single instance of each, so items compare by reference.
/// </summary>
[Serializable]
public class Item
{
    public string ID;
    public string name;
    public string description;
    public int price;
    public Texture2D Icon;

    /// <summary>
    /// A consumable that adds BuffValue to the stat named by BuffType.
    /// </summary>
    [Serializable]
    public class Buff : Item
    {
        public enum Type
        {
            Health,
            Mana,
            Attack,
            Defense
        }

        public Type BuffType;
        public float BuffValue;
    }
}
