/*
 * Drives the settings menu panel: on show it places the music and sound toggle handles from the
 * current mute flags and fills in the client and server version labels. Its button handlers flip
 * those flags, restore purchases, open the name panel, or open a social page that grants a
 * daily-gift chest once. Two testing actions rewrite the shared player data. Each logs the change
 * to analytics before overwriting, because the logged differences come from the old values.
 */
using FenleLio.UI;
using UnityEngine;
using TMPro;
using System;

public class UI_Menu_Settings : FenleLio.UI.UI_PanelBase
{

    #region TESTING BUTTONS

    [ContextMenu("Start Tutorial")]
    public void StartTutorialNow()
    {
        GameData.GetInstance().playerData.IsShowingTutorial = true;
    }

    [ContextMenu("Reset Device")]
    public void ResetDevice()
    {
        // Each balance is reported as spent before it is zeroed below, so analytics records the
        // full amount the reset removes.
        GameAnalyticsManager.CoinsSpent(GameData.GetInstance().playerData.softCurrency, "ResetDevice");
        GameAnalyticsManager.GemsSpent(GameData.GetInstance().playerData.hardCurrency, "ResetDevice");
        GameAnalyticsManager.ExpSpent(GameData.GetInstance().playerData.exp, "ResetDevice");

        // The reset target is 1500 trophies: at 1200 the difference is 300 and is logged as
        // acquired, and at 1800 it is -300 and takes the spent branch.
        int trophiesDiff = 1500 - GameData.GetInstance().playerData.trophies;
        if (trophiesDiff > 0)
        {
            GameAnalyticsManager.TrophiesAcquired(trophiesDiff, "ResetDevice");
        }
        else
        {
            GameAnalyticsManager.TrophiesSpent(trophiesDiff, "ResetDevice");
        }

        GameData.GetInstance().playerData.trophies = 1500;
        GameData.GetInstance().playerData.exp = 0;
        GameData.GetInstance().playerData.lastLevel = 1;
        GameData.GetInstance().playerData.hardCurrency = 0;
        GameData.GetInstance().playerData.softCurrency = 0;
        // The next free chest is due one daily-gift chest duration from now, with the duration
        // taken in seconds from the balancing data.
        GameData.GetInstance().playerData.freeChest = System.DateTime.Now.Add(new System.TimeSpan(0, 0, PlayFabHandler.instance.balancing.GetChestDuration(ChestController.ChestType.DailyGift)));
        GameData.GetInstance().playerData.selectedHero = 0;
        GameData.GetInstance().playerData.ClearHeroes();
        GameData.GetInstance().playerData.ClearEquipment();
        GameData.GetInstance().playerData.ClearItems();
        GameData.GetInstance().playerData.ClearChests();
        PlayerPrefs.DeleteKey("HasPromtedForPush");

        // Calls the backend new-user setup only after the local fields are reset, re-arms the
        // tutorial, then quits the application.
        PlayFabHandler.instance.SetNewUserData();
        StartTutorialNow();
        Application.Quit();
    }

    /// <summary>
    /// Sets hard currency to 1000, soft currency to 10000 and trophies to 10000, logging each
    /// difference from the current value first, then adds every hero and one of every item. For
    /// example, 2500 coins gives 7500, which is logged as acquired.
    /// </summary>
    public void UnlockAll()
    {
        // Track gems and coins
        int softCurrencyDiff = 10000 - GameData.GetInstance().playerData.softCurrency;
        int hardCurrencyDiff = 1000 - GameData.GetInstance().playerData.hardCurrency;

        if (softCurrencyDiff > 0)
        {
            GameAnalyticsManager.CoinsAcquired(softCurrencyDiff, "UnlockAll");
        }
        else
        {
            GameAnalyticsManager.CoinsSpent(softCurrencyDiff, "UnlockAll");
        }
        if (hardCurrencyDiff > 0)
        {
            GameAnalyticsManager.GemsAcquired(hardCurrencyDiff, "UnlockAll");
        }
        else
        {
            GameAnalyticsManager.GemsSpent(hardCurrencyDiff, "UnlockAll");
        }

        // Track trophies
        int trophiesDiff = 10000 - GameData.GetInstance().playerData.trophies;
        if (trophiesDiff > 0)
        {
            GameAnalyticsManager.TrophiesAcquired(trophiesDiff, "UnlockAll");
        }
        else
        {
            GameAnalyticsManager.TrophiesSpent(trophiesDiff, "UnlockAll");
        }

        GameData.GetInstance().playerData.hardCurrency = 1000;
        GameData.GetInstance().playerData.softCurrency = 10000;
        GameData.GetInstance().playerData.trophies = 10000;
        for (int a = 0; a < GameData.GetInstance().allHeroes.Count; a++)
        {
            GameData.GetInstance().playerData.AddHero(GameData.GetInstance().allHeroes[a]);
        }
        for (int a = 0; a < GameData.GetInstance().allItems.Count; a++)
        {
            GameData.GetInstance().playerData.AddItem(GameData.GetInstance().allItems[a], 1);
        }
    }

