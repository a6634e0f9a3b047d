/*
 * Shows the match result in tutorial mode. ShowWin leaves any Photon room, applies trophy, gold
 * and experience changes and fills the texts; on a win it also loads the next chest and files it
 * in a free chest slot. Update loops the closed chest's idle animation, ClickedClose reloads the
 * game scene, and OnHideComplete hands the chest to the main game panel or destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenleLio.UI;
using FenleLio.TextLocalization;
using UnityEngine.UI;

public class UI_Menu_RewardTutorial : UI_PanelBase
{
	public GameObject chestPosition;

	public TMPro.TextMeshProUGUI xp;

	public TMPro.TextMeshProUGUI trophies;

	public TMPro.TextMeshProUGUI gold;

	public TMPro.TextMeshProUGUI headerText;

	public TMPro.TextMeshProUGUI desctiptionText;

	public GameObject rewardRoot;

	/// <summary>
	/// Two y positions for rewardRoot: x is used on a win, y on a loss.
	/// </summary>
	public Vector2 rewardAmountYPos;

	public GameObject lootRoot;

	public GameObject plusSign;

	/// <summary>
	/// Chest prefabs, indexed through ConvertToChestNumber; entry 0 is always used in the tutorial.
	/// </summary>
	public List<GameObject> chests = new List<GameObject>();

	private GameObject currentChest;

	private AnimationManager anim;

	private bool hasOpenedChest;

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
		PanelSetup panelSetup = panelData as PanelSetup;
		if (panelSetup == null)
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
		UI_Game_Main panel = CanvasController.GetPanel<UI_Game_Main>();
		if (panel != null)
		{
			// Ownership of the chest object passes to the main panel, so the field is cleared and
			// the destroy below is skipped.
			panel.AddChest(currentChest, GameData.GetInstance().GetHighestUnlockedArenaLevel());
			currentChest = null;
		}
		if (currentChest != null)
		{
			UnityEngine.Object.Destroy(currentChest);
		}
	}

	public void ShowWin(bool hasWon = true, int player1Trophies = 1500, int otherPlayerTrophies = 1500)
	{
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}
		if (hasWon)
		{
			// The trophy change is the new Elo score minus the old one.
			int trophyChange = EloRating.UpdateScores(player1Trophies, otherPlayerTrophies, hasWon) - player1Trophies;
			// Gold is a value from 15 to 20 scaled by the balancing gold boost and truncated. For
			// example, 17.6 × 1.5 = 26.4 gives 26.
			int goldAmount = (int)(UnityEngine.Random.Range(15f, 20f) * PlayFabHandler.instance.balancing.GetGoldBoost());
			// Int Random.Range gives 3 or 4, times 10 on a win (30 or 40).
			int expAmount = UnityEngine.Random.Range(3, 5) * ((!hasWon) ? 5 : 10);
			GameData.GetInstance().playerData.trophies += trophyChange;
			GameData.GetInstance().playerData.softCurrency += goldAmount;
			GameData.GetInstance().playerData.exp += expAmount;
			GameAnalyticsManager.TrophiesAcquired(trophyChange, "TrophiesWinning");
			GameAnalyticsManager.ExpAcquired(expAmount, "ExpWinningTutorial");
			GameAnalyticsManager.CoinsAcquired(goldAmount, "CoinsWinningTutorial");
			xp.text = "<b>+" + expAmount.ToString() + "</b>";
			trophies.text = "<b>+" + trophyChange.ToString() + "</b>";
			gold.text = "<b>+" + goldAmount.ToString() + "</b>";
			headerText.text = "<b>" + Localizer.GetString("Menu_Reward_Victory", TextType.SwipeFighters) + "</b>";
			desctiptionText.text = "<b>" + Localizer.GetString("Menu_Reward_YouWon", TextType.SwipeFighters) + "</b>";
			lootRoot.SetActive(true);
			plusSign.SetActive(true);
			(rewardRoot.transform as RectTransform).anchoredPosition = new Vector2((rewardRoot.transform as RectTransform).anchoredPosition.x, rewardAmountYPos.x);
			if (currentChest != null)
			{
				UnityEngine.Object.Destroy(currentChest);
			}
			LoadChest();
			currentChest.transform.SetParent(chestPosition.transform, false);
			anim = currentChest.GetComponent<AnimationManager>();
			hasOpenedChest = false;
			ChestController chestController = currentChest.GetComponent<ChestController>();
			// With a free slot, the chest is stored with DateTime.MinValue as its completion time,
			// the current best arena level and its type, and the method returns. Without a free
			// slot, every image of the chest, inactive ones included, is blackened.
			int freeChestSlot = PlayerData.GetFreeChestSlot();
			if (freeChestSlot != -1)
			{
				GameData.GetInstance().playerData.chestCompleted[freeChestSlot] = DateTime.MinValue;
				GameData.GetInstance().playerData.chestLevels[freeChestSlot] = GameData.GetInstance().GetHighestUnlockedArenaLevel();
				GameData.GetInstance().playerData.chestTypes[freeChestSlot] = chestController.chestType;
				GameData.GetInstance().playerData.SaveChests();
				return;
			}
			Image[] images = currentChest.GetComponentsInChildren<Image>(true);
			for (int i = 0; i < images.Length; i++)
			{
				images[i].color = Color.black;
			}
		}
		else
		{
			int trophyLoss = EloRating.UpdateScores(player1Trophies, otherPlayerTrophies, hasWon) - player1Trophies;
			// 3 or 4 times 5, so 15 or 20 experience.
			int lossExp = UnityEngine.Random.Range(3, 5) * ((!hasWon) ? 5 : 10);
			// The difference from UpdateScores is negative on a loss, so adding it takes the trophies away.
			GameData.GetInstance().playerData.trophies += trophyLoss;
			GameData.GetInstance().playerData.exp += lossExp;
			GameAnalyticsManager.ExpAcquired(lossExp, "ExpLosingTutorial");
			GameAnalyticsManager.TrophiesSpent(Mathf.Abs(trophyLoss), "TrophiesLosingTutorial");
			xp.text = "<b>+" + lossExp.ToString() + "</b>";
			trophies.text = "-" + Mathf.Abs(trophyLoss);
			gold.text = string.Empty;
			headerText.text = "<b>" + Localizer.GetString("Menu_Reward_Defeat", TextType.SwipeFighters) + "</b>";
			desctiptionText.text = "<b>" + Localizer.GetString("Menu_Reward_YouLost", TextType.SwipeFighters) + "</b>";
			lootRoot.SetActive(false);
			plusSign.SetActive(false);
			(rewardRoot.transform as RectTransform).anchoredPosition = new Vector2((rewardRoot.transform as RectTransform).anchoredPosition.x, rewardAmountYPos.y);
		}
	}

	public void Update()
	{
		if (anim != null && !anim.IsPlaying() && !hasOpenedChest)
		{
			anim.PlayAnim(anim.GetAnimId("full", false, false), 1f, 0f);
		}
	}

	public void ClickedOpenChest()
	{
	}

	public void ClickedClose()
	{
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}
		// Loads the game scene directly, leaving the room first as ShowWin does.
		FenleLio.Loading.LoadingController.LoadSceneNow(FenleLio.Loading.SceneName.GameScene);
	}

	/// <summary>
	/// In the tutorial this always uses the first prefab. Otherwise it skips one unusable queued
	/// entry (DailyGift, None or Count), builds the next chest and drops it from the queue, falling
	/// back to a random prefab if no chest was built.
	/// </summary>
	private void LoadChest()
	{
		if (GameData.GetInstance().playerData.IsShowingTutorial)
		{
			currentChest = UnityEngine.Object.Instantiate(chests[0]);
			GameData.GetInstance().playerData.RemoveNextChest();
		}
		else
		{
			ChestController.ChestType nextChest = GameData.GetInstance().playerData.GetNextChest();
			if (nextChest == ChestController.ChestType.DailyGift || nextChest == ChestController.ChestType.None || nextChest == ChestController.ChestType.Count)
			{
				GameData.GetInstance().playerData.RemoveNextChest();
				nextChest = GameData.GetInstance().playerData.GetNextChest();
			}
			if (nextChest != ChestController.ChestType.DailyGift && nextChest != ChestController.ChestType.None)
			{
				currentChest = UnityEngine.Object.Instantiate(chests[ConvertToChestNumber(nextChest)]);
			}
			GameData.GetInstance().playerData.RemoveNextChest();
			if (currentChest == null)
			{
				currentChest = UnityEngine.Object.Instantiate(chests.GetRandom());
			}
		}
	}

	/// <summary>
	/// Enum values of 3 and above shift down by one to index the prefab list, so 4 gives 3; lower
	/// values are used as they are.
	/// </summary>
	private int ConvertToChestNumber(ChestController.ChestType type)
	{
		if ((int)type >= 3)
		{
			return (int)(type - 1);
		}
		return (int)type;
	}
}
