/*
 * Drives the in-game main panel: its handlers either load another scene through LoadingController
 * or open the Reward panel through CanvasController, while the lifecycle overrides and Update do
 * nothing. The player bar, text and icon arrays are only inspector-assigned fields and are not
 * read in this class.
 */
using FyberPlugin;
using FenleLio.UI;
using FenleLio.Loading;
using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_InGame_Main : UI_PanelBase
{
    public HealthBar[] playerHpBars;
    public RageBar[] playerRageBars;
    public TextMeshProUGUI[] playerTrophyText;
    public TextMeshProUGUI[] playerNames;
    public Image[] playerHeroIcons;

    public class PanelSetup : PanelSetupBase
    {
        public string data;
        public PanelSetup(string data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Only checks that the argument is this panel's own PanelSetup type; a wrong or null argument
    /// is logged and otherwise ignored, and the data string is never used.
    /// </summary>
    public override void SetupPanel(PanelSetupBase panelData)
    {
        PanelSetup setup = panelData as PanelSetup;
        if (setup == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
        }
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

    public void ClickedBackToMenu()
    {
        LoadingController.LoadSceneNow(SceneName.GameScene, null, false);
    }

    public new void Update()
    {
       

    }

  

    public void PlayGameClicked()
    {
        CanvasController.OpenPanel(Panels.Menu.Reward, null, true);
    }

    public void ShowHeroes()
    {
        // ShowHeroes and ShowItems differ only in this static flag, which is set before the load
        // call so it already holds its value when HeroScene loads.
        UI_Game_Hero.showItems = false;

        LoadingController.LoadSceneNow(SceneName.HeroScene, null, false);
    }

    public void ShowItems()
    {
        UI_Game_Hero.showItems = true;

        LoadingController.LoadSceneNow(SceneName.HeroScene, null, false);
    }

}
