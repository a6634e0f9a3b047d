/*
 * Holds chest reward tables as a Unity asset and rolls the rewards a chest yields. The outer
 * object picks one ChestDropLevelInfo per chest type by using the type's enum value as a list
 * index. Most lookups then use the chest's level as a second index. AddRewards draws the gold,
 * gems and items for one chest in turn and appends them to the caller's list.
 */
using UnityEngine;
using System.Collections.Generic;
using static BackendBalancing;
using System;

[System.Serializable]
public class CombinedChestDropInfo : ScriptableObject
{
	/// <summary>
	/// Indexed by (int)ChestType, so entry order must follow the enum values, not the rarity field
	/// inside each entry.
	/// </summary>
	public List<ChestDropLevelInfo> raritys = new List<ChestDropLevelInfo>();
	public int startGold;
	public int startGems;

	public ChestDropLevelInfo GetDrop(ChestController controller)
	{
		return raritys[(int)controller.chestType];
	}

	public float GetChestDropChance(ChestController.ChestType type)
	{
		// Tables run by arena level, so later arenas can use different chances.
		int arenaLevel = GameData.GetInstance().GetHighestUnlockedArenaLevel();
		List<float> chances = raritys[(int)type].chestDropChance;

		if (chances.Count == 0)
		{
			return 0.0f;
		}

		// Levels past the table reuse its last entry. For example, with chances [5, 10, 20] and
		// arena level 7, index 2 gives 20.
		return chances[Mathf.Min(arenaLevel, chances.Count - 1)];
	}

	public Vector2I GetDropSize(ItemTemplate.ItemDropRate rarity, ChestController controller)
	{
		// Drops are indexed by the rarity's enum value, not matched against each entry's dropRate
		// field.
		ChestItemDropInfoList dropList = raritys[(int)controller.chestType].itemDrops[controller.chestLevel];

		if ((int)rarity >= dropList.drops.Count)
		{
			return new Vector2I(0, 0);
		}

		return dropList.drops[(int)rarity].dropedStackSize;
	}

	public Vector2I GetGoldAmount(ChestController controller)
	{
		// Unlike GetGoldDrop below, these getters index by chestLevel directly, with no fallback
		// to the last entry.
		return raritys[(int)controller.chestType].goldDrops[controller.chestLevel];
	}

	public Vector2I GetGemAmount(ChestController controller)
	{
		return raritys[(int)controller.chestType].gemDrops[controller.chestLevel].dropedStackSize;
	}

	public float GetGemDropChance(ChestController controller)
	{
		return raritys[(int)controller.chestType].gemDrops[controller.chestLevel].DropChance;
	}

	[System.Serializable]
	public class ChestItemDropInfo
	{
		public ItemTemplate.ItemDropRate dropRate;
		/// <summary>
		/// Compared against a roll from 0 to 99, so 100 means the drop always happens.
		/// </summary>
		public float itemDropChance = 100;
		/// <summary>
		/// Number of separate rewards that share one rolled stack size.
		/// </summary>
		public int dropAmount = 1;
		public Vector2I dropedStackSize = new Vector2I(10, 30);
	}

	[System.Serializable]
	public class ChestItemDropInfoList
	{
		public List<ChestItemDropInfo> drops = new List<ChestItemDropInfo>();
	}

	[System.Serializable]
	public class ChestGemDropInfo
	{
		public float DropChance = 60;
		public Vector2I dropedStackSize = new Vector2I(10, 30);
	}

	[System.Serializable]
	public class ChestDropLevelInfo
	{
		public ChestController.ChestType rarity;
		public List<float> chestDropChance = new List<float>();
		public List<Vector2I> goldDrops = new List<Vector2I>();
		public List<ChestGemDropInfo> gemDrops = new List<ChestGemDropInfo>();
		public List<ChestItemDropInfoList> itemDrops = new List<ChestItemDropInfoList>();

