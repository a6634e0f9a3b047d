/*
 * Lets the player watch up to three rewarded video ads through the Fyber plugin. Each finished ad
 * raises playerData.currentAdBoost by one and extends currentAdBoostTime by 30 minutes.
 * OnShowStarted fills the progress bars, writes the gold and XP boost percentages from balancing,
 * requests an ad and sets the button. OnEnable and OnDisable tie the availability and ad-finished
 * events to the panel's enabled lifetime. WatchAd opens the Loader panel, starts a 5-second
 * timeout and plays the video. RemoveLoader, guarded by isLoaderOpen, closes the loader once,
 * whichever of the timeout, ad finish or Close comes first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FenleLio.UI;
using TMPro;
using System.Collections.Generic;
using FyberPlugin;

public class UI_Menu_WatchAdVideo : UI_PanelBase
{
	public class PanelSetup : UI_PanelBase.PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

    public TextMeshProUGUI timeRemaining;
    public Sprite notWatchedImage, watchedImage;



    public List<Image> watchedBars = new List<Image>();

    public List<TextMeshProUGUI> goldBoostText = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> xpBoostText = new List<TextMeshProUGUI>();

    public UI_Button watchAdButton;

    /// <summary>
    /// Countdown in seconds; Update refreshes the button each time it reaches zero, besides the
    /// availability event.
    /// </summary>
    private float updateButtonTime = 1f;
    /// <summary>
    /// Set by RemoveLoaderTimeout when it starts and cleared by RemoveLoader, so a second
    /// RemoveLoader call does nothing.
    /// </summary>
    private bool isLoaderOpen = false;

    // Setup Panel with incoming data, called after panel is created via Show on CanvasController
    public override void SetupPanel(UI_PanelBase.PanelSetupBase panelData)
	{
		PanelSetup castedPanelData = panelData as PanelSetup;
		if (castedPanelData == null)
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
	}

	// Called by AnimationController on panel show start
	public override void OnShowStarted()
    {
        // The number of ads watched is also the number of filled bars, so it must not exceed
        // watchedBars.Count.
        int watchedBarsCount = GameData.GetInstance().playerData.currentAdBoost;

        // Clears every bar first, then fills the first N. For example, boost 2 with three bars
        // marks bars 0 and 1 as watched and bar 2 as not watched.
        for (int i = 0; i < watchedBars.Count; i++)
        {
            watchedBars[i].sprite = notWatchedImage;
        }

        for (int i = 0; i < watchedBarsCount; i++)
        {
            watchedBars[i].sprite = watchedImage;
        }

        for (int i = 0; i < goldBoostText.Count; i++)
        {
            // Label i shows the level i+1 multiplier as a percentage: (multiplier − 1) × 100, plus
            // 0.01, formatted with no decimals. For example, 1.25 gives 25.01, shown as "+25%".
            goldBoostText[i].text = ("+" + (((PlayFabHandler.instance.balancing.GetGoldBoost(i+1) - 1f) * 100f) + 0.01f).ToString("0") +"%").ToBoldString();
        }

        for (int i = 0; i < xpBoostText.Count; i++)
        {
            xpBoostText[i].text = ("+" + (((PlayFabHandler.instance.balancing.GetXPBoost(i + 1) - 1f) * 100f) + 0.01f).ToString("0") +"%").ToBoldString();
        }

        // Asks for an ad so one may be ready; when availability changes, the subscribed
        // UpdateWatchAdButton refreshes the button.
        FyberManager.RequestRewardedVideoAd();



        UpdateWatchAdButton();
    }

    private void OnEnable()
    {
        FyberManager.OnRewardedVideoAvailabilityChanged += UpdateWatchAdButton;

        FyberCallback.AdFinished += RewardedVideoFinished;
    }

    private void OnDisable()
    {
        FyberManager.OnRewardedVideoAvailabilityChanged -= UpdateWatchAdButton;

        FyberCallback.AdFinished -= RewardedVideoFinished;
    }

    private void UpdateWatchAdButton()
    {
        // Stays "Full" once three ads are counted; below three it shows "Loading" or "Watch"
        // depending on whether an ad is ready.
        string buttonID = "Menu_WatchAdVideo_Full";

        if (GameData.GetInstance().playerData.currentAdBoost < 3)
        {
            if (!FyberManager.HasRewardedVideoAd)
            {
                buttonID = "Menu_WatchAdVideo_Loading";                
            }
            else
            {
                buttonID = "Menu_WatchAdVideo_Watch";                
            }
        }

        watchAdButton.SetText(buttonID);
        // The button can be clicked only below three ads with an ad available.
        watchAdButton.interactable = GameData.GetInstance().playerData.currentAdBoost < 3 && FyberManager.HasRewardedVideoAd;
    }

    // Called by AnimationController on panel show complete
    public override void OnShowComplete()
	{
	
	}

	// Called by AnimationController on panel hide start
	public override void OnHideStarted()
	{
		
	}

	// Called by AnimationController on panel hide complete
	public override void OnHideComplete()
	{						
        
	}

    public void Update()
    {
        // Once the boost has expired, the bars are cleared once, with bar 0 checked as the marker,
        // and a zero TimeSpan is shown. Otherwise the time left is shown.
        if( GameData.GetInstance().playerData.currentAdBoostTime < System.DateTime.Now)
        {
            if(watchedBars[0].sprite == watchedImage)
            {
                for (int i = 0; i < watchedBars.Count; i++)
                {
                    watchedBars[i].sprite = notWatchedImage;
                }
            }

            timeRemaining.text = new System.TimeSpan().GetXhXminText(false);
        }
        else
        {
            timeRemaining.text = (GameData.GetInstance().playerData.currentAdBoostTime - System.DateTime.Now).GetXhXminText(false);
        }

        updateButtonTime -= Time.deltaTime;

        // Limits the button refresh to about once per second.
        if(updateButtonTime <= 0)
        {
            updateButtonTime = 1f;
            UpdateWatchAdButton();
        }
    }

    // Called by clicking the Close button
    public void ClickedClose()
    {
        // Closes the loader if an ad was started but never finished.
        RemoveLoader();
        CanvasController.ReturnToPreviousPanel();
    }

    public void WatchAd()
    {
        int watchedBarsCount = GameData.GetInstance().playerData.currentAdBoost;

        if(watchedBarsCount >= 3)
        {
            return;
        }

        if (FyberManager.HasRewardedVideoAd)
        {
            // The loader and its timeout start before the video, so the loader still closes after
            // 5 seconds if no finish callback arrives.
            CanvasController.OpenPanel(Panels.Menu.Loader);
            // Started by name so that RemoveLoader can stop it with the same string.
            StartCoroutine("RemoveLoaderTimeout");
            FyberManager.ShowRewardedVideo();
        }
        else
        {
            UI_Alert_Generic.Open(UI_Alert_Generic.Alert1Button.NoVideoes);
        }
          
        UpdateWatchAdButton();
    }

    private IEnumerator RemoveLoaderTimeout()
    {
        // Runs synchronously inside StartCoroutine up to the yield, so the flag is set before
        // ShowRewardedVideo is called.
        isLoaderOpen = true;
        yield return new WaitForSeconds(5);
        RemoveLoader();
    }

    private void RemoveLoader()
    {
        if(!isLoaderOpen)
        {
            return;
        }

        // Stops the pending timeout so it cannot close the loader again later.
        StopCoroutine("RemoveLoaderTimeout");

        isLoaderOpen = false;

        CanvasController.ClosePanel(Panels.Menu.Loader);

        UpdateWatchAdButton();
    }

    public void RewardedVideoFinished(AdResult result)
    {
        

        // A reward is counted only for a non-null rewarded-video result with OK status and the
        // "CLOSE_FINISHED" message; any other result just removes the loader.
        if (result != null)
        {
            if (result.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                if (result.Status == AdStatus.OK)
                {
                    if (result.Message == "CLOSE_FINISHED")
                    {
                        int watched = GameData.GetInstance().playerData.currentAdBoost + 1;

                        // Above three, the handler returns before changing the boost and before
                        // RemoveLoader, leaving the loader to the timeout.
                        if(watched >3)
                        {
                            watched = 3;

                            return;
                        }

                        for (int i = 0; i < watchedBars.Count; i++)
                        {
                            watchedBars[i].sprite = notWatchedImage;
                        }

                        for (int i = 0; i < watched; i++)
                        {
                            watchedBars[i].sprite = watchedImage;
                        }

                        GameData.GetInstance().playerData.currentAdBoost = watched;

                        // An expired boost restarts at now + 30 minutes; an active one is
                        // extended. For example, 10 minutes left plus a second ad gives 40
                        // minutes.
                        if (GameData.GetInstance().playerData.currentAdBoostTime < System.DateTime.Now)
                        {
                            GameData.GetInstance().playerData.currentAdBoostTime = System.DateTime.Now + new System.TimeSpan(0, 30, 0);
                        }
                        else
                        {
                            GameData.GetInstance().playerData.currentAdBoostTime += new System.TimeSpan(0, 30, 0);
                        }

                        // Sends one analytics event for the boost level just reached.
                        if(watched == 1)
                        {
                            GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.BoostExp1);
                        }
                        if (watched == 2)
                        {
                            GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.BoostExp2);
                        }
                        if (watched == 3)
                        {
                            GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.BoostExp3);
                        }

                        print("Video finished");
                    }
                }
            }
        }

        // Reached for every result except the capped case, so the loader closes after the ad
        // returns.
        RemoveLoader();
    }
}
