/*
 * Shows a confirmation panel that trades gems (hardCurrency) for a reward. Show stores the cost,
 * the gold reward, the item type and the accept and decline callbacks in fields, lights one header
 * icon and picks the buy button sprite by affordability. BuyClicked and ClickedClose read those
 * fields, so Show must run before either is clicked. A player who cannot pay gets an alert that
 * can lead to the shop. Otherwise gems are deducted, gold is credited for GemsToCoins, analytics
 * are logged, and the panel closes with the accept callback.
 */
using UnityEngine;
using UnityEngine.UI;
using FenleLio.UI;
using TMPro;
using System.Collections.Generic;
using System;

public class UI_Menu_Shop : UI_PanelBase
{
    public class PanelSetup : UI_PanelBase.PanelSetupBase
    {
        public string data;

        public PanelSetup(string data)
        {
            this.data = data;
        }
    }

    public TextMeshProUGUI GemCost;
    public TextMeshProUGUI headerText, descriptionText;

    public Button buyButton;
    public Image buttonImage;
    public Sprite canPayButton, cannotPayButton;

    private Action onAcceptPayment;
    private Action onDeclinePayment;

    public List<Image> headerIcon = new List<Image>();

    private ShopItemType itemType;

    /// <summary>
    /// One-shot switch: OnShowComplete sets it back to true, so setting it false only stops the top
    /// bar opening for the next show.
    /// </summary>
    public bool openTopBar = true;
    /// <summary>
    /// Set from closeTop on every Show; decides whether Close and Buy also close the top bar.
    /// </summary>
    private bool closeTopBar = true;

    /// <summary>
    /// Stored by Show and read by BuyClicked when the purchase is applied.
    /// </summary>
    private int goldGiven;
    private int gemCost;

    public bool inShopScene = true;

    /// <summary>
    /// The integer value of each member is used as an index into headerIcon, so the list must
    /// follow this order (Gold = 0 through ChestUnlock = 6).
    /// </summary>
    public enum ShopIconType
    {
        Gold,
        GoldBucket,
        GoldChest,

        Gems,
        GemBucket,
        GemChest,

        ChestUnlock
    }

    public enum ShopItemType
    {
        GemsToCoins,
        ChestSkipWait,
    }


    // Setup Panel with incoming data, called after panel is created via Show on CanvasController
    public override void SetupPanel(UI_PanelBase.PanelSetupBase panelData)
    {
        PanelSetup castedPanelData = panelData as PanelSetup;
        if (castedPanelData == null)
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
    }

    /// <param name="reward">In Coins</param>
    /// <param name="cost">In Gems</param>
    public void Show(ShopIconType showImage, int reward, int cost, string header, string description, Action onAccept = null, Action onDecline = null, bool closeTop = true, bool isShopScene = false, bool showGuarantee = false, bool showDoubleGoldStackerBonus = false)
    {
        Show(showImage, ShopItemType.GemsToCoins, reward, cost, header, description, onAccept, onDecline, closeTop, isShopScene);
    }

    /// <param name="cost">In Gems</param>
    public void Show(ShopIconType showImage, int cost, string header, string description, Action onAccept, Action onDecline, bool closeTop = true, bool isShopScene = false)
    {
        // Passes a gold reward of 0, so a purchase deducts gems and credits no gold.
        Show(showImage, ShopItemType.GemsToCoins, 0, cost, header, description, onAccept, onDecline, closeTop, isShopScene);
    }

    private void Show (ShopIconType showImage, ShopItemType item, int rewardGold, int costGems, string header, string description, Action onAccept, Action onDecline, bool closeTop = true, bool isShopScene = false)
    {
        inShopScene = isShopScene;

        closeTopBar = closeTop;

        // Activates only the icon whose index equals the enum value. For example, GemChest (5)
        // shows headerIcon[5]; a value at or beyond Count shows none.
        for (int i = 0; i < headerIcon.Count; i++)
        {
            headerIcon[i].gameObject.SetActive((int)showImage == i);
        }

        headerText.text = header;
        descriptionText.text = description;

        GemCost.text = costGems.ToString();

        // Only sets the sprite when the panel is shown; BuyClicked checks the balance again. Equal
        // amounts count as payable: cost 50 with 50 gems gives canPayButton.
        if (costGems <= GameData.GetInstance().playerData.hardCurrency)
        {
            buttonImage.sprite = canPayButton;
        }
        else
        {
            buttonImage.sprite = cannotPayButton;
        }

        goldGiven = rewardGold;
        gemCost = costGems;

        itemType = item;

        onAcceptPayment = onAccept;
        onDeclinePayment = onDecline;
    }

