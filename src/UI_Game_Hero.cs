/*
 * Drives the hero-and-equipment screen: a grid of hero buttons, a grid of item cards laid out as
 * sword, helmet and other columns, one equipment slot per item type, the stat summary and the
 * per-hero progression chest. OnShowStarted resets the slide positions, creates the selected hero
 * and its equipped items first (LoadSelectedHero, LoadEquipment), then every other item
 * (LoadItems). Update adds the remaining heroes five per frame and, once hero and item counts
 * reach their totals, finishes the opening transition. Item cards live in `items` at their index
 * in GameData's allItems, and heroes in the parallel `heroes`/`heroTypes` lists at their hero
 * index. Equipping always moves card objects between the grid and the slots (AddToSlot,
 * AddToList), then SaveEquipment rebuilds the saved equipment from the slots, and SortItems
 * rebuilds the grid order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using FenleLio.UI;
using FenleLio.TextLocalization;
using TMPro;

public class UI_Game_Hero : UI_PanelBase
{
	/// <summary>
	/// Read by OnShowStarted to choose whether the panel opens on the item view or the hero view.
	/// Update sets it back to false once loading completes, so a true value applies to a single
	/// opening.
	/// </summary>
	public static bool showItems;
	public GameObject bottomBar;
	public GameObject topBar;
	public Image heroPortrait;
	public GameObject itemTemplate;
	public GameObject heroTemplate;
	/// <summary>
	/// The hero and item positioners slide the two grids in and out; Update and ShowItems also read
	/// their `enabled` flag as "a transition is still running".
	/// </summary>
	public PositionLerper heroPositioner;
	public ScrollRect heroScroller;

	public GridLayoutGroup heroGrid;
	public GameObject SetHeaderGlow;
	public PositionLerper itemPositioner;
	public ScrollRect itemScroller;
	public GridLayoutGroup itemGrid;
	public ItemSelectedButton itemSelectedButton;
	/// <summary>
	/// Every entry is driven with the same percentage or Move call as `overscoller`, so these
	/// objects always move together with it.
	/// </summary>
	public List<PositionLerper> overscrollers = new List<PositionLerper>();
	public PositionLerper scrollerHeaderPositoner;
	public RectLerper scrollerHeader;
	public PositionLerper goldFramePositoner;
	public RectLerper goldFrameHeader;
	public RectLerper overscoller;
	/// <summary>
	/// One highlight object per equipment slot, indexed like EquippmentSlots; UpdateColors shows
	/// only the one whose index equals highLightedSlot.
	/// </summary>
	public List<GameObject> hightlightEquipped = new List<GameObject>();
	/// <summary>
	/// Indexed by the integer value of ItemTemplate.ItemType; ClickedHero, GetEquiped and
	/// GetEquipedWithout all look up a slot by casting an item type to int.
	/// </summary>
	public List<DropTarget> EquippmentSlots = new List<DropTarget>();
	public List<Image> frameSlots = new List<Image>();
	public List<Image> frameOverlaySlots = new List<Image>();
	public List<Image> completionStars = new List<Image>();
	public DropTarget heroSlot;
	public TextMeshProUGUI headerText;
	public TextMeshProUGUI strengthAmount;
	public TextMeshProUGUI defenceAmount;
	public TextMeshProUGUI hpAmount;
	public UI_TextBox popupTextBox;

	/// <summary>
	/// Tutorial step and index into tutorialMessages: -1 means no step has run, 0 waits for an item
	/// click, 1 waits for Use, and 2 runs the upgrade step, which also reads entry 3. Because the
	/// field is static, the step survives when the panel object is rebuilt.
	/// </summary>
	public static int tutorialId = -1;
	public Tutorial tutorial;
	public List<string> tutorialMessages = new List<string>();

	[Header("HeroProgression")]
	public List<Image> heroProgressionStars;
	public Image heroProgressionBar;
	public UI_Button chestButton;
	public AnimationManager chestButtonAnim;
	public List<Image> imagesToDarkenWhenUnclickable;
	public RectTransform characterChestTopbarRect;
	public TextMeshProUGUI heroProgressionDescription;

	public TextMeshProUGUI heroWonOutof;
	public TextMeshProUGUI heroProgressionCompleteText;
	public GameObject inProgressSection;
	public GameObject completedSection;

	public float transitionDuration = 0.3f;
	/// <summary>
	/// Index into `items`; -1 means nothing is selected. Code that uses it as a highlight target
	/// checks it with IsInBound first.
	/// </summary>
	private int selectedItem = -1;
	/// <summary>
	/// Slot index being highlighted, which equals the integer item type of the selected card; -1
	/// means no filter, and UpdateColors then treats every card as matching.
	/// </summary>
	private int highLightedSlot = -1;
	/// <summary>
	/// Index into heroTypes. The field is static, so reopening the panel re-selects the same hero
	/// in LoadSelectedHero.
	/// </summary>
	private static int selectedHero = -1;
	/// <summary>
	/// True from OnShowStarted until Update's load-complete block runs; while it is true,
	/// ClickedHero does not open the buy panel for a hero the player does not own.
	/// </summary>
	private bool loadingHeroes = false;

	/// <summary>
	/// Cloned "Filler" cards made by AddFillerItem; SortItems destroys them and clears this list on
	/// every run.
	/// </summary>
	private List<Item> fillers = new List<Item>();
	/// <summary>
	/// Sparse list holding one card per catalogue index, with null holes for indices that have not
	/// been created.
	/// </summary>
	private List<Item> items = new List<Item>();
	private List<GameObject> heroes = new List<GameObject>();
	private List<Hero> heroTypes = new List<Hero>();
	private bool isShowingItems = false;
	/// <summary>
	/// Cursors into the catalogue and the hero list; loading stops when they equal maxItems and
	/// maxHeroes.
	/// </summary>
	private int atAddingItems = 0;
	private int atAddingHeroes = 0;
	private int maxHeroes = 0;
	private int maxItems = 0;
	private float currentPercentage;
	private float pixelsPerPercentage;
	/// <summary>
	/// Catalogue templates already created as cards by LoadEquipment; LoadItems compares against
	/// them by Id so equipped items are not created twice.
	/// </summary>
	private List<ItemTemplate> skipItems = new List<ItemTemplate>();
	private float itemMove;
	/// <summary>
	/// Tint for the second image of a hero button when that hero is not owned but can be bought;
	/// unaffordable heroes get black instead.
	/// </summary>
	public Color CanBuyHeroColor = new Color(0.75f, 0.75f, 0.75f, 1f);
	public Color inactiveColor = new Color(0.48f, 0.48f, 0.48f, 1f);

	/// <summary>
	/// Sets up the panel
	/// </summary>
	/// <param name="panelData">Data required to setup the <see cref="UI_Game_Hero"/>. Must be type <see cref="UI_Game_Hero.PanelSetup"/></param>
	public override void SetupPanel(UI_PanelBase.PanelSetupBase panelData)
	{
		// The setup data is only type-checked here; nothing from it is stored.
		var data = panelData as PanelSetup;
		if (data == null)
		{
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
			return;
		}
	}

	private void Awake()
	{
		if (tutorial != null)
		{
			tutorial.gameObject.SetActive(false);
		}
		// Items dragged onto an equipment slot are equipped like a Use.
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			EquippmentSlots[i].onDrop.AddListener((target, dropped) => { OnItemDrop(target, dropped.gameObject); });
			// A swap delivers both the dropped card and the card it displaces, and OnItemSwap
			// sends the displaced one back to the grid.
			EquippmentSlots[i].onDropSwap.AddListener(OnItemSwap);
		}
	}

	public override void OnShowStarted()
	{
		for (int i = 0; i < hightlightEquipped.Count; i++)
		{
			hightlightEquipped[i].SetActive(false);
		}

		// isShowingItems mirrors the requested view until Update's load-complete block picks the
		// real starting view.
		isShowingItems = showItems;

		if (tutorial != null)
		{
			if (GameData.GetInstance().playerData.IsShowingTutorial)
			{
				// Reparenting to the panel's parent and moving it to the last sibling draws the
				// tutorial overlay above this panel.
				tutorial.transform.SetParent(transform.parent);
				tutorial.transform.SetAsLastSibling();
			}
			else
			{
				GameObject.Destroy(tutorial.gameObject);
			}
		}
		loadingHeroes = true;
		maxHeroes = GameData.GetInstance().GetHeroCount();
		maxItems = GameData.GetInstance().allItems.Count;
		// Stored as the pixel range of the overscroller's height animation.
		pixelsPerPercentage = Mathf.Abs(overscoller.endSize.y - overscoller.startSize.y);
		itemScroller.normalizedPosition = new Vector2(0.0f, 1.0f);
		// Snaps the slide positions to the view requested by showItems with no animation: heroes
		// at 1 and items at 0 when items are to be shown, the reverse otherwise.
		heroPositioner.SetPercentage(showItems ? 1 : 0);
		itemPositioner.SetPercentage(showItems ? 0 : 1);
		scrollerHeaderPositoner.SetPercentage(showItems ? 0 : 1);
		scrollerHeader.SetPercentage(showItems ? 0 : 1);
		// The overscroll pieces all start at percentage 0 so they match the state that
		// BackFromItemSelect leaves.
		currentPercentage = 0f;
		overscoller.SetPercentage(currentPercentage);
		for (int i = 0; i < overscrollers.Count; i++)
		{
			overscrollers[i].SetPercentage(currentPercentage);
		}
		scrollerHeaderPositoner.SetPercentage(currentPercentage);
		goldFramePositoner.SetPercentage(currentPercentage);

		if (GameData.GetInstance().playerData.GetSelectedHero() != null)
		{
			headerText.text = Localizer.GetString(GameData.GetInstance().playerData.GetSelectedHero().name, TextType.SwipeFighters).ToBoldString();
		}

		itemMove = 0f;
		// On a first opening `items` is still empty and this mostly just sorts; on a later opening
		// it refreshes the existing cards from the owned items before LoadSelectedHero re-selects
		// the hero.
		UpdateItems();
		// Must run before LoadItems: LoadEquipment fills skipItems, and LoadItems then skips those
		// templates.
		LoadSelectedHero();

		var canvas = GetComponent<Canvas>();
		// The tutorial only starts when this panel's canvas is visible, so a hidden panel does not
		// show an arrow over another screen.
		if (canvas.enabled && GameData.GetInstance().playerData.IsShowingTutorial && !Tutorial.abTesting)
		{
			tutorialId = 0;
			tutorial.ShowTutorial("ClickButton", null);
			tutorial.SetDescription(Localizer.GetString(tutorialMessages[tutorialId], TextType.SwipeFighters), -1);
		}

		UpdateStatsSummary();
		LoadItems();

		// Points the tutorial's first target at the first card, in catalogue order, that is an
		// owned sword that can still be upgraded; the arrow targets that card's first child.
		if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialId == 0)
		{
			for(int i = 0; i < items.Count; i++)
			{
				if (items[i].template.type == ItemTemplate.ItemType.Sword && GameData.GetInstance().playerData.ownedItems.Contains(items[i].template) && items[i].template.CanBeUpgraded())
				{
					tutorial.SetTarget(0, items[i].transform.GetChild(0) as RectTransform, null);
					break;
				}
			}
		}
		SortItems();
		UpdateStatsSummary();
		// Calling Update directly runs the load-complete check at once, so if all heroes and items
		// are already counted the opening transition does not wait a frame.
		Update();
	}

	private void OnEnable()
	{
		popupTextBox.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stat values are computed as base value plus the sum of the equipped items' values,
	/// multiplied by the set bonus for that stat. Example: baseAttack 10, items giving 5 and 3
	/// attack, setBonus.x 1.5 gives 10 + 8 × 1.5 = 22, shown as "22"; the "0" format rounds to a
	/// whole number.
	/// </summary>
	public void UpdateStatsSummary()
	{
		Hero heroToUpdate = GameData.GetInstance().playerData.GetSelectedHero();
		if (heroToUpdate == null)
		{
			return;
		}
		HeroEquipment equip = GameData.GetInstance().GetEquipment(heroToUpdate);

		int attPoints = 0;
		int defPoints = 0;
		int hpPoints = 0;
		var setBonus = PlayFabHandler.instance.balancing.GetSetBonus(equip.equipedItems, heroToUpdate.Id);
		// A set bonus of exactly 1 on attack is taken as "no set bonus", and the glow on the set
		// header is hidden.
		if(setBonus.x == 1)
		{
			SetHeaderGlow.SetActive(false);
		}
		else
		{
			SetHeaderGlow.SetActive(true);
		}

		if (equip != null)
		{
			for (int i = 0; i < equip.equipedItems.Count; i++)
			{
				attPoints += equip.equipedItems[i].GetAttackValue();
				defPoints += equip.equipedItems[i].GetDefenceValue();
				hpPoints += equip.equipedItems[i].GetHpValue();
			}
		}

		strengthAmount.text = (heroToUpdate.baseAttack + attPoints * setBonus.x).ToString("0").ToBoldString();
		defenceAmount.text = (heroToUpdate.baseDefence + defPoints * setBonus.y).ToString("0").ToBoldString();
		hpAmount.text = (heroToUpdate.baseHp + hpPoints * setBonus.z).ToString("0").ToBoldString();
	}

	/// <summary>
	/// A call with no arguments binds to the parameterless overload above, so this body only runs
	/// when a bool is passed. With false it only updates the set glow; with true it writes the same
	/// values as the overload above and plays the stat-increase animation on all three texts.
	/// </summary>
	public void UpdateStatsSummary(bool AnimateStats = false)
	{
		Hero heroToUpdate = GameData.GetInstance().playerData.GetSelectedHero();
		if (heroToUpdate == null)
		{
			return;
		}
		HeroEquipment equip = GameData.GetInstance().GetEquipment(heroToUpdate);

		int attPoints = 0;
		int defPoints = 0;
		int hpPoints = 0;
		var setBonus = PlayFabHandler.instance.balancing.GetSetBonus(equip.equipedItems, heroToUpdate.Id);
		if (setBonus.x == 1)
		{
			SetHeaderGlow.SetActive(false);
		}
		else
		{
			SetHeaderGlow.SetActive(true);
		}

		if (equip != null)
		{
			for (int i = 0; i < equip.equipedItems.Count; i++)
			{
				attPoints += equip.equipedItems[i].GetAttackValue();
				defPoints += equip.equipedItems[i].GetDefenceValue();
				hpPoints += equip.equipedItems[i].GetHpValue();
			}
		}

		if (AnimateStats)
		{
			strengthAmount.text = (heroToUpdate.baseAttack + attPoints * setBonus.x).ToString("0").ToBoldString();
			defenceAmount.text = (heroToUpdate.baseDefence + defPoints * setBonus.y).ToString("0").ToBoldString();
			hpAmount.text = (heroToUpdate.baseHp + hpPoints * setBonus.z).ToString("0").ToBoldString();
			strengthAmount.GetComponent<AnimationManager>().Play("StatIncrease");
			defenceAmount.GetComponent<AnimationManager>().Play("StatIncrease");
			hpAmount.GetComponent<AnimationManager>().Play("StatIncrease");
		}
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

	private void Start()
	{
		// While the tutorial runs, the showing is not started from Start; the panel flow has to
		// call OnShowStarted, and until it does nothing loads and Update's load-complete block waits.
		if (!GameData.GetInstance().playerData.IsShowingTutorial)
		{
			OnShowStarted();
		}
    }
	
	public void Update()
	{
		// All three conditions together mean the first load has finished; loadingHeroes makes this
		// block run once per opening.
		if (atAddingHeroes == maxHeroes && loadingHeroes && atAddingItems == maxItems)
		{
			loadingHeroes = false;
			// Disabling both positioners lets ShowItems and ShowHeroes accept the call, because
			// they otherwise wait while a positioner is enabled.
			heroPositioner.enabled = false;
			itemPositioner.enabled = false;
			if (showItems)
			{
				ShowItems(true);
			}
			else
			{
				// BackFromItemSelect only slides back when isShowingItems is true, so it is set
				// first to force the hero layout even when the panel was already showing heroes.
				isShowingItems = true;
				ShowHeroes(true);
			}
			UpdateColors(false);
			// Consumes the one-shot request so the next opening starts on heroes unless a caller
			// sets it again.
			showItems = false;
		}

		// Runs every frame; it adds up to five heroes per call and does nothing once
		// atAddingHeroes reaches maxHeroes.
		LoadHeros();

		if (isShowingItems)
		{
			// During the tutorial the item list is held at the top with the overscroll pieces
			// fully open, so the tutorial target does not scroll away.
			if (GameData.GetInstance().playerData.IsShowingTutorial)
			{
				itemScroller.StopMovement();
				itemScroller.normalizedPosition = new Vector2(0.0f, 1.0f);
				currentPercentage = 1f;
				overscoller.SetPercentage(currentPercentage);
				for (int i = 0; i < overscrollers.Count; i++)
				{
					overscrollers[i].SetPercentage(currentPercentage);
				}
				scrollerHeaderPositoner.SetPercentage(currentPercentage);
				goldFramePositoner.SetPercentage(currentPercentage);
			}
			else
			{
				RectTransform overScroller = itemGrid.transform as RectTransform;

				if (overScroller.anchoredPosition.y > 0)
				{
				}
				else if (overScroller.anchoredPosition.y < 0)
				{
				}
				// The overscroll pieces are pinned at 1 only while the overscoller component is
				// disabled.
				float percentage = 1;
				if (overscoller.enabled == false)
				{
					overscoller.SetPercentage(percentage);
					for (int i = 0; i < overscrollers.Count; i++)
					{
						overscrollers[i].SetPercentage(percentage);
					}
					scrollerHeaderPositoner.SetPercentage(percentage);
					goldFramePositoner.SetPercentage(percentage);
					goldFrameHeader.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Creates the button for the player's selected hero and its equipped cards before any other
	/// hero or item, so the current hero is usable straight away.
	/// </summary>
	private void LoadSelectedHero()
	{
		Hero playerHero = GameData.GetInstance().playerData.GetSelectedHero();
		if (playerHero == null)
		{
			Debug.LogError("Selected hero is null");
			return;
		}

		// On a later opening the hero already has a button, so the hero is only re-selected by its
		// stored index and the grid is re-sorted.
		for(int i = 0; i < heroTypes.Count; i++)
		{
			if (heroTypes[i] != null && heroTypes[i].Id == playerHero.Id)
			{
				ClickedHero(selectedHero);
				SortItems();

				return;
			}
		}


		HeroEquipment equipment = GameData.GetInstance().GetEquipment(playerHero.Id);
		LoadEquipment(equipment);

		GameObject heroObj = Instantiate(heroTemplate);
		heroObj.SetActive(true);
		Image heroImg = heroObj.transform.GetChild(0).GetComponent<Image>();
		heroImg.sprite = playerHero.icon;
		if(GameData.GetInstance().IsHeroBought(playerHero) == false)
		{
			heroImg.color = new Color(0, 0, 0, 1);
		}


		UI_Button ourButton = heroObj.GetComponent<UI_Button>();
		// The button's index is the hero's position in allHeroes, the same index LoadHeros uses,
		// so both fill the same slots in heroes and heroTypes.
		int tempIndex = GameData.GetInstance().allHeroes.GetId(playerHero);

		ourButton.onClick.AddListener(() => { ClickedHero(tempIndex); });
		heroObj.transform.SetParent(heroGrid.transform);
		heroObj.transform.localScale = Vector3.one;
		// Pads both lists with nulls so the index exists. Example: tempIndex 3 with empty lists
		// adds four nulls, then index 3 is assigned.
		while (heroes.Count <= tempIndex)
		{
			heroes.Add(null);
		}
		while (heroTypes.Count <= tempIndex)
		{
			heroTypes.Add(null);
		}
		heroes[tempIndex] = heroObj;
		heroTypes[tempIndex] = playerHero;
		heroObj.transform.localPosition = new Vector3(heroObj.transform.localPosition.x, heroObj.transform.localPosition.y, 0);
		// Finds the selected hero's index by Id; LoadHeros later skips this Id so it gets no
		// second button.
		for (int i = 0; i < heroTypes.Count; i++)
		{
			if (heroTypes[i] == null)
			{
				continue;
			}

			if (playerHero.Id == heroTypes[i].Id)
			{
				selectedHero = i;
				break;
			}
		}
		// If no match is found selectedHero keeps its old value; with -1 the first index is
		// selected.
		if (selectedHero == -1)
		{
			ClickedHero(0);
		}
		else
		{
			ClickedHero(selectedHero);
		}

		SortItems();
	}

	/// <summary>
	/// Adds at most five heroes per call to spread the instantiation over frames. Every index
	/// counts toward the five, including null heroes and the selected hero, which is skipped.
	/// Example: 12 heroes load over three frames as 5, 5 and 2.
	/// </summary>
	private void LoadHeros()
	{
		int added = 0;
		while (atAddingHeroes < maxHeroes && added < 5)
		{
			Hero playerHero = GameData.GetInstance().GetHero(atAddingHeroes);
			if (playerHero != null)
			{
				if (GameData.GetInstance().playerData != null)
				{
					if (GameData.GetInstance().playerData.GetSelectedHero() != null)
					{
						if (playerHero != null)
						{
							if (playerHero.Id != GameData.GetInstance().playerData.GetSelectedHero().Id)
							{
								GameObject heroObj = Instantiate(heroTemplate);
								heroObj.SetActive(true);
								Image heroImg = heroObj.transform.GetChild(0).GetComponent<Image>();
								heroImg.sprite = playerHero.icon;
								if (GameData.GetInstance().IsHeroBought(playerHero) == false)
								{
									heroImg.color = new Color(0, 0, 0, 1);
								}

								UI_Button ourButton = heroObj.GetComponent<UI_Button>();
								int tempIndex = atAddingHeroes;
								ourButton.onClick.AddListener(() => { ClickedHero(tempIndex); });
								heroObj.transform.SetParent(heroGrid.transform);
								heroObj.transform.localScale = Vector3.one;
								while (heroes.Count <= atAddingHeroes)
								{
									heroes.Add(null);
								}
								while (heroTypes.Count <= atAddingHeroes)
								{
									heroTypes.Add(null);
								}
								heroes[atAddingHeroes] = heroObj;
								heroTypes[atAddingHeroes] = playerHero;
								heroObj.transform.localPosition = new Vector3(heroObj.transform.localPosition.x, heroObj.transform.localPosition.y, 0);
							}
						}
					}
				}
			}
			added++;
			atAddingHeroes++;
		}
	}

	/// <summary>
	/// Creates one card per equipped item. Each card is first parented to the item grid;
	/// ClickedHero later moves it into its slot.
	/// </summary>
	private void LoadEquipment(HeroEquipment equipment)
	{
		for(int i = 0; i < equipment.equipedItems.Count; i++)
		{
			if (equipment.equipedItems[i] != null)
			{
				ItemTemplate current = equipment.equipedItems[i];
				ItemTemplate ourItem = null;
				// The catalogue's copy, found by Id, goes into skipItems; the equipped template
				// itself is used when no catalogue entry matches.
				for (int j = 0; j < GameData.GetInstance().allItems.Count; j++)
				{
					if (current.Id == GameData.GetInstance().allItems[j].Id)
					{
						ourItem = GameData.GetInstance().allItems[j];
						break;
					}
				}
				skipItems.Add(ourItem == null ? equipment.equipedItems[i] : ourItem);

				GameObject itemObj = Instantiate(itemTemplate);
				Item item = itemObj.GetComponent<Item>();
				itemObj.SetActive(true);
				if (item.itemIcon != null)
				{
					item.itemIcon.sprite = current.image;
				}
				if (item.backgroundIcon != null)
				{
					item.backgroundIcon.sprite = GameData.GetInstance().GetFrame((int)current.type, (int)current.dropRate);
				}
				if (item.itemFrameOverlay != null)
				{
					item.itemFrameOverlay.sprite = GameData.GetInstance().GetFrameOverlay((int)current.type, (int)current.dropRate);
				}

				UI_Button ourButton = itemObj.GetComponent<UI_Button>();
				int tempIndex = -1;
				// The card is stored at its catalogue index, the same index LoadItems would use,
				// so its click handler and the `items` slot match.
				for (int j = 0; j < GameData.GetInstance().allItems.Count; j++)
				{
					if (GameData.GetInstance().allItems[j].Id == current.Id)
					{
						tempIndex = j;
						break;
					}
				}
				ourButton.onClick.AddListener(() => { ClickedItem(tempIndex); });
				itemObj.transform.SetParent(itemGrid.transform, false);
				itemObj.transform.localScale = Vector3.one;
				RectTransform rect = itemObj.transform as RectTransform;
				rect.anchoredPosition = Vector2.zero;

				while (items.Count <= tempIndex)
				{
					items.Add(null);
				}
				items[tempIndex] = item;
				
				items[tempIndex].selectedFrame.enabled = false;
				// Swaps to the player's owned copy with the same Id, so stack count and level come
				// from the player's data and not the catalogue.
				for (int j = 0; j < GameData.GetInstance().playerData.ownedItems.Count; j++)
				{
					if (GameData.GetInstance().playerData.ownedItems[j].Id == current.Id)
					{
						current = GameData.GetInstance().playerData.ownedItems[j];
						break;
					}
				}

				items[tempIndex].template = current;
				// Shows "stack / cost" until the item is fully upgraded, then only the stack.
				// Example: stack 3 and cost 10 give "3 / 10" with progress 0.3; a fully upgraded
				// item shows "3" with progress 1.
				items[tempIndex].amount.text = current.stackCount.ToString() + (!current.IsMaxUpgraded() ? (" / " + current.GetStackUpgradeCost().ToString()) : string.Empty);
				items[tempIndex].SetProgress(Mathf.Min(1, current.IsMaxUpgraded() ? 1 : ((float)current.stackCount / current.GetStackUpgradeCost())));
				items[tempIndex].levelAmount.text = GameData.GetInstance().playerData.OwnsItem(current) ? current.level.ToString() : string.Empty;
				items[tempIndex].ShowNotFound(!GameData.GetInstance().playerData.ownedItems.Contains(current));

				itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, 0);
			}
		}
		UpdateColors(false);
		SortItems();
		UpdateStatsSummary();
	}

	/// <summary>
	/// Creates cards for every catalogue entry not already created by LoadEquipment.
	/// </summary>
	private void LoadItems()
	{
		int maxItemCount = GameData.GetInstance().allItems.Count;
		int added = 0;
		// `added` never exceeds the number of entries visited, so the second condition never stops
		// the loop and a single call walks the whole catalogue from atAddingItems to the end.
		while (atAddingItems < maxItems && added < maxItemCount)
		{
			ItemTemplate current = GameData.GetInstance().allItems[atAddingItems];

			bool skip = false;
			for (int i = 0; i < skipItems.Count; i++)
			{
				if (skipItems[i].Id == current.Id)
				{
					skip = true;
					break;
				}
			}

			// Skipped entries are only counted past by atAddingItems; their card already exists
			// from LoadEquipment.
			if (skip)
			{
				
			}
			else
			{
				if (current != null)
				{
					GameObject itemObj = Instantiate(itemTemplate);
					Item item = itemObj.GetComponent<Item>();
					itemObj.SetActive(true);
					if (item.itemIcon != null)
					{
						item.itemIcon.sprite = current.image;
					}
					if (item.backgroundIcon != null)
					{
						item.backgroundIcon.sprite = GameData.GetInstance().GetFrame((int)current.type, (int)current.dropRate);
					}
					if (item.itemFrameOverlay != null)
					{
						item.itemFrameOverlay.sprite = GameData.GetInstance().GetFrameOverlay((int)current.type, (int)current.dropRate);
					}

					UI_Button ourButton = itemObj.GetComponent<UI_Button>();
					// The catalogue index is copied into a local so each click handler keeps its
					// own value instead of the advancing cursor.
					int tempIndex = atAddingItems;
					ourButton.onClick.AddListener(() => { ClickedItem(tempIndex); });
					itemObj.transform.SetParent(itemGrid.transform);
					itemObj.transform.localScale = Vector3.one;
					while (items.Count <= tempIndex)
					{
						items.Add(null);
					}

					items[tempIndex] = item;
					items[tempIndex].selectedFrame.enabled = false;
					for (int i = 0; i < GameData.GetInstance().playerData.ownedItems.Count; i++)
					{
						if (GameData.GetInstance().playerData.ownedItems[i].Id == current.Id)
						{
							current = GameData.GetInstance().playerData.ownedItems[i];
							break;
						}
					}

					items[tempIndex].template = current;
					items[tempIndex].amount.text = current.stackCount.ToString() + (!items[tempIndex].template.IsMaxUpgraded() ? (" / " + items[tempIndex].template.GetStackUpgradeCost().ToString()) : string.Empty);
					items[tempIndex].SetProgress(Mathf.Min(1, items[tempIndex].template.IsMaxUpgraded() ? 1 : ((float)current.stackCount / items[tempIndex].template.GetStackUpgradeCost())));
					items[tempIndex].levelAmount.text = GameData.GetInstance().playerData.OwnsItem(current) ? current.level.ToString() : string.Empty;
					items[tempIndex].ShowNotFound(!GameData.GetInstance().playerData.ownedItems.Contains(current));

					itemObj.transform.localPosition = new Vector3(itemObj.transform.localPosition.x, itemObj.transform.localPosition.y, 0);
				}
				added++;

				// Runs after each created card, so highlights, grid order and stats are rebuilt
				// with every addition.
				UpdateColors(false);
				SortItems();
				UpdateStatsSummary();
			}
			atAddingItems++;
		}
	}

	/// <summary>
	/// Re-reads every card's template from the owned items by Id so counts and levels reflect
	/// upgrades or new drops, then redraws the texts. When several owned entries share an Id, the
	/// last one wins because the search does not stop at the first match.
	/// </summary>
	public void UpdateItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == null)
			{
				continue;
			}
			ItemTemplate current = items[i].template;

			for (int j = 0; j < GameData.GetInstance().playerData.ownedItems.Count; j++)
			{
				if (current.Id == GameData.GetInstance().playerData.ownedItems[j].Id)
				{
					current = GameData.GetInstance().playerData.ownedItems[j];
					items[i].template = GameData.GetInstance().playerData.ownedItems[j];
				}
			}

			items[i].amount.text = current.stackCount.ToString() + (!items[i].template.IsMaxUpgraded() ? (" / " + items[i].template.GetStackUpgradeCost().ToString()) : string.Empty);
			items[i].SetProgress(Mathf.Min(1, current.IsMaxUpgraded() ? 1 : ((float)current.stackCount / current.GetStackUpgradeCost())));
			items[i].levelAmount.text = GameData.GetInstance().playerData.OwnsItem(current) ? current.level.ToString() : string.Empty;
			items[i].ShowNotFound(!GameData.GetInstance().playerData.ownedItems.Contains(current));
		}


		// Fillers are refreshed too, because they are clones and do not share text objects with
		// the real cards.
		for (int i = 0; i < fillers.Count; i++)
		{
			ItemTemplate current = fillers[i].template;

			for (int j = 0; j < GameData.GetInstance().playerData.ownedItems.Count; j++)
			{
				if (current.Id == GameData.GetInstance().playerData.ownedItems[j].Id)
				{
					current = GameData.GetInstance().playerData.ownedItems[j];
					fillers[i].template = GameData.GetInstance().playerData.ownedItems[j];
				}
			}

			fillers[i].amount.text = current.stackCount.ToString() + (!fillers[i].template.IsMaxUpgraded() ? (" / " + fillers[i].template.GetStackUpgradeCost().ToString()) : string.Empty);
			fillers[i].SetProgress(Mathf.Min(1, current.IsMaxUpgraded() ? 1 : ((float)current.stackCount / current.GetStackUpgradeCost())));
			fillers[i].levelAmount.text = GameData.GetInstance().playerData.OwnsItem(current) ? current.level.ToString() : string.Empty;
			fillers[i].ShowNotFound(!GameData.GetInstance().playerData.ownedItems.Contains(current));
		}
		SortItems();
		UpdateStatsSummary();
		SortItems();
	}

	/// <summary>
	/// True when the card is anywhere under an equipment slot; IsChildOf also counts the slot
	/// object itself.
	/// </summary>
	public bool IsEquipped(Item item)
	{
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			if (item.transform.IsChildOf(EquippmentSlots[i].transform))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The same id is stored both as the selected card index and as the highlighted slot.
	/// </summary>
	public void ClickedEquippedItem(int id)
	{
		if (isShowingItems == false)
		{
			itemScroller.normalizedPosition = new Vector2(0.0f, 1.0f);
		}
		if (selectedItem.IsInBound(0, items.Count - 1))
		{
			items[selectedItem].selectedFrame.enabled = false;
			itemSelectedButton.gameObject.SetActive(false);
		}
		selectedItem = id;
		ShowItems(false);
		highLightedSlot = selectedItem;
		UpdateColors(false);
	}

	public void ShowMain()
	{
		
	}

	/// <summary>
	/// Runs only from the hero view with no slide in progress, unless overrideVal forces it. With
	/// overrideVal the end state is snapped; otherwise every piece animates over
	/// transitionDuration.
	/// </summary>
	public void ShowItems(bool overrideVal = false)
	{
		if ((!isShowingItems && !heroPositioner.enabled && !itemPositioner.enabled) || overrideVal == true)
		{
			headerText.text = Localizer.GetString(GameData.GetInstance().playerData.GetSelectedHero().name, TextType.SwipeFighters).ToBoldString();
			isShowingItems = true;
			itemMove = 0;

			if (overrideVal == true)
			{
				goldFramePositoner.SetPercentage(0);
				scrollerHeaderPositoner.SetPercentage(0);
				heroPositioner.SetPercentage(1);
				itemPositioner.SetPercentage(0);
				scrollerHeader.SetPercentage(0);
				goldFrameHeader.SetPercentage(0);
			}
			else
			{
				heroPositioner.Move(false, transitionDuration);
				itemPositioner.Move(true, transitionDuration);
				scrollerHeader.Move(true, transitionDuration);
				goldFrameHeader.Move(true, transitionDuration);
				overscoller.Move(false, transitionDuration);
				for (int i = 0; i < overscrollers.Count; i++)
				{
					overscrollers[i].Move(false, transitionDuration);
				}
				scrollerHeaderPositoner.Move(false, transitionDuration);
				goldFramePositoner.Move(false, transitionDuration);
			}


			SortItems();
		}
	}

	public void ShowShop()
	{

	}

	/// <summary>
	/// Redraws amount, progress and level from the templates the cards already hold; unlike
	/// UpdateItems it does not re-read the owned items.
	/// </summary>
	public void UpdateStackCounts()
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null)
			{
				items[i].amount.text = items[i].template.stackCount.ToString() + (!items[i].template.IsMaxUpgraded() ? (" / " + items[i].template.GetStackUpgradeCost().ToString()) : string.Empty);
				items[i].SetProgress(Mathf.Min(1, items[i].template.IsMaxUpgraded() ? 1 : ((float)items[i].template.stackCount / items[i].template.GetStackUpgradeCost())));
				items[i].levelAmount.text = GameData.GetInstance().playerData.OwnsItem(items[i].template) ? items[i].template.level.ToString() : string.Empty;
			}
		}
	}

	/// <summary>
	/// Selects the real card whose template is the same object as the filler's and opens its info,
	/// so clicking an "Equipped" placeholder behaves like clicking the equipped item.
	/// </summary>
	public void ClickedItemFiller(Item fillerObj)
	{
		if (selectedItem.IsInBound(0, items.Count - 1))
		{
			items[selectedItem].selectedFrame.enabled = false;
		}


		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].template == fillerObj.template)
			{
				selectedItem = i;
				break;
			}
		}

		items[selectedItem].selectedFrame.enabled = false;

		RectTransform infoButton = itemSelectedButton.transform as RectTransform;
		RectTransform itemScrollerTransform = itemScroller.transform as RectTransform;
		// A negative value means the bottom of the info button lies below the scroller's visible
		// area; the view scrolls by that overshoot as a fraction of the scroller height. Example:
		// button y -900, button height 200, scroller height 1000 gives -100, so the position
		// changes by -0.1.
		float differenceStart = (infoButton.anchoredPosition.y - itemSelectedButton.GetHeight()) + itemScrollerTransform.GetHeight();
		if (differenceStart < 0)
		{
			float percentage = differenceStart / itemScrollerTransform.GetHeight();
			itemScroller.verticalNormalizedPosition += percentage;
		}

		highLightedSlot = (int)items[selectedItem].template.type;
		UpdateColors(false);
		InfoItemClicked();
	}

    private void ASD()
    {
		
    }

	public void ClickedItem(int id)
	{
		// First tutorial step: the item click advances to step 1 and points the arrow at the Use
		// button on the item panel, which receives the tutorial so it can continue.
		if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialId == 0 && !Tutorial.abTesting)
		{
			tutorialId++;
			UI_Menu_Item itemPanel = CanvasController.GetPanel<UI_Menu_Item>();
			tutorial.ShowTutorial("ClickButton", null, true);
			tutorial.SetTarget(0, itemPanel.useButton.transform as RectTransform, itemPanel.transform as RectTransform);
			tutorial.SetDescription(Localizer.GetString(tutorialMessages[tutorialId], TextType.SwipeFighters), -1);
			itemPanel.tutorial = tutorial;
		}


		if (selectedItem.IsInBound(0, items.Count - 1))
		{
			items[selectedItem].selectedFrame.enabled = false;
		}

		// Clicking the card that the open info button already follows acts as a toggle and closes
		// it.
		if (itemSelectedButton.gameObject.activeSelf && itemSelectedButton.follower.target == items[id].transform)
		{
			itemSelectedButton.gameObject.SetActive(false);
			return;
		}
		else
		{
			selectedItem = id;

			// Cards the player does not own only close the info button; no info panel opens for
			// them.
			if (!GameData.GetInstance().playerData.ownedItems.Contains(items[selectedItem].template))
			{
				itemSelectedButton.gameObject.SetActive(false);
				return;
			}

			items[selectedItem].selectedFrame.enabled = false;
		
			itemSelectedButton.secondLable.text = Localizer.GetString("Game_Hero_Info", TextType.SwipeFighters);
			// The label reads "upgrade" when the item can still be upgraded and its stack has
			// reached the upgrade cost, and "info" otherwise.
			if (items[selectedItem].template.CanBeUpgraded() && items[selectedItem].template.stackCount >= items[selectedItem].template.GetStackUpgradeCost())
			{
				itemSelectedButton.secondLable.text = Localizer.GetString("Game_Hero_Upgrade", TextType.SwipeFighters);
			}


			// Updates the follower's placement in this frame so the position read below is
			// current.
			itemSelectedButton.follower.LateUpdate();
			RectTransform infoButton = itemSelectedButton.transform as RectTransform;
			RectTransform itemScrollerTransform = itemScroller.transform as RectTransform;
			float differenceStart = (infoButton.anchoredPosition.y - itemSelectedButton.GetHeight()) + itemScrollerTransform.GetHeight();
			if (differenceStart < 0)
			{
				float percentage = differenceStart / itemScrollerTransform.GetHeight();
				itemScroller.verticalNormalizedPosition += percentage;
			}

			highLightedSlot = (int)items[selectedItem].template.type;
			UpdateColors(false);
			InfoItemClicked();
		}
	}

	/// <summary>
	/// Redraws highlight state for slots, cards and heroes, then orders the hero buttons; `fast` is
	/// passed through to the cards' state change.
	/// </summary>
	private void UpdateColors(bool fast = false)
	{
		for (int i = 0; i < hightlightEquipped.Count; i++)
		{
			hightlightEquipped[i].SetActive(i == highLightedSlot);
		}
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == null)
			{
				continue;
			}

			if (items[i].transform.IsChildOf(itemScroller.transform))
			{
				// Grid cards get two flags: usable (stack above 0 or level above 1) and matching
				// (its type equals the highlighted slot, or no slot is highlighted).
				items[i].SetEquippable((items[i].template.stackCount > 0 || items[i].template.level > 1), (int)items[i].template.type == highLightedSlot || highLightedSlot == -1, fast);
			}
			else
			{
				// Cards outside the scroller are the ones in equipment slots; they always look
				// enabled and get the fixed slot size and position.
				items[i].SetEquippable(true, true, fast);
				RectTransform rect = items[i].transform as RectTransform;
				rect.SetSize(new Vector2(400, 413));
				rect.anchoredPosition = new Vector2(138.5f, -209);
			}
		}

		for (int i = 0; i < heroTypes.Count; i++)
		{
			if (heroes[i] == null)
			{
				continue;
			}
			Image[] heroImages = heroes[i].GetComponentsInChildren<Image>();
			bool canBuyHero = GameData.GetInstance().CanBuyHero(heroTypes[i]);
			if (GameData.GetInstance().IsHeroBought(heroTypes[i]) == false)
			{
				
				for (int j = 0; j < heroImages.Length; j++)
				{
					// For heroes the player does not own, only the image at index 1 is tinted (buy
					// colour or black) and the others stay white.
					heroImages[j].color = j == 1 ? (canBuyHero ? CanBuyHeroColor : Color.black) : Color.white;
				}
			}
			else
			{
				
				for (int j = 0; j < heroImages.Length; j++)
				{
					heroImages[j].color = new Color(1, 1, 1, 1);
				}
			}
		}

		// Moves owned heroes to the front of the grid in purchase order. Example: boughtHeroes [B,
		// A] puts B at sibling 0 and A at sibling 1, with unowned heroes after them.
		for (int i = 0; i < GameData.GetInstance().playerData.boughtHeroes.Count; i++)
		{
			int id = heroTypes.GetId(GameData.GetInstance().playerData.boughtHeroes[i]);
			if (id.IsInBound(0, heroTypes.Count - 1))
			{
				if (heroes[id] == null)
				{
					continue;
				}
				
				heroes[id].transform.SetSiblingIndex(i);
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from LEGENDARY down to COMMON by integer rarity, keeping the original
	/// order within each rarity. The list passed in is cleared and refilled in place, so only items
	/// whose rarity falls in that range remain.
	/// </summary>
	private void SortyByRarity(ref List<Item> items)
	{
		List<Item> bufferList = new List<Item>();


		for (int j = (int)ItemTemplate.Rarity.LEGENDARY; j >= (int)ItemTemplate.Rarity.COMMON; j--)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if ((int)items[i].template.dropRate == j)
				{
					bufferList.Add(items[i]);
				}
			}
		}

		items.Clear();
		items.AddRange(bufferList);
	}

	/// <summary>
	/// Rebuilds the item grid from scratch: old fillers are removed, every card not in a slot is
	/// detached, and cards are re-added row by row as sword, helmet, other. A grid with three
	/// columns therefore shows one item type per column.
	/// </summary>
	private void SortItems()
	{
		int row = 0;

		List<Item> skipOnes = new List<Item>();

		Transform rootParent = itemGrid.transform;


		// Fillers are found by the name AddFillerItem gives them; iterating from the last child
		// down keeps the indices valid while removing.
		for(int i = rootParent.childCount - 1; i >= 0; i--)
		{
			if (rootParent.GetChild(i).name == "Filler")
			{
				GameObject.Destroy(rootParent.GetChild(i).gameObject);
			}
		}
		fillers.Clear();
		List<Item> swordColumn = new List<Item>();
		List<Item> helmetColumn = new List<Item>();
		List<Item> otherColumn = new List<Item>();
		List<Item> swords = new List<Item>();
		List<Item> helmet = new List<Item>();
		List<Item> other = new List<Item>();
		Item lastItem = null;
		// lastItem ends as the last non-null card; it is cloned to pad short columns.
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == null)
			{
				continue;
			}
			if (skipOnes.Contains(items[i]))
			{
				continue;
			}
			lastItem = items[i];
			// The *Column lists first collect items the player does not own.
			if (GameData.GetInstance().playerData.ownedItems.Contains(items[i].template) == false)
			{
				if (items[i].template.type == ItemTemplate.ItemType.Sword)
				{
					swordColumn.Add(items[i]);
				}
				else if (items[i].template.type == ItemTemplate.ItemType.Helmet)
				{
					helmetColumn.Add(items[i]);
				}
				else if (items[i].template.type == ItemTemplate.ItemType.Other)
				{
					otherColumn.Add(items[i]);
				}
			}
		}

		// Detaching every card not in a slot clears the grid, so re-parenting below sets the
		// sibling order from scratch.
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null)
			{
				if (IsEquipped(items[i]) == false)
				{
					items[i].transform.SetParent(null, false);
				}
			}
			if (items[i] == null)
			{
				continue;
			}
			if (skipOnes.Contains(items[i]))
			{
				continue;
			}
			
			if (GameData.GetInstance().playerData.ownedItems.Contains(items[i].template))
			{
				if (items[i].template.type == ItemTemplate.ItemType.Sword)
				{
					swords.Add(items[i]);
				}
				else if (items[i].template.type == ItemTemplate.ItemType.Helmet)
				{
					helmet.Add(items[i]);
				}
				else if (items[i].template.type == ItemTemplate.ItemType.Other)
				{
					other.Add(items[i]);
				}
			}
		}

		// Each column ends up as unowned cards, highest rarity first, followed by owned cards,
		// highest rarity first.
		SortyByRarity(ref swordColumn);
		SortyByRarity(ref helmetColumn);
		SortyByRarity(ref otherColumn);
		SortyByRarity(ref swords);
		SortyByRarity(ref helmet);
		SortyByRarity(ref other);
		swordColumn.AddRange(swords);
		helmetColumn.AddRange(helmet);
		otherColumn.AddRange(other);


		row = 0;
		// The row count comes from the longest column and is fixed before the loop. Example: 2
		// swords, 4 helmets and 1 other give 4 rows; sword rows 2 and 3 and other rows 1 to 3 get
		// fillers.
		int rowCount = Mathf.Max(swordColumn.Count, Mathf.Max(helmetColumn.Count, otherColumn.Count));
		for (int i = 0; i < rowCount; i++)
		{
			if (swordColumn.Count <= i)
			{
				AddFillerItem(lastItem, rootParent, ref swordColumn);
			}
			else
			{
				// A card that sits in a slot stays there, and an "Equipped" clone takes its place
				// in the column.
				if (IsEquipped(swordColumn[i]))
				{
					AddFillerItem(swordColumn[i], rootParent, ref swordColumn);
				}
				else
				{
					swordColumn[i].transform.SetParent(rootParent, false);
				}
			}
			if (helmetColumn.Count <= i)
			{
				AddFillerItem(lastItem, rootParent, ref helmetColumn);
			}
			else
			{
				if (IsEquipped(helmetColumn[i]))
				{
					AddFillerItem(helmetColumn[i], rootParent, ref helmetColumn);
				}
				else
				{
					helmetColumn[i].transform.SetParent(rootParent, false);
				}
			}
			if (otherColumn.Count <= i)
			{
				AddFillerItem(lastItem, rootParent, ref otherColumn);
			}
			else
			{
				if (IsEquipped(otherColumn[i]))
				{
					AddFillerItem(otherColumn[i], rootParent, ref otherColumn);
				}
				else
				{
					otherColumn[i].transform.SetParent(rootParent, false);
				}
			}
		}
	}

	/// <summary>
	/// Clones the item as a "Filler" marked as equipped. Appending to column extends the column,
	/// so the row loop in SortItems sees the new length.
	/// </summary>
	private void AddFillerItem(Item obj, Transform rootParent, ref List<Item> column)
	{
		GameObject dummy = Instantiate(obj.gameObject);
		Item tempItem = dummy.GetComponent<Item>();
		tempItem.notFoundIcon.enabled = true;
		tempItem.notFoundIcon.gameObject.SetActive(true);
		tempItem.NotFoundText.text = Localizer.GetString("Game_Hero_Equipped", TextType.SwipeFighters).ToBoldString();
		int realItemindex = items.Count;
		for (int j = 0; j < items.Count; j++)
		{
			if (items[j] != null && obj == items[j])
			{
				realItemindex = j;
				break;
			}
		}
		// The clone's upgrade event is replaced with a new one, so its upgrade button only calls
		// ClickedItemFiller.
		tempItem.upgrade.onClick = null;
		if (tempItem.upgrade.onClick == null)
		{
			tempItem.upgrade.onClick = new Button.ButtonClickedEvent();
		}
		tempItem.upgrade.onClick.AddListener(() =>
		{
			ClickedItemFiller(tempItem);
		});
		dummy.name = "Filler";
		dummy.transform.SetParent(rootParent, false);
		column.Add(obj);
		fillers.Add(tempItem);
	}

	/// <summary>
	/// Opens the hero menu with the selected hero and the cards matching its equipped templates by
	/// Id; when that menu calls back, counts and owned data are refreshed.
	/// </summary>
	public void ClickedHeroInfo()
	{
		CanvasController.OpenPanel(Panels.Menu.Hero);

		UI_Menu_Hero heroPanel = CanvasController.GetPanel<UI_Menu_Hero>();
		if (heroPanel != null)
		{
			HeroEquipment eq = GameData.GetInstance().GetEquipment(heroTypes[selectedHero].Id);
			if (eq == null)
			{
				return;
			}

			List<Item> ourEqipment = new List<Item>();
			for (int i = 0; i < eq.equipedItems.Count; i++)
			{
				for (int j = 0; j < items.Count; j++)
				{
					if (items[j].template.Id == eq.equipedItems[i].Id)
					{
						ourEqipment.Add(items[j]);
						break;
					}
				}
			}
			heroPanel.ShowHero(heroTypes[selectedHero], ourEqipment, () => { UpdateStackCounts(); UpdateItems(); });
		}
	}

	/// <summary>
	/// For a hero the player does not own, this only opens the buy panel, and only when the hero
	/// can be bought and loading is over; the selection does not change.
	/// </summary>
	public void ClickedHero(int id)
	{
		if (GameData.GetInstance().IsHeroBought(heroTypes[id]) == false && loadingHeroes == false)
		{
			if (GameData.GetInstance().CanBuyHero(heroTypes[id]))
			{
				CanvasController.OpenPanel(Panels.Menu.BuyHero);

				UI_Menu_BuyHero heroPanel = CanvasController.GetPanel<UI_Menu_BuyHero>();
				heroPanel.panelClosed += () => { UpdateColors(true); UpdateStackCounts(); };
				heroPanel.ShowHero(heroTypes[id]);
			}
			return;
		}

		// Empties every slot back into the grid before the new hero's equipment is placed, so no
		// card from the previous hero stays equipped.
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			for (int j = 0; j < EquippmentSlots[i].transform.childCount; j++)
			{
				AddToList(EquippmentSlots[i].transform.GetChild(j).gameObject);
			}
		}


		selectedHero = id;


		GameData.GetInstance().playerData.SetSelected(heroTypes[id]);
		itemSelectedButton.gameObject.SetActive(false);
		itemSelectedButton.follower.target = null;
		HeroEquipment equipment = GameData.GetInstance().GetEquipment(heroTypes[id].Id);
		for (int i = 0; i < equipment.equipedItems.Count; i++)
		{
			for (int j = 0; j < items.Count; j++)
			{
				if (items[j] == null)
				{
					continue;
				}
				// Each equipped template is matched to a card by Id and placed in the slot for its
				// type.
				if (equipment.equipedItems[i].Id == items[j].template.Id)
				{
					AddToSlot(EquippmentSlots[(int)equipment.equipedItems[i].type].gameObject, items[j].gameObject);
					break;
				}
			}
		}

		heroPortrait.sprite = heroTypes[selectedHero].icon;
		UpdateColors(true);

		int highestClaimStar = GameData.GetInstance().playerData.GetHighestClaimedStar(heroTypes[selectedHero]);
		// A star is shown for each index up to and including the highest claimed one. Example: 1
		// shows stars 0 and 1.
		for (int i = 0; i < completionStars.Count; i++)
		{
			completionStars[i].gameObject.SetActive(i <= highestClaimStar);
		}

		headerText.text = Localizer.GetString(GameData.GetInstance().playerData.GetSelectedHero().name, TextType.SwipeFighters).ToBoldString();
		UpdateProgression(heroTypes[id]);
		UpdateStatsSummary();
	}

	/// <summary>
	/// Three or more claimed stars show the completed section. Otherwise the bar shows battles won
	/// since the last claimed stage against the next stage's requirement.
	/// </summary>
	public void UpdateProgression(Hero forHero)
	{
		int higestClaimed = PlayFabHandler.instance.balancing.GetHighestClaimedStar(forHero.Id);

		if(higestClaimed >= 3)
		{
			completedSection.SetActive(true);
			inProgressSection.SetActive(false);
			for(int i = 0; i < heroProgressionStars.Count; i++)
			{
				heroProgressionStars[i].gameObject.SetActive(true);
			}

			string heroName = Localizer.GetString(forHero.name, TextType.SwipeFighters);

			heroProgressionCompleteText.text = Localizer.GetString("Game_Hero_MissionsCompleted", TextType.SwipeFighters, heroName).ToBoldString();
		}
		else
		{
			completedSection.SetActive(false);
			inProgressSection.SetActive(true);
			int battlesWon = PlayFabHandler.instance.balancing.GetWonBattles(forHero.Id);
			for (int i = 0; i < heroProgressionStars.Count; i++)
			{
				heroProgressionStars[i].gameObject.SetActive(i < higestClaimed);
			}
			GenericBackendInfo.HeroMissionSpecific specificInfo = PlayFabHandler.instance.balancing.genericInfo.GetMissionForHero(forHero.Id);

			// maxVal defaults to the last requirement; while a stage is left, it becomes that
			// stage's requirement and the requirements of earlier stages are subtracted from the
			// battles won. Example: requirements [5, 10, 20], 1 claimed, 12 won gives 7 / 10,
			// percentage 0.7.
			float maxVal = specificInfo.missionUnlockedAt.GetLast();
			if(higestClaimed < specificInfo.missionUnlockedAt.Count)
			{
				heroProgressionDescription.text = Localizer.GetString("Game_Hero_WinBattles", TextType.SwipeFighters, specificInfo.missionUnlockedAt[higestClaimed].ToString()).ToBoldString();
				maxVal = specificInfo.missionUnlockedAt[higestClaimed];
				for (int i = 0; i < higestClaimed; i++)
				{
					battlesWon -= specificInfo.missionUnlockedAt[i];
				}
			}

			float percentage = (float)battlesWon / maxVal;
			chestButton.interactable = false;
			// At 100% or more the chest becomes clickable with a looping animation, and the
			// darkened images turn white.
			if (percentage >= 1)
			{
				heroWonOutof.text = Localizer.GetString("Game_Hero_Claim", TextType.SwipeFighters).ToBoldString();
				chestButton.interactable = true;
				chestButtonAnim.PlayAnimLoop("anim");
			}
			else
			{
				heroWonOutof.text = (battlesWon.ToString() + "/" + maxVal.ToString()).ToBoldString();
				chestButtonAnim.SetAnimationFrame("anim", 0);
			}

			for (int i = 0; i < imagesToDarkenWhenUnclickable.Count; i++)
			{
				imagesToDarkenWhenUnclickable[i].color = percentage >= 1 ? Color.white : inactiveColor;
			}

			// The bar width runs from 0 to 298 with the clamped percentage; 0.7 gives 208.6.
			heroProgressionBar.rectTransform.SetWidth(Mathf.Lerp(0, 298, Mathf.Clamp01(percentage)));
		}
	}

	public void ClickedClaimProgressionButton()
	{
		// OPEN CHEST
		BackendBalancing.HeroProgression heroProg = PlayFabHandler.instance.balancing.progression.GetProgression(heroTypes[selectedHero].Id);
		CanvasController.OpenPanel(Panels.Menu.RewardOpen);

		UI_Menu_RewardOpen rewardPanel = CanvasController.GetPanel<UI_Menu_RewardOpen>();
		GenericBackendInfo.HeroMissionSpecific specificInfo = PlayFabHandler.instance.balancing.genericInfo.GetMissionForHero(heroTypes[selectedHero].Id);
		// The chest type is read at the current claimed count before it is increased, so each
		// claim opens the chest for the stage just completed.
		ChestController.ChestType typeOfChest = specificInfo.chestType[heroProg.highestClaimed];
		GameObject ourChest = Instantiate(GameData.GetChest(typeOfChest).gameObject);
		if (rewardPanel != null)
		{
			rewardPanel.AddChest(ourChest);
		}

		// The new claimed count is written back and the panel redrawn at once; UpdateProgression
		// then shows the next stage or the completed section.
		heroProg.highestClaimed++;
		chestButton.interactable = false;
		PlayFabHandler.instance.balancing.progression.SetProgression(heroProg);
		UpdateProgression(heroTypes[selectedHero]);
		BottomBar.UpdateIcons();
	}

	/// <summary>
	/// Reverses ShowItems' slides when items are shown. overrideVal snaps the scroller header
	/// instead of animating it. Highlights and the info button are cleared either way.
	/// </summary>
	public void BackFromItemSelect(bool overrideVal = false)
	{
		if (isShowingItems == true)
		{
			isShowingItems = false;
			heroPositioner.Move(true, transitionDuration);
			itemPositioner.Move(false, transitionDuration);
			goldFrameHeader.Move(false, transitionDuration);
			overscoller.Move(true, transitionDuration);
			if (overrideVal)
			{
				scrollerHeader.SetPercentage(1f);
			}
			else
			{
				scrollerHeader.Move(false, transitionDuration);
			}
			for (int i = 0; i < overscrollers.Count; i++)
			{
				overscrollers[i].Move(true, transitionDuration);
			}
			currentPercentage = 0f;
		}

		itemSelectedButton.gameObject.SetActive(false);
		for (int i = 0; i < hightlightEquipped.Count; i++)
		{
			hightlightEquipped[i].SetActive(false);
		}
		selectedItem = 0; 
	}

	public void UseClicked()
	{
		
	}

	public void InfoClicked()
	{
		
	}

	/// <summary>
	/// Scrolls so the first grid card of the given type is at the top. Example: smallest sibling
	/// index 6 of 30 children gives 0.2, so the position becomes 0.8. With no such card, minValue
	/// stays at the child count and the view goes to the bottom.
	/// </summary>
	public void Focus(ItemTemplate.ItemType focusTarget)
	{
		int minValue = itemGrid.transform.childCount;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].template.type == focusTarget && items[i].transform.IsChildOf(itemGrid.transform) && items[i].transform.GetSiblingIndex() < minValue)
			{
				minValue = items[i].transform.GetSiblingIndex();
			}
		}
		float percentage = (float)minValue / itemGrid.transform.childCount;
		itemScroller.verticalNormalizedPosition = 1f - percentage;
	}

	/// <summary>
	/// Same mapping as above for a single object: sibling index over child count, measured from the
	/// top.
	/// </summary>
	public void Focus(GameObject obj)
	{
		float percentage = (float)obj.transform.GetSiblingIndex() / itemGrid.transform.childCount;
		itemScroller.verticalNormalizedPosition = 1f - percentage;
	}

	public void UseItemClicked()
	{
		// From the hero view this first switches to the item view and re-selects the card instead
		// of equipping it.
		if (isShowingItems == false)
		{
			ShowItems();
			ClickedItem(selectedItem);
			return;
		}

		int ourSlot = -1;

		// The target slot is the last active highlight; with none highlighted there is nothing to
		// equip into.
		for (int i = 0; i < hightlightEquipped.Count; i++)
		{
			if (hightlightEquipped[i].activeSelf == true)
			{
				ourSlot = i;
			}
		}

		if (ourSlot == -1)
		{
			return;
		}

		RectTransform item = items[selectedItem].transform as RectTransform;

		// If its already equiped, dont do anything
		bool treatAsEquiped = false;
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			if (item.IsChildOf(EquippmentSlots[i].transform.parent))
			{
				treatAsEquiped = true;
			}
		}
		if (!treatAsEquiped)
		{
			// If something in the slot, move it back
			Item prevItem = EquippmentSlots[ourSlot].GetComponentInChildren<Item>();
			if (prevItem != null)
			{
				AddToList(prevItem.gameObject);
			}

			// Move the next item
			for (int i = 0; i < items.Count; i++)
			{
				// Only the entry whose type matches the highlighted slot is dropped, and the slot
				// frame and overlay take that item's rarity.
				if (items[i].transform as RectTransform == item && (int)items[i].template.type == highLightedSlot)
				{
					frameSlots[ourSlot].sprite = GameData.GetInstance().GetFrame(ourSlot, (int)items[i].template.dropRate);
					frameOverlaySlots[ourSlot].sprite = GameData.GetInstance().GetFrameOverlay(ourSlot, (int)items[i].template.dropRate);
					OnItemDrop(EquippmentSlots[ourSlot], item.gameObject);
				}
			}
		}
		
		// The card gets the fixed slot size and offset whether or not it was moved.
		item.SetSize(new Vector2(400, 413));
		item.anchoredPosition = new Vector2(142.5f, -216);
		itemSelectedButton.gameObject.SetActive(false);
		UpdateColors();

		SaveEquipment();

		SortItems();
		UpdateStatsSummary();
		BottomBar.UpdateIcons();
	}

	

	/// <summary>
	/// Equipment is rebuilt from what each slot actually holds, in slot order, and saved.
	/// </summary>
	private void SaveEquipment()
	{
		HeroEquipment equipment = new HeroEquipment();
		equipment.heroName = heroTypes[selectedHero].Id;
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			Item ourItem = EquippmentSlots[i].GetComponentInChildren<Item>();
			if (ourItem != null)
			{
				equipment.equipedItems.Add(ourItem.template);
			}
		}
		GameData.GetInstance().SetEquipment(equipment);
	}

	/// <summary>
	/// Opens the item menu and then fills it; InfoItemClickedSlim alone refreshes a menu that is
	/// already open.
	/// </summary>
	public void InfoItemClicked()
	{
		CanvasController.OpenPanel(Panels.Menu.Item); 
		
		InfoItemClickedSlim();
	}

	public void InfoItemClickedSlim()
	{
		UI_Menu_Item itemPanel = CanvasController.GetPanel<UI_Menu_Item>();
		if (itemPanel != null)
		{
			Item equipped = GetEquiped(items[selectedItem].template.type);
			// The close callback ends the tutorial for good: it destroys the tutorial object,
			// clears the tutorial flag, requests push-notification permission, records the last
			// tutorial step as completed and refreshes the cards.
			itemPanel.ShowItem(items[selectedItem], equipped, GetEquipedWithout(items[selectedItem].template.type), () => { UpdateStackCounts(); if (tutorial != null) { tutorial.SetTarget(0, tutorial.transform as RectTransform, tutorial.transform as RectTransform); GameObject.Destroy(tutorial.gameObject); } GameData.GetInstance().playerData.IsShowingTutorial = false; NotificationController.GetInstance().AskForPermission();  NotificationController.GetInstance().InitOneSignal();  PlayerPrefs.SetInt("HasPromtedForPush", 1); PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.LAST_TUTORIAL, "Completed"); UpdateItems(); });
			if (equipped != null)
			{
				itemPanel.CompareWith(equipped.template);
			}
			string useText = Localizer.GetString("Game_Hero_Use", TextType.SwipeFighters);

			// Use equips the selected card and reopens the menu with the new equipment to compare
			// against.
			itemPanel.SetOnUseClicked(() => {
				UseItemClicked();
				InfoItemClickedSlim();
				// Second tutorial step: after Use, the arrow moves to the upgrade button. When
				// that closes, it moves to the back button, showing the starting gold and gems
				// from entry tutorialId + 1. When that closes, the starting gold and gems are
				// granted and logged.
				if (GameData.GetInstance().playerData.IsShowingTutorial && tutorialId == 1 && !Tutorial.abTesting)
				{
					tutorialId++;
					tutorial.TutorialClosed();
					tutorial.ShowTutorial("ClickButton", () => {
						tutorial.TutorialClosed();
						tutorial.ShowTutorial("ClickButton", () => {
							GameData.GetInstance().playerData.softCurrency += PlayFabHandler.instance.balancing.combinedChestDropInfo.startGold;
							GameData.GetInstance().playerData.hardCurrency += PlayFabHandler.instance.balancing.combinedChestDropInfo.startGems;

							GameAnalyticsManager.GemsAcquired(PlayFabHandler.instance.balancing.combinedChestDropInfo.startGems, "TutorialGems");
							GameAnalyticsManager.CoinsAcquired(PlayFabHandler.instance.balancing.combinedChestDropInfo.startGold, "TutorialCoins");
						}, true);
						tutorial.SetTarget(0, itemPanel.backToItem.transform as RectTransform, itemPanel.transform as RectTransform);
						tutorial.SetDescription(Localizer.GetString(tutorialMessages[tutorialId + 1], TextType.SwipeFighters, PlayFabHandler.instance.balancing.combinedChestDropInfo.startGold.ToString(), PlayFabHandler.instance.balancing.combinedChestDropInfo.startGems.ToString()), -1);
					}, true);
					tutorial.SetTarget(0, itemPanel.upgradeButton.transform as RectTransform, itemPanel.transform as RectTransform);
					tutorial.SetDescription(Localizer.GetString(tutorialMessages[tutorialId], TextType.SwipeFighters), -1);
					itemPanel.tutorial = tutorial;
				}
			}, useText);
		}
	}

	/// <summary>
	/// Returns the card in the slot for this type, or null when the slot is empty.
	/// </summary>
	public Item GetEquiped(ItemTemplate.ItemType type)
	{
		Item equipped = EquippmentSlots[(int)type].GetComponentInChildren<Item>();
		if (equipped != null)
		{
			return equipped;
		}

		return null;
	}
	/// <summary>
	/// Collects the cards in the other two slots in the order helmet, sword, other; an entry is
	/// null when that slot is empty.
	/// </summary>
	public List<Item> GetEquipedWithout(ItemTemplate.ItemType type)
	{
		List<Item> otherSlotItems = new List<Item>();
		if (type != ItemTemplate.ItemType.Helmet && EquippmentSlots[(int)ItemTemplate.ItemType.Helmet] != null)
		{
			otherSlotItems.Add(EquippmentSlots[(int)ItemTemplate.ItemType.Helmet].GetComponentInChildren<Item>());
		}
		if ((int)type != (int)ItemTemplate.ItemType.Sword && EquippmentSlots[(int)ItemTemplate.ItemType.Sword] != null)
		{
			otherSlotItems.Add(EquippmentSlots[(int)ItemTemplate.ItemType.Sword].GetComponentInChildren<Item>());
		}
		if (type != ItemTemplate.ItemType.Other && EquippmentSlots[(int)ItemTemplate.ItemType.Other] != null)
		{
			otherSlotItems.Add(EquippmentSlots[(int)ItemTemplate.ItemType.Other].GetComponentInChildren<Item>());
		}

		return otherSlotItems;
	}

	public void BackClicked()
	{
		Debug.LogError("Load Scene");
		CanvasController.ClosePanel(Panels.Game.Hero);
		CanvasController.ForceOpenPanel(Panels.Game.Main);
	}

	/// <summary>
	/// Only cards from `items` are accepted; anything else is ignored.
	/// </summary>
	public void OnItemDrop(DropTarget target, GameObject droppedObj)
	{
		// Is it one of our items
		bool isItem = false;
		for (int j = 0; j < items.Count; j++)
		{
			if (items[j].gameObject == droppedObj)
			{
				isItem = true;
			}
		}

		if (isItem == false)
		{
			if (target == heroSlot)
			{

			}
			return;
		}

		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			if (EquippmentSlots[i] == target)
			{
				// Moving the card out first keeps AddToSlot from treating it as the slot's
				// previous occupant when it is dropped back onto its own slot.
				RemoveFromList(droppedObj);
				AddToSlot(target.gameObject, droppedObj);
				SaveEquipment();
			}
		}
	}

	/// <summary>
	/// The displaced card returns to the grid before the new one is placed, and the equipment is
	/// saved from the slots afterwards.
	/// </summary>
	public void OnItemSwap(DropTarget target, DragHandler droppedObj, DragHandler oldObject)
	{
		for (int i = 0; i < EquippmentSlots.Count; i++)
		{
			if (EquippmentSlots[i] == target)
			{
				RemoveFromList(droppedObj.gameObject);
				AddToList(oldObject.gameObject);
				AddToSlot(target.gameObject, droppedObj.gameObject);
				SaveEquipment();
			}
		}
	}

	/// <summary>
	/// Does nothing without a selected hero. It slides back only when no slide is running or
	/// overrideVal is set, but it always clears card frames and re-selects the hero so the slots
	/// match its equipment.
	/// </summary>
	public void ShowHeroes(bool overrideVal = false)
	{
		if (GameData.GetInstance().playerData.GetSelectedHero() == null)
		{
			return;
		}
		if (heroPositioner.enabled == false && itemPositioner.enabled == false || overrideVal == true)
		{
			BackFromItemSelect(overrideVal);
			headerText.text = Localizer.GetString(GameData.GetInstance().playerData.GetSelectedHero().name, TextType.SwipeFighters).ToBoldString();
		}

		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null && items[i].selectedFrame != null)
			{
				items[i].selectedFrame.enabled = false;
			}
		}

		if (overrideVal)
		{
			scrollerHeaderPositoner.SetPercentage(1);
			scrollerHeader.SetPercentage(1);
		}
		ClickedHero(selectedHero);
	}

	/// <summary>
	/// Any card already in the slot goes back to the grid first, so a slot holds at most one card
	/// from this panel.
	/// </summary>
	private void AddToSlot(GameObject targetPos, GameObject itemObj)
	{
		DragHandler[] draggers = targetPos.GetComponentsInChildren<DragHandler>();
		if (draggers != null && draggers.Length > 0)
		{
			for (int i = 0; i < draggers.Length; i++)
			{
				AddToList(draggers[i].gameObject);
			}
		}
		itemObj.transform.SetParent(targetPos.transform);
		DragHandler drag = itemObj.GetComponent<DragHandler>();
		if (drag != null)
		{
			// Equipped cards cannot be dragged; AddToList does not re-enable dragging.
			drag.enabled = false;
		}
		RectTransform rect = itemObj.transform as RectTransform;
		RectTransform newTarget = itemObj.transform.parent as RectTransform;
		rect.anchorMin = new Vector2(0, 1);
		rect.anchorMax = new Vector2(0, 1);
		// Anchored at the top-left and offset by half the slot width on both axes; this centres
		// the card when the slot is square. Example: width 200 puts it at (100, -100).
		rect.anchoredPosition = new Vector2(newTarget.GetWidth() / 2, -newTarget.GetWidth() / 2);
	}

	/// <summary>
	/// Returns a card to the grid and restores its sprites from its template. Objects that are not
	/// in `items` are ignored.
	/// </summary>
	private void AddToList(GameObject obj)
	{
		ItemTemplate backupTemplate = null;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null && items[i].gameObject == obj)
			{
				backupTemplate = items[i].template;
				break;
			}
		}
		if (backupTemplate == null)
		{
			return;
		}

		Item itemItem = obj.GetComponent<Item>();
		if (itemItem != null)
		{
			itemItem.itemIcon.sprite = backupTemplate.image;
			if (itemItem.backgroundIcon != null)
			{
				itemItem.backgroundIcon.sprite = GameData.GetInstance().GetFrame((int)backupTemplate.type, (int)backupTemplate.dropRate);
			}
			if (itemItem.itemFrameOverlay != null)
			{
				itemItem.itemFrameOverlay.sprite = GameData.GetInstance().GetFrameOverlay((int)backupTemplate.type, (int)backupTemplate.dropRate);
			}
		}

		UI_Button ourButton = obj.GetComponent<UI_Button>();
		int tempIndex = 0;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] != null && obj == items[i].gameObject)
			{
				tempIndex = i;
				break;
			}
		}

		// The click event is replaced with a new one so the card has a single handler for its
		// current index.
		ourButton.onClick = null;
		if (ourButton.onClick == null)
		{
			ourButton.onClick = new Button.ButtonClickedEvent();
		}
		ourButton.onClick.AddListener(() => { ClickedItem(tempIndex); });
		obj.transform.SetParent(itemGrid.transform);
		obj.transform.localScale = Vector3.one;
		SortItems();
		UpdateStatsSummary();
	}

	/// <summary>
	/// Parks the card under the panel root, outside both the grid and the slots, until it is
	/// placed.
	/// </summary>
	private void RemoveFromList(GameObject obj)
	{
		obj.transform.SetParent(transform);
	}

	/// <summary>
	/// Setup data for this panel; SetupPanel only checks that the data has this type.
	/// </summary>
	public class PanelSetup : UI_PanelBase.PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}
}