		/// <summary>
		/// Levels past the table reuse the last entry, so goldDrops must not be empty.
		/// </summary>
		public int GetGoldDrop(ChestController controller)
	    {
			if (controller.chestLevel >= goldDrops.Count)
			{
				return goldDrops.GetLast().GetRandom();
			}
			
			return goldDrops[controller.chestLevel].GetRandom();
	    }
		
		public int GetGemDrop(ChestController controller)
	    {
			// Only daily gift chests can give gems; every other type returns 0 without rolling.
			if (controller.chestType != ChestController.ChestType.DailyGift)
			{
				return 0;
			}
						
			if (controller.chestLevel >= gemDrops.Count)
			{
				// A float roll from 0 to 100 against DropChance, so the default of 60 gives gems
				// about 60% of the time.
				if (UnityEngine.Random.Range(0.0f, 100.0f) < gemDrops.GetLast().DropChance)
				{
					return gemDrops.GetLast().dropedStackSize.GetRandom();
				}

				return 0;
			}
			
			if (UnityEngine.Random.Range( 0.0f, 100.0f) < gemDrops[controller.chestLevel].DropChance)
			{
				return gemDrops[controller.chestLevel].dropedStackSize.GetRandom();
			}

			return 0;
	    }
		
		public ChestItemDropInfoList GetItemDrops(ChestController controller)
	    {
			if (controller.chestLevel >= itemDrops.Count)
			{
				return itemDrops.GetLast();
			}

			return itemDrops[controller.chestLevel];
	    }		
		
		public void AddRewards(ChestController controller, ref List<Reward> rewards)
		{
			// The gold boost is applied before truncating to int. A gold reward is always added,
			// even when the amount is 0.
			int gold = (int)(GetGoldDrop(controller) * PlayFabHandler.instance.balancing.GetGoldBoost() );
			int gems = GetGemDrop(controller);

			Reward r = new Reward();
	        r.amount = gold;
	        rewards.Add(r);

			if ( gems > 0 && controller.chestType == ChestController.ChestType.DailyGift )
			{
	            r = new Reward();
	            r.amount = gems;
	            r.isGems = true;
	            rewards.Add(r);
			}

			ChestItemDropInfoList itemDrops = GetItemDrops(controller);
			
			// Items picked earlier in this chest are collected here and passed to each later
			// CalculateReward call.
			List<ItemTemplate> itemsDropped = new List<ItemTemplate>();
	        for (int i = 0; i < itemDrops.drops.Count; i++)
	        {
	            if (UnityEngine.Random.Range(0, 100) < itemDrops.drops[i].itemDropChance)
	            {
	                int itemsLeft = itemDrops.drops[i].dropedStackSize.GetRandom(); // amount currently dropping

	                for (int j = 0; j < itemDrops.drops[i].dropAmount; j++)
	                {

	                    r = RewardCalculator.CalculateReward(itemDrops.drops[i].dropRate, itemsDropped, GameData.GetInstance().playerData.ownedItems, GameData.GetInstance().allItems, GameData.GetInstance().dropRates, false, controller);

	                    // Each reward takes an even share of what is left, varied by up to ±20%,
	                    // and the last one takes the remainder. For example, with 30 items and
	                    // dropAmount 3, the first share is 10 times 1.1, giving 11, leaving 19.
	                    // The second is 9.5 times 0.9, giving 8, leaving 11. The last takes 11.
	                    int dropAmount = itemDrops.drops[i].dropAmount - j == 1 ? itemsLeft : (int)((itemsLeft / ((float)Mathf.Clamp(itemDrops.drops[i].dropAmount - j, 1, 10000)) * (1.0f + UnityEngine.Random.Range(-0.2f, 0.2f))));
	                    // The amount never goes below 1, so when earlier shares use up the stack,
	                    // the total can exceed the rolled size.
	                    dropAmount = Mathf.Clamp(dropAmount, 1, 10000);

	                    itemsLeft -= dropAmount;

	                    r.amount = dropAmount;

	                    if (r.rewardItem != null)
	                    {
	                        itemsDropped.Add(r.rewardItem);
	                    }

	                    rewards.Add(r);
	                }
	            }
	        }
			
	        rewards.Flip();
		}
	}
}
