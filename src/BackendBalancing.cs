/*
 * Turns game balancing settings, given as a dictionary of strings, into typed lists, then answers
 * lookups against them: hero stats by level, item values and upgrade costs, set bonuses, chest
 * unlock times and ad boosts. Load clears most lists and refills them, so the getters only give
 * real values after Load or after LoadFromDisc has supplied a populated object. Item lookups find
 * an item's row through itemIds and then index itemData by level, while upgrade costs come from
 * itemUpgrades, indexed by rarity and then level. Hero progression is kept apart: it lives in
 * PlayFab user data, is read on first lookup and is written back whole on every change.
 */
using System.Collections.Generic;
using System.Globalization;

using System.IO;
using UnityEngine;


[System.Serializable]
public class BackendBalancing
{
	[System.NonSerialized]
	public bool hasBeenLoaded = false;
	public CombinedChestDropInfo combinedChestDropInfo = null;
	public GenericBackendInfo genericInfo = null;

	[System.NonSerialized]
	public HeroProgressionList progression = new HeroProgressionList();

	/// <summary>
	/// Parsed from "cumulativeXpNeeded"; empty or non-numeric entries are dropped, so later values
	/// move down one index.
	/// </summary>
	public List<int> cumulativeXpNeeded = new List<int>();
	public List<int> shopPrices = new List<int>();
	/// <summary>
	/// One inner list per attack, keys "Attack1BaseDamage" through "Attack5BaseDamage", so the
	/// outer list holds five rows after Load.
	/// </summary>
	public List<List<float>> attackBaseDamage = new List<List<float>>();
	public List<string> itemIds = new List<string>();
	//Stores extra information about the item, is the same size as itemIds
	public List<ItemTemplate.ItemDropRate> itemRarity = new List<ItemTemplate.ItemDropRate>();
	//Stores a list of items with damage and so forth for each item, is the same size as itemIds
	public List<List<ItemData>> itemData = new List<List<ItemData>>();
	//Stores costs for levels for each item rarity, the same size as ItemDropRate
	public List<List<Vector2I>> itemUpgrades = new List<List<Vector2I>>();
	public List<ItemSet> itemSets = new List<ItemSet>();
	/// <summary>
	/// Indexed by the integer value of ChestController.ChestType; Load pads this to at least six
	/// entries.
	/// </summary>
	public List<int> chestUnlockSeconds = new List<int>();
	/// <summary>
	/// Indexed by boost level minus one; x feeds GetGoldBoost and w feeds GetXPBoost.
	/// </summary>
	public List<Vector4F> boostAmount = new List<Vector4F>();
	public List<Vector3I> itemUpgradeXpReward = new List<Vector3I>();
	/// <summary>
	/// One entry per hero level, read as a Vector3 by GetPlayerStats and GetHeroStats.
	/// </summary>
	public List<Vector3F> playerStats = new List<Vector3F>();
	public List<Vector2I> arenaXp = new List<Vector2I>();

	/// <summary>
	/// Per-level values for one item; the row index in itemData[n] is the item level.
	/// </summary>
	[System.Serializable]
	public class ItemData
	{
		public int damage = 0;
		public int defence = 0;
		public int hp = 0;
		public int cost = 0;
		public int stackSize = 0;
		public int specialMoveDamage = 0;
	}

	[System.Serializable]
	public class ItemSet
	{
		public string setName;
		public List<string> itemNames = new List<string>();
		public float damageBonus = 1f;
		public float defenceBonus = 1f;
		public float hpBonus = 1f;
	}

	[System.Serializable]
	public class Vector3F
	{
		public float x = 0f;
		public float y = 0f;
		public float z = 0f;

		public Vector3F()
		{

		}
		public Vector3F(Vector3 other)
		{
			x = other.x;
			y = other.y;
			z = other.z;
		}
		public Vector3 GetVector3()
		{
			return new Vector3(x, y, z);
		}
	}

	[System.Serializable]
	public class Vector4F
	{
		public float x = 0f;
		public float y = 0f;
		public float z = 0f;
		public float w = 0f;

		public Vector4F()
		{

		}
		public Vector4F(Vector4 other)
		{
			x = other.x;
			y = other.y;
			z = other.z;
			w = other.w;
		}
		public Vector4 GetVector4()
		{
			return new Vector4(x, y, z, w);
		}
	}

