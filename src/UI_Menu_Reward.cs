/*
 * Runs the end-of-fight reward panel. ShowWin does the bookkeeping for a finished match: it
 * updates the daily game counter, the daily challenge and the hero's win and loss counts, leaves
 * the network room, then computes trophies, gold and XP, adds them to player data and fills the
 * labels. On a win it also puts a chest into a free slot. The close button either hands out a
 * bonus chest directly or, for heroes past three battles, asks for a rewarded video first.
 * UpdateWatchAdButton keeps the button in step, and Update calls it once a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using FenleLio.Utilities;
using FenleLio.UI;
using FenleLio.Audio;
using FenleLio.Loading;
using FenleLio.TextLocalization;
using FyberPlugin;

public class UI_Menu_Reward : UI_PanelBase
{
	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	public List<GameObject> chests = new List<GameObject>();
	public GameObject chestPosition;

	public TextMeshProUGUI xp;
	public TextMeshProUGUI trophies;
	public TextMeshProUGUI gold;

	public TextMeshProUGUI xpBonus;
	public TextMeshProUGUI trophiesBonus;
	public TextMeshProUGUI goldBonus;

	public TextMeshProUGUI headerText;
	public TextMeshProUGUI desctiptionText;
	public GameObject NoSlotText;

	public GameObject rewardRoot;
	public Vector2 rewardAmountYPos;

	public GameObject lootRoot;
	public GameObject plusSign;
	public UI_Button skipButton;
	public UI_Button okButton;
	public GameObject playLogoForWatchAd;
	public GameObject chestLogoForWatchAd;
	public GameObject wonText;
	public GameObject lostText;

	GameObject currentChest;
	AnimationManager anim;
	bool hasOpenedChest;
	bool wonGame;

	bool hasWatchedAd = false;
	
	/// <summary>
	/// Seconds until the menu music starts. ShowWin sets it to 2, and ReturnToMainScene starts the
	/// music early if it has not yet run out.
	/// </summary>
	float startMusicIn = 3;
	/// <summary>
	/// Countdown in seconds to the next UpdateWatchAdButton call from Update.
	/// </summary>
	float refresh = 1;

	/// <summary>
	/// The slot ShowWin filled, kept so SetCurrentChest can overwrite that same slot later.
	/// </summary>
	int lastFreeSlot;

	int goldReward;
	int goldBoostReward;

	int xpReward;
	int xpBoostReward;

	int trophiesReward;

	/// <summary>
	/// True when the bonus chest needs a rewarded video first. ShowWin decides it from the hero's
	/// battle count.
	/// </summary>
	bool watchAdToGetChest;

	void OnEnable()
	{
		// Each subscription here is removed in OnDisable, so a disabled panel gets no ad events.
		FyberManager.OnRewardedVideoAvailabilityChanged += UpdateWatchAdButton;
		FyberCallback.AdFinished += RewardedVideoFinished;
	}

	void OnDisable()
	{
		FyberManager.OnRewardedVideoAvailabilityChanged -= UpdateWatchAdButton;
		FyberCallback.AdFinished -= RewardedVideoFinished;
	}

	public override void SetupPanel(PanelSetupBase panelData)
	{
		var data = panelData as PanelSetup;
		if (data == null)
		{
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
			return;
		}
	}

	void Awake()
	{
		FyberManager.RequestRewardedVideoAd();
	}

	public override void OnShowStarted()
	{
		SoundManager.StopAmbience(0.5f);
		SoundManager.PlaySingleFire(wonGame ? "CombatWin" : "CombatLose", 1);

		FyberManager.RequestRewardedVideoAd();
		UpdateWatchAdButton();
	}

	public override void OnShowComplete()
	{
		// Once this panel is fully shown, the fight-end panel beneath it is closed without its
		// usual transition.
		CanvasController.ForceClosePanel(Panels.InGame.FightEnd, null, false, false);
	}

	public override void OnHideStarted()
	{
	}

	public override void OnHideComplete()
	{
		if (currentChest != null)
			Destroy(currentChest);
	}

	/// <summary>
	/// Wraps a value in bold tags and can prefix a plus sign. For example, "5" gives
	/// "&lt;b&gt;+5&lt;/b&gt;", while "-3" with no plus gives "&lt;b&gt;-3&lt;/b&gt;".
	/// </summary>
	string GetBoldText(string str, bool addPlusSign = true)
	{
		if (addPlusSign)
			str = "<b>+" + str + "</b>";
		else
			str = "<b>" + str + "</b>";
		return str;
	}

	public void ShowWin(bool hasWon = true, int player1Trophies = 1500, int otherPlayerTrophies = 1500, string heroId = "")
	{
		hasWatchedAd = false;

		var heroProgression = PlayFabHandler.instance.balancing.progression.GetProgression(heroId);

		// Counts are read before this match is added below, so a hero with 2 wins and 2 losses (4
		// > 3) needs an ad for the chest.
		watchAdToGetChest = (heroProgression.wonBattles + heroProgression.lostBattles) > 3;

		playLogoForWatchAd.SetActive(watchAdToGetChest);

		UpdateWatchAdButton();

		if(watchAdToGetChest)
		{
			FyberManager.RequestRewardedVideoAd();

			okButton.SetText("Menu_Reward_WatchAd", TextType.SwipeFighters);
		}
		else
		{
			okButton.SetText("Menu_Reward_OK", TextType.SwipeFighters);
		}

		PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.IS_INGAME, "0");


		if (hasWon)
		{
			var challenge  = GameData.GetInstance().playerData.dailyChallenge;
			
			// A running challenge gains one win, capped at 10. A challenge that is not yet running
			// starts only if it is ready.
			if (challenge.matchesWon > 0)
			{
				challenge.matchesWon++;
				challenge.matchesWon = Math.Min(challenge.matchesWon, 10);
			}
			else if(challenge.isChallengeReady)
			{
				challenge.StartChallenge();
			}
			GameData.GetInstance().playerData.dailyChallenge = challenge;
		}


		var daily = GameData.GetInstance().playerData.currentfightInfo;

		// The counter restarts at 1 on a new year or a later day of the year. Otherwise it grows
		// by one per finished match.
		if(daily.year != DateTime.Now.Year || daily.day < DateTime.Now.DayOfYear)
		{
			daily.playedGames = 1;	
			daily.year = DateTime.Now.Year;
			daily.day = DateTime.Now.DayOfYear;
		}
		else
		{
			daily.playedGames++;
			daily.day = GameData.GetInstance().playerData.currentfightInfo.day;
		}
		GameData.GetInstance().playerData.currentfightInfo = daily;

		startMusicIn = 2;
		wonGame = hasWon;

		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}

		GameData.GetInstance().otherPlayerDataString = null;

		if (!string.IsNullOrEmpty(heroId))
		{
			BackendBalancing.HeroProgression data = PlayFabHandler.instance.balancing.progression.GetProgression(heroId);
			
			if(hasWon)
				data.wonBattles++;
			else
				data.lostBattles++;

			PlayFabHandler.instance.balancing.progression.SetProgression(data);
		}

		// The reward is the change from the current trophy count to the updated score, so its sign
		// decides the plus prefix and the analytics event below.
		trophiesReward = EloRating.UpdateScores(player1Trophies, otherPlayerTrophies, hasWon) - player1Trophies;
		goldReward = GameData.GetInstance().GetHighestUnlockedArenaLevel() * 3 + 5;
		// The boost part is the extra above the base, cut to a whole number. For example, 17 coins
		// at 1.5 gives 25 - 17 = 8.
		goldBoostReward = (int)(goldReward * PlayFabHandler.instance.balancing.GetGoldBoost()) - goldReward;

		xpReward = GameData.GetInstance().GetXpFromArena(hasWon);
		// As with gold, the boost is the whole-number extra over the base. For example, 10 XP at
		// 1.25 gives 12 - 10 = 2.
		xpBoostReward = (int)(xpReward * PlayFabHandler.instance.balancing.GetXPBoost()) - xpReward;


		// From the 21st game of a day on, gold and XP are zero. Trophies still change.
		if(GameData.GetInstance().playerData.currentfightInfo.playedGames > 20)
		{
			goldReward = 0;
			goldBoostReward = 0;
			xpReward = 0;
			xpBoostReward = 0;
		}

		if (!hasWon)
		{
			goldReward = 0;
			goldBoostReward = 0;
		}

		GameData.GetInstance().playerData.trophies += trophiesReward;
		GameData.GetInstance().playerData.softCurrency += goldReward + goldBoostReward;
		GameData.GetInstance().playerData.exp += xpReward + xpBoostReward;
		
		trophies.text = GetBoldText(trophiesReward.ToString(), trophiesReward > 0);
		trophiesBonus.text = string.Empty;
		
		xp.text = GetBoldText(xpReward.ToString(), xpReward > 0);
		xpBonus.text =  xpBoostReward != 0 ? GetBoldText(xpBoostReward.ToString(), xpBoostReward > 0) : string.Empty;
		
		gold.text = GetBoldText(goldReward.ToString(), goldReward > 0);
		goldBonus.text = goldBoostReward != 0 ? GetBoldText(goldBoostReward.ToString(), goldBoostReward > 0) : string.Empty;

		if (hasWon)
		{
			GameAnalyticsManager.TrophiesAcquired(Mathf.Abs(trophiesReward), "TrophiesWinning");
			GameAnalyticsManager.ExpAcquired(xpReward + xpBoostReward, "ExpWinning");
			GameAnalyticsManager.CoinsAcquired(goldReward + goldBoostReward, "CoinsWinning");

			headerText.text = "<b>" + Localizer.GetString("Menu_Reward_Victory", TextType.SwipeFighters) + "</b>";
			desctiptionText.text = "<b>" + Localizer.GetString("Menu_Reward_YouWon", TextType.SwipeFighters) + "</b>";
			
			lootRoot.SetActive(true);
			plusSign.SetActive(true);

			var rect = (rewardRoot.transform as RectTransform);
			// rewardAmountYPos holds two heights: x is used after a win and y after a loss.
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rewardAmountYPos.x);

			if (currentChest != null)
				Destroy(currentChest);
			
			
			hasOpenedChest = false;
			// A result of -1 means no free slot. The new chest's record is written at once:
			// completion time MinValue, the highest unlocked arena level and the chest's type.
			int freeSlot = PlayerData.GetFreeChestSlot();
			if (freeSlot != -1)
			{
				LoadChest();

				currentChest.transform.SetParent(chestPosition.transform, false);
				anim = currentChest.GetComponent<AnimationManager>();
				ChestController chestController = currentChest.GetComponent<ChestController>();

				GameData.GetInstance().playerData.chestCompleted[freeSlot] = DateTime.MinValue;
				GameData.GetInstance().playerData.chestLevels[freeSlot] = GameData.GetInstance().GetHighestUnlockedArenaLevel();
				GameData.GetInstance().playerData.chestTypes[freeSlot] = chestController.chestType;
				GameData.GetInstance().playerData.SaveChests();

				if (NoSlotText != null)
					NoSlotText.SetActive(false);

				lastFreeSlot = freeSlot;

				// Tells the main panel which slot got the new chest.
				UI_Game_Main.NewChestAt = freeSlot;
			}
			else
			{
				if (currentChest != null)
				{
					// With no free slot, the images of any chest still held are tinted with a
					// fixed color and the no-slot text is shown.
					Image[] images = currentChest.GetComponentsInChildren<Image>(true);

					for (int i = 0; i < images.Length; i++)
					{
						images[i].color = new Color(0.21960784f, 0.21960784f, 0.21960784f, 1);
					}
				}

				if (NoSlotText != null)
					NoSlotText.SetActive(true);
			}
		}
		else
		{
			GameAnalyticsManager.TrophiesSpent(Mathf.Abs(trophiesReward), "TrophiesLosing");
			GameAnalyticsManager.ExpAcquired(xpReward + xpBoostReward, "ExpLosing");
			GameAnalyticsManager.CoinsAcquired(goldReward + goldBoostReward, "CoinsLosing");

			headerText.text = "<b>" + Localizer.GetString("Menu_Reward_Defeat", TextType.SwipeFighters) + "</b>";
			desctiptionText.text = "<b>" + Localizer.GetString("Menu_Reward_YouLost", TextType.SwipeFighters) + "</b>";
			
			lootRoot.SetActive(false);
			plusSign.SetActive(false);

			var rect = (rewardRoot.transform as RectTransform);
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rewardAmountYPos.y);
		}
	}

	/// <summary>
	/// Replaces the shown chest and rewrites the slot ShowWin last filled, so the saved type
	/// matches the new chest.
	/// </summary>
	public void SetCurrentChest(GameObject newChest)
	{
		currentChest = newChest;

		GameData.GetInstance().playerData.chestCompleted[lastFreeSlot] = DateTime.MinValue;
		GameData.GetInstance().playerData.chestLevels[lastFreeSlot] = GameData.GetInstance().GetHighestUnlockedArenaLevel();
		GameData.GetInstance().playerData.chestTypes[lastFreeSlot] = newChest.GetComponent<ChestController>().chestType;
		GameData.GetInstance().playerData.SaveChests();
	}

	public void Update()
	{
		if (startMusicIn > 0)
		{
			startMusicIn -= Time.deltaTime;
			if (startMusicIn <= 0)
				SoundManager.PlayMusic("Music1", 0);
		}

		refresh -= Time.deltaTime;
		if (refresh < 0)
		{
			refresh = 1;
			UpdateWatchAdButton();
		}
	}

	public void ClickedOpenChest()
	{
	}

	public void ClickedClose()
	{
		RemoveLoader();
		// A win, or a match shown during the tutorial, leads to the bonus chest. During the
		// tutorial it is given without an ad.
		if (wonGame || GameData.GetInstance().playerData.IsShowingTutorial)
		{
			if(!watchAdToGetChest || GameData.GetInstance().playerData.IsShowingTutorial)
				GiveWoodChest();
			else
				ClickedWatchAd();
		}
		else
		{
			ReturnToMainScene();
		}
	}

	public void ClickedSkip()
	{
		if (wonGame && watchAdToGetChest)
			GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.SkippedBonusChest);

		ReturnToMainScene();
	}

	/// <summary>
	/// Inside the game scene, this returns to the previous panel and re-runs the main panel's
	/// OnShowStarted to refresh it. Elsewhere it loads the game scene, after the panel closes when
	/// closePanel is true. GiveWoodChest passes false because its panel is already closed.
	/// </summary>
	void ReturnToMainScene(bool closePanel = true)
	{
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}

		if (LoadingController.CurrentScene == SceneName.GameScene)
		{
			if (closePanel)
			{
				CanvasController.ReturnToPreviousPanel();
			}

			CanvasController.GetPanel<UI_Game_Main>().OnShowStarted();
		}
		else
		{
			if (closePanel)
			{
				CanvasController.ReturnToPreviousPanel(()=>
				{
					LoadingController.LoadSceneNow(SceneName.GameScene);
				});
			}
			else
			{
				LoadingController.LoadSceneNow(SceneName.GameScene);
			}

			if (startMusicIn > 0)
			{
				SoundManager.PlayMusic("Music1", 0);
			}
		}
	}

	void LoadChest()
	{
		// Takes the next chest from the queue. A DailyGift, None or Count entry is discarded and
		// the following one is read instead.
		ChestController.ChestType chestType = GameData.GetInstance().playerData.GetNextChest();
		if (chestType == ChestController.ChestType.DailyGift || chestType == ChestController.ChestType.None || chestType == ChestController.ChestType.Count)
		{
			GameData.GetInstance().playerData.RemoveNextChest();
			chestType = GameData.GetInstance().playerData.GetNextChest();
		}

		if (chestType != ChestController.ChestType.DailyGift && chestType != ChestController.ChestType.None)
			currentChest = Instantiate(chests[ConvertToChestNumber(chestType)]);

		// The queue entry just read is removed here, whether or not a prefab was made from it.
		GameData.GetInstance().playerData.RemoveNextChest();

		if (currentChest == null)
			currentChest = Instantiate(chests.GetRandom());
	}

	int ConvertToChestNumber(ChestController.ChestType type)
	{
		// Maps a chest type to an index in chests by skipping the DailyGift position. If DailyGift
		// were 2, type 3 would map to index 2 and type 1 to index 1.
		return (int)type >= (int)ChestController.ChestType.DailyGift ? (int)type - 1 : (int)type;
	}


	bool isLoaderOpen = false;
	/// <summary>
	/// Closes the loader after 5 seconds in case the ad callback never arrives.
	/// </summary>
	IEnumerator RemoveLoaderTimeout()
	{
		isLoaderOpen = true;
		yield return new WaitForSeconds(5f);	//after 5 seconds remove loader no matter what
		RemoveLoader();
	}

	void RemoveLoader()
	{
		// The flag lets both the timeout and the ad callback call this, while only the first one
		// closes the loader.
		if(!isLoaderOpen)
			return;

		// Stopping by name works only because ClickedWatchAd starts the coroutine by the same
		// name.
		StopCoroutine("RemoveLoaderTimeout");
		isLoaderOpen = false;
		CanvasController.ClosePanel(Panels.Menu.Loader);
		UpdateWatchAdButton();
	}

	public void ClickedWatchAd()
	{
		if(FyberManager.HasRewardedVideoAd)
		{
			CanvasController.OpenPanel(Panels.Menu.Loader);

			StartCoroutine("RemoveLoaderTimeout");
			FyberManager.ShowRewardedVideo();
			UpdateWatchAdButton();
		}
	}

	public void RewardedVideoFinished(AdResult result)
	{
		if(result != null && result.AdFormat == AdFormat.REWARDED_VIDEO && result.Status == AdStatus.OK)
		{
			// Only a rewarded video that reports OK with the message CLOSE_FINISHED grants the
			// chest. Every result closes the loader.
			if(result.Message == "CLOSE_FINISHED")
			{
				hasWatchedAd = true;
				
				GameAnalyticsManager.IncentivisedEvent(GameAnalyticsManager.IncentivisedAction.BonusChest);

				GiveWoodChest();
			}
		}

		RemoveLoader();
		UpdateWatchAdButton();
	}

	/// <summary>
	/// Returns to the previous panel, then opens the reward-open panel with a new DailyGift chest
	/// instance. When that panel finishes closing, it goes back to the main scene without closing a
	/// panel again.
	/// </summary>
	void GiveWoodChest()
	{
		CanvasController.ReturnToPreviousPanel(()=> {
			RemoveLoader();

			CanvasController.OpenPanel(Panels.Menu.RewardOpen);
			var panel = CanvasController.GetPanel<UI_Menu_RewardOpen>();

			var chest = GameObject.Instantiate<GameObject>(GameData.GetChest(ChestController.ChestType.DailyGift).gameObject);

			if (panel != null)
			{
				panel.AddChest(chest);
			}

			panel.onCloseComplete = () =>
			{
				ReturnToMainScene(false);
			};
		});
	}

	public void UpdateWatchAdButton()
	{
		// Resets to the winning layout first, so each branch below only changes what differs.
		chestLogoForWatchAd.gameObject.SetActive(true);
		wonText.SetActive(true);
		lostText.SetActive(false);
		okButton.gameObject.SetActive(true);

		if(!wonGame)
		{
			okButton.gameObject.SetActive(false);
			chestLogoForWatchAd.gameObject.SetActive(false);
			wonText.SetActive(false);
			lostText.SetActive(true);
		}
		else if(watchAdToGetChest)
		{
			// Message priority: already watched, then no video available, then ad ready, and
			// otherwise still loading. The button works only when no ad has been watched and a
			// video is available.
			string message = "Menu_Reward_AdLoading";

			if (hasWatchedAd)
			{
				message = "Menu_Reward_WatchedAd";
			}
			else if(!FyberManager.RewardedVideoAvailable)
			{
				message = "Menu_Reward_NotAvailable";
			}
			else if(FyberManager.HasRewardedVideoAd)
			{
				message =  "Menu_Reward_WatchAd";
			}

			okButton.SetText(message, TextType.SwipeFighters);
			okButton.interactable = !hasWatchedAd && FyberManager.RewardedVideoAvailable;
		}
		else
		{
			okButton.SetText("Menu_Reward_OK", TextType.SwipeFighters);
			okButton.interactable = true;
		}
	}
}
