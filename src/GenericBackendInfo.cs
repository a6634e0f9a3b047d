/*
 * Asset holding per-hero unlock data and gold prices, found by hero id. Each lookup scans its list
 * for a matching id. A null or empty id, or one not in the list, falls back to the first entry, so
 * both lists must hold at least one entry.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GenericBackendInfo : ScriptableObject
{
	public List<HeroMissionSpecific> missionUnlocks = new List<HeroMissionSpecific>();
	public List<HeroPurchaseCost> heroPuchaseCost = new List<HeroPurchaseCost>();

	[System.Serializable]
	public class HeroMissionSpecific
	{
		public string heroId;
		/// <summary>
		/// Unlock missions and chest types are separate lists; nothing here ties their lengths
		/// together.
		/// </summary>
		public List<int> missionUnlockedAt = new List<int>();
		public List<ChestController.ChestType> chestType = new List<ChestController.ChestType>();
	}
	
	[System.Serializable]
	public class HeroPurchaseCost
	{
		public string heroId;
		/// <summary>
		/// Used for any hero without its own entry when this entry is first in the list.
		/// </summary>
		public int goldCost = 100;
	}


	public HeroMissionSpecific GetMissionForHero(string heroId)
	{
		if (string.IsNullOrEmpty(heroId))
			return missionUnlocks[0];
		
		for (int i = 0; i < missionUnlocks.Count; i++)
		{
			if (missionUnlocks[i].heroId == heroId)
			{
				return missionUnlocks[i];
			}
		}
		
		return missionUnlocks[0];
	}
		
	public int GetPurchaseCost(string heroId)
	{
		if (string.IsNullOrEmpty(heroId))
			return heroPuchaseCost[0].goldCost;
		
		for (int i = 0; i < heroPuchaseCost.Count; i++)
		{
			if (heroPuchaseCost[i].heroId == heroId)
			{
				return heroPuchaseCost[i].goldCost;
			}
		}
		
		return heroPuchaseCost[0].goldCost;
	}
}
