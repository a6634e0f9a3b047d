/*
 * Runs the chest-opening reward screen. AddChest places a chest, or a replacement model for its
 * type, under chestPosition, fills the reward list and makes the chest clickable; AddRandomHero
 * can append a hero. Clicks go to ClickedOpenChest, which first opens the chest, then plays a
 * reopen animation for each remaining reward, and closes the panel once the list is empty and the
 * waitFor countdown has run out. The chest animation's dynamic event calls StartShowNextItem,
 * which reveals the last reward: ShowReward credits it to the player data, logs analytics and
 * flies a RewardItem copy into a row between leftItemPosition and rightItemPosition. AddChest must
 * run before SetupPanel and before any clicks, since it sets anim and the rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FenleLio.UI;
using UnityEngine.UI;
using FenleLio.Audio;

public class UI_Menu_RewardOpen : UI_PanelBase
{
	public GameObject chestPosition;

	[NonSerialized]
	public Action onCloseStart;

	[NonSerialized]
	public Action onCloseComplete;

	private GameObject currentChest;

	/// <summary>
	/// Optional model shown in place of the chest, chosen from replacements by chest type and
	/// destroyed on the next AddChest.
	/// </summary>
	private GameObject replacmentChest;

	/// <summary>
	/// Indexed by the integer value of ChestController.chestType, so it needs an entry (null
	/// allowed) for every type a chest can have.
	/// </summary>
	public List<GameObject> replacements = new List<GameObject>();

	private AnimationManager anim;

	/// <summary>
	/// Seconds left before the next click may act. Update counts it down, and only a value below
	/// zero lets ClickedOpenChest continue or close. It starts at -1 so the first click is not
	/// blocked.
	/// </summary>
	private float waitFor = -1f;

	private bool hasOpenedChest;

	private bool showingReward;

	public float animationSpeed = 0.5f;

	public GameObject leftItemPosition;

	public GameObject rightItemPosition;

	public RewardItem rewardItem;

	/// <summary>
	/// Rewards still to reveal; they are shown from the end of the list backwards.
	/// </summary>
	private List<Reward> rewards = new List<Reward>();

	private List<GameObject> spawnedRewardItems = new List<GameObject>();

	public RectTransform ClaimButton;

	public TMPro.TextMeshProUGUI arenaLevelName;

	/// <summary>
	/// Index of the last reward (rewards.Count - 1) as set by AddChest and AddRandomHero, not the
	/// count; ShowReward uses it to work out each item's slot.
	/// </summary>
	private int totalRewards;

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
		// anim is only set by AddChest, so AddChest must have run before this line.
		anim.OnAnimationInvokeDynamic = StartShowNextItem;
	}

	public override void OnShowStarted()
	{
		// Clears reward items left over from an earlier opening before the panel shows again.
		while (spawnedRewardItems.Count > 0)
		{
			UnityEngine.Object.Destroy(spawnedRewardItems[0]);
			spawnedRewardItems.RemoveAt(0);
		}
		ClaimButton.gameObject.SetActive(false);
		arenaLevelName.text = GetCurrentBestArenaName();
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

	public void Update()
	{
		// Loops the idle "full" animation while the chest is still closed.
		if (anim != null && !anim.IsPlaying() && !hasOpenedChest)
		{
			anim.PlayAnim(anim.GetAnimId("full", false, false), 1f, 0f);
		}
		if (waitFor > 0f)
		{
			waitFor -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Credits one reward by its kind, checked in order: hero, item, gems, and otherwise soft
	/// currency. It then spawns a RewardItem copy beside the template and animates it first to (0,
	/// 500) and then to its slot. It must be called before the reward is removed from rewards,
	/// because the slot is derived from rewards.Count.
	/// </summary>
	private void ShowReward(Reward reward)
	{
		if (reward.rewardItem != null)
		{
			GameAnalyticsManager.ItemAcquire(reward.rewardItem.Id, reward.amount);
		}
		RewardItem rewardItem = null;
		if (reward.rewardHero != null)
		{
			GameData.GetInstance().playerData.AddHero(reward.rewardHero);
			rewardItem = UnityEngine.Object.Instantiate(this.rewardItem.gameObject).GetComponent<RewardItem>();
		}
		else if (reward.rewardItem != null)
		{
			// Checked before AddItem below, so the new tag reflects whether the item was owned
			// before this reward.
			bool shouldAddNewTag = !ListExtension.Contains(GameData.GetInstance().playerData.ownedItems, (ItemTemplate r) => r.Id == reward.rewardItem.Id);
			rewardItem = UnityEngine.Object.Instantiate(this.rewardItem.gameObject).GetComponent<RewardItem>();
			// Upgrade bar fill before and after the reward, capped at 1. For example, stackCount
			// 3, amount 4 and cost 10 give 0.3 to 0.7; amount 8 gives 1.1, capped to 1, which also
			// flags the bar as full. A max-upgraded item shows 1 to 1.
			float targetProgress = Mathf.Min(1f, (!reward.rewardItem.IsMaxUpgraded()) ? ((float)(reward.rewardItem.stackCount + reward.amount) / reward.rewardItem.GetStackUpgradeCost()) : 1f);
			float currentProgress = Mathf.Min(1f, (reward.rewardItem.IsMaxUpgraded() ? 1f : ((float)reward.rewardItem.stackCount / reward.rewardItem.GetStackUpgradeCost())));
			Debug.LogError(reward.rewardItem.stackCount + reward.amount + "/" + reward.rewardItem.GetStackUpgradeCost() + " = " + (float)(reward.rewardItem.stackCount + reward.amount) / reward.rewardItem.GetStackUpgradeCost());
			GameData.GetInstance().playerData.AddItem(reward.rewardItem, reward.amount);
			rewardItem.AnimateItemProgress(currentProgress, targetProgress, targetProgress >= 1f);
			if (shouldAddNewTag)
			{
				rewardItem.AddNewTag();
			}
		}
		else if (reward.isGems)
		{
			GameData.GetInstance().playerData.hardCurrency += reward.amount;
			rewardItem = UnityEngine.Object.Instantiate(this.rewardItem.gameObject).GetComponent<RewardItem>();
			GameAnalyticsManager.GemsAcquired(reward.amount, "GemReward");
		}
		else
		{
			GameData.GetInstance().playerData.softCurrency += reward.amount;
			rewardItem = UnityEngine.Object.Instantiate(this.rewardItem.gameObject).GetComponent<RewardItem>();
			GameAnalyticsManager.CoinsAcquired(reward.amount, "CoinReward");
		}
		if (rewardItem != null)
		{
			spawnedRewardItems.Add(rewardItem.gameObject);
			rewardItem.transform.SetParent(this.rewardItem.transform.parent, false);
			if (reward.rewardHero != null)
			{
				rewardItem.Show(reward.rewardHero);
			}
			else if (reward.rewardItem != null)
			{
				rewardItem.Show(reward.rewardItem, reward.amount);
			}
			else
			{
				rewardItem.Show(reward.amount, !reward.isGems);
			}
			Vector2 leftPosition = (leftItemPosition.transform as RectTransform).anchoredPosition;
			Vector2 rightPosition = (rightItemPosition.transform as RectTransform).anchoredPosition;
			// Slot order: with three rewards totalRewards is 2, and the reveals at rewards.Count
			// 3, 2 and 1 give currentId 0, 1 and 2.
			int currentId = totalRewards - (rewards.Count - 1);
			// Rewards sit in rows of three. The vertical span between the two markers is divided
			// by totalRewards / 3 rows (at least 1), and integer division puts ids 0-2 on row 0
			// and ids 3-5 on row 1.
			float rowSpacing = (rightPosition.y - leftPosition.y) / Mathf.Max(totalRewards / 3, 1);
			float newY = leftPosition.y + rowSpacing * (currentId / 3);
			leftPosition.y = newY;
			rightPosition.y = newY;
			// Controls how the row is spread, clamped to 0..2. A value of 2 places ids at 0, 0.5
			// and 1 of the way from left to right (totalRewards 2). A value of 1 places them at
			// 0.25 and 0.75 (two rewards). A value of 0 centres a single reward at 0.5.
			int currentSectionSize = Mathf.Clamp(totalRewards - currentId / 3 * 3, 0, 2);
			rewardItem.AnimateTo(new Vector2(0f, 500f), animationSpeed / 2f, delegate
			{
				if (currentSectionSize == 2)
				{
					rewardItem.AnimateTo(Vector2.Lerp(leftPosition, rightPosition, (float)(currentId % 3) / currentSectionSize), animationSpeed);
				}
				else if (currentSectionSize == 1)
				{
					rewardItem.AnimateTo(Vector2.Lerp(leftPosition, rightPosition, 0.25f + (float)(currentId % 3) / currentSectionSize * 0.5f), animationSpeed);
				}
				else
				{
					rewardItem.AnimateTo(Vector2.Lerp(leftPosition, rightPosition, 0.5f), animationSpeed);
				}
			});
		}
	}

	/// <summary>
	/// Destroys the previous chest and replacement, installs the new chest, builds the reward list
	/// and resets the opened state. In the tutorial the rewards are fixed kinds with random
	/// amounts; otherwise they come from the balancing drop table for this chest.
	/// </summary>
	public void AddChest(GameObject chest)
	{
		if (currentChest != null)
		{
			UnityEngine.Object.Destroy(currentChest);
		}
		if (replacmentChest != null)
		{
			UnityEngine.Object.Destroy(replacmentChest);
			replacmentChest = null;
		}
		currentChest = chest;
		ChestController chestController = chest.GetComponent<ChestController>();
		// If a replacement prefab is set for this chest type, it is shown in place of the chest.
		if (chestController != null && replacements[(int)chestController.chestType] != null)
		{
			replacmentChest = UnityEngine.Object.Instantiate(replacements[(int)chestController.chestType]);
		}
		Button button;
		if (replacmentChest != null)
		{
			replacmentChest.transform.SetParent(chestPosition.transform, false);
			// The real chest stays in the scene but is shrunk to nothing, since ClickedOpenChest
			// still calls its Open before destroying it.
			currentChest.transform.localScale = Vector3.zero;
			button = replacmentChest.AddComponent<Button>();
		}
		else
		{
			currentChest.transform.SetParent(chestPosition.transform, false);
			button = currentChest.AddComponent<Button>();
		}
		if (button != null)
		{
			// Clicking the chest model counts as an open click. All tint colours are white, so the
			// button never recolours the chest.
			button.onClick.AddListener(delegate
			{
				ClickedOpenChest();
			});
			ColorBlock colors = button.colors;
			colors.disabledColor = Color.white;
			colors.highlightedColor = Color.white;
			colors.normalColor = Color.white;
			colors.pressedColor = Color.white;
			button.colors = colors;
		}
		anim = currentChest.GetComponent<AnimationManager>();
		hasOpenedChest = false;
		if (GameData.GetInstance().playerData.IsShowingTutorial)
		{
			rewards.Clear();
			Reward reward = new Reward();
			reward.rewardItem = GameData.GetInstance().GetRandomItemTemplate(ItemTemplate.ItemDropRate.Common, ItemTemplate.ItemType.Weapon);
			// Random.Range with ints excludes the maximum. So the weapon gets 1 to 3 more than its
			// stack upgrade cost and always fills its upgrade bar, coins are its upgrade cost plus
			// 0 to 7, and the other item gets 2 to 6.
			reward.amount = reward.rewardItem.GetStackUpgradeCost() + UnityEngine.Random.Range(1, 4);
			int amount = reward.rewardItem.GetUpgradeCost() + UnityEngine.Random.Range(0, 8);
			Reward coinReward = new Reward();
			coinReward.amount = amount;
			rewards.Add(reward);
			reward = new Reward();
			reward.rewardItem = GameData.GetInstance().GetRandomItemTemplate(ItemTemplate.ItemDropRate.Common, ItemTemplate.ItemType.Other);
			reward.amount = UnityEngine.Random.Range(2, 7);
			rewards.Add(reward);
			// Coins are added last, so as rewards are taken from the end they show first, followed
			// by the other item and then the weapon.
			rewards.Add(coinReward);
		}
		else
		{
			rewards.Clear();
			var rewardDrops = PlayFabHandler.instance.balancing.combinedChestDropInfo.GetDrop(chestController);
			rewardDrops.AddRewards(chestController, ref rewards);
		}
		// This is -1 when the list is empty.
		totalRewards = rewards.Count - 1;
	}

	/// <summary>
	/// Picks a random hero not in boughtHeroes and appends it, so it is revealed first. Does
	/// nothing when every hero is owned. Call it after AddChest, which clears the list.
	/// </summary>
	public void AddRandomHero()
	{
		Reward reward = new Reward();
		List<string> availableHeroIds = new List<string>();
		for (int i = 0; i < GameData.GetInstance().allHeroes.Count; i++)
		{
			bool isOwned = false;
			for (int j = 0; j < GameData.GetInstance().playerData.boughtHeroes.Count; j++)
			{
				if (GameData.GetInstance().allHeroes[i].Id == GameData.GetInstance().playerData.boughtHeroes[j].Id)
				{
					isOwned = true;
				}
			}
			if (!isOwned)
			{
				availableHeroIds.Add(GameData.GetInstance().allHeroes[i].Id);
			}
		}
		if (availableHeroIds.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, availableHeroIds.Count);
			reward.rewardHero = GameData.GetInstance().GetHero(availableHeroIds[index]);
			rewards.Add(reward);
			totalRewards = rewards.Count - 1;
		}
	}

	/// <summary>
	/// Handles each click in three phases. The first click opens the chest. Later clicks, once
	/// waitFor has run out, play ReOpen and reveal the next reward at its animation event. With
	/// nothing left, a click refreshes the hero item bar, runs onCloseStart once and returns to the
	/// previous panel.
	/// </summary>
	public void ClickedOpenChest()
	{
		if (rewards.Count == 0 && waitFor < 0f && hasOpenedChest)
		{
			UI_Game_Main panel = CanvasController.GetPanel<UI_Game_Main>();
			if (panel != null)
			{
				panel.ItemObjectBar.GetComponent<UI_Game_Hero>().UpdateItems();
			}
			if (onCloseStart != null)
			{
				// Cleared before the call so the action cannot run twice.
				Action action = onCloseStart;
				onCloseStart = null;
				action();
			}
			CanvasController.ReturnToPreviousPanel(onCloseComplete);
			BottomBar.UpdateIcons();
		}
		else
		{
			if (hasOpenedChest && waitFor < 0f)
			{
				if (rewards.Count > 0)
				{
					// Without a replacement, the chest itself plays the reopening.
					AnimationManager chestAnim = (replacmentChest != null) ? replacmentChest.GetComponent<AnimationManager>() : anim;
					// Skipped while the opening animation still plays, so a click cannot start a
					// reopen over it.
					if (chestAnim != null && !chestAnim.IsPlaying("_open"))
					{
						SoundManager.PlaySingleFire("OpenChestRepeat");
						// The returned time plus a 0.05 s margin blocks the next click until the
						// animation has played.
						waitFor = chestAnim.PlayAnim(chestAnim.GetAnimId("ReOpen", false, false), 1f, 0f) + 0.05f;
						chestAnim.OnAnimationInvokeDynamic = StartShowNextItem;
					}
				}
			}
			if (!hasOpenedChest)
			{
				SoundManager.PlaySingleFire("OpenChest");
				ChestController chestController = currentChest.GetComponent<ChestController>();
				// When a replacement exists, its animation time overrides the chest's own.
				waitFor = chestController.Open();
				if (replacmentChest != null)
				{
					AnimationManager replacementAnim = replacmentChest.GetComponent<AnimationManager>();
					if (replacementAnim != null)
					{
						waitFor = replacementAnim.PlayAnim(replacementAnim.GetAnimId("_open", false, false), 1f, 0f);
						replacementAnim.OnAnimationInvokeDynamic = StartShowNextItem;
						replacementAnim.OnAnimComplete = delegate
						{
						};
					}
				}
				else
				{
					anim.OnAnimationInvokeDynamic = StartShowNextItem;
				}
				hasOpenedChest = true;
				// Without a replacement, the chest itself stays to play its opening and reveals.
				if (replacmentChest != null)
				{
					UnityEngine.Object.Destroy(currentChest);
				}
				BottomBar.UpdateIcons();
			}
		}
	}

	public void StartShowNextItem(int id)
	{
		// Only event id 0 triggers a reveal; other ids are ignored.
		if (id == 0)
		{
			ShowNextReward(false);
		}
	}

	/// <summary>
	/// Reveals the last queued reward and removes it, so at least one reward must be queued. With
	/// useAnim it also plays ReOpen; StartShowNextItem passes false, so reveals fired from an
	/// animation event start no new animation.
	/// </summary>
	private void ShowNextReward(bool useAnim = true)
	{
		if (!showingReward)
		{
			ShowReward(rewards[rewards.Count - 1]);
			rewards.RemoveAt(rewards.Count - 1);
			AnimationManager chestAnim = (replacmentChest != null) ? replacmentChest.GetComponent<AnimationManager>() : anim;
			if (useAnim && chestAnim != null && !chestAnim.IsPlaying("_open"))
			{
				waitFor = chestAnim.PlayAnim(chestAnim.GetAnimId("ReOpen", false, false), 1f, 0f) + 0.05f;
			}
		}
	}

	/// <summary>
	/// Closes at once when all rewards are revealed, without onCloseComplete and without the
	/// waitFor check; otherwise it acts like a chest click.
	/// </summary>
	public void ClickedClose()
	{
		if (rewards.Count == 0)
		{
			if (onCloseStart != null)
			{
				Action action = onCloseStart;
				onCloseStart = null;
				action();
			}
			UI_Game_Main panel = CanvasController.GetPanel<UI_Game_Main>();
			if (panel != null)
			{
				panel.ItemObjectBar.GetComponent<UI_Game_Hero>().UpdateItems();
			}
			CanvasController.ReturnToPreviousPanel();
		}
		else
		{
			ClickedOpenChest();
		}
	}

	/// <summary>
	/// Picks the arena with the highest unlock threshold that the player's trophies reach; on equal
	/// thresholds the first listed wins. Returns an empty string when no arena is unlocked.
	/// </summary>
	private string GetCurrentBestArenaName()
	{
		GameData.ArenaInfo arenaInfo = null;
		foreach (GameData.ArenaInfo arena in GameData.GetInstance().allArenas)
		{
			if (arena.unlockedAtTrophie <= GameData.GetInstance().playerData.trophies && (arenaInfo == null || arena.unlockedAtTrophie > arenaInfo.unlockedAtTrophie))
			{
				arenaInfo = arena;
			}
		}
		if (arenaInfo == null)
		{
			Debug.LogError("Cannot find arena name for displaying on reward_open screen");
			return string.Empty;
		}
		return FenleLio.TextLocalization.Localizer.GetString(arenaInfo.arena.ArenaName, FenleLio.TextLocalization.TextType.SwipeFighters);
	}
}
