/*
 * Runs the pre-fight screen, which shows both players' hero icons, equipped items, summed stats,
 * names and trophies, then counts down frame by frame into the match. `OnShowStarted` fills the
 * labels through `UpdateHeroes` and resets every timer, so each showing starts fresh. `Update`
 * activates `PreWindow` once per showing. In multiplayer it then keeps both player objects hidden
 * and repeatedly reports done loading until `DoneLoadingPlayers` holds more than one entry. After
 * that it advances the countdown, plays both intros at 2 seconds, and at zero stamps
 * `startMatchTime`, closes the panel and sets the game status to in progress.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using FenleLio;
using FenleLio.UI;
using UnityEngine;
using UnityEngine.UI;

public class UI_InGame_FightBegin : UI_PanelBase {

    public Animator PreWindow;
    public Image TopHeroFrame;
    public Image BotHeroFrame;

    public TextMeshProUGUI TopHeroTrophies;
    public TextMeshProUGUI BotHeroTrophies;

    public TextMeshProUGUI TopPlayerNames;
    public TextMeshProUGUI BotPlayerNames;

    private bool _sentDoneLoading = false;
    private float _sendTimer = 0;
    private bool _hasPlayedIntro = false;
    private float _beginFightTimer = 0;

    public float _countdownTimer = 4;
    /// <summary>
    /// Starts at -1 as a "not yet captured" marker. The first showing copies the inspector value of
    /// `_countdownTimer` into it, so later showings restart from that value rather than from the
    /// negative leftover of the previous countdown.
    /// </summary>
    private float originalCountdownTimer = -1;

    public List<Image> TopFrames = new List<Image>();
    public List<Image> TopIcons = new List<Image>();
    public List<Image> TopRarity = new List<Image>();
    public List<TextMeshProUGUI> TopItemLevel = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> TopItemStats = new List<TextMeshProUGUI>();

    public List<Image> BotFrames = new List<Image>();
    public List<Image> BotIcons = new List<Image>();
    public List<Image> BotRarity = new List<Image>();
    public List<TextMeshProUGUI> BotItemLevel = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> BotItemStats = new List<TextMeshProUGUI>();
    public List<Sprite> itemRaritys = new List<Sprite>();
    public int longestPlayerName = 15;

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
        if (originalCountdownTimer < 0)
        {
            originalCountdownTimer = _countdownTimer;
        }
        UpdateHeroes();
        _sentDoneLoading = false;
        _sendTimer = 0;
        _hasPlayedIntro = false;
        _beginFightTimer = 0;
        _countdownTimer = originalCountdownTimer;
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

    public void Update()
    {

        // Both branches do the same thing: activate `PreWindow` once per showing, in single and
        // multiplayer alike.
        if (!_sentDoneLoading && !GameData.GetInstance().Singelplayer)
        {
            _sentDoneLoading = true;
            PreWindow.gameObject.SetActive(true);
        }
        else if (!_sentDoneLoading && GameData.GetInstance().Singelplayer)
        {
            PreWindow.gameObject.SetActive(true);
            _sentDoneLoading = true;
        }

        // In multiplayer, every frame with one or no players done loading ends here, so the
        // countdown cannot start. `DoneLoading` is resent once more than 0.2 s have accumulated
        // and the `PreWindow` state's `normalizedTime` exceeds 1, meaning it has played through
        // once. The timer resets only when a send actually happens.
        if (InGameManager.instance.DoneLoadingPlayers.Count <= 1 && !GameData.GetInstance().Singelplayer)
        {
            _sendTimer += Time.deltaTime;
            if (_sendTimer > 0.2f)
            {
                if(PreWindow.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
                {
                    InGameManager.instance.Players[0].NetworkProxyClient.DoneLoading();
                    _sendTimer = 0;
                }
            }
            if (InGameManager.instance.Players[0].gameObject.activeSelf)
            {
                InGameManager.instance.Players[0].gameObject.SetActive(false);
            }
            if (InGameManager.instance.Players[1].gameObject.activeSelf)
            {
                InGameManager.instance.Players[1].gameObject.SetActive(false);
            }

            return;
        }

        // Both timers advance in the same frames. With the default `_countdownTimer` of 4, the
        // intros start after 2 s and the match begins after 4 s.
        _countdownTimer -= Time.deltaTime;
        _beginFightTimer += Time.deltaTime;

        if (!_hasPlayedIntro && _beginFightTimer > 2f)
        {
            InGameManager.instance.Players[0].gameObject.SetActive(true);
            InGameManager.instance.Players[1].gameObject.SetActive(true);
            InGameManager.instance.Players[0].PlayIntro();
            InGameManager.instance.Players[1].PlayIntro();
            _hasPlayedIntro = true;

            PreWindow.Play("preFightScreen_out");
        }
        if (_countdownTimer < 0)
        {
            GameData.GetInstance().startMatchTime = DateTime.Now;
            CanvasController.ClosePanel(Panels.InGame.FightBegin);
            InGameManager.instance.GameStatus = GameStatusEnum.InProgress;
            if (GameData.GetInstance().playerData.IsShowingTutorial)
            {
                InGameManager.instance.StartTutorial();
            }
        }
    }

    /// <summary>
    /// Top widgets show the local player (`Players[0]`) and bottom widgets show the opponent
    /// (`Players[1]`). Every item frame is hidden first, then one frame is re-enabled per used
    /// item. Each item's type cast to int indexes the per-slot lists, and its `dropRate` cast to
    /// int indexes `itemRaritys`, so both values must fall within those lists.
    /// </summary>
    public void UpdateHeroes()
    {
        if (InGameManager.instance.Players[0].GetHero() != null)
        {
            TopHeroFrame.sprite = InGameManager.instance.Players[0].GetHero().icon;
        }
        if (InGameManager.instance.Players[1].GetHero() != null)
        {
            BotHeroFrame.sprite = InGameManager.instance.Players[1].GetHero().icon;
        }
        BotPlayerNames.text = InGameManager.instance.Players[1].playerName.GetFit(longestPlayerName);
        BotHeroTrophies.text = InGameManager.instance.Players[1].trophies;


        for (int i = 0; i < TopFrames.Count; i++)
        {
            TopFrames[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < BotFrames.Count; i++)
        {
            BotFrames[i].gameObject.SetActive(false);
        }

        if (InGameManager.instance.Players[0].GetHero() != null)
        {
            List<ItemTemplate> usedItems = InGameManager.instance.Players[0].GetHero().GetUsedItems();
            if(usedItems != null)
            {
                for (int i = 0; i < usedItems.Count; i++)
                {
                    TopFrames[(int)usedItems[i].type].gameObject.SetActive(true);
                    this.TopIcons[(int)usedItems[i].type].sprite = usedItems[i].image;
                    this.TopRarity[(int)usedItems[i].type].sprite = this.itemRaritys[(int)usedItems[i].dropRate];
                    this.TopItemLevel[(int)usedItems[i].type].text = usedItems[i].level.ToString();
                }
            }

            

            // The top stats sum the equipment's values, scale each sum by one component of the set
            // bonus (x for attack, y for defence, z for hp), and add the hero's base stat. Format
            // `"0"` rounds to a whole number. For example, base attack 50 plus 20 × 1.5 shows
            // "80".
            HeroEquipment equipment = GameData.GetInstance().GetEquipment(InGameManager.instance.Players[0].GetHero());
            int attack = 0;
            int def = 0;
            int hp = 0;
            if(equipment != null)
            {
                for(int i = 0; i < equipment.equipedItems.Count; i++)
                {
                    attack += equipment.equipedItems[i].GetAttackValue();
                    def += equipment.equipedItems[i].GetDefenceValue();
                    hp += equipment.equipedItems[i].GetHpValue();
                }
            }

            Vector3 setMultiplier = PlayFabHandler.instance.balancing.GetSetBonus(equipment != null ? equipment.equipedItems : null, InGameManager.instance.Players[0].GetHero().Id);

            this.TopItemStats[0].text = ((InGameManager.instance.Players[0].GetHero().baseAttack) + (attack * setMultiplier.x)).ToString("0");
            this.TopItemStats[1].text = ((InGameManager.instance.Players[0].GetHero().baseDefence) + (def * setMultiplier.y)).ToString("0");
            this.TopItemStats[2].text = ((InGameManager.instance.Players[0].GetHero().baseHp) + (hp * setMultiplier.z)).ToString("0");
        }

        if (InGameManager.instance.Players[1].GetHero() != null)
        {
            List<ItemTemplate> usedItems = InGameManager.instance.Players[1].GetHero().GetUsedItems();
            if(usedItems != null)
            {
                for (int i = 0; i < usedItems.Count; i++)
                {
                    BotFrames[(int)usedItems[i].type].gameObject.SetActive(true);
                    this.BotIcons[(int)usedItems[i].type].sprite = usedItems[i].image;
                    this.BotRarity[(int)usedItems[i].type].sprite = this.itemRaritys[(int)usedItems[i].dropRate];
                    this.BotItemLevel[(int)usedItems[i].type].text = usedItems[i].level.ToString();
                }
            }

            // The bottom stats sum the opponent's used items instead of stored equipment. Base
            // values come from the opponent's level, taking z as attack, y as defence and x as hp,
            // while the set multiplier keeps x, y, z as attack, defence, hp. Plain `ToString` can
            // show decimals: 40 + 10 × 1.25 shows "52.5".
            List<ItemTemplate> itemStats = InGameManager.instance.Players[1].GetHero().GetUsedItems();
            int attack = 0;
            int def = 0;
            int hp = 0;
            if(itemStats != null)
            {
                for(int i = 0; i < itemStats.Count; i++)
                {
                    attack += itemStats[i].GetAttackValue();
                    def += itemStats[i].GetDefenceValue();
                    hp += itemStats[i].GetHpValue();
                }
            }
            Vector3 baseStats = PlayFabHandler.instance.balancing.GetPlayerStats(InGameManager.instance.Players[1].playerLevel);

            Vector3 setMultiplier = PlayFabHandler.instance.balancing.GetSetBonus(itemStats, InGameManager.instance.Players[1].GetHero().Id);

            this.BotItemStats[0].text = ((baseStats.z) + (attack * setMultiplier.x)).ToString();
            this.BotItemStats[1].text = ((baseStats.y) + (def * setMultiplier.y)).ToString();
            this.BotItemStats[2].text = ((baseStats.x) + (hp * setMultiplier.z)).ToString();
        }

        TopHeroTrophies.text = GameData.GetInstance().playerData.trophies.ToString();
        TopPlayerNames.text = GameData.GetInstance().playerData.playerName.GetFit(longestPlayerName);
        if (GameData.GetInstance().playerData.IsShowingTutorial)
        {
            TopPlayerNames.text = "You";
        }

        // Stores the trophy change that `EloRating.UpdateScores` gives with its third argument
        // false, minus the current trophies. For example, a result of 985 from 1000 trophies
        // stores "-15". `int.Parse` throws if the opponent's trophies, after `RemoveBold`, are not
        // an integer.
        int isIngameValue = (EloRating.UpdateScores(GameData.GetInstance().playerData.trophies, int.Parse(InGameManager.instance.Players[1].trophies.RemoveBold()), false) - GameData.GetInstance().playerData.trophies);
        PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.IS_INGAME, isIngameValue.ToString());
    }
    #endregion
}
