/*
 * Holds the player's profile as lazily loaded properties over PlayFabHandler's per-user key/value
 * data. Each getter reads its key once and parses it into a private cache field, where a sentinel
 * (-1, null, DateTime.MinValue or year 0) means "not loaded yet"; each setter updates the cache
 * and writes the string form straight back. Owned heroes, equipment and chest slots are stored as
 * comma-separated strings and rebuilt from GameData templates by id. The three chest lists are
 * parallel and must stay index-aligned. The static helpers work on
 * GameData.GetInstance().playerData, not on whatever instance they are called from. The selected
 * hero is kept as an index into GameData's allHeroes but persisted as that hero's Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using FenleLio.Management;
using FenleLio.Singletons;
using FenleLio.Loading;

[System.Serializable]
public class PlayerData
{
  /// <summary>
  /// Runtime-only inventory; SetOwnedItems and AddItem fill it, and PlayFabHandler.SaveInventory is
  /// called after each change here.
  /// </summary>
  [System.NonSerialized]
  public List<ItemTemplate> ownedItems = new List<ItemTemplate>();
  [System.NonSerialized]
  private string _playerName = null;
  /// <summary>
  /// The name is stored locally in PlayerPrefs rather than in server data; an empty name counts as
  /// unloaded, so it is re-read on every access until a non-empty value is set.
  /// </summary>
  public string playerName { get { if (string.IsNullOrEmpty(_playerName)) { _playerName = PlayerPrefs.GetString("PlayerName", string.Empty); } return _playerName; } set { _playerName = value; PlayerPrefs.SetString("PlayerName", _playerName); } }

  /// <summary>
  /// -1 marks "not read yet"; a real value of -1 would make every read hit PlayFabHandler again.
  /// </summary>
  int _trophies = -1;
  /// <summary>
  /// A missing or non-numeric stored value falls back to 1500 and is cached without being written
  /// back; only the setter persists.
  /// </summary>
  public int trophies { get { if(_trophies != -1) return _trophies; string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.THROPIES); if(string.IsNullOrEmpty(result)) { _trophies = 1500; return _trophies; } if (int.TryParse(result, out _trophies) == false) { _trophies = 1500; } return _trophies; } set { _trophies = value; PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.THROPIES, value.ToString()); } }

  /// <summary>
  /// Same caching scheme as trophies, but the fallback for a missing or invalid value is 0.
  /// </summary>
  int _exp = -1;
  public int exp { get { if (_exp != -1) return _exp; string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.XP); if (string.IsNullOrEmpty(result)) { _exp = 0; return _exp; } if (int.TryParse(result, out _exp) == false) { _exp = 0; } return _exp; } set { _exp = value; PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.XP, value.ToString()); } }

  /// <summary>
  /// Latched to the first level computed by the level getter and never updated there afterwards.
  /// </summary>
  [NonSerialized]
  public int lastLevel = -1;
  /// <summary>
  /// Level is the number of cumulative thresholds the current exp has reached. For thresholds [100,
  /// 300, 600] and exp 350, it passes 100 and 300, stops at 600 and returns 2. For exp 700 it
  /// reaches 3, hits the end of the list and returns 3.
  /// </summary>
  public int level
  {
    get
    {
      // Balancing may not be loaded yet; -1 tells callers the level is unknown.
      if (PlayFabHandler.instance.balancing.cumulativeXpNeeded == null)
        return -1;
      if (PlayFabHandler.instance.balancing.cumulativeXpNeeded.Count <= 0)
        return -1;
      var currentExp = exp;
      int level = 0;
      while (currentExp >= PlayFabHandler.instance.balancing.cumulativeXpNeeded[level])
      {
        level++;
        // Stops at the list's end so exp above the last threshold caps at Count instead of
        // indexing past it.
        if (PlayFabHandler.instance.balancing.cumulativeXpNeeded.Count <= level)
          break;
      }
      if (lastLevel < 0)
        lastLevel = level;

      return level;
    }
  }



  int _softCurrency = -1;
  /// <summary>
  /// Soft and hard currency use the same cache-then-parse scheme as exp, each with a fallback of 0.
  /// </summary>
  public int softCurrency { get { if (_softCurrency != -1) return _softCurrency; string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.GOLD); if (string.IsNullOrEmpty(result)) { _softCurrency = 0; return _softCurrency; } if (int.TryParse(result, out _softCurrency) == false) { _softCurrency = 0; } return _softCurrency; } set { _softCurrency = value; PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.GOLD, value.ToString()); } }

  int _hardCurrency = -1;
  public int hardCurrency { get { if (_hardCurrency != -1) return _hardCurrency; string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.GEMS); if (string.IsNullOrEmpty(result)) { _hardCurrency = 0; return _hardCurrency; } if (int.TryParse(result, out _hardCurrency) == false) { _hardCurrency = 0; } return _hardCurrency; } set { _hardCurrency = value; PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.GEMS, value.ToString()); } }

  DateTime _freeChest = DateTime.MinValue;
  /// <summary>
  /// Stored as DateTime.ToBinary. If nothing parses, the cache stays MinValue, so the next read
  /// asks PlayFabHandler again.
  /// </summary>
  public DateTime freeChest { get { if (_freeChest != DateTime.MinValue) return _freeChest; string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.FREE_CHEST); long longTime = 0; if (long.TryParse(result, out longTime)) { _freeChest = DateTime.FromBinary(longTime); } return _freeChest; } set { _freeChest = value; PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.FREE_CHEST, value.ToBinary().ToString()); } }


  int _hasLikedFB = -1;
  public bool hasLikedFB
  {
    get
    {
      // Cached as 1/0 so that -1 can still mean "not read yet".
      if (_hasLikedFB != -1)
        return _hasLikedFB == 1 ? true : false;
      string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.HAS_LIKED_FACEBOOK);
      if (int.TryParse(result, out _hasLikedFB) == false)
      {
        return true;
      }
      return _hasLikedFB == 1 ? true : false;
    }
    set
    {
      _hasLikedFB = value ? 1 : 0;
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.HAS_LIKED_FACEBOOK, _hasLikedFB.ToString());
    }
  }



  /// <summary>
  /// Holds an index into GameData's allHeroes; on the server it is stored as the hero's Id so that
  /// reordering allHeroes does not change the selection.
  /// </summary>
  int _selectedHero = -1;
  public int selectedHero
  {
    get
    {
      if (_selectedHero != -1)
        return _selectedHero;
      string result = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.SELECTED_HERO);
      // SetSelected assigns through the setter below, so the first read also writes the resolved
      // Id back. An Id that matches no hero leaves the index at -1.
      this.SetSelected(result);
      return _selectedHero;
    }
    set
    {
      // The index is stored first because GetSelectedHero reads it to find the Id. If the index is
      // not owned, GetSelectedHero sets it again to the first bought hero, and that nested call
      // resolves directly.
      _selectedHero = value;
      var selectedString = string.Empty;
      var heroType = GetSelectedHero();
      if (heroType != null)
        selectedString = heroType.Id;
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.SELECTED_HERO, selectedString.ToString());
    }
  }

  /// <summary>
  /// Comma-separated ChestType numbers giving the queued order of reward chests, consumed from the
  /// front by RemoveNextChest.
  /// </summary>
  public string chestListString;
  public int SuggestedLevel;
  /// <summary>
  /// Returns the first queued chest type without removing it. When the queue string is empty, it is
  /// loaded from CHEST_REWARD_ORDER first.
  /// </summary>
  public ChestController.ChestType GetNextChest()
  {
    if (String.IsNullOrEmpty(chestListString) == false)
    {
      // Uses the string-helper extension to take the leading comma-separated entry and convert it
      // to a ChestType.
      return (ChestController.ChestType)chestListString.RemoveAfterFirst(',', true).ToInt();
    }

    chestListString = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.CHEST_REWARD_ORDER);
    if (string.IsNullOrEmpty(chestListString))
    {
      Debug.LogError("Unable to find datat for Chest reward order");
      return ChestController.ChestType.None;
    }
    var list = chestListString.Split(',');
    if (list.Length == 0 || list[0] == string.Empty)
    {
      return ChestController.ChestType.None;
    }
    return (ChestController.ChestType)list[0].ToInt();
  }
  /// <summary>
  /// Drops the head of the reward queue, regenerates a full queue when it runs out, and persists
  /// the result.
  /// </summary>
  public void RemoveNextChest()
  {
    // Called only to make sure chestListString is loaded from server data before it is trimmed.
    GetNextChest();
    if (string.IsNullOrEmpty(chestListString) == false && chestListString.Contains(","))
    {
      chestListString = chestListString.RemoveBeforeFirst(',', true);
    }
    else
    {
      // A single remaining entry, or no entries, leaves the queue empty, which triggers the
      // rebuild below.
      chestListString = string.Empty;
    }
    if (string.IsNullOrEmpty(chestListString))
    {
      // One drop chance per chest type index, with Legendary forced to 0 so it never appears in
      // the generated queue.
      var chestPercents = new List<float>();
      for (int index = 0; index < (int)ChestController.ChestType.TOTAL; index++)
      {
        if (index == (int)ChestController.ChestType.Legendary)
        {
          chestPercents.Add(0);
        }
        else
        {
          chestPercents.Add(PlayFabHandler.instance.balancing.combinedChestDropInfo.GetChestDropChance((ChestController.ChestType)index));
        }
      }
      // Scales all chances by 10 until none lies strictly between 0 and 1, turning fractions into
      // whole counts. For chances [0.05, 0.95], one pass gives [0.5, 9.5] and a second gives [5,
      // 95], where the loop stops.
      bool foundValue = false;
      do
      {
        foundValue = false;
        for (int index = 0; index < chestPercents.Count; index++)
        {
          if (chestPercents[index] > 0 && chestPercents[index] < 1)
          {
            foundValue = true;
          }
        }
        if (foundValue == true)
        {
          foundValue = false;
          for (int index = 0; index < chestPercents.Count; index++)
          {
            chestPercents[index] = chestPercents[index] * 10;
            if (chestPercents[index] > 0 && chestPercents[index] < 1)
            {
              foundValue = true;
            }
          }
        }
      } while (foundValue == true);
      var chestPercentsInt = new List<int>();
      for (int index = 0; index < chestPercents.Count; index++)
      {
        // The cast truncates, so any fraction left on values of 1 or more is dropped; for example,
        // 9.5 would become 9.
        chestPercentsInt.Add((int)chestPercents[index]);
      }
      // Legendary's 0 is taken out before the GCD helper runs and put back at the same index
      // afterwards, keeping list positions equal to ChestType values.
      chestPercentsInt.RemoveAt((int)ChestController.ChestType.Legendary);
      // Clamped to at least 1 so the division below cannot be by zero. In the example, [5, 95]
      // divides by 5 to give [1, 19] copies.
      var gcd = Mathf.Max(chestPercentsInt.GCD(), 1);
      chestPercentsInt.Insert((int)ChestController.ChestType.Legendary, 0);
      int total = 0;
      for (int index = 0; index < chestPercentsInt.Count; index++)
      {
        chestPercentsInt[index] = chestPercentsInt[index] / gcd;
        total += chestPercentsInt[index];
      }
      var chestList = new List<int>();
      for (int index = 0; index < chestPercentsInt.Count; index++)
      {
        // Adds each type index as many times as its reduced count. The first three entries are
        // appended in order; after that, each goes to a random position.
        for (int innerIndex = 0; innerIndex < chestPercentsInt[index]; innerIndex++)
        {
          if(chestList.Count < 3)
            chestList.Add(index);
          else
          chestList.Insert(UnityEngine.Random.Range(0, chestList.Count - 1), index); //More even randomizer
        }
      }

      // Joins the queue back into the comma-separated form that GetNextChest reads.
      for (int index = 0; index < chestList.Count; index++)
      {
        if (index != 0)
        {
          chestListString = chestListString + ",";
        }
        chestListString = chestListString + chestList[index].ToString();
      }
    }

    PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.CHEST_REWARD_ORDER, chestListString);
  }

  public List<byte> Save()
  {
    List<byte> info = new List<byte>();
    return info;
  }
  public void Load(byte[] info)
  {
  }

  /// <summary>
  /// Looks up each server item by id in GameData and copies its level and stack count onto it.
  /// Entries are matched by position, so the list is expected to be empty before the call.
  /// </summary>
  public void SetOwnedItems(List<PlayFabHandler.ItemBaseInfo> itemInfo)
  {
    for (int index = 0; index < itemInfo.Count; index++)
    {
      ownedItems.Add(GameData.GetInstance().GetItem(itemInfo[index].id));
      ownedItems[index].level = itemInfo[index].level;
      ownedItems[index].stackCount = itemInfo[index].stackCount;
    }
  }

  /// <summary>
  /// These three lists are parallel, one entry per chest slot, and every method below keeps them
  /// the same length.
  /// </summary>
  [System.NonSerialized]
  public List<int> chestLevels = new List<int>();
  [System.NonSerialized]
  public List<DateTime> chestCompleted = new List<DateTime>();
  [System.NonSerialized]
  public List<ChestController.ChestType> chestTypes = new List<ChestController.ChestType>();

  /// <summary>
  /// Parses CHESTS data as repeating triples: type, level, and completion time as
  /// DateTime.ToBinary. A slot written empty by MergeChests fails the type parse and becomes a None
  /// slot.
  /// </summary>
  public void LoadChests(string chestInfo)
  {
    chestLevels.Clear();
    chestCompleted.Clear();
    chestTypes.Clear();
    if (string.IsNullOrEmpty(chestInfo) == false)
    {
      var fields = chestInfo.Split(',');
      for (int index = 0; index < fields.Length; index += 3)
      {
        var chestType = -1;
        if (int.TryParse(fields[index], out chestType) == false)
          chestType = -1;
        if (chestType != -1)
        {
          int level = -1;
          long binaryTime = 0;
          if (int.TryParse(fields[index + 1], out level) == false)
            level = -1;
          // An unparsable time uses -1 in place of a binary timestamp.
          if (long.TryParse(fields[index + 2], out binaryTime) == false)
            binaryTime = -1;
          chestLevels.Add(level);
          chestCompleted.Add(DateTime.FromBinary(binaryTime));
          chestTypes.Add((ChestController.ChestType)chestType);
        }
        else
        {
          chestLevels.Add(-1);
          chestCompleted.Add(DateTime.MinValue);
          chestTypes.Add(ChestController.ChestType.None);
        }
      }
    }
    // Pads to three slots so callers can always index 0 to 2. Padding levels here are 0, whereas
    // CleanChest pads with -1.
    while (chestLevels.Count < 3)
    {
      chestLevels.Add(0);
    }
    while (chestCompleted.Count < 3)
    {
      chestCompleted.Add(DateTime.MinValue);
    }
    while (chestTypes.Count < 3)
    {
      chestTypes.Add(ChestController.ChestType.None);
    }
  }
  /// <summary>
  /// Writes three fields per slot, with None slots as two empty fields. For slot 0 of type 2, level
  /// 1 and time T, followed by two None slots, the result is "2,1,T,,,,,," (nine fields), which
  /// LoadChests reads back as three slots.
  /// </summary>
  public string MergeChests()
  {
    var info = string.Empty;
    for (int index = 0; index < this.chestTypes.Count; index++)
    {
      if (index != 0)
      {
        info += ",";
      }
      if (this.chestTypes[index] == ChestController.ChestType.None)
      {
        info += ",";
        info += ",";
      }
      else
      {
        info += ((int)this.chestTypes[index]).ToString();
        info = info + "," + chestLevels[index].ToString();
        info = info + "," + chestCompleted[index].ToBinary().ToString();
      }
    }
    return info;
  }
  /// <summary>
  /// Only the types are reset. Because MergeChests writes None slots as empty fields, the old
  /// levels and times are not persisted.
  /// </summary>
  public void ClearChests()
  {
    for (int index = 0; index < this.chestTypes.Count; index++)
    {
      chestTypes[index] = ChestController.ChestType.None;
    }
    SaveChests();
  }
  /// <summary>
  /// The optional callback is passed straight to PlayFabHandler.SetDataFor.
  /// </summary>
  public void SaveChests(System.Action<bool> callback = null)
  {
    PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.CHESTS, MergeChests(), callback);
  }

  [System.NonSerialized]
  List<HeroEquipment> _equipedItems = null;
  /// <summary>
  /// Loaded once from EQUIPMENT as groups of four fields: hero name, then up to three item ids. A
  /// group with an empty name is skipped, and an empty item field adds nothing for that slot.
  /// </summary>
  public List<HeroEquipment> equipedItems
  {
    get
    {
      if (_equipedItems == null)
      {
        _equipedItems = new List<HeroEquipment>();
        var mergedInfo = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.EQUIPMENT);
        if (string.IsNullOrEmpty(mergedInfo) == false)
        {
          var fields = mergedInfo.Split(',');
          for (int index = 0; index < fields.Length; index += 4)
          {
            if (string.IsNullOrEmpty(fields[index]) == false)
            {
              var equiped = new HeroEquipment();
              var heroName = fields[index];
              equiped.heroName = heroName;
              for (int armorIndex = 0; armorIndex < 3; armorIndex++)
              {
                if (string.IsNullOrEmpty(fields[index + 1 + armorIndex]) == false)
                {
                  equiped.equipedItems.Add(GameData.GetInstance().GetItem(fields[index + 1 + armorIndex]));
                }
              }
              _equipedItems.Add(equiped);
            }
          }
        }
      }
      return _equipedItems;
    }
  }

  /// <summary>
  /// Persists straight away, so the list and server data stay in step.
  /// </summary>
  public void AddEquipment(HeroEquipment equipment)
  {
    equipedItems.Add(equipment);
    SaveEquipment();
  }
  /// <summary>
  /// Writes each named entry as its name plus exactly three item fields, using empty fields for
  /// missing items. Items beyond the third are not saved.
  /// </summary>
  public void SaveEquipment()
  {
    var mergedInfo = string.Empty;
    for (int index = 0; index < this.equipedItems.Count; index++)
    {
      var item = this.equipedItems[index];
      if(string.IsNullOrEmpty(item.heroName)==false)
      {
        if (index != 0)
        {
          mergedInfo += ",";
        }
        mergedInfo += item.heroName;
        for (int innerindex = 0; innerindex < 3; innerindex++)
        {
          if (innerindex < item.equipedItems.Count)
          {
            mergedInfo = mergedInfo + "," + item.equipedItems[innerindex].Id;
          }
          else
          {
            mergedInfo = mergedInfo + ",";
          }
        }
      }
    }
    PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.EQUIPMENT, mergedInfo);
  }
  /// <summary>
  /// Clears the cached list and writes an empty string, which the getter reads back as no
  /// equipment.
  /// </summary>
  public void ClearEquipment()
  {
    var mergedInfo = string.Empty;
    this.equipedItems.Clear();
    PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.EQUIPMENT, mergedInfo);
  }

  /// <summary>
  /// Gets the selected hero on the main menu.
  /// Defaults to your first hero if it can't be determined.
  /// </summary>
  /// <returns></returns>
  public Hero GetSelectedHero()
  {
    // During the tutorial in the game scene, the hero comes from the first arena's unlock list: a
    // fixed Id if present, otherwise a random one. Ownership is not checked on this path.
    if (IsShowingTutorial && SingletonScene<SceneManagerBase>.Instance.sceneName == SceneName.InGameScene)
    {
      var heroes = GameData.GetInstance().allArenas[0].unlocksHeroes;
      var hero = heroes.Find((Hero candidate) => { return candidate.Id == "JackieChan"; });
      if (hero != null)
        return hero;
      return heroes.GetRandom();
    }
    
    if (boughtHeroes.Count == 0)
    {
      Debug.LogError("No heroes are owned");
      return null;
    }
    // An unreadable selection (-1) or a stale index is reset to 0 through the setter, which also
    // persists it.
    if (selectedHero.IsInBound(0, GameData.GetInstance().allHeroes.Count - 1) == false) // Check bounds
    {
      selectedHero = 0;
    }
    for (int heroIndex = 0; heroIndex < boughtHeroes.Count; heroIndex++)
    {
      if (boughtHeroes[heroIndex].Id == GameData.GetInstance().allHeroes[selectedHero].Id)
      {
        return boughtHeroes[heroIndex];
      }
    }
    // Falls back to the first bought hero and moves the selection to that hero's allHeroes index,
    // so later reads resolve directly.
    for (int heroIndex = 0; heroIndex < GameData.GetInstance().allHeroes.Count; heroIndex++)
    {
      if(GameData.GetInstance().allHeroes[heroIndex].Id == boughtHeroes[0].Id)
      {
        this.selectedHero = heroIndex;
        return boughtHeroes[0];
      }
    }
    Debug.LogError("Selected hero has not been bought");
    return null;
  }
  /// <summary>
  /// Finds the equipment entry whose heroName equals the selected hero's Id. It returns null when
  /// nothing is equipped or no entry matches.
  /// </summary>
  public HeroEquipment GetSelectedHeroEquipment()
  {
    if (equipedItems.Count == 0)
    {
      return null;
    }
    
    for (int heroIndex = 0; heroIndex < equipedItems.Count; heroIndex++)
    {
      if (equipedItems[heroIndex].heroName == GameData.GetInstance().allHeroes[selectedHero].Id
        && equipedItems.Count > heroIndex)
      {
        return equipedItems[heroIndex];
      }
    }
    Debug.LogError("Selected hero has not been bought");
    return null;
  }

  /// <summary>
  /// Matches by reference to a GameData hero instance. If nothing matches, the selection is left
  /// unchanged.
  /// </summary>
  public void SetSelected(Hero template)
  {
    for (int index = 0; index < GameData.GetInstance().allHeroes.Count; index++)
    {
      if (GameData.GetInstance().allHeroes[index] == template)
      {
        selectedHero = index;
        break;
      }
    }
  }

  /// <summary>
  /// Matches by Id. This is how the persisted Id is mapped back to an index.
  /// </summary>
  public void SetSelected(string templateId)
  {
    for (int index = 0; index < GameData.GetInstance().allHeroes.Count; index++)
    {
      if (GameData.GetInstance().allHeroes[index].Id == templateId)
      {
        selectedHero = index;
        break;
      }
    }
  }

  public void ClearItems()
  {
    ownedItems.Clear();
    PlayFabHandler.instance.SaveInventory();
  }

  /// <summary>
  /// Merges into every owned entry with the same Id. Otherwise it adds a copy made with
  /// Instantiate, so the template passed in is not changed by later stack or level edits.
  /// </summary>
  public void AddItem(ItemTemplate originalTemplate, int amount)
  {
    bool added = false;
    for (int index = 0; index < ownedItems.Count; index++)
    {
      if (ownedItems[index].Id == originalTemplate.Id)
      {
        ownedItems[index].stackCount += amount;
        added = true;
      }
    }

    if (added == false)
    {
      ownedItems.Add(GameObject.Instantiate(originalTemplate));
      ownedItems[ownedItems.Count - 1].stackCount = amount;
    }
    PlayFabHandler.instance.SaveInventory();
  }
  
  /// <summary>
  /// Changes only the first matching item. The inventory is saved even when no item matched.
  /// </summary>
  public void LevelUpItem(ItemTemplate originalTemplate, int stackCost)
  {
    for (int index = 0; index < ownedItems.Count; index++)
    {
      if (ownedItems[index].Id == originalTemplate.Id)
      {
        ownedItems[index].stackCount -= stackCost;
        ownedItems[index].level++;
        break;
      }
    }
    PlayFabHandler.instance.SaveInventory();
  }

  /// <summary>
  /// Here id is a position in the shared instance's ownedItems, not an item Id.
  /// </summary>
  public static ItemTemplate GetItem(int id)
  {
    return GameData.GetInstance().playerData.ownedItems[id];
  }



  /// <summary>
  /// A null template counts as not owned.
  /// </summary>
  public bool OwnsItem(ItemTemplate template)
  {
    if (template != null)
    {
      for (int index = 0; index < ownedItems.Count; index++)
      {
        if (ownedItems[index].Id == template.Id)
        {
          return true;
        }
      }
    }
    return false;
  }


  /// <summary>
  /// AD_BOOST holds "value,binaryTime", and both properties below always rewrite both halves
  /// together. Once the boost time has passed, which includes having no stored time (MinValue), the
  /// value reads as 0.
  /// </summary>
  public int currentAdBoost
  {
    get
    {
      if (currentAdBoostTime < DateTime.Now)
      {
        // Writes 0 back only when the cached value was non-zero, so an expired boost is persisted
        // once rather than on every read.
        if (lastAdBost != 0)
          this.currentAdBoost = 0;
        lastAdBost = 0;
        return lastAdBost;
      }
      if (lastAdBost != -1)
        return lastAdBost;
      string adBoost = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.AD_BOOST);
      // No stored data but an unexpired time gives -1 without caching it.
      if (string.IsNullOrEmpty(adBoost))
        return -1;
      var split = adBoost.Split(',');
      if (int.TryParse(split[0], out lastAdBost))
      {
        return lastAdBost;
      }
      return lastAdBost;
    }
    set
    {
      lastAdBost = value;
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.AD_BOOST, value.ToString() + "," + currentAdBoostTime.ToBinary().ToString());
    }
  }
  int lastAdBost = -1;
  System.DateTime lastAdBoostTime = DateTime.MinValue;
  public System.DateTime currentAdBoostTime
  {
    get
    {
      if (lastAdBoostTime != DateTime.MinValue)
        return lastAdBoostTime;
      string adBoost = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.AD_BOOST);
      if (string.IsNullOrEmpty(adBoost))
        return System.DateTime.MinValue;
      var split = adBoost.Split(',');
      long longTime = 0;
      if (split.Length > 1 && long.TryParse(split[1], out longTime))
      {
        lastAdBoostTime = DateTime.FromBinary(longTime);
        return lastAdBoostTime;
      }

      return System.DateTime.MinValue;
    }
    // The new time is cached before currentAdBoost is read for the value half. An unexpired new
    // time is therefore already in place when that getter checks for expiry.
    set
    {
      lastAdBoostTime = value;
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.AD_BOOST, this.currentAdBoost.ToString() + "," + value.ToBinary().ToString());
    }
  }

  /// <summary>
  /// A year of 0 means the server data has not been applied yet. FromJsonOverwrite fills this same
  /// object rather than replacing it.
  /// </summary>
  BackendBalancing.DailyFight fightInfo = new BackendBalancing.DailyFight();
  public BackendBalancing.DailyFight currentfightInfo
  {
    get
    {
      if (fightInfo.year != 0)
        return fightInfo;
      JsonUtility.FromJsonOverwrite(PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.DAILY_FIGHTS), fightInfo);
      return fightInfo;
    }
    set
    {
      fightInfo = value;
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.DAILY_FIGHTS, JsonUtility.ToJson(fightInfo));
    }
  }

  /// <summary>
  /// Not cached: every read parses the stored JSON again and returns a new object, so changes must
  /// be written back through the setter.
  /// </summary>
  public BackendBalancing.DailyChallenge dailyChallenge
  {
    get
    {
      var json = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.DAILY_CHALLENGE);
      if (string.IsNullOrEmpty(json))
        return default(BackendBalancing.DailyChallenge);
      return JsonUtility.FromJson<BackendBalancing.DailyChallenge>(json);
    }
    set
    {
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.DAILY_CHALLENGE, JsonUtility.ToJson(value));
    }
  }


  int _isShowingTutorial = -1;
  public bool IsShowingTutorial
  {
    get
    {
      if (_isShowingTutorial != -1)
        return _isShowingTutorial == 1;
      // Read once: the tutorial runs only for an account that has neither completed it nor owns a
      // hero, so the starting hero chosen in it does not end it, but a restart after that does.
      bool completed = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.LAST_TUTORIAL) == "Completed";
      _isShowingTutorial = completed || boughtHeroes.Count > 0 ? 0 : 1;
      return _isShowingTutorial == 1;
    }
    set
    {
      // Only the in-memory flag changes. Persisting completion is left to LAST_TUTORIAL, which the
      // getter reads.
      _isShowingTutorial = value ? 1 : 0;
    }
  }

  /// <summary>
  /// Adds the hero once and, if it is the first one owned, selects it. It then rewrites
  /// OWNED_HEROES as a comma-separated Id list.
  /// </summary>
  public void AddHero(Hero hero)
  {
    // Forces the lazy load so the new hero joins the stored list rather than replacing it.
    if (_boughtHeroes == null)
      _boughtHeroes = this.boughtHeroes;
    this._boughtHeroes.AddAbsent(hero);
    if(this._boughtHeroes.Count == 1)
    {
      for (int index = 0; index < GameData.GetInstance().allHeroes.Count; index++)
      {
        if (hero.Id == GameData.GetInstance().allHeroes[index].Id)
        {
          selectedHero = index;
          break;
        }
      }
    }
    var mergedHeroes = string.Empty;
    for (int index = 0; index < this._boughtHeroes.Count; index++)
    {
      if (index != 0)
      {
        mergedHeroes += ",";
      }
      mergedHeroes += this._boughtHeroes[index].Id;
    }
    // With a fake connection the hero is kept in memory only.
    if (!PlayFabHandler.instance.isFakeConnected)
    {
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.OWNED_HEROES, mergedHeroes, null);
    }
  }
  #region
  /// <summary>
  /// Clears owned heroes and their progression data. The selected hero index is left as it is.
  /// </summary>
  public void ClearHeroes()
  {
    if (this._boughtHeroes != null)
    {
      this._boughtHeroes.Clear();
    }
    if (!PlayFabHandler.instance.isFakeConnected)
    {
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.OWNED_HEROES, string.Empty, null);
    }
    if (!PlayFabHandler.instance.isFakeConnected)
    {
      PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.HERO_PROGRESSION, string.Empty, null);
    }
  }
  #endregion
  #region
  [System.NonSerialized]
  List<Hero> _boughtHeroes = null;
  /// <summary>
  /// Loaded once from OWNED_HEROES, mapping each non-empty Id to a GameData hero.
  /// </summary>
  public List<Hero> boughtHeroes
  {
    get
    {
      if (_boughtHeroes == null)
      {
        _boughtHeroes = new List<Hero>();
        var heroes = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.OWNED_HEROES);
        if (string.IsNullOrEmpty(heroes) == false)
        {
          var allInfo = heroes.Split(',');
          for (int index = 0; index < allInfo.Length; index++)
          {
            if (string.IsNullOrEmpty(allInfo[index]) == false)
              _boughtHeroes.Add(GameData.GetInstance().GetHero(allInfo[index]));
          }
        }
      }
      return _boughtHeroes;
    }
    set {
      Debug.LogError("Testing");
    }
  }
  #endregion
  
  #region
  /// <summary>
  /// Delegates to balancing data, keyed by the hero's Id.
  /// </summary>
  public int GetHighestClaimedStar(Hero hero)
  {
    return PlayFabHandler.instance.balancing.GetHighestClaimedStar(hero.Id);
  }
  #endregion

  #region
  /// <summary>
  /// Checks the shared player's owned items, not the instance it is called on.
  /// </summary>
  public static bool IfOwnsItemType(ItemTemplate.ItemType type)
  {
    for (int index = 0; index < GameData.GetInstance().playerData.ownedItems.Count; index++)
    {
      if (GameData.GetInstance().playerData.ownedItems[index].type == type)
      {
        return true;
      }
    }
    return false;
  }
  #endregion


  /// <summary>
  /// Always returns three slots, with null where no chest prefab matches the slot's type. Matches
  /// are new instances of the GameData chest prefabs.
  /// </summary>
  public List<ChestController> CreateChests()
  {
    var finalList = new List<ChestController>();
    while (finalList.Count < 3)
    {
      finalList.Add(null);
    }
    for (int index = 0; index < chestTypes.Count; index++)
    {
      for (int chestIndex = 0; chestIndex < GameData.GetInstance().allChests.Count; chestIndex++)
      {
        if (chestTypes[index] == GameData.GetInstance().allChests[chestIndex].chestType)
        {
          finalList[index] = GameObject.Instantiate(GameData.GetInstance().allChests[chestIndex].gameObject).GetComponent<ChestController>();
        }
      }
    }
    return finalList;
  }


  /// <summary>
  /// In chestCompleted, MinValue means no timer and MaxValue means marked ready; any other value is
  /// the unlock time. A chest can open when it is marked, or when its unlock time has passed.
  /// </summary>
  public static bool CanOpenChest(int id)
  {
    if (id.IsInBound(0, GameData.GetInstance().playerData.chestCompleted.Count - 1) == false)
      return false;
    return (GameData.GetInstance().playerData.chestCompleted[id] == DateTime.MaxValue) ||
      ((GameData.GetInstance().playerData.chestCompleted[id] <= DateTime.Now) &&
      (GameData.GetInstance().playerData.chestCompleted[id] != DateTime.MinValue));
  }

  /// <summary>
  /// The change is in memory only; SaveChests must run to persist it.
  /// </summary>
  public static void MarkChestReady(int id)
  {
    if (id.IsInBound(0, GameData.GetInstance().playerData.chestCompleted.Count - 1) == false)
      return;
    GameData.GetInstance().playerData.chestCompleted[id] = DateTime.MaxValue;
  }

  public static bool IsChestMarked(int id)
  {
    if (id.IsInBound(0, GameData.GetInstance().playerData.chestCompleted.Count - 1) == false)
      return false;
    return GameData.GetInstance().playerData.chestCompleted[id] == DateTime.MaxValue;
  }

  /// <summary>
  /// True while any slot holds a real unlock time, including one that has already passed.
  /// </summary>
  public static bool IsOpeningChest()
  {
    for (int index = 0; index < GameData.GetInstance().playerData.chestCompleted.Count; index++)
    {
      if (GameData.GetInstance().playerData.chestCompleted[index] != DateTime.MinValue &&
        GameData.GetInstance().playerData.chestCompleted[index] != DateTime.MaxValue)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Empties one slot in all three parallel lists; like MarkChestReady, this is not saved here.
  /// </summary>
  public static void ResetChest(int id)
  {
    if (id.IsInBound(0, GameData.GetInstance().playerData.chestCompleted.Count - 1) == false)
      return;
    GameData.GetInstance().playerData.chestCompleted[id] = DateTime.MinValue;
    GameData.GetInstance().playerData.chestLevels[id] = -1;
    GameData.GetInstance().playerData.chestTypes[id] = ChestController.ChestType.None;
  }
  /// <summary>
  /// Normalizes the lists first, so the returned index is always within 0 to 2, or -1 when every
  /// slot is occupied.
  /// </summary>
  public static int GetFreeChestSlot()
  {
    CleanChest();
    for (int index = 0; index < GameData.GetInstance().playerData.chestCompleted.Count; index++)
    {
      if (GameData.GetInstance().playerData.chestTypes[index] == ChestController.ChestType.None)
      {
        return index;
      }
    }
    return -1;
  }
  /// <summary>
  /// Forces all three chest lists to exactly three entries, padding with empty-slot values and
  /// trimming from the end.
  /// </summary>
  public static void CleanChest()
  {
    while (GameData.GetInstance().playerData.chestLevels.Count < 3)
    {
      GameData.GetInstance().playerData.chestLevels.Add(-1);
    }
    while (GameData.GetInstance().playerData.chestCompleted.Count < 3)
    {
      GameData.GetInstance().playerData.chestCompleted.Add(DateTime.MinValue);
    }
    while (GameData.GetInstance().playerData.chestTypes.Count < 3)
    {
      GameData.GetInstance().playerData.chestTypes.Add(ChestController.ChestType.None);
    }
    while (GameData.GetInstance().playerData.chestLevels.Count > 3)
    {
      GameData.GetInstance().playerData.chestLevels.RemoveLast();
    }
    while (GameData.GetInstance().playerData.chestCompleted.Count > 3)
    {
      GameData.GetInstance().playerData.chestCompleted.RemoveLast();
    }
    while (GameData.GetInstance().playerData.chestTypes.Count > 3)
    {
      GameData.GetInstance().playerData.chestTypes.RemoveLast();
    }
  }
}
