using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using System.Text;
using System;

#region GAME DATA

public class GameData : MonoBehaviour {
    private static GameData ourInstance;

    [NonSerialized]
    public PlayerData playerData = new PlayerData();

    public List<ItemTemplate> allItems = new List<ItemTemplate>();
    public List<Hero> allHeroes = new List<Hero>();
    [NonSerialized]
    public string[] otherPlayerDataString;

    public List<ArenaInfo> allArenas = new List<ArenaInfo>();

    public List<ChestController> allChests = new List<ChestController>();

    public List<DropRateInfo> dropRates = new List<DropRateInfo>();
    public List<ItemUpgrade> itemUpgrades = new List<ItemUpgrade>();
    public PlayerBalancing playerLevelInfo;
    public List<FrameSprites> frame = new List<FrameSprites>();
    public List<FrameSprites> frameOverlay = new List<FrameSprites>();

    public DateTime startMatchTime;

    public string LiveVersion = string.Empty;
    public float chanceToGetHero = 0.0033333334f;
    public bool Singelplayer = true;
    public static string CURRENT_VERSION = "1.301";
    
    [System.Serializable]
    public class ItemUpgrade
    {
        public int upgradeCost = 0;
        public int stackSize = 0;


    }

    [System.Serializable]
    public class FrameSprites
    {
        public List<Sprite> frameIcons = new List<Sprite>();
    }

    [System.Serializable]
    public class ArenaInfo
    {
        public Arena arena;
        public int unlockedAtTrophie = 1500;
        public List<Hero> unlocksHeroes = new List<Hero>();

    }

    public static GameData GetInstance()
    {
        if (ourInstance == null)
        {
            ourInstance = ((GameObject)GameObject.Instantiate(Resources.Load("GameData"))).GetComponent<GameData>();
            ourInstance.Init();
            DontDestroyOnLoad(ourInstance.gameObject);
        }
        return ourInstance;

    }

    private void Start()
    {
        if(ourInstance != null && ourInstance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            ourInstance = this;
        }
    }

    void Init()
    {
        for (int i = 0; i < this.allHeroes.Count; i++)
        {
            if (allHeroes[i] == null)
            {
                allHeroes.RemoveAt(i);
                i--;
            }
        }
    }

    public static ChestController GetChest(ChestController.ChestType lookFor)
    {

        
        for (int i = 0; i < ourInstance.allChests.Count; i++)
        {
            if (ourInstance.allChests[i].chestType == lookFor)
            {
                return ourInstance.allChests[i];
            }
        }

        return null;
    }