	[System.Serializable]
	public class Vector6F
	{
		public float x;
		public float y;
		public float z;
		public float w;
		public float c;
		public float v;

		public Vector6F()
		{
		}

		public Vector6F(Vector6F other)
		{
			x = other.x;
			y = other.y;
			z = other.z;
			w = other.w;
			c = other.c;
			v = other.v;
		}
	}

	[System.Serializable]
	public class Vector2F
	{
		public float x = 0f;
		public float y = 0f;

		public Vector2F()
		{

		}
		public Vector2F(Vector2 other)
		{
			x = other.x;
			y = other.y;
		}

		public Vector2 GetVector2()
		{
			return new Vector2(x, y);
		}
	}

	[System.Serializable]
	public class HeroProgression
	{
		public string heroId = string.Empty;
		public int wonBattles = 0;
		public int lostBattles = 0;
		//Highest star that has been claimed
		public int highestClaimed = 0;
	}

	public class HeroProgressionList
	{
		public List<HeroProgression> progression = new List<HeroProgression>();

		/// <summary>
		/// Never returns null. An unknown hero gets a fresh zeroed entry that is added to the list
		/// in memory but is not saved until SetProgression is called.
		/// </summary>
		public HeroProgression GetProgression(string heroId)
		{
			// Lazy load: while the list is empty, the stored JSON is read over this object,
			// filling the progression list in place.
			if(progression.Count == 0)
			{
				string json = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.HERO_PROGRESSION);
				JsonUtility.FromJsonOverwrite(json, this);
			}

			for(int i = 0; i < progression.Count; ++i)
			{
				if(progression[i].heroId == heroId)
				{
					return progression[i];
				}
			}

			var newProgression = new HeroProgression();
			newProgression.heroId = heroId;
			progression.Add(newProgression);
			return progression[progression.Count-1];
		}

		/// <summary>
		/// Replaces the entry whose heroId matches, or appends one, then saves the whole list as
		/// JSON. Every call writes all heroes, not just the changed one.
		/// </summary>
		public void SetProgression(HeroProgression currentProgression)
		{
			for(int i = 0; i < progression.Count;++i)
			{
				if(progression[i].heroId == currentProgression.heroId)
				{
					progression[i] = currentProgression;
					PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.HERO_PROGRESSION, JsonUtility.ToJson(this), null);
					return;
				}
			}

