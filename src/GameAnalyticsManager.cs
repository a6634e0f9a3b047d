/*
 * Sends game events to GameAnalytics as design, progression, business and resource events. Event
 * ids are built by joining parts with colons. Two values persist between runs: the first boot
 * time, stored as a tick-count string, and a flag for whether a purchase has been logged.
 * Initialize writes the boot time on the first run. BoughtItem reads it to report hours until the
 * first purchase, so Initialize has to run before any purchase is reported. Currency helpers
 * funnel into AddCurrency or RemoveCurrency.
 */
using GameAnalyticsSDK;
using System;
using FenleLio.Data;
using UnityEngine;

public static class GameAnalyticsManager
{
    /// <summary>
    /// Name parts shared by several event ids; matchDuration and incentivised are joined into the
    /// design event strings below.
    /// </summary>
    public static readonly string incentivised = "Incentivised";
    public static readonly string matchDuration = "MatchDuration";
    public static readonly string unlockedStage = "UnlockedStage";
    public static readonly string purchasedIAP = "PurchasedIAP";

    public static readonly string gemsCurrency = "Gems";
    public static readonly string coinsCurrency = "Coins";
    public static readonly string expCurrency = "Experience";
    public static readonly string trophyCurrency = "Trophies";
    public static readonly string gemsCartType = "GemsCart";

    /// <summary>
    /// Holds DateTime.Now.Ticks as a decimal string once Initialize has run.
    /// </summary>
    static PersistentData<string> initialBootup = new PersistentData<string>("SwipeFighters:InitialBootup", string.Empty);
    static PersistentData<bool> hasMadeIAP = new PersistentData<bool>("SwipeFighters:HasMadeIAP", false);

    /// <summary>
    /// Starts at a value no real step is expected to use, so the first TutorialStep call is always
    /// sent.
    /// </summary>
    private static int lastTutorialStep = -100;

    static string GetOnlineString(bool isOnline)
    {
        return isOnline ? "Online" : "Offline";
    }

    /// <summary>
    /// Rebuilds the boot time from the stored ticks and returns the hours elapsed as a fraction.
    /// For example, a boot 36 hours and 30 minutes ago gives 36.5.
    /// </summary>
    static float hoursSinceInitialBootup
    {
        get
        {
            long ticks = long.Parse(initialBootup.value);
            DateTime newDate = new DateTime(ticks);

            return (float)DateTime.Now.Subtract(newDate).TotalHours;
        }
    }

    public static void Initialize()
    {
        // Only writes on the first run, so later launches keep the original boot time.
        if (initialBootup.value.Length <= 0)
        {
            initialBootup.value = string.Empty + DateTime.Now.Ticks;
        }

        // Reports the current trophy total on every initialization, not only when it changes.
        Trophies(GameData.GetInstance().playerData.trophies);
    }

    public static void DailyChallengeCompleted()
    {
        GameAnalytics.NewDesignEvent("DailyChallenge:Completed");
    }

