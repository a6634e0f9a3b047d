/*
 * An item detail popup that shows one item's stats, including set bonus and next-level gain, and
 * lets the player use it or upgrade it with soft currency, followed by a timed sequence of
 * animations and particles. ShowItem fills the view and stores the item, the comparison item, the
 * set and a completion callback. UpgradeButtonClicked reads these to spend currency, level the
 * item, redraw through ShowItem and start the sequence that Update plays. GiveItemUpgradeXP awards
 * XP and arms showLevelUpIn when the player's level differs from lastLevel; UpgradeCloseClicked or
 * OnHideComplete then opens the level-up panel and sets lastLevel to the level. The stored
 * callback lets the opener refresh after close, use or upgrade.
 */
using System;
using System.Collections.Generic;
using FenleLio.UI;
using FenleLio.TextLocalization;
using FenleLio;
using FenleLio.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using FyberPlugin;

public class UI_Menu_Item : UI_PanelBase
{
	public Image frame;
	public Image icon;
	public Image upgradedIcon;
	public TextMeshProUGUI nameLabel;
	public TextMeshProUGUI description;
	public UI_Button okButton;
	public UI_Button cornerCloseButton;
	public UI_Button upgradeButton;
	public UI_Button useButton;
	public TextMeshProUGUI upgradeText;
	public TextMeshProUGUI itemCount;
	public TextLocalizer itemLevel;
	public GameObject upgradeWindow;
	public UI_Button backToItem;
	public TextMeshProUGUI oldAttack;
	public TextMeshProUGUI oldDefence;
	public TextMeshProUGUI oldHp;
	public TextMeshProUGUI newAttack;
	public TextMeshProUGUI newDefence;
	public TextMeshProUGUI newHp;
	public TextMeshProUGUI oldLevel;
	public TextMeshProUGUI newLevel;
	public TextMeshProUGUI bonusExpText;
	

	/// <summary>
	/// Kept out of Unity serialization; it is assigned at runtime and cleared by UpgradeOkClicked.
	/// </summary>
	[NonSerialized]
	public Tutorial tutorial;
	
	/// <summary>
	/// Entries 0, 1 and 2 hold attack, defence and HP, so the list needs at least three entries.
	/// </summary>
	public List<ItemModifierPopup> modifiers =  new List<ItemModifierPopup>();
	/// <summary>
	/// Played in list order by Update once allowAnimations is true.
	/// </summary>
	public List<UI_Menu_PlayerLevelUp.AnimationInfo> anims =  new List<UI_Menu_PlayerLevelUp.AnimationInfo>();
	private Action upgradeCallback;
	/// <summary>
	/// usingTemplate is the item being shown; currentItem is the item compared against after an
	/// upgrade.
	/// </summary>
	private Item usingTemplate;
	private Item currentItem;
	private List<Item> currentSet;
	/// <summary>
	/// Cleared in OnHideStarted, so a callback must be set again before each showing for the use
	/// button to be enabled.
	/// </summary>
	public Action onUseClicked = null;
	private int bonusXp;

        public override void SetupPanel(PanelSetupBase panelData)
        {
            var setup = panelData as PanelSetup;

            if (setup == null)
            {
                Debug.LogError("Trying to setup panel with incorrect PanelSetup");
            }
        }

        /// <summary>
        /// Resets the animation sequence; if any entry has enableOkButton, both close buttons stay
        /// locked until Update fires that entry.
        /// </summary>
        public override void OnShowStarted()
		{
			upgradeWindow.gameObject.SetActive(false);
			allowAnimations = false;
			for (int i = 0; i < anims.Count; i ++)
			{
				anims[i].tempDelay = 0;
				anims[i].hasPlayed = false;
				if (anims[i].enableOkButton)
				{
					okButton.interactable = false;
					cornerCloseButton.interactable = false;
				}
				for (int e = 0; e < anims[i].particles.Count; e ++)
				{
					anims[i].particles[e].Stop();
				}
			}
			
			useButton.interactable = (onUseClicked == null) ? false : true;
		}

        public override void OnShowComplete()
        {
	        CanvasController.OpenPanel(Panels.Menu.TopBar);
        }

