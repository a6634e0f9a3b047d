/*
 * Fills a shop panel's price and amount labels from the store's price lookup and from
 * `PlayFabHandler.instance.balancing.shopPrices`, and routes each shop button to a purchase flow.
 * Real-money gem and pack purchases open the loader panel, start a 7-second timeout coroutine and
 * call `IAPManager.BuyItem`. Either the purchase callback or the timeout then closes the loader
 * through `RemoveLoader`. Gold and chest purchases open the `UI_Menu_Shop` panel as a
 * confirmation, passing the prices that `Init` cached in the underscore fields. `UpdatePackState`
 * re-reads prices and decides which of the four pack cards are visible, based on the starter-pack
 * purchase record and the weekday.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using TMPro;
using FenleLio;
using FenleLio.Loading;
using FenleLio.TextLocalization;
using FenleLio.UI;
using UnityEngine;
using UnityEngine.UI;

public class UI_Game_Shop : UI_PanelBase
{
    public GameObject bottomBar;
    private BottomBar currentBotBar;

    public TextMeshProUGUI pileGemPrice;
    public TextMeshProUGUI bucketGemPrice;
    public TextMeshProUGUI chestGemPrice;

    public IAPPackElement starterPack;
    public IAPPackElement followupPack;
    public IAPPackElement weekendPack1;
    public IAPPackElement weekendPack2;

    public TextMeshProUGUI pileGemAmount;
    public TextMeshProUGUI bucketGemAmount;
    public TextMeshProUGUI chestGemAmount;

    public TextMeshProUGUI GoldChestPrice;
    public TextMeshProUGUI SilverChestPrice;
    public TextMeshProUGUI pileGoldPrice;
    public TextMeshProUGUI bucketGoldPrice;
    public TextMeshProUGUI chestGoldPrice;

    public TextMeshProUGUI pileGoldAmount;
    public TextMeshProUGUI bucketGoldAmount;
    public TextMeshProUGUI chestGoldAmount;

    /// <summary>
    /// These integer fields mirror numbers that `Init` also writes into the labels, so the buy
    /// methods can pass prices without parsing label text. They stay zero until `Init` has run.
    /// </summary>
    public int _pileGemAmount;
    public int _bucketGemAmount;
    public int _chestGemAmount;

    public int _GoldChestPrice;
    public int _SilverChestPrice;
    public int _pileGoldPrice;
    public int _bucketGoldPrice;
    public int _chestGoldPrice;

    public int _pileGoldAmount;
    public int _bucketGoldAmount;
    public int _chestGoldAmount;

    #region PanelSetupData class

    /// <summary>
    /// Only its type matters here: `SetupPanel` checks it and never reads `data`.
    /// </summary>
    public class PanelSetup : PanelSetupBase
    {
        public string data;

        public PanelSetup(string data)
        {
            this.data = data;
        }
    }

    #endregion

    #region Internal

    /// <summary>
    /// Validates the setup type only. A null argument or any other `PanelSetupBase` subtype logs an
    /// error and returns, and a correct one changes nothing either.
    /// </summary>
    public override void SetupPanel(PanelSetupBase panelData)
    {
        var data = panelData as PanelSetup;
        if (data == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
            return;
        }
    }

    /// <summary>
    /// Init runs in Start, before billing is set up, so the store's prices show as "-" until
    /// UpdatePackState runs Init again once billing is ready.
    /// </summary>
    void Start()
    {
        Init();
    }

    void Awake()
    {

    }

    public override void OnShowStarted()
    {
    }

    public override void OnShowComplete()
    {
    }

    public override void OnHideStarted()
    {
    }

    public override void OnHideComplete()
    {
    }

    #endregion

    #region Methods
    public void ClickedBackToMenu()
    {
    }

    private bool shouldInit;
    /// <summary>
    /// Every value comes from a fixed index into `shopPrices`, so the table must hold at least 19
    /// entries (up to index 18) or this throws before any later label is set. Index 9 feeds both
    /// the starter pack's second `Setup` argument and the bucket gold amount. The other packs use
    /// literal strings instead.
    /// </summary>
    private void Init()
    {
        starterPack.Setup(IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_4_StarterPack), PlayFabHandler.instance.balancing.shopPrices[9].ToString(), string.Empty);
        followupPack.Setup(IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_5_FollowUpPack), "20000", "900");
        weekendPack1.Setup(IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_6_Weekend1Pack), "100000", "3600");
        weekendPack2.Setup(IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_7_Weekend2Pack), "100000", "4500");

        pileGemPrice.text = IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_1_PileOfGems);
        bucketGemPrice.text = IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_2_BucketOfGems);
        chestGemPrice.text = IAPManager.GetPrice(IAPManager.ShopItem.SWIPE_IAP_3_ChestOfGems);

        // The trailing `<sprite=0>` is a TextMeshPro rich-text tag that draws sprite 0 of the
        // label's sprite asset after the number. The gold amount labels further down are plain
        // numbers without it.
        SilverChestPrice.text = PlayFabHandler.instance.balancing.shopPrices[3].ToString() + " <sprite=0>";
        GoldChestPrice.text = PlayFabHandler.instance.balancing.shopPrices[1].ToString() + " <sprite=0>";
        pileGoldPrice.text = PlayFabHandler.instance.balancing.shopPrices[5].ToString() + " <sprite=0>";
        bucketGoldPrice.text = PlayFabHandler.instance.balancing.shopPrices[8].ToString() + " <sprite=0>";
        chestGoldPrice.text = PlayFabHandler.instance.balancing.shopPrices[11].ToString() + " <sprite=0>";

        // These cached prices are what `BuyGoldCoins`, `BuyGoldBucket`, `BuyGoldChest` and the
        // chest buttons pass on, so they match the labels only as of the last `Init`.
        _GoldChestPrice = PlayFabHandler.instance.balancing.shopPrices[1];
        _SilverChestPrice = PlayFabHandler.instance.balancing.shopPrices[3];
        _pileGoldPrice = PlayFabHandler.instance.balancing.shopPrices[5];
        _bucketGoldPrice = PlayFabHandler.instance.balancing.shopPrices[8];
        _chestGoldPrice = PlayFabHandler.instance.balancing.shopPrices[11];

        pileGemAmount.text = PlayFabHandler.instance.balancing.shopPrices[14].ToString() + " <sprite=0>";
        bucketGemAmount.text = PlayFabHandler.instance.balancing.shopPrices[16].ToString() + " <sprite=0>";
        chestGemAmount.text = PlayFabHandler.instance.balancing.shopPrices[18].ToString() + " <sprite=0>";

        pileGoldAmount.text = PlayFabHandler.instance.balancing.shopPrices[6].ToString();
        bucketGoldAmount.text = PlayFabHandler.instance.balancing.shopPrices[9].ToString();
        chestGoldAmount.text = PlayFabHandler.instance.balancing.shopPrices[12].ToString();

        _pileGemAmount = PlayFabHandler.instance.balancing.shopPrices[14];
        _bucketGemAmount = PlayFabHandler.instance.balancing.shopPrices[16];
        _chestGemAmount = PlayFabHandler.instance.balancing.shopPrices[18];

        _pileGoldAmount = PlayFabHandler.instance.balancing.shopPrices[6];
        _bucketGoldAmount = PlayFabHandler.instance.balancing.shopPrices[9];
        _chestGoldAmount = PlayFabHandler.instance.balancing.shopPrices[12];
    }

    #endregion

    public void PlayGameClicked()
    {
        CanvasController.OpenPanel(Panels.Menu.Reward);
    }

    public void ShowHeroes()
    {
        UI_Game_Hero.showItems = false;
    }

    public void ShowItems()
    {
        UI_Game_Hero.showItems = true;
    }

    private static Action shopCallbackA;
    private static Action shopCallbackB;


    /// <summary>
    /// Opens the `Shop` menu panel, then fetches it to show a gold offer. The amount comes from
    /// `shopPrices[6]`, the price from `_pileGoldPrice`, and the body text is formatted with that
    /// same amount. Both callback slots are passed as null.
    /// </summary>
    public void BuyGoldCoins()
    {
        CanvasController.OpenPanel(Panels.Menu.Shop);

        UI_Menu_Shop shopPanel = CanvasController.GetPanel<UI_Menu_Shop>();
        shopPanel.Show(UI_Menu_Shop.ShopIconType.Gold,
            PlayFabHandler.instance.balancing.shopPrices[6],
                        _pileGoldPrice,
            Localizer.GetString("Alert_Shop_Gold_PileOfGold", TextType.SwipeFighters),
            Localizer.GetString("Alert_Shop_YouWillGetGold", TextType.SwipeFighters, PlayFabHandler.instance.balancing.shopPrices[6].ToString()),
            null,
            null,
            showGuarantee: true,
            showDoubleGoldStackerBonus: true);
    }

    /// <summary>
    /// Same flow as `BuyGoldCoins`, with the bucket icon, amount `shopPrices[9]` and
    /// `_bucketGoldPrice`.
    /// </summary>
    public void BuyGoldBucket()
    {
        CanvasController.OpenPanel(Panels.Menu.Shop);

        UI_Menu_Shop shopPanel = CanvasController.GetPanel<UI_Menu_Shop>();
        shopPanel.Show(UI_Menu_Shop.ShopIconType.GoldBucket,
            PlayFabHandler.instance.balancing.shopPrices[9],
                        _bucketGoldPrice,
            Localizer.GetString("Alert_Shop_Gold_BucketOfGold", TextType.SwipeFighters),
            Localizer.GetString("Alert_Shop_YouWillGetGold", TextType.SwipeFighters, PlayFabHandler.instance.balancing.shopPrices[9].ToString()),
            null,
            null,
            showGuarantee: true,
            showDoubleGoldStackerBonus: true);
    }

    /// <summary>
    /// Same flow again, with the chest icon, amount `shopPrices[12]` and `_chestGoldPrice`.
    /// </summary>
    public void BuyGoldChest()
    {
        CanvasController.OpenPanel(Panels.Menu.Shop);

        UI_Menu_Shop shopPanel = CanvasController.GetPanel<UI_Menu_Shop>();
        shopPanel.Show(UI_Menu_Shop.ShopIconType.GoldChest,
            PlayFabHandler.instance.balancing.shopPrices[12],
            _chestGoldPrice,
            Localizer.GetString("Alert_Shop_Gold_GoldChest", TextType.SwipeFighters),
            Localizer.GetString("Alert_Shop_YouWillGetGold", TextType.SwipeFighters, PlayFabHandler.instance.balancing.shopPrices[12].ToString()),
            null,
            null,
            showGuarantee: true,
            showDoubleGoldStackerBonus: true);
    }

    /// <summary>
    /// Its signature matches the purchase callback, so `BuyItem` can pass it directly; both
    /// arguments are ignored. `StopAllCoroutines` cancels a pending `LoaderTimeout`, and also any
    /// other coroutine running on this component.
    /// </summary>
    private void RemoveLoader(bool response, string msg)
    {
        this.StopAllCoroutines();
        CanvasController.ClosePanel(Panels.Menu.Loader);
    }


    /// <summary>
    /// Closes the loader after 7 seconds if no purchase callback has done so first. If the callback
    /// does arrive first, `RemoveLoader` stops this coroutine.
    /// </summary>
    private IEnumerator LoaderTimeout()
    {
        yield return new WaitForSeconds(7f);
        RemoveLoader(false, string.Empty);
    }

    public void BuyStarterPack()
    {
        BuyPack(IAPManager.ShopItem.SWIPE_IAP_4_StarterPack);
    }

    public void BuyFollowupPack()
    {
        BuyPack(IAPManager.ShopItem.SWIPE_IAP_5_FollowUpPack);
    }

    public void BuyWeekend1Pack()
    {
        BuyPack(IAPManager.ShopItem.SWIPE_IAP_6_Weekend1Pack);
    }

    public void BuyWeekend2Pack()
    {
        BuyPack(IAPManager.ShopItem.SWIPE_IAP_7_Weekend2Pack);
    }

    /// <summary>
    /// The loader is opened before the purchase starts and is removed in the callback whatever the
    /// outcome. The bottom bar icons refresh on both success and failure. Only success records the
    /// purchase and recomputes which packs are shown.
    /// </summary>
    public void BuyPack(IAPManager.ShopItem pack)
    {
        CanvasController.OpenPanel(Panels.Menu.Loader);
        StartCoroutine(LoaderTimeout());

        IAPManager.BuyItem(pack, (success, msg) => {

            if (success == true)
            {
                // The key is the enum member's name, the same string `UpdatePackState` passes to
                // `HasBoughtIAPPackage` for the starter pack.
                GameData.GetInstance().BoughtIAPPackage(pack.ToString());
                UpdatePackState();
            }
            RemoveLoader(success, msg);
            BottomBar.UpdateIcons();

        });
    }

    /// <summary>
    /// Reads the prices, hides everything, then shows the starter pack until it is bought and the
    /// follow-up after. On weekend days it swaps the follow-up for one of two alternating weekend
    /// packs.
    /// </summary>
    public void UpdatePackState()
    {
        // Running `Init` here refreshes the store prices, which read "-" when `Start` ran before
        // billing was ready.
        Init();
        starterPack.gameObject.SetActive(false);
        followupPack.gameObject.SetActive(false);
        weekendPack1.gameObject.SetActive(false);
        weekendPack2.gameObject.SetActive(false);

        // With the starter pack unbought only it is shown; once bought, the follow-up replaces it,
        // unless a weekend window below overrides that.
        bool hasBoughtStarterPack = GameData.GetInstance().HasBoughtIAPPackage(IAPManager.ShopItem.SWIPE_IAP_4_StarterPack.ToString());
        starterPack.gameObject.SetActive(!hasBoughtStarterPack);
        followupPack.gameObject.SetActive(hasBoughtStarterPack);

        bool isWeekend = false;
        DateTime today = DateTime.Now;
        switch(today.DayOfWeek)
        {
            case DayOfWeek.Friday:
            case DayOfWeek.Saturday:
            case DayOfWeek.Sunday:
                isWeekend = true;
                break;
        }

        DateTime startDate = new DateTime(2017,9,1);
        TimeSpan daysSince = today.Subtract(startDate);
        // Days since the reference date (a Friday) are taken modulo a 14-day cycle and rounded
        // down to whole days. For example, 16.6 days gives 2.6, which is day 2. Values 0 to 2 fall
        // in weekend 1 and values 7 to 9 fall in weekend 2. A weekend day outside both windows
        // shows no weekend pack.
        double dayInCycle = Mathf.FloorToInt((float)(daysSince.TotalDays % 14));
        bool isWeek1 = isWeekend && (dayInCycle < 3);
        bool isWeek2 = isWeekend && (dayInCycle >= 7 && dayInCycle < 10);

        // Steps forward a day at a time until Monday, then drops the time of day, giving Monday
        // 00:00. For example, Friday 15:00 becomes the following Monday at midnight. On a Monday
        // the loop does not run, so the result is that same day's midnight.
        DateTime countDownTime = DateTime.Now;
        while(countDownTime.DayOfWeek != DayOfWeek.Monday)
        {
            countDownTime = countDownTime.AddDays(1);
        }
        countDownTime = new DateTime(countDownTime.Year, countDownTime.Month, countDownTime.Day);

        // A weekend pack replaces the follow-up only after the starter pack is bought. Otherwise
        // the visibility set above stays as it is.
        if(hasBoughtStarterPack && isWeek1)
        {
            weekendPack1.gameObject.SetActive(true);
            weekendPack2.gameObject.SetActive(false);
            followupPack.gameObject.SetActive(false);
        }
        else if(hasBoughtStarterPack && isWeek2)
        {
            weekendPack1.gameObject.SetActive(false);
            weekendPack2.gameObject.SetActive(true);
            followupPack.gameObject.SetActive(false);
        }
        // Both countdowns are started whether or not their card is visible.
        weekendPack1.StartCountDown(countDownTime);
        weekendPack2.StartCountDown(countDownTime);
    }

    public void BuyGems()
    {
        BuyItem(IAPManager.ShopItem.SWIPE_IAP_1_PileOfGems);
    }

    public void BuyGemBucket()
    {
        BuyItem(IAPManager.ShopItem.SWIPE_IAP_2_BucketOfGems);
    }

    public void BuyGemChest()
    {
        BuyItem(IAPManager.ShopItem.SWIPE_IAP_3_ChestOfGems);
    }

    /// <summary>
    /// Same loader-and-timeout pattern as `BuyPack`, but `RemoveLoader` is the whole callback, so
    /// nothing here records the result.
    /// </summary>
    public void BuyItem(IAPManager.ShopItem shopItem)
    {
        CanvasController.OpenPanel(Panels.Menu.Loader);
        StartCoroutine(LoaderTimeout());
        IAPManager.BuyItem(shopItem, RemoveLoader);
    }

    /// <summary>
    /// Confirms with `_GoldChestPrice`. On accept it opens the `RewardOpen` panel and hands it a
    /// new instance of the `SuperMagic` chest object.
    /// </summary>
    public void BuyWinChestGold()
    {
        ConfirmWindow(UI_Menu_Shop.ShopIconType.ChestUnlock, _GoldChestPrice,
            Localizer.GetString("Alert_Shop_Chest_Gold", TextType.SwipeFighters),
            Localizer.GetString("Alert_Shop_Chest_Gold_Body", TextType.SwipeFighters),
            () =>
            {
            CanvasController.OpenPanel(Panels.Menu.RewardOpen);
            var rewardOpen = CanvasController.GetPanel<UI_Menu_RewardOpen>();

            var chest = Instantiate(GameData.GetChest(ChestController.ChestType.SuperMagic).gameObject);

            if(rewardOpen != null)
            {
                rewardOpen.AddChest(chest);
            }
        });
    }

    /// <summary>
    /// Same as `BuyWinChestGold`, but with `_SilverChestPrice` and the `Magic` chest type.
    /// </summary>
    public void BuyWinChestSilver()
    {
        ConfirmWindow(UI_Menu_Shop.ShopIconType.ChestUnlock, _SilverChestPrice,
            Localizer.GetString("Alert_Shop_Chest_Silver", TextType.SwipeFighters),
            Localizer.GetString("Alert_Shop_Chest_Silver_Body", TextType.SwipeFighters),
            () =>
            {
            CanvasController.OpenPanel(Panels.Menu.RewardOpen);
            var rewardOpen = CanvasController.GetPanel<UI_Menu_RewardOpen>();

            var chest = Instantiate(GameData.GetChest(ChestController.ChestType.Magic).gameObject);

            if(rewardOpen != null)
            {
                rewardOpen.AddChest(chest);
            }
        });
    }
    /// <summary>
    /// Opens the shop panel with the extra arguments `null, false`, then shows the offer with
    /// `onAccept` as the first callback, null as the second, and two trailing true flags.
    /// </summary>
    private void ConfirmWindow(UI_Menu_Shop.ShopIconType iconType, int price, string header, string body, Action onAccept)
    {
        CanvasController.OpenPanel(Panels.Menu.Shop, null, false);

        UI_Menu_Shop shopPanel = CanvasController.GetPanel<UI_Menu_Shop>();
        shopPanel.Show(iconType, price, header, body, onAccept, null, true, true);
    }
}