    public ItemTemplate GetItem(string id)
    {
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].Id == id)
            {
                return allItems[i];
            }
        }
        Debug.LogWarning("Unable to find item with id " + id);
        return null;
    }

    public ItemTemplate GetItem(int id) {
        if(id  < 0 || id >= allItems.Count) {
            Debug.LogError("Item id out of bounds");
            return null;
        }
        return allItems[id];
    }

    public ItemTemplate GetRandomItem()
    {
        return allItems.GetRandom();
    }

    public int GetUpgradableItemsCount()
    {
        int itemsCount = 0;
        foreach(ItemTemplate item in allItems)
        {
            if (item.CanBeUpgraded())
            {
                itemsCount++;
            }
        }
        return itemsCount;
    }

    public bool CanPurchaseHero()
    {
        int cash = playerData.softCurrency;
        foreach (Hero h in this.allHeroes)
        {
            
            bool isUnlocked = false;
            foreach(Hero heroUnlocked in GetUnlockedHeroes())
            {
                if(heroUnlocked.Id == h.Id)
                {
                    isUnlocked = true;
                    break;
                }  
            }

            bool canAfford = cash >= PlayFabHandler.instance.balancing.genericInfo.GetPurchaseCost(h.Id);

            if (!this.IsHeroBought(h) && isUnlocked && canAfford)
            {
                return true;
            }
        }

        return false;
    }

    public Hero GetHero(string id)
    {
        for (int i = 0; i < allHeroes.Count; i++)
        {
            if (allHeroes[i].Id == id)
            {
                return allHeroes[i];
            }
        }
        Debug.LogWarning("Unable to find item with id " + id);
        return null;
    }

    public Hero GetHero(int id)
    {
        if(id < 0 || id >= allHeroes.Count)
        {
            Debug.LogError("Out of bounds getting hero");
            return null;
        }

        return this.allHeroes[id];
    }

    public Hero GetRandomHero()
    {
        return this.allHeroes.GetRandom();
    }

    public Hero GetRandomExceptFor(Hero otherHero)
    {
        Hero selected = null;

        do
        {
            selected = this.GetRandomHero();
        }
        while (selected == otherHero);

        return selected;
    }

    public int GetHeroCount()
    {
        return this.allHeroes.Count;
    }

    public int GetItemCount()
    {
        return this.allItems.Count;
    }

    public int GetXpFromArena(bool won)
    {
        int arenaLevel = this.GetHighestUnlockedArenaLevel();
        if (PlayFabHandler.instance.balancing.arenaXp.Count == 0) {
            return 5;
        }

        if (arenaLevel >= PlayFabHandler.instance.balancing.arenaXp.Count) {
            return won ? PlayFabHandler.instance.balancing.arenaXp[PlayFabHandler.instance.balancing.arenaXp.Count -1].x : PlayFabHandler.instance.balancing.arenaXp[PlayFabHandler.instance.balancing.arenaXp.Count -1].y;
        }
        if (arenaLevel < 0) {
            return won ? PlayFabHandler.instance.balancing.arenaXp[0].x : PlayFabHandler.instance.balancing.arenaXp[0].y;
        }
        return won ? PlayFabHandler.instance.balancing.arenaXp[arenaLevel].x : PlayFabHandler.instance.balancing.arenaXp[arenaLevel].y;
    }

    public int GetLevelUpXp(int itemLevel, ItemTemplate.ItemDropRate itemRarity) {
        if (PlayFabHandler.instance.balancing.itemUpgradeXpReward.Count > 0) {
            var clamped = PlayFabHandler.instance.balancing.itemUpgradeXpReward.GetClosestToId(itemLevel);
            if (itemRarity == ItemTemplate.ItemDropRate.Common) {
                return clamped.x;
            } else if (itemRarity == ItemTemplate.ItemDropRate.Rare) {
                return clamped.y;    
            }
            return clamped.z;
        }
        return 0;
    }

    public List<ItemTemplate> GetItemsOfType(ItemTemplate.ItemType itemType)
    {
        List<ItemTemplate> items = new List<ItemTemplate>();
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i].type == itemType)
            {
                items.Add(allItems[i]);
            }
        }
        return items;
    }

    public List<ItemTemplate> GetItemsOfTypeAndDifficultyLevel(ItemTemplate.ItemType itemType, Ai.DifficultyEnum difficulty)
    {
        ItemTemplate.ItemDropRate rate = ItemTemplate.ItemDropRate.Common;
        switch (difficulty)
        {
            case Ai.DifficultyEnum.Easy:
                break;
            case Ai.DifficultyEnum.Medium:
                rate = ItemTemplate.ItemDropRate.Rare;
                break;
            case Ai.DifficultyEnum.Hard:
                rate = ItemTemplate.ItemDropRate.Legendary;
                break;
            case Ai.DifficultyEnum.Insane:
                rate = ItemTemplate.ItemDropRate.Legendary;
                break;
            default:
                break;
        }
        List<ItemTemplate> items = new List<ItemTemplate>();
        foreach (ItemTemplate item in allItems)
        {
            if (item.type == itemType && item.dropRate == rate)
            {
                items.Add(item);
            }
        }

        return items;
    }

    public HeroEquipment GetEquipment(Hero hero)
    {
        return GetEquipment(hero.Id);
    }

    public HeroEquipment GetEquipment(string hero)
    {
        for (int i = 0; i < playerData.equipedItems.Count; i++)
        {
            if (playerData.equipedItems[i].heroName == hero)
            {
                return playerData.equipedItems[i];
            }
        }

        return new HeroEquipment() { heroName = hero };
    }

    public bool IsItemEquipped(string hero, string item)
    {
        for (int i = 0; i < playerData.equipedItems.Count; i++)
        {
            if (playerData.equipedItems[i].heroName == hero)
            {
                foreach (var itemE in playerData.equipedItems[i].equipedItems)
                {
                    if (itemE.Id == item)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public bool IsItemEquipped(string item)
    {
        var hero = GetInstance().playerData.GetSelectedHero();
        return IsItemEquipped(hero.Id, item);
    }
    
    public bool IsHeroBought(Hero hero)
    {
        return playerData.boughtHeroes.Contains(hero);
    }

    public void AddBoughtHero(Hero hero)
    {
        for (int i = 0; i < playerData.boughtHeroes.Count; i++)
        {
            if (playerData.boughtHeroes[i].Id == hero.Id)
            {
                return;
            }
        }
        playerData.AddHero(hero);
        SortBoughtFirst();
    }

    private void SortBoughtFirst()
    {
        var hero = playerData.GetSelectedHero();
        List<Hero> sortedHeroes = new List<Hero>();
        sortedHeroes.AddRange(playerData.boughtHeroes);
        sortedHeroes.AddRangeAbsent(this.allHeroes);
        allHeroes = sortedHeroes;
        playerData.SetSelected(hero);
    }

    public List<Hero> GetBoughtHeroes()
    {
        return playerData.boughtHeroes;
    }

    public bool CanBuyHero(Hero hero)
    {
        for (int i = 0; i < allArenas.Count; i++)
        {
            if (this.allArenas[i].unlocksHeroes.Contains(hero))
            {
                return this.allArenas[i].unlockedAtTrophie <= playerData.trophies;
            }
        }

        return false;
    }

    public void SetEquipment(HeroEquipment equipment)
    {
        for (int i = 0; i < playerData.equipedItems.Count; i++)
        {
            if (playerData.equipedItems[i].heroName == equipment.heroName)
            {
                playerData.equipedItems[i] = equipment;
                this.playerData.SaveEquipment();
                return;
            }
        }

        playerData.AddEquipment(equipment);
    }

    public void SetEquipment(string hero, List<ItemTemplate> items)
    {
        for (int i = 0; i < playerData.equipedItems.Count; i++)
        {
            if (playerData.equipedItems[i].heroName == hero)
            {
                playerData.equipedItems[i].equipedItems = items;
                return;
            }
        }

        HeroEquipment equipment = new HeroEquipment();
        equipment.heroName = hero;
        equipment.equipedItems = items;
        playerData.AddEquipment(equipment);
    }

    public bool HasBoughtIAPPackage(string packageName)
    {
        string packages = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.PACKAGES_BOUGHT);
        if (packages == null)
        {
            packages = string.Empty;
        }

        List<string> packageList = new List<string>();

        string[] fullList = packages.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        packageList.AddRange(fullList);

        return packageList.Contains(packageName);
    }

    public void BoughtIAPPackage(string packageName)
    {
        if (!this.HasBoughtIAPPackage(packageName))
        {
            string packages = PlayFabHandler.instance.GetDataFor(PlayFabHandler.UserDataEnum.PACKAGES_BOUGHT);
            if (packages == null)
            {
                packages = string.Empty;
            }
            packages = packages + "," + packageName;
            PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.PACKAGES_BOUGHT, packages, (bool isSuccess) => {
                

                var panel = FenleLio.UI.CanvasController.GetPanel<UI_Game_Main>();
                if (panel != null)
                {
                    panel.ShopObjectBar.GetComponent<UI_Game_Shop>().UpdatePackState();
                }
            });
        }
    }

	public Arena GetHighestUnlockedArena()
	{
		for (int i = allArenas.Count-1; i > 0; i--)
		{
			if(this.playerData.trophies >= allArenas[i].unlockedAtTrophie)
			{
				return allArenas[i].arena;
			}
		}

		return allArenas[0].arena;
	}

	public int GetHighestUnlockedArenaLevel()
	{
		for (int i = allArenas.Count-1; i > 0; i--)
		{
			if(this.playerData.trophies >= allArenas[i].unlockedAtTrophie)
			{
				return i;
			}
		}
		return 0;
	}

	public List<Hero> GetUnlockedHeroes()
	{
		List<Hero> temp = new List<Hero>();

		for (int i = 0; i < this.allArenas.Count; i++)
		{
			for (int j = 0; j < this.allArenas.Count; j++)
			{
				if (this.allArenas[j].unlockedAtTrophie <= this.playerData.trophies) {
					for (int k = 0; k < this.allArenas[j].unlocksHeroes.Count; k++) {
						if (!this.playerData.boughtHeroes.Contains(this.allArenas[j].unlocksHeroes[k])) {
							temp.AddAbsent(this.allArenas[j].unlocksHeroes[k]);
						}
                    }
				}
			}
		}

		return temp;
    }

    public ItemTemplate GetRandomItemTemplate(ItemTemplate.ItemDropRate dropRate, ItemTemplate.ItemType type)
    {
        List<ItemTemplate> templates = new List<ItemTemplate>();
        for(int i = 0; i < this.allItems.Count; i++)
        {
            if (allItems[i].type == type && allItems[i].dropRate == dropRate)
            {
                templates.AddAbsent(allItems[i]);
            }
        }

        return templates.GetRandom();
    }

    public Sprite GetFrame(int frameType, int frameRarity) {
        return frame[frameType].frameIcons[frameRarity];
    }

    public Sprite GetFrame(ItemTemplate item) {
        return this.GetFrame((int)item.type, (int)item.dropRate);
    }

    public Sprite GetFrameOverlay(int frameType, int frameRarity)
    {
        return frameOverlay[frameType].frameIcons[frameRarity];
    }

    public Sprite GetFrameOverlay(ItemTemplate item)
    {
        return this.GetFrameOverlay((int)item.type, (int)item.dropRate);

    }
    public void OnApplicationQuit()
    {
        NotificationController.GetInstance().ClearNotifications();

        this.OnApplicationPause(true);
        this.Save();
    }

    void OnApplicationPause(bool isPaused) {
        Debug.Log("Pause " + isPaused);
        if (isPaused) {
#if !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IOS)
            if(playerData.freeChest > DateTime.Now && PlayerPrefs.HasKey("HasPromtedForPush"))
            {
                string title = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_Chest1_Header", FenleLio.TextLocalization.TextType.SwipeFighters);
                string message = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_Chest1_Body", FenleLio.TextLocalization.TextType.SwipeFighters);
                
                NotificationController.GetInstance().SendNotification(title, message, playerData.freeChest, false);
            }

            for (int i = 0; i < playerData.chestTypes.Count; i++)
            {
                if (playerData.chestTypes[i] != ChestController.ChestType.None && playerData.chestCompleted[i] != DateTime.MinValue && playerData.chestCompleted[i] != DateTime.MaxValue && PlayerPrefs.HasKey("HasPromtedForPush"))
                {
                    string titleChest = FenleLio.TextLocalization.Localizer.GetString(GetChestLocalizerId(playerData.chestTypes[i]), FenleLio.TextLocalization.TextType.SwipeFighters);
                    string title = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_Chest2_Header", FenleLio.TextLocalization.TextType.SwipeFighters);
                    string message = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_Chest2_Body", FenleLio.TextLocalization.TextType.SwipeFighters, new string[] { titleChest});

                    NotificationController.GetInstance().SendNotification(title, message, playerData.chestCompleted[i], false);

                }
            }

            if(!playerData.dailyChallenge.isChallengeReady)
            {
                string title = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_DailyChallenge_Header", FenleLio.TextLocalization.TextType.SwipeFighters);
                string message = FenleLio.TextLocalization.Localizer.GetString("LocalNotification_DailyChallenge_Body", FenleLio.TextLocalization.TextType.SwipeFighters);

                NotificationController.GetInstance().SendNotification(title, message, playerData.dailyChallenge.nextReadyTime, false);
            }
#endif
        }
        else {
            NotificationController.GetInstance().ClearNotifications();
        }
	}

    public string GetChestLocalizerId(ChestController.ChestType cType)
    {
        switch (cType)
        {
            case ChestController.ChestType.Wood:
                return "Chest_Name_Wood";
            case ChestController.ChestType.Silver:
                return "Chest_Name_Silver";
            case ChestController.ChestType.Gold:
                return "Chest_Name_Gold";
            case ChestController.ChestType.Magic:
                return "Chest_Name_Magic";
            case ChestController.ChestType.SuperMagic:
                return "Chest_Name_SuperMagic";

            default:
                return "Chest";

        }
    }

    void Save()
    {
        PlayerPrefs.SetInt("BoughtHeroes", this.playerData.boughtHeroes.Count);
        for (int i = 0; i < this.playerData.boughtHeroes.Count; i++)
        {
            PlayerPrefs.SetString("Hero_Id" + i.ToString(), this.playerData.boughtHeroes[i].Id);
        }
    }

    void Load()
    {
        int herosBought = 0;
        herosBought = PlayerPrefs.GetInt("BoughtHeroes", herosBought);

        for (int i = 0; i < herosBought; i++)
        {
            string id = PlayerPrefs.GetString("Hero_Id" + i.ToString(), string.Empty);
            if (!string.IsNullOrEmpty(id))
            {
                for (int j = 0; j < this.allHeroes.Count; j++)
                {
                    if (this.allHeroes[j].Id == id)
                    {
                        bool alreadyBought = false;
                        for (int k = 0; k < playerData.boughtHeroes.Count; k++)
                        {
                            if (playerData.boughtHeroes[k].Id == id)
                            {
                                alreadyBought = true;
                                break;
                            }
                        }
                        if (!alreadyBought)
                        {
                            playerData.AddHero(this.allHeroes[j]);
                        }
                        break;
                    }
                }
            }
        }
    }
}
#endregion