        public override void OnHideComplete()
        {
	        // showLevelUpIn is positive only after GiveItemUpgradeXP saw a level change. During a
	        // tutorial the flag is reset but the level-up panel is not opened and lastLevel is
	        // left unchanged.
	        if (showLevelUpIn > 0 && GameData.GetInstance().playerData.lastLevel != GameData.GetInstance().playerData.level)
	        {
		        showLevelUpIn = 0;
		        if (!GameData.GetInstance().playerData.IsShowingTutorial)
		        {
			        CanvasController.ClosePanel(Panels.Menu.TopBar, null, false, true);
			        CanvasController.OpenPanel(Panels.Menu.PlayerLevelUp, () => {
				        CanvasController.ClosePanel(Panels.Menu.TopBar);
			        });
			        var panel = CanvasController.GetPanel<UI_Menu_PlayerLevelUp>();
			        if (panel != null)
			        {
				        // Replaces any handler already assigned to onCompleteHide with one that
				        // does nothing.
				        panel.onCompleteHide = delegate {
				        };
			        }
			        // Setting lastLevel to the level stops the level-up panel from opening again
			        // for the same level.
			        GameData.GetInstance().playerData.lastLevel = GameData.GetInstance().playerData.level;
		        }
	        }
        }

	    public override void OnHideStarted()
	    {
		    onUseClicked = null;
	    }

		/// <summary>
		/// Set to true only in UpgradeButtonClicked and set back to false in OnShowStarted.
		/// </summary>
		private bool allowAnimations = false;
	    /// <summary>
	    /// Each frame, entries are visited in order and played entries are skipped. An END entry
	    /// waits until the previous entry's animation has stopped and all its particles are dead;
	    /// until then the break stops the whole pass for that frame. Entries that are not END are
	    /// not gated, so their delays run at the same time. For example, entries with delays 0.5
	    /// and 1.0 fire 0.5 s and 1.0 s after the start, not 1.5 s.
	    /// </summary>
	    void Update()
	    {
		    if (allowAnimations)
		    {
			    for (int i = 0; i < anims.Count; i ++)
				{
			    	if (anims[i].hasPlayed)
			    	{
			    		continue;
					}
			    	bool continueToNext = false;
			    	if (anims[i].triggerEvent == UI_Menu_PlayerLevelUp.TriggerEvent.END)
			    	{
				    	bool completedAnimation = false;
				    	bool completedParticles = false;
					    // A missing animManager on the previous entry counts as finished.
					    if (anims[i - 1].animManager != null)
					    {
						    if (!anims[i - 1].animManager.IsPlaying())
						    {
							    completedAnimation = true;
						    }
					    }
					    else
					    {
						    completedAnimation = true;
					    }
					    // A previous entry with no particles counts as finished.
					    if (anims[i - 1].particles.Count > 0)
					    {
					    	bool atLeastOneAlive = false;
						    for (int e = 0; e < anims[i - 1].particles.Count; e ++)
						    {
							    if (anims[i - 1].particles[e].IsAlive())
							    {
								    atLeastOneAlive = true;
								    break;
							    }
						    }
						    if(!atLeastOneAlive)
						    {
							    completedParticles = true;
						    }
					    }
					    else
					    {
						    completedParticles = true;
					    }
				    	if (completedAnimation && completedParticles)
				    	{
				    		continueToNext = true;
					    }
				    	else
				    	{
				    		// Dont go to next
				    		break;
				    	}
			    	}
			    	
				    // The entry fires on the first frame its accumulated time is strictly greater
				    // than its delay, so a delay of 0 fires on the next frame with a positive
				    // deltaTime.
				    anims[i].tempDelay += Time.deltaTime;
					if(anims[i].tempDelay > anims[i].delay)
					{
						if(anims[i].enableOkButton)
						{
							okButton.interactable = true;
							cornerCloseButton.interactable = true;
						}
						anims[i].hasPlayed = true;
						if (anims[i].animManager != null)
						{
							// loopAnim chooses between a looping and a one-shot animation.
							if (anims[i].loopAnim)
							{
								anims[i].animManager.PlayLoop(anims[i].animationName);
							}
							else
							{
								anims[i].animManager.PlayAnim(anims[i].animationName);
							}
						}
						for (int e = 0; e < anims[i].particles.Count; e ++)
						{
							anims[i].particles[e].Play();
						}
					}
				}
		    }
	    }
	    
	    /// <summary>
	    /// Takes effect at once: the button's enabled state and its child label text are both
	    /// updated.
	    /// </summary>
	    public void SetOnUseClicked(Action callback, string text)
	    {
		    onUseClicked = callback;
		    useButton.interactable = (onUseClicked == null) ? false : true;
		    var label = useButton.GetComponentInChildren<TextMeshProUGUI>(true);
		    if (label != null)
		    {
			    label.text = text;
		    }
	    }

        public class PanelSetup : PanelSetupBase
        {
            public string data;
            public PanelSetup(string data)
            {
                this.data = data;
            }
        }

