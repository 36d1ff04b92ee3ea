using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loot of an enemy, added to the inventory when it dies.
/// </summary>
public class RewardList : MonoBehaviour
{
    [Serializable]
    public class Reward
    {
        public string item;
        public int quantity = 1;
    }

    public List<Reward> rewards = new List<Reward>();

    public void Claim()
    {
        foreach (Reward reward in rewards)
            Inventory.AddItem(reward.item, reward.quantity);
    }
}