    // Called by AnimationController on panel show start
    public override void OnShowStarted()
    {

    }

    // Called by AnimationController on panel show complete
    public override void OnShowComplete()
    {
        // Opens the top bar only when it is not already active and openTopBar allows it.
        if (!CanvasController.Instance.IsPanelActive<UI_Menu_TopBar>() && openTopBar)
        {
            CanvasController.OpenPanel(Panels.Menu.TopBar);
        }

        openTopBar = true;
    }

    // Called by AnimationController on panel hide start
    public override void OnHideStarted()
    {
     
    }

    // Called by AnimationController on panel hide complete
    public override void OnHideComplete()
    {                   
        
    }

    // Called by clicking the Close button
    public void ClickedClose()
    {
        // Closes the top bar only when the last Show asked for it.
        if (closeTopBar && CanvasController.Instance.IsPanelActive<UI_Menu_TopBar>())
        {            
            CanvasController.ClosePanel(Panels.Menu.TopBar, onClosedPanel: null);
        }

        // onDeclinePayment is handed to ClosePanel as its onClosedPanel callback, so the caller
        // hears of a cancel through it.
        CanvasController.ClosePanel(Panels.Menu.Shop, onClosedPanel: onDeclinePayment);
    }

    public void BuyClicked()
    {
        // Runs before the balance check, so the top bar closes even when the player cannot pay.
        if (closeTopBar && CanvasController.Instance.IsPanelActive<UI_Menu_TopBar>())
        {
            CanvasController.ClosePanel(Panels.Menu.TopBar, onClosedPanel: null);
        }

        // Strict less-than mirrors the <= used in Show, so an exact balance buys.
        if (GameData.GetInstance().playerData.hardCurrency < gemCost)
        {
            // Acts only outside the shop scene. It closes the top bar and all non-UI panels, then
            // asks UI_Game_Main to show the shop once closing is done. In the shop scene it does
            // nothing, so the alert just dismisses.
            Action openShop = () =>
            {
                if (!inShopScene)
                {
                    if (CanvasController.Instance.IsPanelActive<UI_Menu_TopBar>())
                    {
                        CanvasController.ClosePanel(Panels.Menu.TopBar, onClosedPanel: null);
                    }

                    CanvasController.CloseAllNonUIPanels(onClosedPanel: () =>
                    {
                        UI_Game_Main uiGameMain = CanvasController.GetPanel<UI_Game_Main>();

                        uiGameMain.ShowShop();
                    });
                }
            };

            Action returnToPreviousPanel = () =>
            {
                CanvasController.ReturnToPreviousPanel();
            };

            // In the shop scene a one-button OK alert is shown. Elsewhere a two-button alert
            // offers the shop or a return to the previous panel.
            if (inShopScene)
            {
                UI_Alert_Generic.Open(UI_Alert_Generic.Alert1Button.NotEnoughGemsGoToShopOk, openShop);
            }
            else
            {
                UI_Alert_Generic.Open(UI_Alert_Generic.Alert2Button.NotEnoughGemsGoToShopConfirm, openShop, returnToPreviousPanel);
            }
        }
        else
        {
            // GemsToCoins deducts gemCost and adds goldGiven; ChestSkipWait deducts gems only and
            // leaves gold untouched.
            switch (itemType)
            {
                case ShopItemType.GemsToCoins:
                    GameData.GetInstance().playerData.hardCurrency -= gemCost;
                    GameData.GetInstance().playerData.softCurrency += goldGiven;

                    GameAnalyticsManager.GemsSpent(gemCost, "GemsToCoins");
                    GameAnalyticsManager.CoinsAcquired(goldGiven, "GemsToCoins");
                    break;

                case ShopItemType.ChestSkipWait:
                    GameAnalyticsManager.GemsSpent(gemCost, "ChestSkipWait");
                    GameData.GetInstance().playerData.hardCurrency -= gemCost;
                    break;
            }

            // onAcceptPayment runs as the onClosedPanel callback, only on the paid path.
            CanvasController.ClosePanel(Panels.Menu.Shop, onClosedPanel: onAcceptPayment);
        }
    }

    
}