        /// <summary>
        /// The callback is invoked once and then cleared so the other close paths do not call it
        /// again.
        /// </summary>
        public void ClickedClose()
        {
	        CanvasController.ClosePanel(Panels.Menu.TopBar);
	        CanvasController.ClosePanel(Panels.Menu.Item);

	        if (upgradeCallback != null)
	        {
		        upgradeCallback();
		        upgradeCallback = null;
	        }
        }

	    public void ClickedPurchase1()
	    {
	    }

	    /// <summary>
	    /// The state is stored before the null check, so a null template still replaces the stored
	    /// callback and set.
	    /// </summary>
	    public void ShowItem(Item template, Item currentItem, List<Item> equipedItems, Action completeCallback)
	    {
		    this.currentItem = currentItem;
		    currentSet = equipedItems;
		    upgradeCallback = completeCallback;
		    if (template == null)
		    {
			    Debug.LogError("Null template was passed into item popup");
			    return;
		    }
		    
		    usingTemplate = template;
		    icon.sprite = template.template.image;
		    upgradedIcon.sprite = template.template.image;

		    nameLabel.text = Localizer.GetString(template.template.Name); 
		    itemLevel.SetTextParams(template.template.level.ToString());
		    description.text = "<b>" + Localizer.GetString(template.template.description) + "</b>";
		    int attack = template.template.GetAttackValue();
		    int defence = template.template.GetDefenceValue();
		    int hp = template.template.GetHpValue();
		    
		    bool hasSetBonus = false;
		    Vector3 setBonus = new Vector3();
		    // Show Set
		    if (equipedItems != null && equipedItems.Count > 0)
		    {
			    // The shown item is added to the set only while the bonus is tested, then removed
			    // again; the caller's list is changed during the call. From ClickedPurchase the
			    // list excludes the selected item, so this re-forms the full equipment. An empty
			    // or null list gives no bonus.
			    equipedItems.Add(template);
			    if (PlayFabHandler.instance.balancing.HasSetBonus(equipedItems, GameData.GetInstance().playerData.GetSelectedHero().Id))
			    {
					hasSetBonus = true;
				    setBonus = PlayFabHandler.instance.balancing.GetSetBonus(equipedItems, GameData.GetInstance().playerData.GetSelectedHero().Id);
			    }
			    equipedItems.Remove(template);
		    }
		    // The bonus part is (multiplier - 1) times the base stat; for example, attack 20 with
		    // setBonus.x 1.25 adds 5. The middle argument is the next-level gain, which is 0 until
		    // the upgrade branch below sets it.
		    modifiers[0].SetModifier(template.template.GetAttackValue(), 0, (hasSetBonus) ? (setBonus.x-1)*template.template.GetAttackValue() : 0);
		    modifiers[1].SetModifier(template.template.GetDefenceValue(), 0, (hasSetBonus) ? (setBonus.y-1)*template.template.GetDefenceValue() : 0);
		    modifiers[2].SetModifier(template.template.GetHpValue(), 0, (hasSetBonus) ? (setBonus.z-1)*template.template.GetHpValue() : 0);
		    
		    // When the item can be upgraded, each stat that changes at the next level gets its
		    // gain; for example, attack 20 rising to 24 passes 4. A stat that does not change
		    // keeps a gain of 0.
		    if (template.template.CanBeUpgraded())
		    {
			    upgradeButton.interactable = true;
			    int attackNext = template.template.GetAttackValueNextLevel();
			    if (attack != attackNext)
			    {
				    modifiers[0].SetModifier(template.template.GetAttackValue(), attackNext - attack, (hasSetBonus) ? (setBonus.x-1)*template.template.GetAttackValue() : 0);
			    }
			    int defenceNext = template.template.GetDefenceValueNextLevel();
			    if (defence != defenceNext)
			    {
				    modifiers[1].SetModifier(template.template.GetDefenceValue(), defenceNext - defence, (hasSetBonus) ? (setBonus.y-1)*template.template.GetDefenceValue() : 0);
			    }
			    int hpNext = template.template.GetHpValueNextLevel();
			    if (hp != hpNext)
			    {
				    modifiers[2].SetModifier(template.template.GetHpValue(), hpNext - hp, (hasSetBonus) ? (setBonus.z-1)*template.template.GetHpValue() : 0);
			    }
			    upgradeText.text = template.template.GetUpgradeCost().ToString();
		    }
		    else
		    {
			    upgradeButton.interactable = false;
			    if (template.template.CanBeUpgraded())
			    {
				    upgradeText.text = template.template.GetUpgradeCost().ToString();
			    }
			    else
			    {
				    // The cost is still shown when cards are missing; otherwise the localized max
				    // label appears.
				    upgradeText.text = (template.template.IsMissingCards()) ? ((template.template.GetUpgradeCost()).ToString()) : Localizer.GetString("Menu_Item_Max"); 
			    }
		    }

		    itemCount.text = template.template.stackCount.ToString();
		    if (frame != null)
		    {
			    frame.sprite = GameData.GetInstance().GetFrame(template.template);
		    }
	    }

