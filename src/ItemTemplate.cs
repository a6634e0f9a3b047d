/*
 * Every stat, cost and upgrade check hands the item itself to the balancing object of
 * PlayFabHandler.instance, which is looked up again on each call, so that singleton and its
 * balancing must exist before any of them runs; the NextLevel and LastLevel getters pass an offset
 * of 1 or -1 along with the item, and only GetStackCount reads a field directly.
 */
using UnityEngine;

/// <summary>
/// An item's definition; owned copies are Instantiated from it and carry their own level and stack. Stats and costs
/// come from the backend balancing tables for the item's id, rarity and level.
/// </summary>
public class ItemTemplate : ScriptableObject
{
    /// <summary>
    /// Sword is another name for Weapon with the same value, so the two compare equal.
    /// </summary>
    public enum ItemType { Weapon, Helmet, Other, Sword = Weapon }
    public enum ItemDropRate { Common, Rare, Legendary }
    /// <summary>
    /// Each rarity takes the value of the matching drop rate, so a cast between the two enums keeps
    /// the meaning.
    /// </summary>
    public enum Rarity { COMMON = ItemDropRate.Common, RARE = ItemDropRate.Rare, LEGENDARY = ItemDropRate.Legendary }

    public string Id;
    public string Name;
    public string description;
    public int level = 1;
    public int stackCount;
    public ItemType type;
    public ItemDropRate dropRate;
    public Sprite image;
    public GameObject itemObject;

    static BackendBalancing balancing { get { return PlayFabHandler.instance.balancing; } }

    public int GetStackCount() { return stackCount; }
    public bool CanBeUpgraded() { return balancing.CanBeUpgraded(this); }
    public bool IsMaxUpgraded() { return balancing.IsMaxUpgraded(this); }
    public bool IsMissingCards() { return balancing.IsMissingCards(this); }
    public int GetStackUpgradeCost() { return balancing.GetStackCost(this); }
    public int GetUpgradeCost() { return balancing.GetGoldCost(this); }

    public int GetAttackValue() { return balancing.GetAttackValue(this); }
    public int GetDefenceValue() { return balancing.GetDefenceValue(this); }
    public int GetHpValue() { return balancing.GetHpValue(this); }
    public int GetAttackValueNextLevel() { return balancing.GetAttackValue(this, 1); }
    public int GetDefenceValueNextLevel() { return balancing.GetDefenceValue(this, 1); }
    public int GetHpValueNextLevel() { return balancing.GetHpValue(this, 1); }
    public int GetAttackValueLastLevel() { return balancing.GetAttackValue(this, -1); }
    public int GetDefenceValueLastLevel() { return balancing.GetDefenceValue(this, -1); }
    public int GetHpValueLastLevel() { return balancing.GetHpValue(this, -1); }
}