			progression.Add(currentProgression);
			PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.HERO_PROGRESSION, JsonUtility.ToJson(this), null);
		}

	}

	/// <summary>
	/// Integer pair; in itemUpgrades x is the stack (card) cost and y the gold cost of a level.
	/// </summary>
	[System.Serializable]
	public class Vector2I
	{
		public int x = 0;
		public int y = 0;

		public Vector2I()
		{

		}
		public Vector2I(int xVal, int yVal)
		{
			x = xVal;
			y = yVal;
		}

		/// <summary>
		/// Uses Unity's integer Random.Range, whose upper bound is exclusive: x=2, y=5 gives 2, 3
		/// or 4, and x equal to y gives x.
		/// </summary>
		public int GetRandom()
		{
			return Random.Range(x, y);
		}

	}

	[System.Serializable]
	public class Vector3I
	{
		public int x = 0;
		public int y = 0;
		public int z = 0;

		public Vector3I()
		{

		}
		public Vector3I(int xVal, int yVal, int zVal)
		{
			x = xVal;
			y = yVal;
			z = zVal;
		}
	}

	[System.Serializable]
	public class DailyFight
	{
		public int year;
		public int day;
		public int playedGames;

		public DailyFight()
		{
		}

		/// <summary>
		/// Keeps only the calendar year and day of year, so two times on the same local day give
		/// equal values; playedGames starts at 0.
		/// </summary>
		public DailyFight(System.DateTime time)
		{
		
			year = time.Year;
			day = time.DayOfYear;
		}
	}

	/// <summary>
	/// This is a struct, so calling StartChallenge or setting nextReadyTime on a copy, for example
	/// a list element read into a variable, leaves the stored value unchanged.
	/// </summary>
	[System.Serializable]
	public struct DailyChallenge
	{
		public int matchesWon;
		/// <summary>
		/// Stored as DateTime ticks. The default 0 maps to DateTime.MinValue, which makes an
		/// untouched challenge ready at once.
		/// </summary>
		public long nextReadyTick;

		public System.DateTime nextReadyTime
		{
			get { return new System.DateTime(nextReadyTick); }
			set { nextReadyTick = value.Ticks; }
		}

		public System.TimeSpan timeToNextReady
		{
			// Negative once the ready time has passed.
			get { return nextReadyTime.Subtract(System.DateTime.Now); }
		}

		public bool isChallengeReady
		{
			// True when nextReadyTime is earlier than the current local time.
			get { return nextReadyTime.Subtract(System.DateTime.Now).TotalHours < 0; }
		}

		public void StartChallenge()
		{
			matchesWon = 1;
			// Resets the win count to 1 and sets the next ready time to 24 hours after now.
			nextReadyTime = System.DateTime.Now.AddDays(1);
		}
	}

	/// <summary>
	/// Picks the per-level stats row. Missing data gives a fixed fallback of (240, 10, 10), and a
	/// negative level means the player's current level. Levels past the table clamp to the last
	/// row: with 10 rows, level 12 reads index 9.
	/// </summary>
	public UnityEngine.Vector3 GetPlayerStats(int heroLevel = -1)
	{
		if(playerStats.Count == 0)
		{
			Debug.LogError("Hero stats are missing");
			return new Vector3(240f, 10f, 10f);
		}

		if(heroLevel < 0)
		{
			heroLevel = GameData.GetInstance().playerData.level;
		}

		if(heroLevel >= playerStats.Count)
		{
			return playerStats[playerStats.Count-1].GetVector3();
		}

		return playerStats[heroLevel < 0 ? 0 : heroLevel].GetVector3();
	}

	/// <summary>
	/// Uses the same table and clamping as GetPlayerStats; heroId does not take part in the lookup.
	/// </summary>
	public UnityEngine.Vector3 GetHeroStats(string heroId, int heroLevel = -1)
	{
		if(playerStats.Count == 0)
		{
			Debug.LogError("Hero stats are missing");
			return new Vector3(240f, 10f, 10f);
		}

		if(heroLevel < 0)
		{
			heroLevel = GameData.GetInstance().playerData.level;
		}

		if(heroLevel >= playerStats.Count)
		{
			return playerStats[playerStats.Count-1].GetVector3();
		}

		return playerStats[heroLevel < 0 ? 0 : heroLevel].GetVector3();
	}

	/// <summary>
	/// A negative id from GetId means the item is not listed, and the result is 0. The bonus level
	/// is used only if it stays inside the item's row. With 5 levels, level 3 and bonus 1 read
	/// index 4, but bonus 2 would reach 5, so the lookup falls back to index 3. item.level itself
	/// is not range-checked here.
	/// </summary>
	public int GetAttackValue(ItemTemplate item, int bonusLevel = 0)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return 0;
		}

		return itemData[itemID][item.level + bonusLevel >= itemData[itemID].Count ? item.level : item.level + bonusLevel].damage;
	}

	/// <summary>
	/// Same row selection and bonus fallback as GetAttackValue, returning the defence column.
	/// </summary>
	public int GetDefenceValue(ItemTemplate item, int bonusLevel = 0)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return 0;
		}

		return itemData[itemID][item.level + bonusLevel >= itemData[itemID].Count ? item.level : item.level + bonusLevel].defence;
	}

	/// <summary>
	/// Same row selection and bonus fallback as GetAttackValue, returning the hp column.
	/// </summary>
	public int GetHpValue(ItemTemplate item, int bonusLevel = 0)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return 0;
		}

		return itemData[itemID][item.level + bonusLevel >= itemData[itemID].Count ? item.level : item.level + bonusLevel].hp;
	}

	/// <summary>
	/// Same row selection and bonus fallback as GetAttackValue, returning the special move damage
	/// column.
	/// </summary>
	public int GetSpecialMoveDamage(ItemTemplate item, int bonusLevel = 0)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return 0;
		}

		return itemData[itemID][item.level + bonusLevel >= itemData[itemID].Count ? item.level : item.level + bonusLevel].specialMoveDamage;
	}

	/// <summary>
	/// Looks up the card cost for a level in the item's rarity table, with rarity being the
	/// dropRate enum cast to int. A level outside 0 to Count-1 of that table gives -1. Passing -1
	/// means the item's own level.
	/// </summary>
	public int GetStackCost(ItemTemplate item, int level = -1)
	{
		if(level == -1)
		{
			level = item.level;
		}

		if(level.IsInBound(0, itemUpgrades[(int)item.dropRate].Count - 1))
		{
			return itemUpgrades[(int)item.dropRate][level].x;
		}
		return -1;
	}

	/// <summary>
	/// A call with only the item binds to this overload rather than the one with a defaulted level,
	/// because C# prefers a candidate that needs no default arguments. Both return the same value.
	/// </summary>
	public int GetStackCost(ItemTemplate item)
	{
		if(item.level.IsInBound(0, itemUpgrades[(int)item.dropRate].Count - 1))
		{
			return itemUpgrades[(int)item.dropRate][item.level].x;
		}
		return -1;
	}

	/// <summary>
	/// Same lookup as GetStackCost but returns y, the gold cost; -1 marks a level with no entry.
	/// </summary>
	public int GetGoldCost(ItemTemplate item, int level = -1)
	{
		if(level == -1)
		{
			level = item.level;
		}

		if(level.IsInBound(0, itemUpgrades[(int)item.dropRate].Count - 1))
		{

			return itemUpgrades[(int)item.dropRate][level].y;
		}

		return -1;
	}

	public int GetGoldCost(ItemTemplate item)
	{
		if(item.level.IsInBound(0, itemUpgrades[(int)item.dropRate].Count - 1))
		{
			return itemUpgrades[(int)item.dropRate][item.level].y;
		}

		return -1;
	}

	/// <summary>
	/// Needs a next level in itemData and at least the stack cost in cards. When the cost table has
	/// no entry for the level, GetStackCost returns -1, so any non-negative stackCount passes the
	/// card check.
	/// </summary>
	public bool CanBeUpgraded(ItemTemplate item)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return false;
		}
		return item.level + 1 < itemData[itemID].Count && item.stackCount >= GetStackCost(item);
	}

	/// <summary>
	/// True once the item sits on the last row of its itemData, for example level 4 of 5 rows.
	/// Unknown items report false.
	/// </summary>
	public bool IsMaxUpgraded(ItemTemplate item)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return false;
		}
		return item.level+1 >= itemData[itemID].Count;
	}

	/// <summary>
	/// Mirror of CanBeUpgraded: a next level exists but the card count is below the stack cost.
	/// </summary>
	public bool IsMissingCards(ItemTemplate item)
	{
		var itemID = itemIds.GetId(item.Id);

		if(itemID < 0)
		{
			return false;
		}

		return item.level + 1 < itemData[itemID].Count && item.stackCount < GetStackCost(item);
	}

	/// <summary>
	/// Collects template ids, skipping null items and null templates, then uses the string
	/// overload.
	/// </summary>
	public bool HasSetBonus(List<Item> items, string aHeroId)
	{
		if(items.Count == 0)
		{
			return false;
		}

		List<string> ids = new List<string>();

		for(int i = 0; i < items.Count;++i)
		{
			if(items[i] != null && items[i].template != null)
			{
				ids.Add(items[i].template.Id);
			}
		}

		return HasSetBonus(ids, aHeroId);

	}

	/// <summary>
	/// Unlike the Item overload, this assumes every element is non-null.
	/// </summary>
	public bool HasSetBonus(List<ItemTemplate> items, string aHeroId)
	{
		if(items.Count == 0)
		{
			return false;
		}

		List<string> ids = new List<string>();

		for(int i = 0; i < items.Count;++i)
		{
			ids.Add(items[i].Id);
		}

		return HasSetBonus(ids, aHeroId);
	}

	/// <summary>
	/// A set applies when its item name list passes Compare against the given ids and its setName
	/// equals the hero id.
	/// </summary>
	public bool HasSetBonus(List<string> items, string aHeroID)
	{
		if(items.Count > 0)
		{
			for(int i = 0; i < itemSets.Count; ++i)
			{
				if(itemSets[i].itemNames.Compare(items) && itemSets[i].setName == aHeroID)
				{
					return true;
				}
			}
		}
		return false;
	}

	public Vector3 GetSetBonus(List<Item> items, string aHeroId)
	{
		if(items.Count == 0)
		{
			return Vector3.one;
		}

		List<string> ids = new List<string>();

		for(int i = 0; i < items.Count;++i)
		{
			if(items[i] != null && items[i].template != null)
			{
				ids.Add(items[i].template.Id);
			}
		}

		return GetSetBonus(ids, aHeroId);

	}

	public Vector3 GetSetBonus(List<ItemTemplate> items, string aHeroID)
	{
		if(items.Count == 0)
		{
			return Vector3.one;
		}

		List<string> ids = new List<string>();

		for(int i = 0; i < items.Count;++i)
		{
			ids.Add(items[i].Id);
		}

		return GetSetBonus(ids, aHeroID);
	}

	/// <summary>
	/// Starts from (1,1,1) and adds the damage, defence and hp bonuses of every set whose names
	/// pass Contains. For one matching set with bonuses 0.25, 0 and 0, the result is (1.25, 1, 1).
	/// The loop checks only Contains, while the setName test happens once in HasSetBonus.
	/// </summary>
	public Vector3 GetSetBonus(List<string> items, string aHeroID)
	{
		Vector3 bonus = Vector3.one;
		if(!HasSetBonus(items, aHeroID))
		{
			return bonus;
		}

		if(items.Count > 0)
		{
			for(int i = 0; i < itemSets.Count; ++i)
			{
				if(itemSets[i].itemNames.Contains(items))
				{
					bonus += new Vector3(itemSets[i].damageBonus, itemSets[i].defenceBonus, itemSets[i].hpBonus);
				}
			}
		}
		return bonus;
	}

	/// <summary>
	/// Returns seconds for the chest quality. The logged fallback is 4 hours, 14400 seconds,
	/// although Load normally pads the table to six entries.
	/// </summary>
	public int GetChestDuration(ChestController.ChestType chestQuality)
	{
		int qualityIndex = (int)chestQuality;

		if(qualityIndex.IsInBound(0, chestUnlockSeconds.Count-1))
		{
			return chestUnlockSeconds[qualityIndex];
		}

		Debug.LogError("Chest unlock duration for " + chestQuality.ToString() + " could not be found, Add it to Playfab Content->Title Data ChestUnlockTimes");
		return 4 * 60 * 60;
	}

	/// <summary>
	/// Boost level 0 or a level past boostAmount.Count gives 1, meaning no boost. Otherwise 1 plus
	/// x of entry level-1: level 2 with x 0.5 gives 1.5. A negative argument means the player's
	/// current ad boost.
	/// </summary>
	public float GetGoldBoost(int level = -1)
	{
		if(level < 0)
		{
			level = GameData.GetInstance ().playerData.currentAdBoost;
		}
		if(!level.IsInBound(1, boostAmount.Count))
		{
			return 1f;
		}
		return 1f + boostAmount[level-1].x;
	}

	/// <summary>
	/// Same level handling as GetGoldBoost, using the w component.
	/// </summary>
	public float GetXPBoost(int level = -1)
	{
		if(level < 0)
		{
			level = GameData.GetInstance ().playerData.currentAdBoost;
		}
		if(!level.IsInBound(1, boostAmount.Count))
		{
			return 1f;
		}
		return 1f + boostAmount[level-1].w;
	}

	public float GetGemBoost()
	{
		return 1f;
	}

	public float GetItemBoost()
	{
		return 1f;
	}

	/// <summary>
	/// Goes through GetProgression, which may read player data first and adds an unsaved zeroed
	/// entry for a hero it has not seen, so new heroes report 0.
	/// </summary>
	public int GetHighestClaimedStar(string heroId)
	{
		var progress = progression.GetProgression(heroId);
		if(progress != null)
		{
			return progress.highestClaimed;
		}
		return 0;
	}

	public int GetWonBattles(string heroId)
	{
		var progress = progression.GetProgression(heroId);
		if(progress != null)
		{
			return progress.wonBattles;
		}
		return 0;
	}

	/// <summary>
	/// Returns the object read from the bytes file rather than filling this one, so callers must
	/// use the return value. When the file is missing, it logs and returns this unchanged.
	/// </summary>
	public BackendBalancing LoadFromDisc()
	{
		if(File.Exists(Application.persistentDataPath + "/Balancing.bytes" ))
		{

			byte[] allBytes = File.ReadAllBytes(Application.persistentDataPath + "/Balancing.bytes");
			int offset = 0;

			return allBytes.ClassFromByteArray<BackendBalancing>(ref offset, allBytes.Length);
		}
		else
		{
			Debug.LogError("No file available to load");
			return this;
		}
	}

	/// <summary>
	/// Overwrites the same file that LoadFromDisc reads.
	/// </summary>
	public void SaveToDisc()
	{
		byte[] saveBytes = this.ClassToByteArray();

		File.WriteAllBytes(Application.persistentDataPath + "/Balancing.bytes", saveBytes);
	}

	/// <summary>
	/// Clearing first keeps a repeated Load from appending a second copy of each list. itemIds,
	/// itemRarity, itemData and itemSets are neither cleared nor filled here.
	/// </summary>
	public void Load(Dictionary<string,string> values)
	{
		hasBeenLoaded = true;
		cumulativeXpNeeded.Clear();
		shopPrices.Clear();
		playerStats.Clear();
		itemUpgradeXpReward.Clear();
		arenaXp.Clear();
		chestUnlockSeconds.Clear();
		boostAmount.Clear();
		attackBaseDamage.Clear();
		itemUpgrades.Clear();

		if(values.ContainsKey("JsonChestDropInfo"))
		{
			var json = values["JsonChestDropInfo"];
			// JsonUtility cannot create a ScriptableObject from JSON, so an instance is created
			// first and the JSON is written over it. A missing key logs and keeps the previous
			// object.
			combinedChestDropInfo = ScriptableObject.CreateInstance<CombinedChestDropInfo>();
			JsonUtility.FromJsonOverwrite(json, combinedChestDropInfo);
		}
		else
		{
			Debug.LogError("Unable to find json chest drop info");
		}

		if(values.ContainsKey("JsonGenericInfo"))
		{
			var json = values["JsonGenericInfo"];
			genericInfo = ScriptableObject.CreateInstance<GenericBackendInfo>();
			JsonUtility.FromJsonOverwrite(json, genericInfo);
		}
		else
		{
			Debug.LogError("Unable to find json generic info");
		}


		if(values.ContainsKey("cumulativeXpNeeded"))
		{
			string[] cumulativeXpNeededString = values["cumulativeXpNeeded"].Split(',');
			for(int i = 0; i < cumulativeXpNeededString.Length; i++)
			{
				int currentCumulativeXpNeeded = 0;
				if(!string.IsNullOrEmpty(cumulativeXpNeededString[i]) && int.TryParse(cumulativeXpNeededString[i], out currentCumulativeXpNeeded))
				{
					cumulativeXpNeeded.Add(currentCumulativeXpNeeded);
				}
			}
		}

		// Empty entries are skipped, but non-numeric ones are stored as 0 to keep the positions:
		// "10,abc,,30" gives [10, 0, 30].
		if(values.ContainsKey("ShopPrices"))
		{
			string[] shopPriceString = values["ShopPrices"].Split(',');
			for(int i = 0; i < shopPriceString.Length; ++i)
			{
				if(!string.IsNullOrEmpty(shopPriceString[i]))
				{
					int currentShopPrice = 0;
					if(int.TryParse(shopPriceString[i], out currentShopPrice))
					{
						shopPrices.Add(currentShopPrice);
					}
					else
					{
						shopPrices.Add(0);
					}
				}
			}
		}

	    Fill(values, ref arenaXp, "ArenaXp");
		Fill(values, ref chestUnlockSeconds, "ChestUnlockTimes");
		// Pads to six entries with 24 hours, 86400 seconds. Four parsed times get two such entries
		// added.
		for(int i = chestUnlockSeconds.Count; i < 6; i++)
		{
			chestUnlockSeconds.Add(24 * 60 * 60);
		}
		Fill(values, ref boostAmount, "AdBoster");
		Fill(values, ref playerStats, "PlayerStats");
		Fill(values, ref itemUpgradeXpReward, "ItemUpgradeXp", 0);

		//Attack damage base for hero 1->amount, hero 2->amount...
		for (int i = 0; i < 5; i++)
		{
			List<float> currentAttackDamage = new List<float>();
			Fill(values, ref currentAttackDamage, "Attack" + (i + 1) + "BaseDamage");
			attackBaseDamage.Add(currentAttackDamage);
		}
        // Groups are split by '-' into rarities, then by ',' into "stack|gold" pairs:
        // "2|20,4|50-1|100" gives rarity 0 (2,20),(4,50) and rarity 1 (1,100). This key and
        // "LiveVersion" are read without ContainsKey, so a missing one throws KeyNotFoundException
        // and ends Load at that point.
        string[] rarityCosts = values["UpgradeItemsCost"].Split('-');
        string[] levelCosts;
		for(int j = 0  ; j < rarityCosts.Length  ; j++){
			List<Vector2I> tempItemUpgradeCost = new List<Vector2I>();
			levelCosts = rarityCosts[j].Split(',');
			Fill(ref tempItemUpgradeCost, levelCosts);
			itemUpgrades.Add(tempItemUpgradeCost);
		}

		GameData.GetInstance().LiveVersion = values["LiveVersion"];
	}

	/// <summary>
	/// Comma-separated integers; empty or non-numeric entries are dropped rather than stored as 0.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<int> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split(',');
			for(int i = 0; i < currentString.Length; i++)
			{
				int currentInt = 0;
				if(!string.IsNullOrEmpty(currentString[i]) && int.TryParse(currentString[i], out currentInt))
				{
					list.Add(currentInt);
				}
			}
		}
	}

	/// <summary>
	/// Splits groups on '-' and entries on ','. It only appends to inner lists that already exist,
	/// so groups past list.Count are ignored.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<List<Vector2I>> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split('-');
			for(int i = 0; i < currentString.Length && i < list.Count; i++)
			{
				string[] itemString = currentString[i].Split(',');
				for(int j = 0; j < itemString.Length; j++)
				{
					if(!string.IsNullOrEmpty(itemString[j]))
					{
						string[] tempString = itemString[j].Split('|');
						if(tempString != null)
						{
							Vector2I entry = new Vector2I();
							if(!int.TryParse(tempString[0], out entry.x))
							{
								entry.x = 0;
							}
							if(tempString.Length > 1)
							{
								if(!int.TryParse(tempString[1], out entry.y))
								{
									entry.y = entry.x;
								}
							}
							else
							{
								entry.y = entry.x;
							}

							list[i].Add(entry);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each comma entry is "x|y". An unparseable x becomes 0, and a missing or unparseable y copies
	/// x: "5" gives (5,5) and "3|q" gives (3,3).
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<Vector2I> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split(',');
			for(int i = 0; i < currentString.Length; i++)
			{
				if(!string.IsNullOrEmpty(currentString[i]))
				{
					string[] tempString = currentString[i].Split('|');
					if(tempString != null)
					{
						Vector2I entry = new Vector2I();
						if(!int.TryParse(tempString[0], out entry.x))
						{
							entry.x = 0;
						}
						if(tempString.Length > 1)
						{
							if(!int.TryParse(tempString[1], out entry.y))
							{
								entry.y = entry.x;
							}
						}
						else
						{
							entry.y = entry.x;
						}
						list.Add(entry);
					}
				}
			}
		}
	}

	/// <summary>
	/// Each missing or unparseable component becomes defaultVal: "7|8" gives (7, 8, defaultVal) and
	/// "x" gives all three as defaultVal.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<Vector3I> list, string key, int defaultVal = 0)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split(',');
			for(int i = 0; i < currentString.Length; i++)
			{
				if(!string.IsNullOrEmpty(currentString[i]))
				{
					string[] tempString = currentString[i].Split('|');
					if(tempString != null)
					{
						Vector3I entry = new Vector3I();
						int parsed;
						if(!int.TryParse(tempString[0], out parsed))
						{
							entry.x = defaultVal;
						}
						else
						{
							entry.x = parsed;
						}
						if(tempString.Length > 1)
						{
							if(!int.TryParse(tempString[1], out parsed))
							{
								entry.y = defaultVal;
							}
							else
							{
								entry.y = parsed;
							}

							if(tempString.Length > 2)
							{
								if(!int.TryParse(tempString[2], out parsed))
								{
									entry.z = defaultVal;
								}
								else
								{
									entry.z = parsed;
								}
							}
							else
							{
								entry.z = defaultVal;
							}
						}
						else
						{
							entry.y = defaultVal;
							entry.z = defaultVal;
						}
						list.Add(entry);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same "x|y" rules as the keyed Vector2I Fill, but works on entries that were split already,
	/// as Load does for each rarity group.
	/// </summary>
	private void Fill(ref List<Vector2I> list, string[] info)
	{
		for(int i = 0; i < info.Length; i++)
		{
			if(!string.IsNullOrEmpty(info[i]))
			{
				string[] tempString = info[i].Split('|');
				if(tempString != null)
				{
					Vector2I entry = new Vector2I();
					if(!int.TryParse(tempString[0], out entry.x))
					{
						entry.x = 0;
					}
					if(tempString.Length > 1)
					{
						if(!int.TryParse(tempString[1], out entry.y))
						{
							entry.y = entry.x;
						}
					}
					else
					{
						entry.y = entry.x;
					}

					list.Add(entry);
				}
			}
		}
	}

	/// <summary>
	/// Parses with the invariant culture, so "1.5" reads the same on any device locale; since
	/// commas separate entries, decimal commas cannot be used.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<float> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split(',');
			for(int i = 0; i < currentString.Length; i++)
			{
				float currentFloat = 0;
				if(!string.IsNullOrEmpty(currentString[i]) && float.TryParse(currentString[i], NumberStyles.Float, CultureInfo.InvariantCulture, out currentFloat))
				{
					list.Add(currentFloat);
				}
			}
		}
	}
	/// <summary>
	/// Each valid value overwrites target, so the last one wins: "1.5,x,2" sets 2. With no valid
	/// value, target keeps its old value.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref float target, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] currentString = values[key].Split(',');
			for(int i = 0; i < currentString.Length; i++)
			{
				float currentFloat = 0;
				if(!string.IsNullOrEmpty(currentString[i]) && float.TryParse(currentString[i], NumberStyles.Float, CultureInfo.InvariantCulture, out currentFloat))
				{
					target = currentFloat;
				}
			}
		}
	}
	/// <summary>
	/// Each comma entry is up to three '|' parts for x, y and z. Unparseable parts stay 0 and extra
	/// parts are ignored. An empty result, including a missing key, is only logged.
	/// </summary>
	private void Fill(Dictionary<string, string> values, ref List<Vector3F> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] heroString = values[key].Split(',');
			for(int i = 0; i < heroString.Length; ++i)
			{
				if(!string.IsNullOrEmpty(heroString[i]))
				{
					string[] currentHeroString = heroString[i].Split('|');
					Vector3F currentValue = new Vector3F();
					for(int j = 0; j < currentHeroString.Length; j++)
					{
						if(j == 0)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.x = val;
							}
						}
						else if(j == 1)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.y = val;
							}
						}
						else if(j == 2)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.z = val;
							}
						
						}
					}
					list.Add(currentValue);
				}
			}
		}
		if(list.Count == 0)
		{
			Debug.LogError("Unable to find id for hero " + key);
		}
	}
	/// <summary>
	/// Same rules as the Vector3F Fill with a fourth part for w; boostAmount relies on x and w.
	/// </summary>
	private void Fill(Dictionary<string, string> values, ref List<Vector4F> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] heroString = values[key].Split(',');
			for(int i = 0; i < heroString.Length; ++i)
			{
				if(!string.IsNullOrEmpty(heroString[i]))
				{
					string[] currentHeroString = heroString[i].Split('|');
					Vector4F currentValue = new Vector4F();
					for(int j = 0; j < currentHeroString.Length; j++)
					{
						if(j == 0)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.x = val;
							}
						}
						else if(j == 1)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.y = val;
							}
						}
						else if(j == 2)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.z = val;
							}

						}
						else if(j == 3)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.w = val;
							}
						}
					}
					list.Add(currentValue);
				}
			}
		}
		if(list.Count == 0)
		{
			Debug.LogError("Unable to find id for hero " + key);
		}
	}

	/// <summary>
	/// Same rules with two parts. It logs when the list ends up empty.
	/// </summary>
	private void Fill(Dictionary<string,string> values, ref List<Vector2F> list, string key)
	{
		if(values.ContainsKey(key))
		{
			string[] heroString = values[key].Split(',');
			for(int i = 0; i < heroString.Length; ++i)
			{
				if(!string.IsNullOrEmpty(heroString[i]))
				{
					string[] currentHeroString = heroString[i].Split('|');
					Vector2F currentValue = new Vector2F();
					for(int j = 0; j < currentHeroString.Length; j++)
					{
						if(j == 0)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.x = val;
							}
						}
						else if(j == 1)
						{
							float val = 0;
							if(float.TryParse(currentHeroString[j], NumberStyles.Float, CultureInfo.InvariantCulture, out val))
							{
								currentValue.y = val;
							}
						}
	
					}
					list.Add(currentValue);
				}
			}
		}
		if(list.Count == 0)
		{
			Debug.LogError("Unable to find id for " + key);
		}
	}
}