		/// <summary>
		/// Each difference is positive when the shown item is stronger; for example, 30 attack
		/// against 25 gives 5. If all three differences are zero, the compare markers are not
		/// updated.
		/// </summary>
		public void CompareWith (ItemTemplate other)
		{
			if (usingTemplate == null)
			{
				return;
			}
			int attack = usingTemplate.template.GetAttackValue() - other.GetAttackValue();
			int defence = usingTemplate.template.GetDefenceValue() - other.GetDefenceValue(); 
			int hp = usingTemplate.template.GetHpValue() - other.GetHpValue(); 
			if (hp != 0 || defence != 0 || attack != 0)
			{
				modifiers[0].SetCompare(attack);
				modifiers[1].SetCompare(defence);
				modifiers[2].SetCompare(hp);
			}
		}
		
		
	    public void UseClicked()
	    {
			// Outside a tutorial, or with no tutorial attached, the equip is logged, the top bar
			// is closed, and only then does the panel return to the previous one and refresh the
			// hero stats summary.
			if(tutorial == null || GameData.GetInstance().playerData.IsShowingTutorial == false)
			{
				GameAnalyticsManager.ItemEquip(usingTemplate.template.type, usingTemplate.template.Id);
				CanvasController.ClosePanel(Panels.Menu.TopBar,() => {
					// Remove from stack
					UI_Game_Main mainPanel = CanvasController.GetPanel<UI_Game_Main>();
					CanvasController.ReturnToPreviousPanel(() => {
						mainPanel.ItemObjectBar.GetComponent<UI_Game_Hero>().UpdateStatsSummary(true);
					});
				});
			}
		 
		    // The use callback runs in every case, tutorial or not.
		    if (onUseClicked != null)
		    {
			    onUseClicked();
		    }
		    // Unlike the close paths, the callback is not cleared here.
		    if (!GameData.GetInstance().playerData.IsShowingTutorial && upgradeCallback != null)
		    {
			    upgradeCallback();
		    }
	    }

	    public void UpgradeButtonClicked()
	    {
		    if(tutorial != null && GameData.GetInstance().playerData.IsShowingTutorial)
		    {
			    tutorial.TutorialClosed();
		    }
		    // check if have enough cards in linked pack
		    bool canUpgrade = GameData.GetInstance().playerData.softCurrency >= usingTemplate.template.GetUpgradeCost();

		    if (canUpgrade && usingTemplate.template.stackCount >= usingTemplate.template.GetStackUpgradeCost())
		    {
			    // Coins are deducted before LevelUpItem, and ShowItem then redraws the view at the
			    // new level.
			    GameData.GetInstance().playerData.softCurrency -= usingTemplate.template.GetUpgradeCost();
				GameAnalyticsManager.CoinsSpent(usingTemplate.template.GetUpgradeCost(),"Ugraded_" + usingTemplate.template.type);
			    GameData.GetInstance().playerData.LevelUpItem(usingTemplate.template, usingTemplate.template.GetStackUpgradeCost());
			    ShowItem(usingTemplate, currentItem, currentSet, upgradeCallback);

				if (currentItem != null)
			    {
			        CompareWith(currentItem.template);
			    }

			    // The sequence is reset as in OnShowStarted, but allowAnimations is now true, so
			    // Update starts playing it.
			    upgradeWindow.SetActive(true);

			    allowAnimations = true;
			    for (int i = 0; i < anims.Count; i ++)
			    {
			    	anims[i].tempDelay = 0;
			    	anims[i].hasPlayed = false;
			    	if (anims[i].enableOkButton)
			    	{
			    		okButton.interactable = false;
			    		cornerCloseButton.interactable = false;
				    }
			    	for (int e = 0; e < anims[i].particles.Count; e ++)
			    	{
			    		anims[i].particles[e].Stop();
				    }
			    }
				
				GameAnalyticsManager.ItemUpgrade(usingTemplate.template.type, usingTemplate.template.Id, usingTemplate.template.level);
				
			    // The level has already been raised, so the old values come from the last-level
			    // getters and the old level is level - 1.
			    oldAttack.text = (usingTemplate.template.GetAttackValueLastLevel()).ToBoldString();
			    oldDefence.text = (usingTemplate.template.GetDefenceValueLastLevel()).ToBoldString(); 
			    oldHp.text = (usingTemplate.template.GetHpValueLastLevel()).ToBoldString(); 
			    newAttack.text = (usingTemplate.template.GetAttackValue()).ToBoldString(); 
			    newDefence.text = (usingTemplate.template.GetDefenceValue()).ToBoldString(); 
			    newHp.text = (usingTemplate.template.GetHpValue()).ToBoldString();
			    
			    oldLevel.text = (usingTemplate.template.level - 1).ToBoldString(); 
			    newLevel.text = (usingTemplate.template.level).ToBoldString(); 

				Debug.Log("Upgrade");
				
				// The callback runs here but is kept, so the close paths can call it again.
				if (!GameData.GetInstance().playerData.IsShowingTutorial && upgradeCallback != null)
			    {
			        upgradeCallback();
			    }
				
				SoundManager.PlaySingleFire("OpenChest");
				BottomBar.UpdateIcons();
		    }
		    else
		    {
				// When the upgrade cannot be paid for, the popup closes, and its close completion
				// clears the callback and opens the shop.
				CanvasController.ClosePanel(Panels.Menu.TopBar);
			    CanvasController.ClosePanel(Panels.Menu.Item, () => {
				    upgradeCallback = null;
				    var mainPanel = CanvasController.GetPanel<UI_Game_Main>();
				    mainPanel.ShowShop();
			    });
		    }
		}