    #endregion

    /// <summary>
    /// The muted flag is passed to Move, so each handle's position tracks its mute state.
    /// </summary>
    public PositionLerper musicPosition, soundPosition;

    public TextMeshProUGUI ClientVersion, ServerVersion;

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
        // Panel data of another type only logs an error, and the payload string is never read.
        var dataVal = panelData as PanelSetup;

        if (dataVal == null)
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
    }

    public override void OnShowStarted()
    {
        // The handles are re-placed each time the panel starts showing, so the toggles match the
        // mute flags even if they changed while the panel was hidden.
        musicPosition.Move(FenleLio.Audio.SoundManager.MusicMuted, 0.3f);
        soundPosition.Move(FenleLio.Audio.SoundManager.SoundMuted, 0.3f);
        ClientVersion.text = "Client Version: " + GameData.CURRENT_VERSION;
        ServerVersion.text = "Server Version: " + GameData.GetInstance().LiveVersion;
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

    public void ClickedClose()
    {
        CanvasController.ReturnToPreviousPanel();
    }

    public void ToggleMusic()
    {
        // Flips the global flag first so that the handle moves to the new state.
        FenleLio.Audio.SoundManager.MusicMuted = !FenleLio.Audio.SoundManager.MusicMuted;
        musicPosition.Move(FenleLio.Audio.SoundManager.MusicMuted, 0.3f);
        FenleLio.Audio.SoundManager.ForcePlaySingleFire("SlideButton");
    }

    public void ToggleSFX()
    {
        FenleLio.Audio.SoundManager.SoundMuted = !FenleLio.Audio.SoundManager.SoundMuted;
        soundPosition.Move(FenleLio.Audio.SoundManager.SoundMuted, 0.3f);
        FenleLio.Audio.SoundManager.ForcePlaySingleFire("SlideButton");
    }

    private string GetText(bool isOn)
    {
        return (isOn ? "On".ToBoldString() : "Off".ToBoldString());
    }

    public void RestorePurchases()
    {
        IAPManager.RestorePurchases();
    }

    public void ConnectToFacebook()
    {
    }

    public void Credits()
    {
    }

    public void OpenCCFaceBook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio/");
        // The flag is set before the reward panel opens, so the chest is granted once and later
        // clicks only open the page.
        if (!GameData.GetInstance().playerData.hasLikedFB)
        {
            GameData.GetInstance().playerData.hasLikedFB = true;

            CanvasController.OpenPanel(Panels.Menu.RewardOpen);
            var rewardOpenPanel = CanvasController.GetPanel<UI_Menu_RewardOpen>();
            // A copy of the daily-gift chest object is instantiated and added to the reward panel
            // only if GetPanel returns one.
            GameObject reward = Instantiate(GameData.GetChest(ChestController.ChestType.DailyGift).gameObject);
            if (rewardOpenPanel != null)
            {
                rewardOpenPanel.AddChest(reward);
            }
        }
    }

    public void OpenChangeName()
    {
        CanvasController.OpenPanel(Panels.Menu.SelectName);
    }
}