    public static void MatchStarted(bool isOnline)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, GetOnlineString(isOnline));
    }

    public static void MatchStartWithItem(ItemTemplate.ItemType itemType, string itemId)
    {
        GameAnalytics.NewDesignEvent("Item:UsedInGame:" + itemType + ":" + itemId);
    }

    public static void MatchStartWithHero(string heroId, int trophies)
    {
        GameAnalytics.NewDesignEvent("Hero:UsedInGame:" + heroId, trophies);
    }

    public static void MatchEnded(bool isOnline, float seconds, bool didWin)
    {
        GameAnalytics.NewProgressionEvent(didWin ? GAProgressionStatus.Complete : GAProgressionStatus.Fail, GetOnlineString(isOnline));
        // The duration goes out as the event value under "Online:MatchDuration" or
        // "Offline:MatchDuration".
        GameAnalytics.NewDesignEvent(GetOnlineString(isOnline) + ":" + matchDuration, seconds);
    }

    public static void MatchesPrSession(int matchedPlayed)
    {
        GameAnalytics.NewDesignEvent("MatchesPrSession", matchedPlayed);
    }

    public static void Trophies(int trophies)
    {
        GameAnalytics.NewDesignEvent("Trophies", trophies);
    }

    public static void InitialSelectedHero(string heroId)
    {
        GameAnalytics.NewDesignEvent("Hero:InitialSelection:" + heroId);
    }

    public static void NotificationRecieved()
    {
        GameAnalytics.NewDesignEvent("Notifications:Recieved");
    }

    public static void NotificationOpened()
    {
        GameAnalytics.NewDesignEvent("Notifications:Opened");
    }

    public static void TutorialStep(int tutorialStep)
    {
        // Only consecutive repeats are dropped. The sequence 3, 3, 4, 3 sends 3, 4, 3.
        if (tutorialStep == lastTutorialStep)
        {
            return;
        }

        lastTutorialStep = tutorialStep;

        // The tutorial variant flag becomes "A" when true and "B" when false.
        string abTesting = Tutorial.abTesting ? "A" : "B";

        GameAnalytics.NewDesignEvent("Tutorial:" + abTesting + ":" + tutorialStep);
    }

    public enum IncentivisedAction
    {
        BoostExp1, BoostExp2, BoostExp3, UnlockChest, BonusChest, SkippedBonusChest
    }

    public static void IncentivisedEvent(IncentivisedAction action)
    {
        GameAnalytics.NewDesignEvent(incentivised + ":" + action.ToString());
    }

    public static void ItemAcquire(string itemId, int amount)
    {
        GameAnalytics.NewDesignEvent("Item:Reward:" + itemId, amount);
    }

    public static void ItemEquip(ItemTemplate.ItemType itemType, string itemId)
    {
        GameAnalytics.NewDesignEvent("Item:Equip:" + itemType + ":" + itemId);
    }

    public static void ItemUpgrade(ItemTemplate.ItemType itemType, string itemId, float itemLevel)
    {
        GameAnalytics.NewDesignEvent("Item:Upgraded:" + itemType + ":" + itemId, itemLevel);
    }

    public static void ItemsUpgradableCount()
    {
        int count = 0;

        // Walks every item template and counts those that report they can be upgraded, then sends
        // the total as the event value.
        foreach (ItemTemplate template in GameData.GetInstance().allItems)
        {
            if (template.CanBeUpgraded())
            {
                ++count;
            }
        }

        GameAnalytics.NewDesignEvent("Item:UpgradableItemsCount", count);
    }

    public static void BoughtItem(string currency, int priceInCents, string itemType, string itemId, string cartType, string receipt, string signature)
    {
        // The hours-to-first-purchase event fires once per install, because the flag is persisted
        // before the event is sent.
        if (!hasMadeIAP.value)
        {
            hasMadeIAP.value = true;
            GameAnalytics.NewDesignEvent("FirstIAP:Hours", hoursSinceInitialBootup);
        }

        // Every purchase, including the first, is also recorded as a Google Play business event
        // with its receipt and signature.
        GameAnalytics.NewBusinessEventGooglePlay(currency, priceInCents, itemType, itemId, cartType, receipt, signature);
    }

    public static void TrophiesAcquired(int amount, string itemId = "Trophies")
    {
        AddCurrency(trophyCurrency, amount, itemId);
    }

    public static void TrophiesSpent(int amount, string itemId = "Trophies")
    {
        RemoveCurrency(trophyCurrency, amount, itemId);
    }

    public static void ExpAcquired(int amount, string itemId = "Experience")
    {
        AddCurrency(expCurrency, amount, itemId);
    }

    public static void ExpSpent(int amount, string itemId = "Experience")
    {
        RemoveCurrency(expCurrency, amount, itemId);
    }

    public static void GemsAcquired(int amount, string itemId = "Gems")
    {
        AddCurrency(gemsCurrency, amount, itemId);
    }

    public static void GemsSpent(int amount, string itemId = "Gems")
    {
        RemoveCurrency(gemsCurrency, amount, itemId);
    }

    public static void CoinsAcquired(int amount, string itemId = "Coins")
    {
        AddCurrency(coinsCurrency, amount, itemId);
    }

    public static void CoinsSpent(int amount, string itemId = "Coins")
    {
        RemoveCurrency(coinsCurrency, amount, itemId);
    }

    static void AddCurrency(string currencyType, int amount, string itemId)
    {
        // The sign is dropped because the flow type already says whether the currency is gained or
        // spent. GemsSpent(-50) and GemsSpent(50) both record a sink of 50.
        amount = Mathf.Abs(amount);

        // The currency name is passed both as the currency and as the item type, and the caller's
        // itemId names the item.
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currencyType, amount, currencyType, itemId);
    }

    static void RemoveCurrency(string currencyType, int amount, string itemId)
    {
        amount = Mathf.Abs(amount);

        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currencyType, amount, currencyType, itemId);
    }
}
