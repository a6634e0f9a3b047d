/*
 * Picks a reward item by weighted random choice within one rarity. Items the player holds fewer of
 * weigh more, and item types the player owns none of get a boost. A shared static scratch list
 * holds the merged owned and catalog items during each call and is cleared on each return path, so
 * calls must not overlap. GetPercentage repeats the weighting for a single item and returns its
 * raw weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Reward {
    public ItemTemplate rewardItem;
    public Hero rewardHero;
    public int amount;
    public bool isGems;
}

public static class RewardCalculator {
    static List<ItemTemplate> tempCombined = new List<ItemTemplate>();
    public static Reward CalculateReward(ItemTemplate.ItemDropRate rarity, List<ItemTemplate> ignoreItems, List<ItemTemplate> ownedItems, List<ItemTemplate> allItems, List<DropRateInfo> dropRates, bool includeHeroes, ChestController controller) {
        float averageAmountOwnedInKind = 0;

        // Owned entries go in first, so when the catalog holds an item with the same Id, the owned
        // entry is kept and the catalog copy is skipped.
        tempCombined.AddRange(ownedItems);
        bool ownsWeapon = PlayerData.IfOwnsItemType(ItemTemplate.ItemType.Weapon);
        bool ownsHelm = PlayerData.IfOwnsItemType(ItemTemplate.ItemType.Helmet);
        bool ownsAmulet = PlayerData.IfOwnsItemType(ItemTemplate.ItemType.Other);

        for (int i = 0; i < allItems.Count; i++) {
            bool foundOne = false;
            for (int j = 0; j < tempCombined.Count; j++) {
                if (tempCombined[j].Id == allItems[i].Id) {
                    foundOne = true;
                    break;
                }
            }
            if (!foundOne) {
                tempCombined.Add(allItems[i]);
            }
        }

        for (int i = 0; i < tempCombined.Count; i++) {
            // RemoveAt(i--) steps back, so the element that slides into slot i is checked next.
            if ((tempCombined[i].dropRate != rarity) || ignoreItems.Contains(tempCombined[i])) {
                tempCombined.RemoveAt(i--);
            }
        }

        // This is the mean of stack counts, with zero counted as one: stacks 0, 2 and 4 give (1 +
        // 2 + 4) / 3 ≈ 2.33.
        for (int i = 0; i < tempCombined.Count; i++) {
            averageAmountOwnedInKind += Mathf.Max(tempCombined[i].GetStackCount(), 1) / (float)tempCombined.Count;
        }

        float totalChancePool = 0;

        for (int i = 0; i < dropRates.Count; i++) {
            if (dropRates[i].dropKind != rarity) {
                continue;
            }
            for (int j = 0; j < tempCombined.Count; j++) {
                var stack = tempCombined[j].GetStackCount();
                // The mean is truncated to 2 first. With that mean, a stack of 0 gives r = (2 - 0)
                // / 2.33 ≈ 0.86, plus half of that clamped at zero, about 1.29 in all. A stack of
                // 4 gives a negative r, so its boost clamps to 0 and it keeps only the base drop
                // rate.
                float r = Mathf.Max(((int)averageAmountOwnedInKind - stack) / averageAmountOwnedInKind * 0.5f, 0);
                r += ((int)averageAmountOwnedInKind - stack) / averageAmountOwnedInKind;
                // Boost is capped at maxBoost before the first-of-kind multiplier, so an item of a
                // type the player lacks can reach up to 1.3 times the cap.
                float boost = Mathf.Clamp(dropRates[i].boostLowCount * r, 0, dropRates[i].maxBoost) * GetBonusBoost(tempCombined[j], ownsWeapon, ownsHelm, ownsAmulet);
                // Each item adds one weight per drop-rate entry of this rarity, and weights below
                // zero count as zero.
                totalChancePool += Mathf.Max(dropRates[i].dropRate + boost, 0);
            }
        }

        if (totalChancePool < 0) {
            tempCombined.Clear();
            return null;
        }

        ItemTemplate selectedReward = null;
        // The roll is walked down item by item, and the item whose weight takes it to zero or
        // below is chosen.
        float roll = UnityEngine.Random.Range(0, totalChancePool);

        // This pass must repeat the first pass's weights exactly; otherwise roll could run past the
        // end of the pool and nothing would be chosen.
        for (int i = 0; i < dropRates.Count && selectedReward == null; i++) {
            if (dropRates[i].dropKind != rarity) {
                continue;
            }

            for (int j = 0; j < tempCombined.Count; j++) {
                var stack = tempCombined[j].GetStackCount();
                float r = Mathf.Max(((int)averageAmountOwnedInKind - stack) / averageAmountOwnedInKind * 0.5f, 0);
                r += ((int)averageAmountOwnedInKind - stack) / averageAmountOwnedInKind;
                float boost = Mathf.Clamp(dropRates[i].boostLowCount * r, 0, dropRates[i].maxBoost) * GetBonusBoost(tempCombined[j], ownsWeapon, ownsHelm, ownsAmulet);
                roll -= Mathf.Max(dropRates[i].dropRate + boost, 0);
                if (roll <= 0) {
                    selectedReward = tempCombined[j];
                    break;
                }
            }
        }

        // Happens, for example, when no item passes the rarity and ignore filters.
        if (selectedReward == null) {
            tempCombined.Clear();
            Debug.LogWarning("No Reward could be selected");
            return null;
        }

        Reward toReturn = new Reward();
        toReturn.rewardItem = selectedReward;
        // Stack size comes from the chest controller's limits for this rarity, not from the chosen
        // item.
        toReturn.amount = controller.GetStackLimits(rarity).GetRandom();
        tempCombined.Clear();
        return toReturn;
    }

    /// <summary>
    /// Returns a multiplier on the boost only, not on the base drop rate. For example, a boost of 2
    /// becomes 2.6 for a weapon when the player owns no weapon.
    /// </summary>
    public static float GetBonusBoost(ItemTemplate item, bool ownsWeapon, bool ownsHelm, bool ownsCharm) {
        if (item.type == ItemTemplate.ItemType.Weapon && !ownsWeapon)//if it is a weapon, and player has not unlocked any weapons, give him a little boost the vhange to unlock 1!
            return 1.3f;

        if (item.type == ItemTemplate.ItemType.Helmet && !ownsHelm)//same boost for a first helmet
            return 1.3f;

        if (item.type == ItemTemplate.ItemType.Other && !ownsCharm)//same boost for a first charm
            return 1.3f;

        return 1;
    }

    /// <summary>
    /// Unlike CalculateReward, this keeps items of every rarity, ignores nothing and reads the
    /// stackCount field directly.
    /// </summary>
    public static float GetPercentage(List<ItemTemplate> ownedItems, List<ItemTemplate> allItems, List<DropRateInfo> dropRates, bool includeHeroes, ItemTemplate item) {
        float averageAmountOwnedCommon = 0;
        float averageAmountOwnedRare = 0;
        float averageAmountOwnedLegendary = 0;
        float averageAmountOwnedTotal = 0;

        int commonCount = 0, rareCount = 0, legaCount = 0;

        tempCombined.AddRange(ownedItems);

        for (int i = 0; i < allItems.Count; i++) {
            bool foundOne = false;
            for (int j = 0; j < tempCombined.Count; j++) {
                if (tempCombined[j].Id == allItems[i].Id) {
                    foundOne = true;
                    break;
                }
            }
            if (!foundOne) {
                tempCombined.Add(allItems[i]);
            }
        }

        for (int i = 0; i < tempCombined.Count; i++) {
            if (tempCombined[i].dropRate == ItemTemplate.ItemDropRate.Common) {
                commonCount++;
            } else if (tempCombined[i].dropRate == ItemTemplate.ItemDropRate.Rare) {
                rareCount++;
            } else {
                legaCount++;
            }
        }

        int totalCount = commonCount + rareCount + legaCount;

        for (int i = 0; i < tempCombined.Count; i++) {
            if (tempCombined[i].dropRate == ItemTemplate.ItemDropRate.Common) {
                averageAmountOwnedCommon += Mathf.Max(tempCombined[i].stackCount, 1) / (float)commonCount;
            } else if (tempCombined[i].dropRate == ItemTemplate.ItemDropRate.Rare) {
                averageAmountOwnedRare += Mathf.Max(tempCombined[i].stackCount, 1) / (float)rareCount;
            } else {
                averageAmountOwnedLegendary += Mathf.Max(tempCombined[i].stackCount, 1) / (float)legaCount;
            }
            averageAmountOwnedTotal += Mathf.Max(tempCombined[i].stackCount, 1) / (float)totalCount;
        }
        float totalChanceDrop = 0;
        for (int i = 0; i < dropRates.Count; i++) {
            if (item.dropRate == dropRates[i].dropKind) {
                // The half term uses the mean over all items, while the full term uses the mean of
                // the item's own rarity bucket. No first-of-kind multiplier is applied.
                float r = Mathf.Max(((int)averageAmountOwnedTotal - item.stackCount) / averageAmountOwnedTotal * 0.5f, 0);
                if (item.dropRate == ItemTemplate.ItemDropRate.Common) {
                    r += ((int)averageAmountOwnedCommon - item.stackCount) / averageAmountOwnedCommon;
                } else if (item.dropRate == ItemTemplate.ItemDropRate.Rare) {
                    r += ((int)averageAmountOwnedRare - item.stackCount) / averageAmountOwnedRare;
                } else {
                    r += ((int)averageAmountOwnedLegendary - item.stackCount) / averageAmountOwnedLegendary;
                }
                float boost = Mathf.Clamp(dropRates[i].boostLowCount * r, 0, dropRates[i].maxBoost);
                totalChanceDrop += Mathf.Max(dropRates[i].dropRate + boost, 0);
            }
        }
        tempCombined.Clear();
        // The sum is a weight in the same units as the drop rates, not divided by any pool total.
        return totalChanceDrop;
    }

    /// <summary>
    /// Returns the configured hero chance only when at least one hero is unlocked, otherwise zero.
    /// </summary>
    public static float GetChanceForHero() {
        return GameData.GetInstance().GetUnlockedHeroes().Count > 0 ? GameData.GetInstance().chanceToGetHero : 0;
    }
}
