/*
 * Runs a single fight scene between the local player and one opponent. Start registers the static
 * instance, picks the local hero and a different random hero, and calls Init. Init binds the main
 * UI panel's widgets to the two Player entries, fills the opponent from received string data or
 * from a generated AI, chooses the arena, resizes the sign icon and spawns the stage. Update polls
 * every frame for disconnects, the music switch, tutorial steps, a fighter at zero health and the
 * countdown to the reward panel. The timeline methods queue attack and block events a few frames
 * ahead, while the tutorial fields are read and advanced by several methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FenleLio.Singletons;
using FenleLio.Audio;
using FenleLio.Loading;
using FenleLio.UI;
using FenleLio.TextLocalization;

//--------------------------------------------------------------
public class InGameManager : MonoBehaviour
{
    //--------------------------------------------------------------
    //--------------------------------------------------------------  
    //--------------------------------------------------------------
    void Start()
    {
        // The rect and scale of the sprite placed in the scene are captured before Init replaces
        // that sprite, because Init sizes the new arena icon relative to these values.
        signRect = signs.sprite.rect;
        // Kept so the arena icon's scale is always computed from the scene's starting scale rather
        // than compounding on an earlier rescale.
        originalSize = signs.transform.localScale;
        
        //--------------------
        instance = this;

        //--------------------
        Hero Player1Character = GameData.GetInstance().playerData.GetSelectedHero();
        // The opponent's hero is drawn so that it differs from the local hero; it is only used
        // when the opponent turns out to be an AI.
        Hero Player2Character = GameData.GetInstance().GetRandomExceptFor(Player1Character);
        // Init runs after instance is set, so code it reaches that looks up InGameManager.instance
        // already finds this object.
        Init(Player1Character.Id, Player2Character.Id);
        // Closing the Photon room stops anyone else from joining once the fight scene is running;
        // in a match without a room this is skipped.
        if (PhotonNetwork.room != null)
        {
            // A closed room still keeps the players already inside it, so the current opponent
            // stays connected.
            PhotonNetwork.room.IsOpen = false;
        }

        //-----
        if (GameData.GetInstance().playerData.IsShowingTutorial == true)
        {
            // tutorialId stays at -1 here, so AllowAttack rejects every symbol until StartTutorial
            // sets the first step.
            tutorial.gameObject.SetActive(true);
            tutorialId = -1;
        }
        else
        {
            // Without the tutorial, its text is emptied and its fade image and root object are
            // switched off so nothing from it shows during the fight.
            tutorial.SetDescription(string.Empty);
            tutorial.fadeImageLerper.lerper.gameObject.SetActive(false);
            tutorial.gameObject.SetActive(false);
        }

        // Runs after Init because it reads arenaId, which Init sets to the suggested or negotiated
        // arena.
        SetupSigns(Player1Character);
    }

    /// <summary>
    /// Loads the hero's gestures into the recognizer and shows matching sign sprites; currentSigns
    /// must have at least two entries, since indices 0 and 1 are read.
    /// </summary>
    public void SetupSigns(Hero currentHero)
    {
        // Index 0 holds one of the shape names below and index 1 holds one of the second-row
        // names; a name that matches none of them leaves that sprite as it was.
        pcgs.currentSigns = currentHero.GetSigns();

        // Both template lists are cleared first so the recognizer only matches the current hero's
        // gestures and not those of a hero set up earlier.
        pcr.Templates.Clear();
        pcr.normalizedTemplates.Clear();
        // The local list named signs hides the SpriteRenderer field of the same name inside this
        // method.
        List<PointCloudGestureTemplate> signs = currentHero.GetSignsObject();
        for (int i = 0; i < signs.Count; i++)
        {
            // Each template is passed through AddTemplate, which fills the template lists cleared
            // above.
            pcr.AddTemplate(signs[i]);
        }

        // The first sign picks an arena-specific sprite for the icon and a matching effect sprite
        // for the perfect-dodge effect.
        if (pcgs.currentSigns[0] == "Triangle")
        {
            signs1.sprite = GameData.GetInstance().allArenas[arenaId].arena.signTriangle;
            signs1EffectSprite.sprite = EffectSpriteTriangle;
        }
        if (pcgs.currentSigns[0] == "Box")
        {
            signs1.sprite = GameData.GetInstance().allArenas[arenaId].arena.signSquare;
            signs1EffectSprite.sprite = EffectSpriteSquare;
        }
        if (pcgs.currentSigns[0] == "Circle")
        {
            signs1.sprite = GameData.GetInstance().allArenas[arenaId].arena.signCircle;
            signs1EffectSprite.sprite = EffectSpriteCircle;
        }
        if (pcgs.currentSigns[0] == "nZ")
        {
            signs1.sprite = GameData.GetInstance().allArenas[arenaId].arena.signZn;
            signs1EffectSprite.sprite = EffectSpriteZ;
        }
        // The second sign uses the same pattern with its own set of names and sprites.
        if (pcgs.currentSigns[1] == "Time")
        {
            signs2.sprite = GameData.GetInstance().allArenas[arenaId].arena.signTime;
            signs2EffectSprite.sprite = EffectSpriteTime;
        }
        if (pcgs.currentSigns[1] == "inf")
        {
            signs2.sprite = GameData.GetInstance().allArenas[arenaId].arena.signInf;
            signs2EffectSprite.sprite = EffectSpriteInf;
        }
        // iZ reuses the Zn sprite and flips it horizontally by negating the x scale, so it shows
        // the mirror image of nZ.
        if (pcgs.currentSigns[1] == "iZ")
        {
            signs2.sprite = GameData.GetInstance().allArenas[arenaId].arena.signZn;
            // The flip negates the current scale, so the result depends on the scale the renderer
            // has when this runs.
            signs2.transform.localScale = new Vector3(-signs2.transform.localScale.x, signs2.transform.localScale.y, signs2.transform.localScale.z);
            signs2EffectSprite.sprite = EffectSpriteZ;
            // The effect sprite is mirrored too, taking its magnitudes from the first sign's
            // effect renderer.
            signs2EffectSprite.transform.localScale = new Vector3(-signs1EffectSprite.transform.localScale.x, signs1EffectSprite.transform.localScale.y, signs1EffectSprite.transform.localScale.z);
        }
        // W has its own sprite and effect, with no mirroring.
        if (pcgs.currentSigns[1] == "W")
        {
            signs2.sprite = GameData.GetInstance().allArenas[arenaId].arena.signW;
            signs2EffectSprite.sprite = EffectSpriteW;
        }
    }

    /// <summary>
    /// Builds the fight from two hero ids: it binds UI widgets, sets up both fighters, picks the
    /// arena and spawns the stage, then leaves GameStatus at PreGame.
    /// </summary>
    public void Init(string aPlayer1CharacterID, string aPlayer2CharacterID)
    {
        #region Soundtracks
        //--------------------
        SoundManager.PlayMusic("CombatMusicIntro");
        // Update counts this down and swaps to the combat track once it reaches zero, about 7.1
        // seconds after the intro starts.
        startCombatSoundIn = 7.1f;
        #endregion
        //----------------------------------------------------------
        UI_InGame_FightBegin fightPanel = CanvasController.GetPanel<UI_InGame_FightBegin>();
        // If the panel is not yet available the default nameFitSize of 9 is kept; the value is
        // read again after the panel is opened below.
        if(fightPanel!=null)
        {
            nameFitSize = fightPanel.longestPlayerName;
        }

        #region HandleSuggestedArenaId        
        // This is a starting value only; when remote opponent data is present, InitOtherCharacter
        // may replace it with the opponent's arena.
        arenaId = GameData.GetInstance().playerData.SuggestedLevel;
        #endregion
        //--------------------
        #region Get Players gear
        List<ItemTemplate> player1Items = new List<ItemTemplate>();
        // With no equipment record, player1Items stays an empty list, which later also gives an AI
        // opponent no items.
        if( GameData.GetInstance().playerData.GetSelectedHeroEquipment()!=null )
            player1Items = GameData.GetInstance().playerData.GetSelectedHeroEquipment().equipedItems;        
        #endregion
        //--------------------
        #region Grab the Ui elements from the CanvasController (getting the panel)
        UI_InGame_Main main = CanvasController.GetPanel<UI_InGame_Main>();

        //Hp
        if (Players[0].hpBar != null && Players[0].hpBar != main.playerHpBars[0])
            Destroy(Players[0].hpBar.gameObject);
        // Any bar already on a Player that isn't the panel's bar is destroyed before the panel's
        // bar is assigned, so only one bar per fighter is left; Players needs at least two
        // entries.
        if (Players[1].hpBar != null && Players[1].hpBar != main.playerHpBars[1])
            Destroy(Players[1].hpBar.gameObject);
        // From here the Player objects drive the bars owned by the main UI panel.
        Players[0].hpBar = main.playerHpBars[0];
        Players[1].hpBar = main.playerHpBars[1];

        //RageBar
        if (Players[0].rageBarObj != null && Players[0].rageBarObj != main.playerRageBars[0])
            Destroy(Players[0].rageBarObj.gameObject);
        if (Players[1].rageBarObj != null && Players[1].rageBarObj != main.playerRageBars[1])
            Destroy(Players[1].rageBarObj.gameObject);
        // Rage bars are swapped in the same way as the health bars above.
        Players[0].rageBarObj = main.playerRageBars[0];
        Players[1].rageBarObj = main.playerRageBars[1];

        //name
        Players[0].playerName = GameData.GetInstance().playerData.playerName;
        // Only the local name is stored as data here; the opponent's name is filled in later by
        // the AI or remote path.
        Players[0].nameText = main.playerNames[0];
        Players[1].nameText = main.playerNames[1];

        //trophies
        Players[0].trophieText = main.playerTrophyText[0];
        Players[1].trophieText = main.playerTrophyText[1];

        //hero icons
        Players[0].heroImage = main.playerHeroIcons[0];
        Players[1].heroImage = main.playerHeroIcons[1];
        #endregion

        //--------------------
        #region Player 1 UI setup
        //--------------------
        Players[0].nameText.text = GameData.GetInstance().playerData.playerName.GetFit(nameFitSize).ToBoldString();
        // Trophies are shown as text and also kept as a number in trophieCount below, which the
        // reward panel later reads.
        Players[0].trophieText.text = GameData.GetInstance().playerData.trophies.ToBoldString();

        //--------------------
        Players[0].heroImage.sprite = GameData.GetInstance().GetHero(aPlayer1CharacterID).icon; 
        #endregion

        //--------------------
        #region Assigning Other Values
        Players[0].trophieCount = GameData.GetInstance().playerData.trophies;
        // The set bonus is worked out by the balancing data from the equipped items and the
        // selected hero.
        Players[0].playerLevel = GameData.GetInstance().playerData.level;
        // Uses the selected hero's id from player data, which Start also used to get
        // aPlayer1CharacterID.
        Players[0].setBonus = PlayFabHandler.instance.balancing.GetSetBonus(player1Items, GameData.GetInstance().playerData.GetSelectedHero().Id);
        #endregion
        //--------------------
        Players[0].SetCharacter(GameData.GetInstance().GetHero(aPlayer1CharacterID), player1Items);
        // Called once the character is set, with a value of 700.
        Players[0].MoveCharacterSpritesOut(700);
        //---------------------------------------------------------------------
        Players[1].playerLevel = GameData.GetInstance().playerData.level;
        // The length test requires more than five entries, so InitOtherCharacter can safely read
        // indices 0 to 5.
        if( GameData.GetInstance().otherPlayerDataString!=null && GameData.GetInstance().otherPlayerDataString.Length > 5)
        {
            // The returned value becomes the arena for both the sign icon and the stage spawned at
            // the end of Init.
            arenaId = InitOtherCharacter(GameData.GetInstance().otherPlayerDataString, arenaId);
        }
        else
        {
            // AI opponent path: a made-up name is cut to nameFitSize and shown in bold.
            Players[1].nameText.text = CreateAiName().GetFit(nameFitSize).ToBoldString();
            // The AI's trophies are offset from the player's by an integer from -100 to 99; with
            // 1800 trophies the AI gets 1700 to 1899.
            Players[1].trophieCount = GameData.GetInstance().playerData.trophies + UnityEngine.Random.Range(-100, 100);
            // The bold string is kept in trophies and also shown in the trophy text.
            Players[1].trophies = Players[1].trophieCount.ToBoldString();
            Players[1].trophieText.text = Players[1].trophies;

            // The Ai component is looked up only when none is attached yet; this needs a Systems
            // object with an Ai child in the scene.
            if (Players[1].ConnectedAI == null)
                Players[1].ConnectedAI = GameObject.Find("Systems").transform.Find("Ai").GetComponent<Ai>();
            int trophiesCount = Players[1].trophieCount;
            // Difficulty comes from the AI's trophy count: below 1680 Child, below 1880 Easy,
            // below 2280 Medium, below 2680 Hard, otherwise Insane; 1700 trophies gives Easy.
            if (trophiesCount < 1680)
                Players[1].ConnectedAI.Difficulty = Ai.DifficultyEnum.Child;
            else if (trophiesCount <1880)
                Players[1].ConnectedAI.Difficulty = Ai.DifficultyEnum.Easy;
            else if(trophiesCount < 2280)
                Players[1].ConnectedAI.Difficulty = Ai.DifficultyEnum.Medium;
            else if (trophiesCount < 2680)
                Players[1].ConnectedAI.Difficulty = Ai.DifficultyEnum.Hard;
            else
                Players[1].ConnectedAI.Difficulty = Ai.DifficultyEnum.Insane;

            // Item rolls below use this level, so the AI's gear scales with its own trophies.
            Ai.DifficultyEnum enemyDifficultyLevel = Players[1].ConnectedAI.Difficulty;

            //--------------------
            Players[1].heroImage.sprite = GameData.GetInstance().GetHero(aPlayer2CharacterID).icon;

            //--------------------
            List<ItemTemplate> player2Items = new List<ItemTemplate>();
            // The AI's gear follows the count of the player's items: a weapon when the player has
            // at least one, then a helmet and an other item each on a 70 in 100 roll, and only if
            // the player has at least two or three items.
            if (player1Items.Count > 0)
                player2Items.Add(GameData.GetInstance().GetItemsOfTypeAndDifficultyLevel(ItemTemplate.ItemType.Weapon, enemyDifficultyLevel).GetRandom());
            // Random.Range(0, 100) gives 0 to 99, so values below 70 are 70 of the 100 outcomes.
            if (UnityEngine.Random.Range(0, 100) < 70 && player1Items.Count > 1)
                player2Items.Add(GameData.GetInstance().GetItemsOfTypeAndDifficultyLevel(ItemTemplate.ItemType.Helmet, enemyDifficultyLevel).GetRandom());
            if (UnityEngine.Random.Range(0, 100) < 70 && player1Items.Count > 2)
                player2Items.Add(GameData.GetInstance().GetItemsOfTypeAndDifficultyLevel(ItemTemplate.ItemType.Other, enemyDifficultyLevel).GetRandom());

            //--------------------
            Players[1].playerName = Players[1].nameText.text;
            Players[1].SetCharacter(GameData.GetInstance().GetHero(aPlayer2CharacterID), player2Items);
            // The health bar is set to the maximum after SetCharacter, which is where maxHealth is
            // expected to be set from the hero and items.
            Players[1].hpBar.SetHealth(Players[1].maxHealth);
        }
        #region Show FightBegin Fragment       
        // The fight-begin panel is opened for both opponent paths before play starts.
        CanvasController.OpenPanel(Panels.InGame.FightBegin);
       
        // The panel is fetched again because the first lookup may have returned null before it was
        // opened.
        fightPanel = CanvasController.GetPanel<UI_InGame_FightBegin>();
        nameFitSize = fightPanel.longestPlayerName; //because the text will have been localized
        fightPanel.UpdateHeroes();
        #endregion    

        //--------------------
        GameStatus = GameStatusEnum.PreGame;

        #region Arena stuffs
        // The sign renderer now shows the chosen arena's icon, so the scale has to be corrected
        // for its size.
        signs.sprite = GameData.GetInstance().allArenas[arenaId].arena.signIcon;
        Rect newSpriteRect = signs.sprite.rect;
        
        // Each axis is scaled by old size over new size, keeping the on-screen size the same; a
        // 100-wide original and a 200-wide icon give 0.5.
        float newX = 1.0f / (newSpriteRect.width / signRect.width);
        float newY = 1.0f / (newSpriteRect.height / signRect.height);
        // The correction is applied to the scale stored in Start, so repeated Init calls don't
        // shrink the icon further each time.
        signs.transform.localScale = EldaniaExtensions.Mul(originalSize, new Vector3(newX, newY, 1.0f));

        // stages is indexed by arenaId, so arenaId must be a valid index; remote arena ids are
        // range-checked in InitOtherCharacter.
        currentStage = Instantiate(stages[arenaId]).GetComponent<Stage>();
        currentStage.transform.SetParent(stageParent.transform, false);
        // Passing false keeps the stage's local transform as it was in the prefab instead of
        // keeping its world position under the new parent.
        currentStage.CompensateForCamera();
        #endregion      
    }

    /// <summary>
    /// Sets up a remote opponent from its string fields and returns the arena to use: the
    /// opponent's arena if the opponent wins the trophy comparison, otherwise suggestedArenaId.
    /// </summary>
    public int InitOtherCharacter( string [] ids, int suggestedArenaId )
    {
        List<ItemTemplate> player2Items = new List<ItemTemplate>();
        // Entries from index 6 onward are items, each given as "level,itemId". Null or malformed
        // entries are skipped, and an unparsable level becomes 1. Indices 0 to 5 hold the hero id,
        // name, trophies, level, arena id and set bonus (sent as "(x, y, z)").
        for ( int i=6; i < ids.Length; i++ )
        {
            // Null entries in the received array are skipped.
            if (ids[i] == null)
                continue;
            // An entry without a comma splits into one part and is dropped by the length check
            // below.
            string[] levelAndItemId = ids[i].Split(','); //int level,string name
            if (levelAndItemId.Length < 2)
                continue;
            int level = 0;
            // The template from GameData is instantiated so setting its level changes only this
            // copy and not the shared template.
            ItemTemplate newItem = Instantiate(GameData.GetInstance().GetItem(levelAndItemId[1]));
            // The level comes from the text before the comma; "3,sword" gives level 3, and
            // "x,sword" falls back to level 1.
            if (int.TryParse(levelAndItemId[0],out level))
                newItem.level = level;
            else
                newItem.level=1;
            // AddAbsent is used, so an item already in the list is not added again.
            player2Items.AddAbsent(newItem);
        }
        // The name is cut to nameFitSize before it is made bold, the same as for the local and AI
        // names.
        Players[1].nameText.text = ids[1].GetFit(nameFitSize).ToBoldString();
        Players[1].trophieText.text = ids[2].ToBoldString();
        // If ids[2] isn't a number, TryParse leaves trophieCount at 0 while the raw text is still
        // shown.
        int.TryParse(ids[2], out Players[1].trophieCount);

        //set arena
        int enemyArenaId = 0;
        
        // An opponent arena that doesn't parse or falls outside 0 to stages.Count - 1 is replaced
        // by the suggested arena, so stages can always be indexed with it.
        if( !int.TryParse(ids[4],out enemyArenaId) || enemyArenaId < 0 || enemyArenaId >= stages.Count )
            enemyArenaId = suggestedArenaId;

        // With an unparsable trophy value the comparison is skipped and the suggested arena is
        // kept.
        int enemyTrophyCount = 0;
        if( int.TryParse(ids[2],out enemyTrophyCount) )
        {
            // The opponent's arena wins when they have more trophies; with equal trophies the two
            // names are compared through IsLesser. With 1900 against 1850 trophies, the opponent's
            // arena is used.
            if ( enemyTrophyCount > GameData.GetInstance().playerData.trophies || ( EldaniaExtensions.IsLesser( GameData.GetInstance().playerData.playerName, ids[1] ) && enemyTrophyCount == GameData.GetInstance().playerData.trophies ) )
            {
                suggestedArenaId = enemyArenaId;
            }
        }
        
        // The hero id at index 0 provides both the icon here and the character set up below.
        Players[1].heroImage.sprite = GameData.GetInstance().GetHero(ids[0]).icon;
        Players[1].playerName = ids[1];
        Players[1].trophies = ids[2];

        // A level that doesn't parse becomes 1.
        if (!int.TryParse(ids[3], out Players[1].playerLevel))
            Players[1].playerLevel = 1;

        // The set bonus arrives wrapped in parentheses, which are trimmed before FromString reads
        // the values inside.
        Players[1].setBonus = Players[1].setBonus.FromString(ids[5].Trim('(', ')'));

        // The parsed item list is applied together with the hero in one SetCharacter call.
        Players[1].SetCharacter(GameData.GetInstance().GetHero(ids[0]), player2Items);
        // This value may differ from the argument, since it is replaced by the opponent's arena
        // when they win the comparison.
        return suggestedArenaId;
    }

    //--------------------------------------------------------------
    public void OnEnable()
    { }

    //--------------------------------------------------------------
    public void OnDisable()
    {
        // When the manager is disabled, the main camera goes back to an orthographic size of 5 and
        // the UI camera is given the same size so both frame the view alike.
        if (camera != null)
        {
            camera.orthographicSize = 5;
            if (CanvasController.Instance.UICanvasCamera != null)
            {
            	CanvasController.Instance.UICanvasCamera.orthographicSize = camera.orthographicSize;
            }
        }
    }

    //--------------------------------------------------------------
    void Update()
    {
        #region Opponent Disconnect Handling
        
        //----- Disconnect handling
        if(GameData.GetInstance().Singelplayer == false)
        {
            // Multiplayer only: if no other Photon player is left before or during the fight, an
            // alert is shown whose button reloads the game scene.
            if (GameStatus == GameStatusEnum.InProgress || GameStatus == GameStatusEnum.PreGame)
            {
                if (PhotonNetwork.otherPlayers.Length <= 0)
                    UI_Alert_Generic.Open(UI_Alert_Generic.Alert1Button.PlayerDisconnected, () => { LoadingController.LoadSceneNow(SceneName.GameScene); }, true);
            }
        }
        #endregion
        //--------------------
        if (startCombatSoundIn > 0.0f)
        {
            // Uses scaled time, so the music switch is paused while Time.timeScale is 0.
            startCombatSoundIn -= Time.deltaTime;
            // Once the timer goes below zero it is not counted again, so the combat track starts
            // only once.
            if (startCombatSoundIn <= 0.0f)
                SoundManager.PlayMusic("CombatMusic");
        }

        //----- Remove tutorial text
        if (removeTutorialIn > 0.0f)
        {
            // Set to 5 seconds when the last tutorial step is reached, after which the text fades
            // out and is cleared.
            removeTutorialIn -= Time.deltaTime;
            if (removeTutorialIn <= 0.0f)
            {
                tutorial.ToggleFadeImage(false, 0.3f);
                tutorial.SetDescription(string.Empty);
            }
        }
        #region Tutorial Handling
        // The tutorial steps run only when the player data says the tutorial is being shown.
        if (GameData.GetInstance().playerData.IsShowingTutorial == true)
        {
            //-----
            if (showNextTutorialIn > 0.0f)
            {
                // showNextTutorialIn starts at -1.7 and is only set positive by TutorialDone, so
                // each step appears 1.7 seconds after the previous one is finished.
                showNextTutorialIn -= Time.deltaTime;
                if (showNextTutorialIn <= 0.0f)
                {
                    // tutorialId has already been advanced by TutorialDone, so this shows the next
                    // entry from tutorialOrder and tutorialDescription.
                    tutorial.ShowTutorial(tutorialOrder[tutorialId]);
                    tutorial.SetDescription(Localizer.GetString(tutorialDescription[tutorialId], TextType.SwipeFighters));

                    // At step 2 the AI may attack, but only with its Z attack, which the player is
                    // meant to block.
                    if (tutorialId == 2)
                    {
                        Players[1].ConnectedAI.allowAttacks = true;
                        Players[1].ConnectedAI.onlyZAttack = true;
                    }
                }
            }

            // Once the opponent's Special02_Combo animation is past 0.4 seconds in step 2, the
            // game freezes so the player can block; _waitForBlockSign goes from -1 to 1, which
            // allows this only once.
            if (tutorialId == 2 && Players[1]._animation.anim["Special02_Combo"].time > 0.4f && _waitForBlockSign == -1)
            {
                // With timeScale at 0 the scaled-time timers above stop too; AddBlockToTimeline or
                // Stunned sets it back to 1.
                Time.timeScale = 0.0f;
                _waitForBlockSign = 1;
            }
        }
        #endregion

        //-----
        if (Players[0].Health <= 0)
        {
            // The local player is checked first, so if both fighters reach zero in the same frame
            // the result is a defeat.
            _diedTimer += Time.deltaTime;
            // The status check makes the defeat reactions and the 4 second end timer run once, not
            // every frame.
            if (GameStatus != GameStatusEnum.Defeated)
            {
                GameStatus = GameStatusEnum.Defeated;
                Players[0].Defeated();
                Players[1].Victory();
                _gameEndTimer = 4.0f;
            }
        }
        else if (Players[1].Health <= 0)
        {
            // _diedTimer adds up scaled time while either fighter is at or below zero health and
            // is reset to 0 otherwise.
            _diedTimer += Time.deltaTime;
            if (GameStatus != GameStatusEnum.Victory)
            {
                GameStatus = GameStatusEnum.Victory;
                Players[0].Victory();
                Players[1].Defeated();
                _gameEndTimer = 4.0f;

                #region CheckIfMyOpponentDisconnected
                // A win message is sent only on the winning side, once, when the status first
                // changes to Victory.
                NetworkConnection.instance.SendWinMessage();
                #endregion
            }
        }
        else
        {
            // Both fighters are alive, so the death timer starts over.
            _diedTimer = 0;
        }

        // A value of -1 marks that no end countdown is running; any other value is the time left
        // before the result is shown.
        if (_gameEndTimer != -1.0f)
        {
            // With less than a second left, music is stopped once, passing the remaining time;
            // stopMusic is cleared so this doesn't repeat.
            if (stopMusic && _gameEndTimer < 1.0f)
            {
                SoundManager.StopMusic(_gameEndTimer);
                stopMusic = false;
            }
            // After about 4 seconds of scaled time the countdown drops below zero and the result
            // is shown.
            _gameEndTimer -= Time.deltaTime;
            if (_gameEndTimer < 0.0f)
            {
                // If the reward panel is already available it is filled before FightEnd opens; if
                // not, it is fetched and filled after opening.
                UI_Menu_Reward r = CanvasController.GetPanel<UI_Menu_Reward>();
                if (r != null)
                    r.ShowWin(InGameManager.instance.GameStatus == GameStatusEnum.Victory, Players[0].trophieCount, Players[1].trophieCount, Players[0].GetHero().Id);

                CanvasController.OpenPanel(Panels.InGame.FightEnd);
                // The second lookup expects OpenPanel to have made the reward panel available.
                if(r==null)
                {
                    r = CanvasController.GetPanel<UI_Menu_Reward>();
                    r.ShowWin(InGameManager.instance.GameStatus == GameStatusEnum.Victory, Players[0].trophieCount, Players[1].trophieCount, Players[0].GetHero().Id);
                }
                // Setting -1 ends the countdown, so the result panel opens only once per fight
                // end.
                _gameEndTimer = -1.0f;
            }
        }
        else
        {
            // stopMusic is set again each frame no countdown runs, so the next countdown can stop
            // the music once more.
            stopMusic = true;
        }
    }

    //------------------------------------------------------------------
    public void LostMessageRecived()
    {
        // Forces a defeat when a loss message arrives; the status check makes a repeated message
        // do nothing.
        if (GameStatus != GameStatusEnum.Defeated)
        {
            // The local health is set below zero so Update's first health check keeps reporting
            // this as a defeat.
            Players[0].Health = -1;
            // An opponent at negative health is raised to 1; one at exactly 0 is left as it is.
            if (Players[1].Health < 0)
                Players[1].Health = 1;
            GameStatus = GameStatusEnum.Defeated;
            Players[0].Defeated();
            Players[1].Victory();
            // Starts the same 4 second end countdown that Update uses.
            _gameEndTimer = 4.0f;
        }
    }

    //--------------------------------------------------------------
    public bool Attack(NetworkType aPlayerIndex, int aAttack, bool wasPerfect)
    {
       // The network index is cast to an int and used to pick the Player, so index 0 is the local
       // fighter and 1 is the opponent.
       return Players[(int)aPlayerIndex].Attack(aAttack, wasPerfect);
    }

    //--------------------------------------------------------------
    public bool AddAttackToTimeline(NetworkType aPlayerIndex, int aAttack, bool wasPerfect = false)
    {
        // Queues an attack on the timeline a few frames ahead and returns false when it isn't
        // queued; an attack of -1 means no attack.
        if (aAttack == -1)
        {
            return false;
        }
        // The attack number is cast directly to an AnimationEventEnum value, so the numbering of
        // both has to match.
        FrameEvent timelineEvent = new FrameEvent();
        timelineEvent.AnimationEvent = (AnimationEventEnum)aAttack;
        // Index 0 is tagged with the local Photon user id and every other index is tagged as "AI".
        if ((int)aPlayerIndex == 0)
        {
            timelineEvent.PlayerOwner = PhotonNetwork.player.UserId;
        }
        else
        {
            timelineEvent.PlayerOwner = "AI";
        }
        timelineEvent.wasPerfect = wasPerfect;

        // Attacks above 0 are queued 10 frames ahead and attacks of 0 or below 2 frames ahead; at
        // frame 500 attack 2 lands at 510 and attack 0 at 502.
        int offset = 10;
        if (aAttack <= 0)
            offset = 2;
        #region Check for Rage
        // Attack ids above 3 are rage attacks. They need a full rage bar of at least 100, a
        // fighter who is not stunned and no attack queued after the target frame, so the bar is
        // spent only on an attack the timeline takes.
        if (aAttack > 3)
        {
            // The rage conditions repeat the queue checks below so rage is spent only when the
            // attack can actually be queued.
            if (Players[(int)aPlayerIndex].Rage >= 100.0f && Players[(int)aPlayerIndex].IsStunned() == false && TimeLine.instance.CheckIfAttackQueuedAfterFrame(TimeLine.GlobalFrameNumber + offset) == false)
            {
                // The rage is reset to 0 and the bar is reset for this fighter.
                Players[(int)aPlayerIndex].Rage = 0;
                Players[(int)aPlayerIndex].rageBarObj.Reset(aPlayerIndex);
            }
            else
                return false;
        }

        #endregion
        // A stunned fighter or one with an attack already queued after the target frame gets no
        // new event, and the method returns false.
        if(Players[(int)aPlayerIndex].IsStunned()==false && TimeLine.instance.CheckIfAttackQueuedAfterFrame(TimeLine.GlobalFrameNumber + offset) == false)
        {
            TimeLine.instance.AddEvent(TimeLine.GlobalFrameNumber + offset, timelineEvent);
        }
        else
        {
            return false;
        }
         
        // The wind-up animation, effect and sound are played only for the local fighter's attacks
        // above 0.
        if( aAttack > 0 && (int)aPlayerIndex == 0 && Players[(int)aPlayerIndex].IsStunned() == false && TimeLine.instance.CheckIfAttackQueuedAfterFrame(TimeLine.GlobalFrameNumber + offset) == false)
        {
            // CrossFade blends into PreCombo from the current animation.
            Players[(int)aPlayerIndex]._animation.CrossFade("PreCombo");

            // The effect is moved to the x of the character's Root_jnt bone; its y and z stay
            // unchanged.
            Players[(int)aPlayerIndex].PreCombatEffect.transform.position = new Vector3(Players[(int)aPlayerIndex]._animation.transform.FindChildTrans("Root_jnt").transform.position.x, Players[(int)aPlayerIndex].PreCombatEffect.transform.position.y, Players[(int)aPlayerIndex].PreCombatEffect.transform.position.z);
            // Turning the effect off and back on restarts it even if it was still active from an
            // earlier attack.
            Players[(int)aPlayerIndex].PreCombatEffect.SetActive(false);
            Players[(int)aPlayerIndex].PreCombatEffect.SetActive(true);

            // The sound handle is kept on the Player as currentSound.
            Players[(int)aPlayerIndex].currentSound = SoundManager.PlaySingleFire("PreCombo");
        }

        // Attack 0 gets only a light punch sound and no wind-up.
        if (aAttack == 0)
        {
            Players[(int)aPlayerIndex].currentSound = SoundManager.PlaySingleFire("PunchLight", 0.0f);
        }

        return true;
    }

    //------------------------------------------------------------------
    public bool AddBlockToTimeline(NetworkType aPlayerIndex)
    {
        #region Popup Block Sign during fight
        // If the tutorial paused the game for a block, the block resumes normal speed and sets
        // _waitForBlockSign to 2 so the pause doesn't happen again.
        if (_waitForBlockSign == 1)
        {
            Time.timeScale = 1.0f;
            _waitForBlockSign = 2;
        }
        #endregion  
        // Blocks have no stun or queue check and are always queued for the next frame, one frame
        // ahead.
        FrameEvent timelineEvent = new FrameEvent();
        timelineEvent.AnimationEvent = AnimationEventEnum.Block;
        if ((int)aPlayerIndex == 0)
        {
            timelineEvent.PlayerOwner = PhotonNetwork.player.UserId;
        }
        else
        {
            timelineEvent.PlayerOwner = "AI";
        }
        // Returns true whenever the event has been added.
        TimeLine.instance.AddEvent(TimeLine.GlobalFrameNumber + 1, timelineEvent);
        return true;
    }

    //--------------------------------------------------------------
    public bool Block(NetworkType aPlayerIndex)
    {
         // Passes the block on to the Player picked by index and returns its result.
         return Players[(int)aPlayerIndex].Block();
    }

    //--------------------------------------------------------------
    public bool Stunned(NetworkType aPlayerIndex, int aAttack)
    {
        #region Handle tutorial for stuns
        // In tutorial step 2 a stun moves to step 3: the last description is shown, it is removed
        // after 5 seconds, the AI may use any attack and normal speed is restored.
        if (tutorialId == 2)
        {
            tutorialId = 3;
            tutorial.TutorialClosed();

            // The last entry of tutorialDescription is used as the closing text, whatever the
            // list's length.
            tutorial.SetDescription(Localizer.GetString(tutorialDescription[tutorialDescription.Count - 1], TextType.SwipeFighters));
            // Update counts this down and then fades out and clears the tutorial text.
            removeTutorialIn = 5.0f;
            Players[1].ConnectedAI.allowAttacks = true;
            Players[1].ConnectedAI.onlyZAttack = false;
            // Resets timeScale in case the game is still frozen from the block pause.
            Time.timeScale = 1.0f;
        }
        #endregion  
        //-------------
        return Players[(int)aPlayerIndex].Stunned(aAttack);
    }

    //--------------------------------------------------------------
    public bool TakeDamage(NetworkType aPlayerIndex, int aAttack, bool wasPerfect)
    {
       // Passes the damage on to the Player picked by index and returns its result.
       return Players[(int)aPlayerIndex].TakeDamage(aAttack, wasPerfect);
    }

    //--------------------------------------------------------------
    public Stage GetCurrentStage()
    {
        // Returns the stage created in Init, or whatever is assigned in the scene before Init
        // runs.
        return currentStage;
    }

    //--------------------------------------------------------------
    public bool AllowAttack(Symbol.SymbolType aSymbol)
    {
        // Outside the tutorial every symbol is allowed; during it, symbols are blocked while the
        // next step is pending and otherwise must match the current step.
        if (GameData.GetInstance().playerData.IsShowingTutorial == false)
            return true;

        //-----
        if (showNextTutorialIn > 0.0f)
            return false;

        //-----
        if (tutorialId == 0 && aSymbol == Symbol.SymbolType.LineH) // TOP to BOTTOM
            return true;
        // Step 1 accepts only Side.
        if (tutorialId == 1 && aSymbol == Symbol.SymbolType.Side)  // LEFT to RIGHT
            return true;
        // Step 2 accepts only LineV.
        if (tutorialId == 2 && aSymbol == Symbol.SymbolType.LineV) // RIGHT to LEFT (Only Z)
            return true;
        // Step 3 is the free-play step and accepts any symbol.
        if (tutorialId == 3)                                       // Anything
            return true;

        //-----
        return false;
    }

    //--------------------------------------------------------------
    public void StartTutorial()
    {
        // Begins the tutorial at step 0 and shows its first entry right away, without the 1.7
        // second delay used between later steps.
        tutorialId = 0;
        tutorial.ToggleFadeImage(true, 0.3f);
        tutorial.ShowTutorial(tutorialOrder[tutorialId]);
        tutorial.SetDescription(Localizer.GetString(tutorialDescription[tutorialId], TextType.SwipeFighters));
    }

    //--------------------------------------------------------------    
    public void TutorialDone(Symbol.SymbolType aSymbol)
    {
        // Only steps 0 and 1 end through a drawn symbol; step 2 ends through Stunned.
        if (GameData.GetInstance().playerData.IsShowingTutorial == false)
            return;

        //-----
        if (tutorialId == 0 && aSymbol == Symbol.SymbolType.LineH) // TOP to BOTTOM
        {
            // After a LineH at step 0, tutorialId becomes 1; the next check then needs Side, so
            // one symbol can't skip two steps.
            tutorialId = 1;
            tutorial.TutorialClosed();
            showNextTutorialIn = 1.7f;
        }
        // Step 1 goes on to step 2, whose text Update shows after the delay and which lets the AI
        // attack.
        if (tutorialId == 1 && aSymbol == Symbol.SymbolType.Side)  // LEFT to RIGHT
        {
            tutorialId = 2;
            tutorial.TutorialClosed();
            showNextTutorialIn = 1.7f;
        }
    }

    //--------------------------------------------------------------
    public string CreateAiName()
    {
        // Builds an AI name from random words: one always, a second with 50 in 100 odds, a third
        // with 20 in 100, and often a trailing number. Words listed more than once are more likely
        // to be picked.
        List<string> parts = new List<string>();

        //--------------------
        parts.Add("Hello");
        parts.Add("Meh");
        parts.Add("King");
        parts.Add("Dudete");
        parts.Add("Die");
        parts.Add("Evil");
        parts.Add("Mark");
        parts.Add("After");
        parts.Add("You");
        parts.Add("Will");
        parts.Add("Find");
        parts.Add("Ranger");
        parts.Add("Hunter");
        parts.Add("Seven");
        parts.Add("Coin");
        parts.Add("The");
        parts.Add("Only");
        parts.Add("Mars");
        parts.Add("Kingdom");
        parts.Add("God");
        parts.Add("Devil");
        parts.Add("Maybe");
        parts.Add("Serpent");
        parts.Add("Wale");
        parts.Add("Shark");
        parts.Add("Hamster");
        parts.Add("Kevin");
        parts.Add("Kalle");
        parts.Add("Per");
        parts.Add("John");
        parts.Add("Illuminaty");
        parts.Add("Mega");
        parts.Add("Super");
        parts.Add("Giga");
        parts.Add("Terra");
        parts.Add("Marine");
        parts.Add("Soldier");
        parts.Add("Smith");
        parts.Add("Bond");
        parts.Add("Guardian");
        parts.Add("Galaxy");
        parts.Add("Andromeda");
        parts.Add("Of");
        parts.Add("Joker");
        parts.Add("Bat");
        parts.Add("Man");
        parts.Add("Aqua");
        parts.Add("Hero");
        parts.Add("Shepard");
        parts.Add("Arrow");
        parts.Add("Flash");
        parts.Add("Tester");
        parts.Add("Death");
        parts.Add("Code");
        parts.Add("Nice");
        parts.Add("Strong");
        parts.Add("Small");
        parts.Add("Large");
        parts.Add("Ghost");
        parts.Add("Gun");
        parts.Add("Diamond");
        parts.Add("Gold");
        parts.Add("Silver");
        parts.Add("Iron");
        parts.Add("Copper");
        parts.Add("Darkness");
        parts.Add("Dinner");
        parts.Add("Lord");
        parts.Add("Master");
        parts.Add("Overlord");
        parts.Add("Queen");
        parts.Add("Spider");
        parts.Add("Wall");
        parts.Add("Riot");
        parts.Add("Market");
        parts.Add("Young");
        parts.Add("Seeker");
        parts.Add("Traitor");
        parts.Add("Terminator");
        parts.Add("Armstrong");
        parts.Add("Bandit");
        parts.Add("Beast");
        parts.Add("Boomer");
        parts.Add("Buzz");
        parts.Add("Casper");
        parts.Add("Caveman");
        parts.Add("C-Block");
        parts.Add("Centice");
        parts.Add("Chipper");
        parts.Add("Cougar");
        parts.Add("Dude");
        parts.Add("Foamer");
        parts.Add("Fury");
        parts.Add("Gerwin");
        parts.Add("Goose");
        parts.Add("Heater");
        parts.Add("Hollywood");
        parts.Add("Hound");
        parts.Add("Iceman");
        parts.Add("Imp");
        parts.Add("Jester");
        parts.Add("JM");
        parts.Add("Junker");
        parts.Add("Khan");
        parts.Add("Maverick");
        parts.Add("Middy");
        parts.Add("Merlin");
        parts.Add("Mountain");
        parts.Add("Myrtle");
        parts.Add("Outlaw");
        parts.Add("Poncho");
        parts.Add("Rainmaker");
        parts.Add("Raja");
        parts.Add("Rex");
        parts.Add("Roundhouse");
        parts.Add("Sabretooth");
        parts.Add("Saltie");
        parts.Add("Samara");
        parts.Add("Scout");
        parts.Add("Shepard");
        parts.Add("Slider");
        parts.Add("Squall");
        parts.Add("Sticks");
        parts.Add("Stinger");
        parts.Add("Storm");
        parts.Add("Sundown");
        parts.Add("Sultan");
        parts.Add("Swabbie");
        parts.Add("Tusk");
        parts.Add("Tex");
        parts.Add("Viper");
        parts.Add("Wolfman");
        parts.Add("Yuri");
        parts.Add("Alpha");
        parts.Add("Beta");
        parts.Add("Charlie");
        parts.Add("Delta");
        parts.Add("Epsilon");
        parts.Add("Fox");
        parts.Add("Gamma");
        parts.Add("Hotel");
        parts.Add("India");
        parts.Add("Juliett");
        parts.Add("Kilo");
        parts.Add("Lima");
        parts.Add("Mike");
        parts.Add("November");
        parts.Add("Omega");
        parts.Add("Omikron");
        parts.Add("Oscar");
        parts.Add("Papa");
        parts.Add("Quebec");
        parts.Add("Romeo");
        parts.Add("Sierra");
        parts.Add("Tango");
        parts.Add("Universe");
        parts.Add("Victor");
        parts.Add("Whiskey");
        parts.Add("Yankee");

        //--------------------
        parts.Add("Noah");
        parts.Add("Liam");
        parts.Add("Mason");
        parts.Add("Jacob");
        parts.Add("William");
        parts.Add("Ethan");
        parts.Add("Michael");
        parts.Add("Alexander");
        parts.Add("James");
        parts.Add("Daniel");
        parts.Add("Elijah");
        parts.Add("Benjamin");
        parts.Add("Logan");
        parts.Add("Aiden");
        parts.Add("Jayden");
        parts.Add("Matthew");
        parts.Add("Jackson");
        parts.Add("David");
        parts.Add("Lucas");
        parts.Add("Joseph");
        parts.Add("Anthony");
        parts.Add("Andrew");
        parts.Add("Samuel");
        parts.Add("Gabriel");
        parts.Add("Joshua");
        parts.Add("John");
        parts.Add("Carter");
        parts.Add("Luke");
        parts.Add("Dylan");
        parts.Add("Christopher");
        parts.Add("Isaac");
        parts.Add("Oliver");
        parts.Add("Henry");
        parts.Add("Sebastian");
        parts.Add("Caleb");
        parts.Add("Owen");
        parts.Add("Ryan");
        parts.Add("Nathan");
        parts.Add("Wyatt");
        parts.Add("Hunter");
        parts.Add("Jack");
        parts.Add("Christian");
        parts.Add("Landon");
        parts.Add("Jonathan");
        parts.Add("Levi");
        parts.Add("Jaxon");
        parts.Add("Julian");
        parts.Add("Isaiah");
        parts.Add("Eli");
        parts.Add("Aaron");
        parts.Add("Charles");
        parts.Add("Connor");
        parts.Add("Cameron");
        parts.Add("Thomas");
        parts.Add("Jordan");
        parts.Add("Jeremiah");
        parts.Add("Nicholas");
        parts.Add("Evan");
        parts.Add("Adrian");
        parts.Add("Gavin");
        parts.Add("Robert");
        parts.Add("Brayden");
        parts.Add("Grayson");
        parts.Add("Josiah");
        parts.Add("Colton");
        parts.Add("Austin");
        parts.Add("Angel");
        parts.Add("Jace");
        parts.Add("Dominic");
        parts.Add("Kevin");
        parts.Add("Brandon");
        parts.Add("Tyler");
        parts.Add("Parker");
        parts.Add("Ayden");
        parts.Add("Jason");
        parts.Add("Jose");
        parts.Add("Ian");
        parts.Add("Chase");
        parts.Add("Adam");
        parts.Add("Hudson");
        parts.Add("Nolan");
        parts.Add("Zachary");
        parts.Add("Easton");
        parts.Add("Blake");
        parts.Add("Jaxson");
        parts.Add("Cooper");
        parts.Add("Lincoln");
        parts.Add("Xavier");
        parts.Add("Bentley");
        parts.Add("Kayden");
        parts.Add("Carson");
        parts.Add("Brody");
        parts.Add("Asher");
        parts.Add("Nathaniel");
        parts.Add("Ryder");
        parts.Add("Justin");
        parts.Add("Leo");
        parts.Add("Juan");
        parts.Add("Luis");
        parts.Add("Camden");
        parts.Add("Tristan");
        parts.Add("Damian");
        parts.Add("Elias");
        parts.Add("Vincent");
        parts.Add("Jase");
        parts.Add("Mateo");
        parts.Add("Maxwell");
        parts.Add("Miles");
        parts.Add("Micah");
        parts.Add("Sawyer");
        parts.Add("Jesus");
        parts.Add("Max");
        parts.Add("Roman");
        parts.Add("Leonardo");
        parts.Add("Santiago");
        parts.Add("Cole");
        parts.Add("Carlos");
        parts.Add("Bryson");
        parts.Add("Ezra");
        parts.Add("Brantley");
        parts.Add("Braxton");
        parts.Add("Declan");
        parts.Add("Eric");
        parts.Add("Kaiden");
        parts.Add("Giovanni");
        parts.Add("Theodore");
        parts.Add("Harrison");
        parts.Add("Alex");
        parts.Add("Diego");
        parts.Add("Wesley");
        parts.Add("Bryce");
        parts.Add("Ivan");
        parts.Add("Greyson");
        parts.Add("George");
        parts.Add("Timothy");
        parts.Add("Weston");
        parts.Add("Silas");
        parts.Add("Jonah");
        parts.Add("Antonio");
        parts.Add("Colin");
        parts.Add("Richard");
        parts.Add("Hayden");
        parts.Add("Ashton");
        parts.Add("Steven");
        parts.Add("Axel");
        parts.Add("Miguel");
        parts.Add("Kaleb");
        parts.Add("Bryan");
        parts.Add("Preston");
        parts.Add("Jayce");
        parts.Add("Ryker");
        parts.Add("Victor");
        parts.Add("Patrick");
        parts.Add("Joel");
        parts.Add("Grant");
        parts.Add("Emmett");
        parts.Add("Alejandro");
        parts.Add("Marcus");
        parts.Add("Jameson");
        parts.Add("Edward");
        parts.Add("Kingston");
        parts.Add("Jude");
        parts.Add("Maddox");
        parts.Add("Abel");
        parts.Add("Emmanuel");
        parts.Add("Bennett");
        parts.Add("Everett");
        parts.Add("Brian");
        parts.Add("Jeremy");
        parts.Add("Alan");
        parts.Add("Kaden");
        parts.Add("Jaden");
        parts.Add("Riley");
        parts.Add("Jesse");
        parts.Add("King");
        parts.Add("Tucker");
        parts.Add("Kai");
        parts.Add("Kyle");
        parts.Add("Malachi");
        parts.Add("Abraham");
        parts.Add("Ezekiel");
        parts.Add("Calvin");
        parts.Add("Oscar");
        parts.Add("Bradley");
        parts.Add("Luca");
        parts.Add("Avery");
        parts.Add("Aidan");
        parts.Add("Zayden");
        parts.Add("Mark");
        parts.Add("Jake");
        parts.Add("Kenneth");
        parts.Add("Maximus");
        parts.Add("Sean");
        parts.Add("Karter");
        parts.Add("Brady");
        parts.Add("Nicolas");
        parts.Add("Cayden");
        parts.Add("Caden");
        parts.Add("Graham");
        parts.Add("Jayceon");

        //--------------------
        parts.Add("Emma");
        parts.Add("Olivia");
        parts.Add("Sophia");
        parts.Add("Isabella");
        parts.Add("Ava");
        parts.Add("Mia");
        parts.Add("Emily");
        parts.Add("Abigail");
        parts.Add("Madison");
        parts.Add("Charlotte");
        parts.Add("Harper");
        parts.Add("Sofia");
        parts.Add("Avery");
        parts.Add("Elizabeth");
        parts.Add("Amelia");
        parts.Add("Evelyn");
        parts.Add("Ella");
        parts.Add("Chloe");
        parts.Add("Victoria");
        parts.Add("Aubrey");
        parts.Add("Grace");
        parts.Add("Zoey");
        parts.Add("Natalie");
        parts.Add("Addison");
        parts.Add("Lillian");
        parts.Add("Brooklyn");
        parts.Add("Lily");
        parts.Add("Hannah");
        parts.Add("Layla");
        parts.Add("Scarlett");
        parts.Add("Aria");
        parts.Add("Zoe");
        parts.Add("Samantha");
        parts.Add("Anna");
        parts.Add("Leah");
        parts.Add("Audrey");
        parts.Add("Ariana");
        parts.Add("Allison");
        parts.Add("Savannah");
        parts.Add("Arianna");
        parts.Add("Camila");
        parts.Add("Penelope");
        parts.Add("Gabriella");
        parts.Add("Claire");
        parts.Add("Aaliyah");
        parts.Add("Sadie");
        parts.Add("Riley");
        parts.Add("Skylar");
        parts.Add("Nora");
        parts.Add("Sarah");
        parts.Add("Hailey");
        parts.Add("Kaylee");
        parts.Add("Paisley");
        parts.Add("Kennedy");
        parts.Add("Ellie");
        parts.Add("Peyton");
        parts.Add("Annabelle");
        parts.Add("Caroline");
        parts.Add("Madelyn");
        parts.Add("Serenity");
        parts.Add("Aubree");
        parts.Add("Lucy");
        parts.Add("Alexa");
        parts.Add("Alexis");
        parts.Add("Nevaeh");
        parts.Add("Stella");
        parts.Add("Violet");
        parts.Add("Genesis");
        parts.Add("Mackenzie");
        parts.Add("Bella");
        parts.Add("Autumn");
        parts.Add("Mila");
        parts.Add("Kylie");
        parts.Add("Maya");
        parts.Add("Piper");
        parts.Add("Alyssa");
        parts.Add("Taylor");
        parts.Add("Eleanor");
        parts.Add("Melanie");
        parts.Add("Naomi");
        parts.Add("Faith");
        parts.Add("Eva");
        parts.Add("Katherine");
        parts.Add("Lydia");
        parts.Add("Brianna");
        parts.Add("Julia");
        parts.Add("Ashley");
        parts.Add("Khloe");
        parts.Add("Madeline");
        parts.Add("Ruby");
        parts.Add("Sophie");
        parts.Add("Alexandra");
        parts.Add("London");
        parts.Add("Lauren");
        parts.Add("Gianna");
        parts.Add("Isabelle");
        parts.Add("Alice");
        parts.Add("Vivian");
        parts.Add("Hadley");
        parts.Add("Jasmine");
        parts.Add("Morgan");
        parts.Add("Kayla");
        parts.Add("Cora");
        parts.Add("Bailey");
        parts.Add("Kimberly");
        parts.Add("Reagan");
        parts.Add("Hazel");
        parts.Add("Clara");
        parts.Add("Sydney");
        parts.Add("Trinity");
        parts.Add("Natalia");
        parts.Add("Valentina");
        parts.Add("Rylee");
        parts.Add("Jocelyn");
        parts.Add("Maria");
        parts.Add("Aurora");
        parts.Add("Eliana");
        parts.Add("Brielle");
        parts.Add("Liliana");
        parts.Add("Mary");
        parts.Add("Elena");
        parts.Add("Molly");
        parts.Add("Makayla");
        parts.Add("Lilly");
        parts.Add("Andrea");
        parts.Add("Quinn");
        parts.Add("Jordyn");
        parts.Add("Adalynn");
        parts.Add("Nicole");
        parts.Add("Delilah");
        parts.Add("Kendall");
        parts.Add("Kinsley");
        parts.Add("Ariel");
        parts.Add("Payton");
        parts.Add("Paige");
        parts.Add("Mariah");
        parts.Add("Brooke");
        parts.Add("Willow");
        parts.Add("Jade");
        parts.Add("Lyla");
        parts.Add("Mya");
        parts.Add("Ximena");
        parts.Add("Luna");
        parts.Add("Isabel");
        parts.Add("Mckenzie");
        parts.Add("Ivy");
        parts.Add("Josephine");
        parts.Add("Amy");
        parts.Add("Laila");
        parts.Add("Isla");
        parts.Add("Eden");
        parts.Add("Adalyn");
        parts.Add("Angelina");
        parts.Add("Londyn");
        parts.Add("Rachel");
        parts.Add("Melody");
        parts.Add("Juliana");
        parts.Add("Kaitlyn");
        parts.Add("Brooklynn");
        parts.Add("Destiny");
        parts.Add("Emery");
        parts.Add("Gracie");
        parts.Add("Norah");
        parts.Add("Emilia");
        parts.Add("Reese");
        parts.Add("Elise");
        parts.Add("Sara");
        parts.Add("Aliyah");
        parts.Add("Margaret");
        parts.Add("Catherine");
        parts.Add("Vanessa");
        parts.Add("Katelyn");
        parts.Add("Gabrielle");
        parts.Add("Arabella");
        parts.Add("Valeria");
        parts.Add("Valerie");
        parts.Add("Adriana");
        parts.Add("Everly");
        parts.Add("Jessica");
        parts.Add("Daisy");
        parts.Add("Makenzie");
        parts.Add("Summer");
        parts.Add("Lila");
        parts.Add("Rebecca");
        parts.Add("Julianna");
        parts.Add("Callie");
        parts.Add("Michelle");
        parts.Add("Ryleigh");
        parts.Add("Presley");
        parts.Add("Alaina");
        parts.Add("Angela");
        parts.Add("Alina");
        parts.Add("Harmony");
        parts.Add("Rose");
        parts.Add("Athena");
        parts.Add("Emerson");
        parts.Add("Adelyn");
        parts.Add("Alana");
        parts.Add("Hayden");
        parts.Add("Izabella");

        parts.Add("Alina");
        parts.Add("Harmony");
        parts.Add("Rose");
        parts.Add("Athena");
        parts.Add("Emerson");
        parts.Add("Adelyn");
        parts.Add("Alana");
        parts.Add("Hayden");
        parts.Add("Izabella");

        //--------------------
        string aiName = parts.GetRandom();
        // Each roll is separate, so a name can have one, two or three words.
        if (UnityEngine.Random.Range(0, 100) < 50)
            aiName += parts.GetRandom();
        if (UnityEngine.Random.Range(0, 100) < 20)
            aiName += parts.GetRandom();
        if (UnityEngine.Random.Range(0, 100) < 90)
        {
            // The number branches each make a new roll: within the 90 in 100 case, 20% get up to
            // three digits, 16% up to two and 12.8% one; the other 51.2% get no number.
            if (UnityEngine.Random.Range(0, 100) < 20)
                aiName += (UnityEngine.Random.Range(0, int.MaxValue) % 1000).ToString();
            else if (UnityEngine.Random.Range(0, 100) < 20)
                aiName += (UnityEngine.Random.Range(0, int.MaxValue) % 100).ToString();
            else if (UnityEngine.Random.Range(0, 100) < 20)
                aiName += (UnityEngine.Random.Range(0, int.MaxValue) % 10).ToString();
        }

        //--------------------
        return aiName;
    }

    //--------------------------------------------------------------
    public static InGameManager instance = null;
    /// <summary>
    /// OnDisable resets this camera's orthographic size and copies it to the UI camera.
    /// </summary>
    public Camera camera; //main camera
    public Tutorial tutorial;

    //--------------------
    //different sign images
    public SpriteRenderer signs;

    /// <summary>
    /// The two renderers showing the hero's first and second sign, set in SetupSigns.
    /// </summary>
    public SpriteRenderer signs1;
    public SpriteRenderer signs2;
    //different effect sprite per enemy sign perfect dodge
    public SpriteRenderer signs1EffectSprite;
    public SpriteRenderer signs2EffectSprite;

    /// <summary>
    /// Effect sprites that SetupSigns assigns according to each sign's name.
    /// </summary>
    public Sprite EffectSpriteCircle;
    public Sprite EffectSpriteTriangle;
    public Sprite EffectSpriteSquare;
    public Sprite EffectSpriteW;
    public Sprite EffectSpriteZ;
    public Sprite EffectSpriteInf;
    public Sprite EffectSpriteTime;

    //--------------------
    public Stage currentStage;
    public GameObject stageParent;

    //--------------------
    public PointCloudGestureSample pcgs;
    /// <summary>
    /// SetupSigns clears and refills its template lists for the current hero.
    /// </summary>
    public PointCloudRegognizer pcr;
    /// <summary>
    /// Set in Start from the scene's sign sprite, so it must be set before Init uses it to scale
    /// the arena icon.
    /// </summary>
    Rect signRect;
    /// <summary>
    /// The starting scale of the sign renderer, to which each arena icon's scale correction is
    /// applied.
    /// </summary>
    Vector3 originalSize;

    /// <summary>
    /// Set while no end countdown runs and cleared once the music has been stopped during a
    /// countdown.
    /// </summary>
    bool stopMusic;

    //--------------------
    public int arenaId;

    //--------------------
    #region Tutorial
    int currentTutorial = -1;
    /// <summary>
    /// -1 means no step is active yet; StartTutorial sets 0, TutorialDone moves to 1 and 2, and
    /// Stunned moves to 3.
    /// </summary>
    int tutorialId = -1;

    /// <summary>
    /// Both lists are indexed by tutorialId, so each needs an entry for every step that is shown.
    /// </summary>
    public List<string> tutorialOrder = new List<string>();
    public List<string> tutorialDescription = new List<string>();

    /// <summary>
    /// Starts negative so Update shows nothing until TutorialDone sets a positive delay.
    /// </summary>
    float showNextTutorialIn = -1.7f;
    #endregion

    /// <summary>
    /// Indexed by arenaId, whose remote value is range-checked against this list's count.
    /// </summary>
    public List<Stage> stages = new List<Stage>();
    /// <summary>
    /// Index 0 is the local fighter and index 1 the opponent; Init and the forwarding methods need
    /// both entries.
    /// </summary>
    public List<Player> Players = new List<Player>();

    //--------------------
    public GameStatusEnum GameStatus = GameStatusEnum.PreGame;

    /// <summary>
    /// A list of strings that starts empty.
    /// </summary>
    public List<string> DoneLoadingPlayers = new List<string>();

    #region OwnDestroy
    /// <summary>
    /// Seconds of scaled time that a fighter has been at or below zero health; reset to 0 while
    /// both are alive.
    /// </summary>
    public float _diedTimer = 0.0f;
    #endregion

    //--------------------
    #region RemoveTutorialText
    float removeTutorialIn = -1;
    //--------------------
    #endregion

    //--------------------    

    int nameFitSize = 9;

    #region PlaySoundtrackFightingStartBar
    //--------------------     
    float startCombatSoundIn = -1.0f;
    #endregion

    /// <summary>
    /// -1 means idle; when a fight ends it is set to 4 and Update counts it down to the result
    /// panel.
    /// </summary>
    public float _gameEndTimer = -1.0f;

    /// <summary>
    /// -1 means the block pause hasn't happened yet, 1 means the game is frozen waiting for a
    /// block, and 2 means the pause is over.
    /// </summary>
    int _waitForBlockSign = -1;

    static Action iw;
}
