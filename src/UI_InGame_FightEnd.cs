/*
 * Shows the end-of-match panel: both names, winner or loser labels, and hero icons. It reports the
 * match length and outcome to analytics, then opens the reward panel after a 3-second delay
 * counted in `Update`.
 */
using System;
using FenleLio;
using FenleLio.Loading;
using FenleLio.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;

public class UI_InGame_FightEnd : UI_PanelBase
{
    public TextMeshProUGUI youName;
    public TextMeshProUGUI youResult;
    public Image youProfile;
    public TextMeshProUGUI opponentName;
    public TextMeshProUGUI opponentResult;
    public Image opponentProfile;

    #region PanelSetupData class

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

    public override void SetupPanel(PanelSetupBase panelData)
    {
        var data = panelData as PanelSetup;
        if (data == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
            return;
        }
    }

    public override void OnShowStarted()
    {
        opponentName.text = InGameManager.instance.Players[1].playerName.ToBoldString();
        youName.text = GameData.GetInstance().playerData.playerName.ToBoldString();
        if (GameData.GetInstance().playerData.IsShowingTutorial)
        {
            youName.text = "You";
        }
        // Any status other than `Victory` marks the local player as the loser.
        if (InGameManager.instance.GameStatus == GameStatusEnum.Victory)
        {
            youResult.text = "<b>WINNER<b>";
            opponentResult.text = "<b>LOSER<b>";
        }
        else
        {
            youResult.text = "<b>LOSER<b>";
            opponentResult.text = "<b>WINNER<b>";
        }

        if (InGameManager.instance.Players[0].GetHero() != null)
        {
            youProfile.sprite = InGameManager.instance.Players[0].GetHero().icon;
        }
        if (InGameManager.instance.Players[1].GetHero() != null)
        {
            opponentProfile.sprite = InGameManager.instance.Players[1].GetHero().icon;
        }

        _timer = 3f;

        // Match length runs from `startMatchTime`, which the fight-begin panel sets when its
        // countdown ends.
        float timeInMatch = (float)DateTime.Now.Subtract(GameData.GetInstance().startMatchTime).TotalSeconds;
        GameAnalyticsManager.MatchEnded(!GameData.GetInstance().Singelplayer, timeInMatch, InGameManager.instance.GameStatus == GameStatusEnum.Victory);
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
    /// <summary>
    /// Leaves the match by reloading `GameScene` immediately.
    /// </summary>
    public void ClickedBackToMenu()
    {
        LoadingController.LoadSceneNow(SceneName.GameScene);
    }
    #endregion

    /// <summary>
    /// -1 marks the delay as finished. `OnShowStarted` sets it to 3, and `Update` counts it down,
    /// opens the reward panel once when it drops below zero, then parks it at -1 so the panel is
    /// not reopened every frame.
    /// </summary>
    private float _timer;
    public void Update()
    {
        if (_timer != -1)
        {
            _timer -= Time.deltaTime;
            if (_timer < 0)
            {
                CanvasController.OpenPanel(Panels.Menu.Reward);

                _timer = -1;
            }
        }
    }
}
