/*
 * Runs the game's home screen. On show it checks the client version, builds or reuses the bottom
 * navigation bar, picks the arena from the player's trophies, starts name selection or the
 * starting-hero flow for new players, connects to Photon and puts the saved chests into their
 * slots. Each frame, Update watches the connection and matchmaking, and turns each slot's time in
 * playerData.chestCompleted into labels, sprites and fades: DateTime.MinValue means the timer has
 * not started, DateTime.MaxValue means the chest is ready to claim, and any other value is when
 * the running unlock ends. A tap on a slot goes through OpenChest, while StartChestTimer,
 * CompleteChestTimer and ReduceChestTimer change those times and save them. The static
 * tutorialStep counter is shared by all the tutorial callbacks.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UI_Game_Main : FenleLio.UI.UI_PanelBase
{
    /// <summary>
    /// Home-screen tutorial overlay. OnEnable moves it under this panel, and ShowItems can destroy
    /// it, so every use checks it against null; Unity makes a destroyed object compare equal to
    /// null.
    /// </summary>
    public Tutorial tutorial;
    /// <summary>
    /// Prefab that Init instantiates only while currentBotBar is null, so one bar is created and
    /// then reused each time the panel is shown.
    /// </summary>
    public GameObject bottomBar;
    public DailyChallengeButton dailyChallengeButton;

    /// <summary>
    /// The live bottom bar. Init stores it in BottomBar.ourInstance and gives its four buttons
    /// fresh click events on every show.
    /// </summary>
    public BottomBar currentBotBar;
    public Image arenaImg;

    /// <summary>
    /// Anchors passed to popupTextBox.Open, so each info box appears beside the top-bar item the
    /// player tapped.
    /// </summary>
    public RectTransform trophiesTopbarRect;
    public RectTransform levelTopbarRect;
    public RectTransform dailyChallengeTopbarRect;
    public RectTransform boostTopbarRect;
    public RectTransform dailyChestTopbarRect;
    public RectTransform chest1TopbarRect;

    public TMPro.TextMeshProUGUI trophies;
    public TMPro.TextMeshProUGUI activeAdsText;

    public TMPro.TextMeshProUGUI stageNameText;
    public UI_TextBox popupTextBox;

    /// <summary>
    /// Parent object of each chest slot. A slot counts as free when its transform has no children,
    /// and AddChest relies on that test.
    /// </summary>
    public List<GameObject> chestPositions = new List<GameObject>();
    /// <summary>
    /// Chest object for each slot, at the same index as chestPositions and
    /// playerData.chestCompleted; null means the slot is empty. OnDisable destroys all of them and
    /// Init rebuilds them.
    /// </summary>
    public List<GameObject> currentChests = new List<GameObject>();

    /// <summary>
    /// The per-slot UI lists below are indexed by the same slot index in Update, which reads slots
    /// 0 to 2, so each list needs at least that many entries.
    /// </summary>
    public List<TMPro.TextMeshProUGUI> chestTimes = new List<TMPro.TextMeshProUGUI>();
    public List<Image> chestButtons = new List<Image>();
    public List<FenleLio.UI.UI_Button> chestClickField = new List<FenleLio.UI.UI_Button>();
    /// <summary>
    /// Index 0 is the idle button sprite; index 1 is used once a slot's timer has started or
    /// finished.
    /// </summary>
    public List<Sprite> chestButtonImages = new List<Sprite>();
    public List<GameObject> disableWhenChestIsActive = new List<GameObject>();
    public List<CanvasGroup> chestGroups = new List<CanvasGroup>();

    /// <summary>
    /// CanvasGroup alpha for an empty slot; an occupied slot is set to 1.
    /// </summary>
    public float chestFadeWhenEmpty = 0.5f;
    /// <summary>
    /// Seconds added up each frame while searchingForGame is true.
    /// </summary>
    private float searchedFor = 0;

    private bool shouldInit = false;
    /// <summary>
    /// Slot index whose next explicit-position AddChest plays the "get new" animation; -1 means no
    /// slot is marked. AddChest resets it after the animation starts.
    /// </summary>
    public static int NewChestAt = -1;
    /// <summary>
    /// Tutorial progress and index into tutorialText; -1 means the tutorial has not started.
    /// Because it is static it survives hiding and showing the panel. Trace: ShowTutorialFlow sets
    /// 0, the first chest tap raises it to 1 and then 2, hiding the options panel makes 3, closing
    /// the claimed reward makes 4, and OnDisable at 4 makes 5.
    /// </summary>
    public static int tutorialStep = -1;

	public Canvas ItemObjectBar;
	public Canvas ShopObjectBar;
	public Canvas MainObjectBar;

	/// <summary>
	/// -1 means idle; any other value counts down the seconds until the next JoinRandomRoom attempt
	/// in UpdateNetwork.
	/// </summary>
	private float _retryTimer = -1f;

    public List<Hero> unlockedHeroes = new List<Hero>();

    public Vector2 startSearchTrophyDiff = new Vector2(-50, 50);
    public Vector2 maxSearchTrophyDiff = new Vector2(-300, 300);
    public float useMaxSearchAfter = 5;

    /// <summary>
    /// Localization keys read as tutorialText[tutorialStep]. The trace on tutorialStep reaches
    /// index 4, so the tutorial needs at least five entries.
    /// </summary>
    public List<string> tutorialText = new List<string>();

    private Vector2 scrollPos = Vector2.zero;

    //START---------------------------------------------------------------------------------
    public class PanelSetup : PanelSetupBase
    {
        /// <summary>
        /// Only payload of this setup type; SetupPanel checks the type but never reads it.
        /// </summary>
        public string data;
        public PanelSetup(string data)
        {
            this.data = data;
        }
    }
    /// <summary>
    /// Logs an error when given null or another PanelSetupBase subtype; otherwise it does nothing.
    /// </summary>
    public override void SetupPanel(FenleLio.UI.UI_PanelBase.PanelSetupBase panelData)
    {
        PanelSetup data = panelData as PanelSetup;
        if (data == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
        }

    }

    public void ClickedTrophies()
    {
        popupTextBox.Open(trophiesTopbarRect, "Game_Main_Trophies_InfoBox");
    }

    public void ClickedLevel()
    {
        popupTextBox.Open(levelTopbarRect, "Game_Main_Level_InfoBox");
    }

    public void OnEnable()
    {
        popupTextBox.gameObject.SetActive(false);

        // The room is closed before leaving so no one else joins it, and matchmaking state is
        // reset so an earlier search doesn't resume on the home screen.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.LeaveRoom();
        }
        searchingForGame = false;
        _retryTimer = -1f;
        FenleLio.Audio.SoundManager.PlayMusic("Music1");

        if (tutorial != null)
        {
            // A later sibling draws on top in Unity UI, so the overlay is moved last to sit above
            // this panel's other children.
            tutorial.transform.SetParent(transform);
            tutorial.transform.SetAsLastSibling();
        }

        // The other player's data string is cleared every time this panel is enabled.
        GameData.GetInstance().otherPlayerDataString = null;
    }

    /// <summary>
    /// Chest objects are destroyed on hide; Init rebuilds them from playerData.CreateChests on the
    /// next show.
    /// </summary>
    public void OnDisable()
    {
        for(int i = 0; i < currentChests.Count; i++)
        {
            Destroy(currentChests[i]);
        }

        // Leaving the home screen at step 4, when the hand points at the items button, moves the
        // tutorial to 5 and clears the hand target. The abTesting group skips this because it
        // never enters the step sequence.
        if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialStep == 4 && !Tutorial.abTesting)
        {
            tutorialStep++;
            if (tutorial != null)
            {
                tutorial.TutorialClosed();
                tutorial.SetTarget(0, null, this.tutorial.transform as RectTransform);
            }
        }
    }

    /// <summary>
    /// Returns false only when the running version is lower than the live one; equal or newer
    /// versions pass. A string that isn't a number makes float.Parse throw.
    /// </summary>
    private bool GetIsCorrectVersion()
    {
        bool correctVersion = true;
        // Both version strings are parsed as floats and compared numerically. For example, 1.2
        // against a live 1.3 counts as outdated. Both are written with a '.', whatever the
        // phone's decimal separator.
        if (float.Parse(GameData.CURRENT_VERSION, System.Globalization.CultureInfo.InvariantCulture) < float.Parse(GameData.GetInstance().LiveVersion, System.Globalization.CultureInfo.InvariantCulture))
        {
            correctVersion = false;
        }

        return correctVersion;
    }

	void Awake()
	{
	}

    public override void OnShowStarted()
    {
        // Caps rendering at 30 frames per second while this screen is shown.
        Application.targetFrameRate = 30;
        Init();
        // An outdated client has no bottom bar; Init opened only the update panel.
        if (GetIsCorrectVersion())
            BottomBar.UpdateIcons();
    }

	public override void OnShowComplete()
	{
        // Forces canvas layout now, so sizes and positions are already computed when the panel
        // finishes showing.
        Canvas.ForceUpdateCanvases();
	}

    public override void OnHideStarted()
    {
    }

    public override void OnHideComplete()
    {
    }

    /// <summary>
    /// Closes the shop and hero panels, then force-opens this main panel.
    /// </summary>
    public void ClickedBackToMenu()
    {
        FenleLio.UI.CanvasController.ClosePanel(FenleLio.UI.Panels.Game.Shop, null, false);
        FenleLio.UI.CanvasController.ClosePanel(FenleLio.UI.Panels.Game.Hero, null, false);

        FenleLio.UI.CanvasController.ForceOpenPanel(FenleLio.UI.Panels.Game.Main);
    }

	//END-----------------------------------------------------------------------------------
    
    private void Init()
    {
        // None of the rest of Init runs for an outdated client, including the Photon connection
        // and the chest slots.
        if (!GetIsCorrectVersion())
        {
            FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.UpdateNeeded);
            return;
        }

        if (currentBotBar == null)
        {
            var newBotBar = Instantiate(bottomBar);
            currentBotBar = newBotBar.GetComponent<BottomBar>();

            currentBotBar.transform.SetSiblingIndex(5);
        }

        BottomBar.ourInstance = currentBotBar;
        // The click events are replaced rather than added to, so showing the panel again doesn't
        // leave two listeners on each button.
        currentBotBar.shopButton.onClick = new Button.ButtonClickedEvent();
        currentBotBar.heroButton.onClick = new Button.ButtonClickedEvent();
        currentBotBar.itemButton.onClick = new Button.ButtonClickedEvent();
        currentBotBar.homeButton.onClick = new Button.ButtonClickedEvent();

        currentBotBar.shopButton.onClick.AddListener(() =>
        {
            ShowShop();
        });

        currentBotBar.heroButton.onClick.AddListener(() =>
        {
            ShowHeroes();
        });
		
		currentBotBar.itemButton.onClick.AddListener(() =>
		{
			ShowItems();
		});

        currentBotBar.homeButton.onClick.AddListener(() =>
		    {
                ShowHome();
		    });

        // Passing false for worldPositionStays keeps the bar's local layout values instead of
        // changing them to keep its world position.
        currentBotBar.transform.SetParent(transform, false);

        // Home is the highlighted tab each time the panel is set up.
        currentBotBar.heroGlow.enabled = false;
        currentBotBar.homeGlow.enabled = true;
        currentBotBar.itemGlow.enabled = false;
        currentBotBar.shopGlow.enabled = false;

        // The first arena is the default for players who haven't passed any threshold.
        arenaImg.sprite = GameData.GetInstance().allArenas[0].arena.icon;
        stageNameText.text = FenleLio.TextLocalization.Localizer.GetString(GameData.GetInstance().allArenas[0].arena.ArenaName, FenleLio.TextLocalization.TextType.SwipeFighters);

        // Later matches overwrite earlier ones, so the last arena in list order whose
        // unlockedAtTrophie is strictly below the trophies wins. With thresholds 0, 400 and 800
        // and exactly 400 trophies, arena 0 is shown, because 400 < 400 is false.
        for (int i = 0; i < GameData.GetInstance().allArenas.Count; i++)
        {
            if (GameData.GetInstance().allArenas[i].unlockedAtTrophie < GameData.GetInstance().playerData.trophies)
            {
                stageNameText.text = FenleLio.TextLocalization.Localizer.GetString(GameData.GetInstance().allArenas[i].arena.ArenaName, FenleLio.TextLocalization.TextType.SwipeFighters);
                arenaImg.sprite = GameData.GetInstance().allArenas[i].arena.icon;
            }
        }

        // && binds tighter than ||, so name selection opens when the tutorial is on and hasn't
        // started, or whenever the name is empty. Otherwise a player with no bought heroes goes
        // straight to the starting-hero flow.
        if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialStep < 0 || string.IsNullOrEmpty(GameData.GetInstance().playerData.playerName))
        {
            ShowNameSelect();
        }
        else if (GameData.GetInstance().GetBoughtHeroes().Count == 0)
        {
            ShowTutorialFlow();
        }

        // Connects only from the fresh PeerCreated state, so showing the panel again while
        // connected or connecting starts no second connection. The argument is the Photon game
        // version.
        if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated)
            PhotonNetwork.ConnectUsingSettings("0.9");

        // Integer Random.Range excludes its maximum, so guest numbers run from 1 to 9998.
        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
        {
            PhotonNetwork.playerName = "Guest" + UnityEngine.Random.Range(1, 9999);
        }

        trophies.text = GameData.GetInstance().playerData.trophies.ToString();

        // Pads currentChests with nulls to one entry per slot, so the index writes in AddChest and
        // the reads in Update stay in range.
        while (currentChests.Count < chestPositions.Count)
        {
            currentChests.Add(null);
        }

        // The loop stops at the shorter of the created list and the slot count. Slots whose saved
        // type is None stay empty, and each chest goes to its own saved index.
        List<ChestController> chests = GameData.GetInstance().playerData.CreateChests();
        for (int i = 0; i < chests.Count && i < chestPositions.Count; i++)
        {
            if (chests[i] != null && GameData.GetInstance().playerData.chestTypes[i] != ChestController.ChestType.None) 
            {
                AddChest(chests[i].gameObject, GameData.GetInstance().playerData.chestLevels[i], i);
            }
        }

        // The level-up panel is held back while the tutorial runs.
        if (!GameData.GetInstance().playerData.IsShowingTutorial)
            CheckLevelUp();
    }

    public void Update()
    {
        UpdateNetwork();
        // A running timer whose end has passed is set to MaxValue once. The chest's full state and
        // its call-to-action loop therefore start only on the frame it finishes, not again every
        // frame.
        for(int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if(GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MinValue && DateTime.Now > GameData.GetInstance().playerData.chestCompleted[i])
            {
                GameData.GetInstance().playerData.chestCompleted[i] = DateTime.MaxValue;
                currentChests[i].GetComponent<ChestController>().EnableFull();
                Debug.LogError("Chest is ready");
                currentChests[i].GetComponent<AnimationManager>().PlayLoop("RewardChestCallToAction");
            }
        }


        // Display refresh covers at most the first three slots.
        for(int i = 0; i < currentChests.Count && i < 3; i++)
        {
            if (currentChests[i] != null)
            {
                chestClickField[i].interactable = true;

                // A started or finished timer shows the second sprite, with either the claim text
                // (MaxValue) or the time left until the stored end.
                if (GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MinValue) 
                {
                    if(GameData.GetInstance().playerData.chestCompleted[i] == DateTime.MaxValue)
                    {
                        chestTimes[i].text = FenleLio.TextLocalization.Localizer.GetString("Game_Main_Claim", FenleLio.TextLocalization.TextType.SwipeFighters);
                    }
                    else
                    {
                        TimeSpan diff = GameData.GetInstance().playerData.chestCompleted[i].Subtract(DateTime.Now);
                        chestTimes[i].text = diff.GetXhXminText();
                    }
                    chestButtons[i].sprite = chestButtonImages[1];
                }
                else
                {
                    // An unstarted chest shows its full unlock length; for example, 10800
                    // secondsToUnlock becomes a three-hour TimeSpan.
                    ChestController controller = currentChests[i].GetComponent<ChestController>();
                    TimeSpan time = new TimeSpan(0, 0, controller.secondsToUnlock);
                    chestTimes[i].text = time.GetXhXminText();
                    chestButtons[i].sprite = chestButtonImages[0];
                }

                // SetActive is called only when the state differs, so unchanged slots aren't
                // toggled every frame.
                if (disableWhenChestIsActive[i].activeSelf)
                    disableWhenChestIsActive[i].gameObject.SetActive(false);

                if(!chestButtons[i].gameObject.activeSelf)
                    chestButtons[i].gameObject.SetActive(true);

                chestGroups[i].alpha = 1;
            }
            else
            {
                // An empty slot can't be clicked, has no label, shows its placeholder objects and
                // is faded to chestFadeWhenEmpty.
                chestClickField[i].interactable = false;
                chestTimes[i].text = string.Empty;
                chestButtons[i].sprite = chestButtonImages[0];

                if(!disableWhenChestIsActive[i].activeSelf)
                    disableWhenChestIsActive[i].SetActive(true);

                if (chestButtons[i].gameObject.activeSelf)
                    chestButtons[i].gameObject.SetActive(false);

                chestGroups[i].alpha = chestFadeWhenEmpty;
            }
        }
    }

    /// <summary>
    /// Opens name selection. The callback then starts the starting-hero flow if the tutorial is on
    /// or no hero has been bought.
    /// </summary>
    private void ShowNameSelect()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.SelectName);
        var panel = FenleLio.UI.CanvasController.GetPanel<UI_Menu_SelectName>();
        if (panel != null)
        {
            panel.callback = () => {
                if (GameData.GetInstance().playerData.IsShowingTutorial || GameData.GetInstance().GetBoughtHeroes().Count == 0)
                {
                    // Invoke looks the method up by its name string, so renaming ShowTutorialFlow
                    // breaks this call without a compile error. The 0.01-second delay runs it on a
                    // later frame instead of inside the name panel's callback.
                    Invoke("ShowTutorialFlow", 0.01f);
                }
            };
        }
    }


    /// <summary>
    /// Inspector context-menu commands: they change save data or open reward panels directly for
    /// testing.
    /// </summary>
    [ContextMenu("Remove Next Chest")]
    public void DebugRemoveNextChest()
    {
        GameData.GetInstance().playerData.RemoveNextChest();
    }

    [ContextMenu("Add 1000 Trophies")]
    public void AddTrophies()
    {
        // The trophy gain is reported to analytics and then added to playerData.
        GameAnalyticsManager.TrophiesAcquired(1000, "EditorAdd1000Trophies");
        GameData.GetInstance().playerData.trophies += 1000;
    }

    /// <summary>
    /// Opens the starting-hero panel and adds a handler to its onHideDone with +=. The handler
    /// either grants a starter bundle to the abTesting group or starts the chest tutorial at step
    /// 0.
    /// </summary>
    [ContextMenu("Force Show Hero")]
    private void ShowTutorialFlow()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.StartingHero);
        UI_Menu_StartingHero panel = FenleLio.UI.CanvasController.GetPanel<UI_Menu_StartingHero>();
        panel.onHideDone += () =>
        {
            //If we are in the test group, we want to End the tutorial and give the player the things needed to start.
            if(Tutorial.abTesting)
            {
                GameData.GetInstance().playerData.IsShowingTutorial = false;

                var chests = GameData.GetInstance().playerData.chestTypes;
                var items = GameData.GetInstance().allItems;

                List<ItemTemplate> sword = new List<ItemTemplate>();
                List<ItemTemplate> helmet = new List<ItemTemplate>();
                List<ItemTemplate> boots = new List<ItemTemplate>();

                // Only items with dropRate 0 are collected into the lists, sorted by type; the
                // Other type fills the list named boots.
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].dropRate == 0)
                    {
                        if (items[i].type == ItemTemplate.ItemType.Sword)
                        {
                            sword.Add(items[i]);
                        }

                        if (items[i].type == ItemTemplate.ItemType.Helmet)
                        {
                            helmet.Add(items[i]);
                        }

                        if (items[i].type == ItemTemplate.ItemType.Other)
                        {
                            boots.Add(items[i]);
                        }

                    }
                }

                //Find highest chest
                ChestController.ChestType highestChestType = ChestController.ChestType.None;
                // Starting from None, a slot's type replaces the running maximum only when its
                // underlying enum value is larger.
                for(int i = 0; i < GameData.GetInstance().playerData.chestTypes.Count; i++)
                {
                    int tempType = (int)GameData.GetInstance().playerData.chestTypes[i];
                    if(tempType > (int)highestChestType)
                    {
                        highestChestType = (ChestController.ChestType)tempType;
                    }
                }

                //Calculate chest cost
                float chestSeconds = 0;
                // chestSeconds stays 0 when no chest entry has the highest type.
                for (int i = 0; i < GameData.GetInstance().allChests.Count; i++)
                {
                    if (highestChestType == GameData.GetInstance().allChests[i].chestType)
                    {
                        chestSeconds = GameData.GetInstance().allChests[i].secondsToUnlock;
                    }
                }

                //Give rewards
                GameData.GetInstance().playerData.hardCurrency += 12;
                // Converts seconds to minutes and subtracts half a minute before the int cast
                // truncates. For example, 3600 s gives 59.5, which becomes 59, and 0 s gives -0.5,
                // which becomes 0.
                GameData.GetInstance().playerData.hardCurrency += UI_Menu_ChestOptions.GetFullChestUnlockPrice((int)((chestSeconds / 60f) - 0.5f));
                GameData.GetInstance().playerData.softCurrency += 100;

                // The int Random.Range picks any index from 0 to Count-1, so there must be at
                // least one dropRate-0 sword and one dropRate-0 Other item.
                GameData.GetInstance().playerData.AddItem(sword[UnityEngine.Random.Range(0, sword.Count)], 5);
                GameData.GetInstance().playerData.AddItem(boots[UnityEngine.Random.Range(0, boots.Count)], 4);
            }
            else
            {
                // Every branch other than abTesting runs the step-by-step tutorial, starting at
                // step 0 with the chest selection prompt.
                tutorialStep = 0;
                tutorial.ShowTutorial("SelectChest", null, false);
                tutorial.SetDescription(FenleLio.TextLocalization.Localizer.GetString(tutorialText[tutorialStep], FenleLio.TextLocalization.TextType.SwipeFighters));
            }
        };
    }

    /// <summary>
    /// freeChest holds the time the next daily gift can be opened. Before that time, only the
    /// cooldown info box is shown.
    /// </summary>
    public void OpenFreeChest()
    {
        if (GameData.GetInstance().playerData.freeChest < DateTime.Now)
        {
            FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.RewardOpen);
            UI_Menu_RewardOpen reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_RewardOpen>();
            GameObject chest = Instantiate(GameData.GetChest(ChestController.ChestType.DailyGift).gameObject);

            if (reward != null)
            {
                reward.AddChest(chest);
            }

            // The next gift opens after the balancing duration counted from now; for example,
            // 86400 seconds puts it at the same time on the next day.
            GameData.GetInstance().playerData.freeChest = DateTime.Now + new TimeSpan(0, 0, PlayFabHandler.instance.balancing.GetChestDuration(ChestController.ChestType.DailyGift));
        }
        else
        {
            popupTextBox.Open(dailyChestTopbarRect, "Game_Main_DailyGiftCooldown_InfoBox");
        }
    }

    public void OpenShowIncentivisedAd()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.WatchAdVideo);
    }

    /// <summary>
    /// The AddChesst commands open the reward panel with a win of 1500 and 1500. The numbered
    /// variants also place reward.chests entries 0 to 4 as the current chest.
    /// </summary>
    [ContextMenu("Add Chest")]
    public void AddChesst()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
    }

    [ContextMenu("Add Small Chest")]
    public void AddChesst1()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
        reward.SetCurrentChest(Instantiate(reward.chests[0]));
    }

    [ContextMenu("Add Medium Chest")]
    public void AddChesst2()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
        reward.SetCurrentChest(Instantiate(reward.chests[1]));
    }

    [ContextMenu("Add Large Chest")]
    public void AddChesst3()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
        reward.SetCurrentChest(Instantiate(reward.chests[2]));
    }

    [ContextMenu("Add Magical Chest")]
    public void AddChesst4()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
        reward.SetCurrentChest(Instantiate(reward.chests[3]));
    }

    [ContextMenu("Add SuperMagical Chest")]
    public void AddChesst5()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
        UI_Menu_Reward reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
        reward.ShowWin(true, 1500, 1500, string.Empty);
        reward.SetCurrentChest(Instantiate(reward.chests[4]));
    }

    [ContextMenu("Add Reward")]
    public void AddReward()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
    }

    [ContextMenu("Level Up")]
    public void LevelUp()
    {
        // The guard keeps the level usable as an index into cumulativeXpNeeded.
        if (GameData.GetInstance().playerData.level < PlayFabHandler.instance.balancing.cumulativeXpNeeded.Count)
        {
            // Sets exp one past the cumulative threshold stored at the current level's index. With
            // thresholds [0, 100, 250] at level 2, exp becomes 251, and analytics gets the
            // difference from the old exp.
            int newExp = PlayFabHandler.instance.balancing.cumulativeXpNeeded[GameData.GetInstance().playerData.level] + 1;
            GameAnalyticsManager.ExpAcquired(newExp - GameData.GetInstance().playerData.exp, "EditorLevelUp");
            GameData.GetInstance().playerData.exp = newExp;
            CheckLevelUp();
        }
    }

    [ContextMenu("Reset level")]
    public void ResetLevel()
    {
        // The whole exp total is reported as spent before it is zeroed; level and lastLevel are
        // not touched here.
        GameAnalyticsManager.ExpSpent(GameData.GetInstance().playerData.exp, "ResetLevel");
        GameData.GetInstance().playerData.exp = 0;
    }

    /// <summary>
    /// Places a chest under a slot, records it in currentChests and starts its charging state. If
    /// every slot is occupied, or the given slot already has a child, the chest is neither placed
    /// nor recorded.
    /// </summary>
    public void AddChest(GameObject chest, int arenaLevel, int position = -1, bool isNewChest = false)
    {
        chest.GetComponent<ChestController>().chestLevel = arenaLevel;
        //load the chest at the provided position -1 is a special command that will cause the method to find a slot for us
        if(position == -1)
        {
            Debug.Log("Chest Pos is -1 ", chest);
            // With position -1 the first slot without children is used, and no "get new" animation
            // plays on this path.
            for (int i = 0; i < chestPositions.Count; i++)
            {
                if (chestPositions[i].transform.childCount == 0)
                {
                    Debug.Log("New Chest Pos is " + i, chest);
					ChestController controller = chest.GetComponent<ChestController>();
                    chest.transform.SetParent(chestPositions[i].transform, false);
                    // Index 0 makes the chest the slot's first child, which OpenChest checks
                    // before it acts on the slot.
                    chest.transform.SetSiblingIndex(0);
                    currentChests[i] = chest;
                    chest.transform.ResetVal();
                    controller.EnableCharging();
                    break;
                }
            }
        }
        else if(chestPositions[position].transform.childCount == 0)
        {
            Debug.Log("Chest Pos is " + position, chest);
			ChestController controller = chest.GetComponent<ChestController>();
            chest.transform.SetParent(chestPositions[position].transform, false);
            chest.transform.SetSiblingIndex(0);
            currentChests[position] = chest;
            chest.transform.ResetVal();
            controller.EnableCharging();

            // Picks the "get new" animation by chest type; a type without a matching branch plays
            // none.
            if (position == UI_Game_Main.NewChestAt)
            {
                if (controller.chestType == ChestController.ChestType.Wooden)
                {
                    chest.GetComponent<AnimationManager>().Play("RewardChestGetNewWood", 1, 0);
                }
                
                if (controller.chestType == ChestController.ChestType.Silver)
                {
                    chest.GetComponent<AnimationManager>().Play("RewardChestGetNewSilver", 1, 0);
                }
                
                if (controller.chestType == ChestController.ChestType.Gold)
                {
                    chest.GetComponent<AnimationManager>().Play("RewardChestGetNewGold", 1, 0);
                }

                if (controller.chestType == ChestController.ChestType.Magic)
                {
                    chest.GetComponent<AnimationManager>().Play("RewardChestGetNewMagic", 1, 0);
                }

                if (controller.chestType == ChestController.ChestType.SuperMagic)
                {
                    chest.GetComponent<AnimationManager>().Play("RewardChestGetNewSuperMagic", 1, 0);
                }

                // Cleared right away so the animation plays only once per mark.
                UI_Game_Main.NewChestAt = -1;
            }
        }
    }

    /// <summary>
    /// Fires on any difference between level and lastLevel, including a drop. lastLevel is updated
    /// before the panel opens, so repeated calls show the panel once per change.
    /// </summary>
    public void CheckLevelUp()
    {
        if (GameData.GetInstance().playerData.level != GameData.GetInstance().playerData.lastLevel)
        {
            Debug.LogError("player level up: " + GameData.GetInstance().playerData.lastLevel);
            GameData.GetInstance().playerData.lastLevel = GameData.GetInstance().playerData.level;
            FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.PlayerLevelUp);
            Debug.LogError("player level up");
        }
    }

    public void PlayGameClicked()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Matchmaking);
    }

    /// <summary>
    /// True while matchmaking waits for an opponent. While it is set, searchedFor grows and being
    /// outside a room arms a retry.
    /// </summary>
    private bool searchingForGame = false;
    /// <summary>
    /// Stops the no-connection panel from opening again every frame while the client stays
    /// disconnected; the panel's connectionReestablished callback clears it.
    /// </summary>
    private bool isShowingNoConnection = false;

    private void UpdateNetwork()
    {
        // Disconnects are ignored while PlayFabHandler reports a fake connection.
        if (!PlayFabHandler.instance.isFakeConnected)
        {
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected && !isShowingNoConnection)
            {
                Debug.LogError("Connection has been lost");
                FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.NoConnection);
                UI_Menu_NoConnection panel = FenleLio.UI.CanvasController.GetPanel<UI_Menu_NoConnection>();
                isShowingNoConnection = true;
                if (panel != null)
                {
                    panel.connectionReestablished = () =>
                    {
                        isShowingNoConnection = false;
                        Debug.LogError("Returned after connection loss");
                    };
                }
            }
        }
        if (searchingForGame)
        {
            searchedFor += Time.deltaTime;

            // playerList includes the local player, so more than one entry means an opponent has
            // joined. The match becomes multiplayer and the room is closed to other joiners.
            if (PhotonNetwork.playerList.Length > 1)
            {
                GameData.GetInstance().Singelplayer = false;
                searchingForGame = false;
                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.room.IsOpen = false;
                }
            }

			// A retry is armed only when it is idle, one second ahead, so waiting outside a room
			// doesn't reset the countdown every frame.
			if (PhotonNetwork.room == null && _retryTimer == -1f)
			{
				_retryTimer = 1f;
			}
        }

		// The countdown runs only while this player is alone and pauses once an opponent appears.
		// When it expires, any current room is closed and left before a random room is joined; the
		// join result is not used.
		if (_retryTimer != -1 && PhotonNetwork.playerList.Length <= 1)
		{
			_retryTimer -= Time.deltaTime;
			if (_retryTimer < 0)
			{
				_retryTimer = -1f;
				if (PhotonNetwork.room != null)
				{
					PhotonNetwork.room.IsOpen = false;
					PhotonNetwork.LeaveRoom();
				}
				if (!PhotonNetwork.JoinRandomRoom())
				{
				}
			}
		}
    }

    /// <summary>
    /// The item canvas hosts UI_Game_Hero for both heroes and items, and the static showItems flag
    /// chooses which view it shows. The shop goes to sibling 0, and this panel and the item canvas
    /// go to index 2 with only the item canvas enabled.
    /// </summary>
    public void ShowHeroes()
    {
		ShopObjectBar.transform.SetSiblingIndex(0);
		this.transform.SetSiblingIndex(2);
		ItemObjectBar.transform.SetSiblingIndex(2);
		ItemObjectBar.GetComponent<Canvas>().enabled = true;
		MainObjectBar.GetComponent<Canvas>().enabled = false;
		ShopObjectBar.GetComponent<Canvas>().enabled = false;
		UI_Game_Hero.showItems = false;
		ItemObjectBar.GetComponent<UI_Game_Hero>().ShowHeroes(false);
		UI_Game_Hero.showItems = false;
        currentBotBar.heroGlow.enabled = true;
        currentBotBar.homeGlow.enabled = false;
        currentBotBar.itemGlow.enabled = false;
        currentBotBar.shopGlow.enabled = false;
        BottomBar.UpdateIcons();
    }

    public void ShowItems()
    {
        GameAnalyticsManager.ItemsUpgradableCount();

        if (GameData.GetInstance().playerData.IsShowingTutorial && tutorial != null)
        {
            // Opening the items tab during the tutorial removes the home-screen tutorial and its
            // hand target for good, because the items screen shows its own; a later tap finds
            // them gone.
            Destroy(tutorial.hand.currentTarget.gameObject);
            Destroy(tutorial.gameObject);
        }

		ShopObjectBar.transform.SetSiblingIndex(0);
		this.transform.SetSiblingIndex(2);
		ItemObjectBar.transform.SetSiblingIndex(2);
		ItemObjectBar.GetComponent<Canvas>().enabled = true;
		MainObjectBar.GetComponent<Canvas>().enabled = false;
		ShopObjectBar.GetComponent<Canvas>().enabled = false;
		UI_Game_Hero.showItems = true;
        currentBotBar.heroGlow.enabled = false;
        currentBotBar.homeGlow.enabled = false;
        currentBotBar.itemGlow.enabled = true;
        currentBotBar.shopGlow.enabled = false;
		// The hero screen's OnShowStarted is called directly here before its items view is shown;
		// ShowHeroes doesn't call it.
		ItemObjectBar.GetComponent<UI_Game_Hero>().OnShowStarted();
		ItemObjectBar.GetComponent<UI_Game_Hero>().ShowItems(false);
        var heroScreen = ItemObjectBar.GetComponent<UI_Game_Hero>();
        // Switches on the items screen's own tutorial after the home-screen one has been removed.
        if (heroScreen.tutorial != null)
        {
            heroScreen.tutorial.gameObject.SetActive(true);
        }

        BottomBar.UpdateIcons();
    }

    public void ShowHome()
    {
		ItemObjectBar.transform.SetSiblingIndex(0);
        ItemObjectBar.GetComponent<Canvas>().enabled = false;
        MainObjectBar.GetComponent<Canvas>().enabled = true;
        ShopObjectBar.GetComponent<Canvas>().enabled = false;
		ShopObjectBar.transform.SetSiblingIndex(1);
		MainObjectBar.transform.SetSiblingIndex(2);
        currentBotBar.heroGlow.enabled = false;
        currentBotBar.homeGlow.enabled = true;
        currentBotBar.itemGlow.enabled = false;
        currentBotBar.shopGlow.enabled = false;
        // Each return to the home tab checks for a pending level-up panel.
        CheckLevelUp();
        BottomBar.UpdateIcons();
    }

    public void ShowLeaderboard()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Leaderboard);
    }

    /// <summary>
    /// Returns the chest of the first slot whose timer is running, or null when no timer runs.
    /// </summary>
    public ChestController GetActiveChest()
    {
        for(int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if(GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MinValue && GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MaxValue)
            {
                UI_Menu_Reward reward;

                // A running time on a slot whose saved type is None is reset to MinValue, and the
                // search moves on.
                if (GameData.GetInstance().playerData.chestTypes[i] == ChestController.ChestType.None)
                {
                    GameData.GetInstance().playerData.chestCompleted[i] = DateTime.MinValue;
                }
                else
                {
                    // A running slot without an object gets a copy from the reward panel's chests
                    // list, indexed by the enum's integer value. The slot is skipped if that panel
                    // can't be found.
                    if (currentChests[i] == null)
                    {
                        reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_Reward>();
                        if (reward == null)
                        {
                            continue;
                        }
                        currentChests[i] = Instantiate(reward.chests[(int)GameData.GetInstance().playerData.chestTypes[i]]);
                    }
                    
                    return currentChests[i].GetComponent<ChestController>();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Only one timer may run at a time. If any slot holds a time that is neither MinValue nor
    /// MaxValue, nothing changes and MinValue is returned. A finished MaxValue slot doesn't block.
    /// </summary>
    public DateTime StartChestTimer(ChestController chest)
    {
        if(chest == null)
        {
            return DateTime.MinValue;
        }

        bool chestIsActive = false;
        for(int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if(GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MinValue && GameData.GetInstance().playerData.chestCompleted[i] != DateTime.MaxValue)
            {
                chestIsActive = true;
            }
        }

        if(!chestIsActive)
        {
            // The slot is found by comparing object references. MinValue is returned when the
            // chest is null or sits in no slot.
            int chestPos = -1;
            for(int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
            {
                if(currentChests[i] == chest.gameObject)
                {
                    chestPos = i;
                }
            }
            if (chestPos != -1)
            {
                ChestController currentChest = currentChests[chestPos].GetComponent<ChestController>();
                // The end time is now plus the chest's unlock seconds; for example, 900 s started
                // at 12:00 ends at 12:15. It is saved, and the new end is returned.
                GameData.GetInstance().playerData.chestCompleted[chestPos] = DateTime.Now + new TimeSpan(0, 0, currentChest.secondsToUnlock);
                currentChest.Shake();
                GameData.GetInstance().playerData.SaveChests();
                return GameData.GetInstance().playerData.chestCompleted[chestPos];
            }
        }

        return DateTime.MinValue;
    }

    /// <summary>
    /// Sets the slot's time to now, so on a later frame Update sees that the time has passed and
    /// marks the chest ready. The callback goes to SaveChests and is never called when the chest is
    /// null or in no slot.
    /// </summary>
    public void CompleteChestTimer(ChestController chest, System.Action<bool> callback = null)
    {
        if (chest == null)
        {
            return;
        }

        int chestPos = -1;
        for (int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if (currentChests[i] == chest.gameObject)
            {
                chestPos = i;
            }
        }
        if (chestPos != -1)
        {
            GameData.GetInstance().playerData.chestCompleted[chestPos] = DateTime.Now;
            chest.Shake();
            GameData.GetInstance().playerData.SaveChests(callback);
        }
    }

    /// <summary>
    /// Finds the chest's slot by reference and passes it to OpenChest, which makes every check of
    /// its own.
    /// </summary>
    public void OpenBoughtChest(ChestController chest)
    {
        int chestPos = -1;
        for (int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if (currentChests[i] == chest.gameObject)
            {
                chestPos = i;
            }
        }
        if (chestPos != -1)
        {
            OpenChest(chestPos);
        }
    }

    public DateTime ReduceChestTimer(ChestController chest)
    {
        if (chest == null)
        {
            return DateTime.Now;
        }

        int chestPos = -1;
        for (int i = 0; i < GameData.GetInstance().playerData.chestCompleted.Count; i++)
        {
            if (currentChests[i] == chest.gameObject)
            {
                chestPos = i;
            }
        }
        if (chestPos != -1)
        {
            // Moves the end 30 minutes earlier; for example, an end of 12:45 at 12:20 becomes
            // 12:15. An end already in the past shakes the chest, and Update marks it ready. The
            // method returns the new end, or now if the chest isn't found.
            GameData.GetInstance().playerData.chestCompleted[chestPos] -= new TimeSpan(0, 30, 0);
            if (GameData.GetInstance().playerData.chestCompleted[chestPos] < DateTime.Now)
            {
                chest.Shake();
            }
            GameData.GetInstance().playerData.SaveChests();
            return GameData.GetInstance().playerData.chestCompleted[chestPos];
        }

        return DateTime.Now;
    }

    private void OpenChest(int at)
    {
        // Nothing happens for an empty slot. During the tutorial, only steps 0 and 3 accept taps.
        if (currentChests[at] == null || (GameData.GetInstance().playerData.IsShowingTutorial && tutorialStep != 0 && tutorialStep != 3))
        {
            return;
        }

        // Acts only when the recorded chest is still the slot's first child.
        if (chestPositions[at].transform.childCount != 0 && currentChests[at].transform == chestPositions[at].transform.GetChild(0))
        {
            // Claim path: the slot is reset, the object goes to the reward panel, the reference
            // and label are cleared, the data is saved and the slot time returns to MinValue.
            if (PlayerData.CanOpenChest(at))
            {
                PlayerData.ResetChest(at);

                FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.RewardOpen);
                UI_Menu_RewardOpen reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_RewardOpen>();
                if (reward != null)
                {
                    reward.AddChest(currentChests[at]);
                }

                currentChests[at] = null;
                GameData.GetInstance().playerData.SaveChests();
                GameData.GetInstance().playerData.chestCompleted[at] = DateTime.MinValue;
                chestTimes[at].text = string.Empty;

                // Claiming at step 3 sets a close handler that moves to step 4 and points the hand
                // at the items button.
                if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialStep == 3 && !Tutorial.abTesting)
                {
                    reward.onCloseStart = () =>
                    {
                        tutorialStep++;
                        tutorial.ShowTutorial("SelectChest", null, true);
                        tutorial.SetDescription(FenleLio.TextLocalization.Localizer.GetString(tutorialText[tutorialStep], FenleLio.TextLocalization.TextType.SwipeFighters));
                        tutorial.SetTarget(0, currentBotBar.itemButton.transform as RectTransform, currentBotBar.transform as RectTransform);
                    };
                    tutorial.TutorialClosed();
                }
            }
            else if (GameData.GetInstance().playerData.chestTypes[at] != ChestController.ChestType.None)
            {
                // The options panel opens only for the running chest, or for any chest when none
                // runs; otherwise an alert says only the active chest can be opened.
                ChestController activeChest = GetActiveChest();
                if (activeChest == null || activeChest == currentChests[at].GetComponent<ChestController>())
                {

                    FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.ChestOptions);
                    UI_Menu_ChestOptions options = FenleLio.UI.CanvasController.GetPanel<UI_Menu_ChestOptions>();

                    // At step 0 the step rises twice here: to 1 for the start-timer prompt, then
                    // to 2 for the options text. Hiding the options panel raises it to 3.
                    if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialStep == 0 && !Tutorial.abTesting)
                    {
                        options.tutorial = tutorial;
                        options.onHideStart = () => {
                            tutorialStep++;
                            tutorial.SetTarget(0, null, tutorial.transform as RectTransform);
                            tutorial.TutorialClosed();
                            tutorial.ShowTutorial("SelectChest", null, true); ;
                            tutorial.SetDescription(FenleLio.TextLocalization.Localizer.GetString(tutorialText[tutorialStep], FenleLio.TextLocalization.TextType.SwipeFighters));
                        };
                        
                        tutorialStep++;
                        tutorial.TutorialClosed();
                        tutorial.ShowTutorial("StartChest", null, false);
                        tutorial.SetDescription(FenleLio.TextLocalization.Localizer.GetString(tutorialText[tutorialStep], FenleLio.TextLocalization.TextType.SwipeFighters));
                        tutorial.SetTarget(0, options.startTimerButton.transform.GetChild(0).transform as RectTransform, options.transform as RectTransform);
                        options.tutorialText = tutorialText[++tutorialStep];
                    }

                    if (options != null)
                    {
                        // Options gets the chest, the slot's stored time and this panel, whose
                        // timer methods find slots by object reference.
                        options.Show(currentChests[at].GetComponent<ChestController>(), GameData.GetInstance().playerData.chestCompleted[at], this);
                    }
                }
                else
                {
                    UI_Alert_Generic.Open(UI_Alert_Generic.Alert1Button.OnlyActiveChestCanBeOpened);
                }
            }
        }
    }

    /// <summary>
    /// Button entry points for the four slots; each passes its index to OpenChest.
    /// </summary>
    public void TappedChest0()
    {
        OpenChest(0);
    }

    public void TappedChest1()
    {
        OpenChest(1);
    }

    public void TappedChest2()
    {
        OpenChest(2);
    }

    public void TappedChest3()
    {
        OpenChest(3);
    }

    public void ClickedDailyChallenge()
    {
        BackendBalancing.DailyChallenge challenge = GameData.GetInstance().playerData.dailyChallenge;
        
        // Ten or more wins reset the counter to 0 and open a Gold chest reward. Otherwise an info
        // box shows either the cooldown or the challenge details.
        if(challenge.matchesWon >= 10)
        {
            challenge.matchesWon = 0;
            // The changed challenge is written back to playerData.
            GameData.GetInstance().playerData.dailyChallenge = challenge;
            GameAnalyticsManager.DailyChallengeCompleted();

            FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.RewardOpen);
            UI_Menu_RewardOpen reward = FenleLio.UI.CanvasController.GetPanel<UI_Menu_RewardOpen>();
            GameObject chest = Instantiate(GameData.GetChest(ChestController.ChestType.Gold).gameObject);

            if (reward != null)
            {
                reward.AddChest(chest);
            }
        }
        else if(!challenge.isChallengeReady)
        {
            popupTextBox.Open(dailyChallengeTopbarRect, "Game_Main_DailyChallengeCooldown_InfoBox", false, true);
        }
        else
        {
            popupTextBox.Open(dailyChallengeTopbarRect, "Game_Main_DailyChallenge_InfoBox", false, true);
        }

        // The challenge button content is refreshed after every branch.
        dailyChallengeButton.UpdateContent();
    }

    public void GiveRewardClicked()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Reward);
    }

    public void ShowSettings()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Settings);
    }

    public void ShowShopCoins()
    {
        ShowShop();
    }

    public void ShowShopGems()
    {
        ShowShop();
    }

    /// <summary>
    /// The shop canvas is enabled and raised to sibling 2, and the other two canvases are disabled.
    /// </summary>
    public void ShowShop()
    {
		ItemObjectBar.GetComponent<Canvas>().enabled = false;
		MainObjectBar.GetComponent<Canvas>().enabled = false;
		ShopObjectBar.GetComponent<Canvas>().enabled = true;
		ShopObjectBar.transform.SetSiblingIndex(2);
        currentBotBar.heroGlow.enabled = false;
        currentBotBar.homeGlow.enabled = false;
        currentBotBar.itemGlow.enabled = false;
        currentBotBar.shopGlow.enabled = true;

        PlayerPrefs.SetInt("HasSeenShop", 1);
        BottomBar.UpdateIcons();

        // When in-app billing isn't ready, a loader opens with a seven-second timeout. Whichever
        // of the timeout and Initialize finishes first closes it, and pack states still refresh
        // when Initialize's callback runs.
        if (!IAPManager.IsIABAvailable())
        {
            FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Loader);
            StartCoroutine(LoaderTimeout());
            IAPManager.Initialize((response) =>
            {
                RemoveLoader(true, string.Empty);
                ShopObjectBar.GetComponent<UI_Game_Shop>().UpdatePackState();
            });
        }
        else
        {
            ShopObjectBar.GetComponent<UI_Game_Shop>().UpdatePackState();
        }
    }

    /// <summary>
    /// StopAllCoroutines ends a pending LoaderTimeout along with any other coroutine on this
    /// component. Neither parameter is read.
    /// </summary>
    private void RemoveLoader(bool response, string msg)
    {
        StopAllCoroutines();
        FenleLio.UI.CanvasController.ClosePanel(FenleLio.UI.Panels.Menu.Loader, null, false);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a changed Time.timeScale changes the real wait.
    /// </summary>
    private IEnumerator LoaderTimeout()
    {
        yield return new UnityEngine.WaitForSeconds(7);
        RemoveLoader(false, string.Empty);
    }

    public void ShowArenas()
    {
        FenleLio.UI.CanvasController.OpenPanel(FenleLio.UI.Panels.Menu.Arenas);
    }

    void OnGUI()
    {
    }
}