	    public void UpgradeOkClicked()
	    {
	        upgradeWindow.SetActive(false);
	        // Ends the tutorial, resets its target and clears the tutorial flag, so later upgrades
	        // skip tutorial handling.
	        if(tutorial != null && GameData.GetInstance().playerData.IsShowingTutorial)
	        {
				tutorial.TutorialClosed();
		        tutorial.SetTarget(0, tutorial.transform as RectTransform, tutorial.transform as RectTransform );
				tutorial = null;
				GameData.GetInstance().playerData.IsShowingTutorial = false;
	        }
	    }

	    public void UpgradeCloseClicked()
	    {
			
			// Setting lastLevel to the level here makes OnHideComplete's level check fail, so the
			// level-up panel opens only once.
			if (showLevelUpIn > 0 && !GameData.GetInstance().playerData.IsShowingTutorial && GameData.GetInstance().playerData.lastLevel != GameData.GetInstance().playerData.level)
			{
				CanvasController.ClosePanel(Panels.Menu.TopBar);
				CanvasController.ForceClosePanel(Panels.Menu.Item);
				upgradeWindow.SetActive(false);
				
				CanvasController.OpenPanel(Panels.Menu.PlayerLevelUp);
				GameData.GetInstance().playerData.lastLevel = GameData.GetInstance().playerData.level;
			}
			else
			{
				upgradeWindow.SetActive(false);
				CanvasController.ClosePanel(Panels.Menu.TopBar);
				CanvasController.ClosePanel(Panels.Menu.Item);
			}
			

			
			// The callback is invoked once and then cleared, as in ClickedClose.
			if (upgradeCallback != null)
		    {
		        upgradeCallback();
			    upgradeCallback = null;
		    }
	    }

		/// <summary>
		/// -1 means no level-up is pending; GiveItemUpgradeXP sets 3.5, and only whether it is
		/// above zero is checked.
		/// </summary>
		private float showLevelUpIn = -1f;

	    public void GiveItemUpgradeXP()
	    {
		    var xpShower = GetComponentInChildren<XPShower>(true);
		    if (xpShower != null)
		    {
			    xpShower.delayToUpdate = 0.7f;
		    }
		    // XP is based on the level before the upgrade (level - 1) and the item's dropRate.
		    int levelUpXp = GameData.GetInstance().GetLevelUpXp(usingTemplate.template.level-1, usingTemplate.template.dropRate);
		    bonusExpText.text = "+" + levelUpXp.ToBoldString();
		    GameData.GetInstance().playerData.exp += levelUpXp;
		    GameAnalyticsManager.ExpAcquired(levelUpXp, "ItemUpgradeExp");
		    // A lastLevel of 0 is treated as 1, so the comparison below does not fire on a value
		    // that was never set.
		    if (GameData.GetInstance().playerData.lastLevel == 0)
		    {
			    GameData.GetInstance().playerData.lastLevel = 1;
		    }
		    // Arms the level-up panel for UpgradeCloseClicked or OnHideComplete.
		    if (GameData.GetInstance().playerData.level != GameData.GetInstance().playerData.lastLevel)
		    {
			    showLevelUpIn = 3.5f;
		    }
	    }
}
