/*
 * Controls the options panel for one chest's unlock timer: starting the timer, shortening it by
 * watching a rewarded video, or finishing it at once for gems. Show must be called first, since it
 * stores the chest, its completion time and the UI_Game_Main that starts, reduces and completes
 * timers. Update counts the remaining time down and closes the panel when it runs out. It also
 * polls ad availability once per second alongside the Fyber availability event. Gem prices are
 * derived from minutes through GetFullChestUnlockPrice, and the tutorial paths credit or clamp
 * hard currency.
 */
using FyberPlugin;
using System;
using System.Linq;
using System.Text;
using FenleLio.UI;
using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Menu_ChestOptions : UI_PanelBase
{
    [SerializeField] public TextMeshProUGUI timerText;
    [SerializeField] public Image chestImage;
    [SerializeField] public TextMeshProUGUI gemPriceText;

    [SerializeField] public Button startTimerButton;
    [SerializeField] public Button halfTimerButton;
    [SerializeField] public Button completeTimerButton;

    /// <summary>
    /// One-shot callback that ClickedClose runs and then clears.
    /// </summary>
    public System.Action onHideStart;
    public Color dissabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// Completion time of the chest's timer; MinValue means no known running timer, which keeps
    /// Update from counting down.
    /// </summary>
    DateTime completedData = DateTime.MinValue;
    /// <summary>
    /// Seconds left until Update next refreshes the half-timer button.
    /// </summary>
    float updateButtonTime = 1f;
    [NonSerialized] public string tutorialText = string.Empty;
    [NonSerialized] public Tutorial tutorial = null;
    ChestController currentChest;
    /// <summary>
    /// Chest paid for with gems and waiting for its completion request; AutoOpenChest opens it and
    /// clears it.
    /// </summary>
    ChestController autoOpenChest;
    UI_Game_Main mainGame;
    float updateWatchAdButton = 0f;

    public int chestGemPrice
    {
        get
        {
            // Minutes left until completedData, truncated toward zero by the cast, then priced by
            // GetFullChestUnlockPrice.
            return GetFullChestUnlockPrice((int)completedData.Subtract(DateTime.Now).TotalMinutes);
        }
    }

    public static int GetFullChestUnlockPrice(int minutes)
    {
        // One gem per full ten minutes plus one: 45 minutes gives 4.5, cast to 4, plus 1 is 5, and
        // 0 to 9 minutes cost 1.
        return (int)(minutes / 10f) + 1;
    }

    public class PanelSetup : PanelSetupBase
    {
        public string data;
        public PanelSetup(string data)
        {
            this.data = data;
        }
    }

    public override void SetupPanel(PanelSetupBase panelData)
    {
        PanelSetup setup = panelData as PanelSetup;
        if (setup == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
        }
    }

    private void Awake()
    {
        // A video is requested as soon as the panel object exists and again on each show, so one
        // may already be loaded when the half-timer button is used.
        FyberManager.RequestRewardedVideoAd();
    }

    private void OnEnable()
    {

        // Paired with the removals in OnDisable, so a disabled panel stops receiving these static
        // ad events.
        FyberManager.OnRewardedVideoAvailabilityChanged += UpdateHalfTimerButton;
        FyberCallback.AdFinished += RewardedVideoFinished;
    }

    private void OnDisable()
    {

        FyberManager.OnRewardedVideoAvailabilityChanged -= UpdateHalfTimerButton;
        FyberCallback.AdFinished -= RewardedVideoFinished;
    }


    private void UpdateHalfTimerButton()
    {
        var text = "Menu_ChestOptions_ReduceTime";
        // While no video is loaded the button shows the loading key and is not clickable;
        // halfTimerButton must be a UI_Button for the label change.
        if (!FyberManager.HasRewardedVideoAd)
        {
            text = "Menu_ChestOptions_Loading";
        }
        (halfTimerButton as UI_Button).SetText(text);
        halfTimerButton.interactable = FyberManager.HasRewardedVideoAd;
    }

    public override void OnShowStarted()
    {
        FyberManager.RequestRewardedVideoAd();
        UpdateHalfTimerButton();
    }

    public override void OnShowComplete()
    {
        CanvasController.OpenPanel(Panels.Menu.TopBar, null, false);
    }

    public override void OnHideStarted()
    {
    }

    public override void OnHideComplete()
    {
    }

    public new void Update()
    {
        // Counting down needs both a chest and a known completion time from Show.
        if (currentChest!=null && completedData !=DateTime.MinValue)
        {
            if (completedData < DateTime.Now)
            {
                // Closing clears currentChest, so this branch runs only once after the time
                // passes.
                ClickedClose();
            }
            else
            {
                timerText.text = completedData.Subtract(DateTime.Now).GetXhXminText();
            }
        }
        // Ad availability is polled once per second in addition to the availability event.
        updateButtonTime -= Time.deltaTime;
        if(updateButtonTime <= 0)
        {
            updateButtonTime = 1f;
            UpdateHalfTimerButton();
        }
    }

    public void Show(ChestController chestInfo, DateTime completed, UI_Game_Main mainGame)
    {
        completedData = completed;
        this.mainGame = mainGame;
        currentChest = chestInfo;
        // The label first shows the chest's full duration; once a completion time is set, Update
        // replaces it with the remaining time every frame.
        timerText.text = new TimeSpan(0, 0, currentChest.secondsToUnlock).GetNiceTimeText().ToBoldString(); 
        chestImage.sprite = currentChest.GetComponentInChildren<Image>().sprite;
        var activeChest = mainGame.GetActiveChest();
        // A chest that is not the running one is priced on its full duration minus one minute:
        // 3600 seconds gives 59 minutes, 5.9 cast to 5, plus 1 is 6 gems; the running chest is
        // priced on its remaining time.
        if(activeChest == null || activeChest!= currentChest)
        {
            gemPriceText.text = (GetFullChestUnlockPrice(currentChest.secondsToUnlock / 60 - 1) + string.Empty);
        }
        else
        {
            gemPriceText.text = (chestGemPrice + string.Empty);
        }
        UpdateColor(chestInfo);
    }

    /// <summary>
    /// Resets the half-timer and complete buttons to white, enables the start button only when no
    /// chest is running and greys its own contents when disabled, while texts beside it under its
    /// parent are greyed when a different chest is running.
    /// </summary>
    private void UpdateColor(ChestController chestInfo)
    {
        ChestController activeChest = mainGame.GetActiveChest();
        Color colorMod = Color.white;
        if (activeChest != chestInfo)
        {
            colorMod = dissabledColor;
        }
        halfTimerButton.enabled = true;
        completeTimerButton.enabled = true;
        startTimerButton.enabled = activeChest == null;

        var imgs = halfTimerButton.GetComponentsInChildren<Image>();
        for(int i = 0; i < imgs.Length; i++)
        {
            imgs[i].color = Color.white;
        }
        var tms = halfTimerButton.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < tms.Length; i++)
        {
            tms[i].color = Color.white;
        }

        imgs = completeTimerButton.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++)
        {
            imgs[i].color = Color.white;
        }
        tms = completeTimerButton.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < tms.Length; i++)
        {
            tms[i].color = Color.white;
        }
        colorMod = Color.white;
        // Recomputed so that with no chest running, items outside the start button stay white.
        if(activeChest != chestInfo && activeChest!=null)
        {
            colorMod = dissabledColor;
        }
        imgs = startTimerButton.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++)
        {
            if(imgs[i].transform.IsChildOf(startTimerButton.transform))
            {
                imgs[i].color = startTimerButton.enabled ? Color.white : dissabledColor;
            }
            else
            {
                imgs[i].color = colorMod;
            }
        }
        // Texts are searched from the start button's parent, so labels beside the button are
        // included and get colorMod instead of the button's enabled state.
        tms = startTimerButton.transform.parent.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < tms.Length; i++)
        {
            if (tms[i].transform.IsChildOf(startTimerButton.transform))
            {
                tms[i].color = startTimerButton.enabled ? Color.white : dissabledColor;
            }
            else
            {
                tms[i].color = colorMod;
            }
            
        }
    }

    public void ClickedClose()
    {
        CanvasController.ClosePanel(Panels.Menu.TopBar);
        CanvasController.ClosePanel(Panels.Menu.ChestOptions);
        // Clearing currentChest stops Update's countdown, and onHideStart is cleared after its
        // call so it fires once per assignment.
        currentChest = null;
        if(onHideStart!=null)
        {
            onHideStart();
            onHideStart = null;
        }
    }

    public void ClickedStartTimer()
    {
        var activeChest = mainGame.GetActiveChest();
        if (activeChest == null)
        {
            // completedData is set before the tutorial step below so chestGemPrice is computed
            // from the new timer.
            completedData = mainGame.StartChestTimer(currentChest);
        }
        if (tutorial != null && GameData.GetInstance().playerData.IsShowingTutorial)
        {
            tutorial.SetTarget(0, completeTimerButton.transform as RectTransform);
            tutorial.SetDescription(Localizer.GetString(tutorialText));
            var cost = chestGemPrice;
            // During the tutorial the player is credited exactly the current full-unlock price,
            // and the tutorial is pointed at the complete button.
            GameData.GetInstance().playerData.hardCurrency += cost;
            GameAnalyticsManager.GemsSpent(Mathf.Abs(cost), "TutorialSkipWait");
        }
        UpdateColor(currentChest);
    }

    public void ClickedHalfTimer()
    {
        // The timer is started if no chest runs; the reduction itself is applied only when the
        // finished-ad callback arrives.
        ClickedStartTimer();
        FyberManager.ShowRewardedVideo();
    }

    private void RewardedVideoFinished(AdResult result)
    {
        // Null results, any other ad format, a non-OK status or a message other than
        // CLOSE_FINISHED grant nothing.
        if (result == null)
        {
            return;
        }

        // If it's rewarded video ad
        if (AdFormat.REWARDED_VIDEO == result.AdFormat)
        {
            // If it finished
            if ((AdStatus.OK == result.Status) &&
                ("CLOSE_FINISHED" == result.Message))
            {
                GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.UnlockChest);
                // The reduced completion time is stored, then Show reruns so the timer text, price
                // and button colours match it.
                completedData = mainGame.ReduceChestTimer(currentChest);
                Show(currentChest, completedData, mainGame);
            }
        }
    }

    public void AutoOpenChest()
    {
        // autoOpenChest is cleared and the Loader closed whether or not a chest was waiting.
        if(autoOpenChest != null)
        {
            mainGame.OpenBoughtChest(autoOpenChest);
        }
        autoOpenChest = null;
        CanvasController.ClosePanel(Panels.Menu.Loader);
    }

    void OnBoughtChest(int unlockPrice)
    {
        Debug.LogError("gemcost " + unlockPrice);
        // With too few gems nothing is deducted; the confirm callback closes TopBar and the non-UI
        // panels before opening the shop.
        if (unlockPrice > GameData.GetInstance().playerData.hardCurrency)
        {
            UI_Alert_Generic.Open(UI_Alert_Generic.Alert2Button.NotEnoughGemsGoToShopConfirm,
                        () =>
                        {
                            CanvasController.ClosePanel(Panels.Menu.TopBar, null, false);
                            CanvasController.CloseAllNonUIPanels(() =>
                            {
                                var panel = CanvasController.GetPanel<UI_Game_Main>();
                                panel.ShowShop();
                            });
                        },
                   null,
                   true,
                   true);
            return;
        }
        // Gems are deducted and the chest remembered before the completion request; its callback
        // closes the Loader, returns to the previous panel and only then opens the chest on
        // success or forgets it on failure.
        GameData.GetInstance().playerData.hardCurrency -= unlockPrice;
        CanvasController.ClosePanel(Panels.Menu.TopBar, null, false);
        autoOpenChest = currentChest;
        CanvasController.OpenPanel(Panels.Menu.Loader, null, true);
        mainGame.CompleteChestTimer(currentChest, (bool succeeded) =>
        {
            CanvasController.ClosePanel(Panels.Menu.Loader, null, false);
            CanvasController.ReturnToPreviousPanel(() =>
            {

                if (succeeded)
                {
                    AutoOpenChest();
                    Debug.LogError("succeeded open chest");
                }
                else
                {
                    Debug.LogError("failed open chest");
                    autoOpenChest = null;
                }
            });
        });
    }

    public void ClickedComplete()
    {
        // The price is read before any branch, so the tutorial branch uses the remaining-time
        // price from before completion.
        var unlockPrice = chestGemPrice;
        
        if (tutorial != null && GameData.GetInstance().playerData.IsShowingTutorial)
        {
            mainGame.CompleteChestTimer(currentChest);
            ClickedClose();
            // The balance is clamped at zero. Example: 3 gems and a price of 5 give newTotal 0 and
            // diff 3; 10 gems give newTotal 5 and diff 5.
            var newTotal = Mathf.Max(GameData.GetInstance().playerData.hardCurrency - unlockPrice, 0);
            var diff = GameData.GetInstance().playerData.hardCurrency - newTotal;
            if (diff > 0)
            {
                GameAnalyticsManager.GemsAcquired(diff, "TutorialAbove0Gems");
            }
            else
            {
                GameAnalyticsManager.GemsSpent(diff, "TutorialAbove0Gems");
            }
            GameData.GetInstance().playerData.hardCurrency =  newTotal;
        }
        else if(mainGame.GetActiveChest() == null)
        {
            // When no chest is running, the full duration is priced as Show prices it.
            int gemCost = GetFullChestUnlockPrice(currentChest.secondsToUnlock / 60 - 1);
            OnBoughtChest(gemCost);
        }
        else if(currentChest == mainGame.GetActiveChest())
        {
            // The running chest is priced on its remaining minutes.
            OnBoughtChest(chestGemPrice);
        }
        else
        {
            // Reached when a different chest's timer is running; nothing is charged.
            Debug.LogError("Invalid Chest unlock atttempt");
        }
    }

}
