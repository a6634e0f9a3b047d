/*
 * A hero detail panel that shows the hero's portrait, localized name and description, the icon,
 * rarity, level and upgrade bar of each equipped item in its slot, and the attack, defence and HP
 * totals. ShowHero stores the hero, the item list and a callback; ClickedPurchase reads these
 * later, so it does nothing until ShowHero has run. When the item panel finishes, the delegate
 * passed to it reruns ShowHero with the same stored values and then calls the stored callback, so
 * the hero view is refreshed after an item is viewed or upgraded.
 */
using System;
using System.Collections.Generic;
using FenleLio.UI;
using FenleLio.TextLocalization;
using FenleLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using FyberPlugin;

public class UI_Menu_Hero : UI_PanelBase
{
	public Image portrait; 
	public TextMeshProUGUI header;
	public TextMeshProUGUI description;
	/// <summary>
	/// Each slot list is indexed by an item's type cast to int, so every list needs an entry at
	/// each type index that equipment can contain.
	/// </summary>
	public List<Image> frameSlots =  new List<Image>();
	public List<Image> itemSlots =  new List<Image>();
	public List<Image> itemRaritys =  new List<Image>();
	public List<TextMeshProUGUI> itemCount =  new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> itemLevelCount =  new List<TextMeshProUGUI>();
	/// <summary>
	/// Indexed by an item's dropRate cast to int.
	/// </summary>
	public List<Sprite> rarityImages =  new List<Sprite>();
	/// <summary>
	/// Entries may be null; ShowHero skips null bars instead of setting them.
	/// </summary>
	public List<UpgradeBar> upgradeValues =  new List<UpgradeBar>();
	public Sprite itemFrameBG;
	public TextMeshProUGUI attackHeader;
	public TextMeshProUGUI attackValue;
	public TextMeshProUGUI defenceHeader;
	public TextMeshProUGUI defenceValue;
	public TextMeshProUGUI HpHeader;
	public TextMeshProUGUI HpValue;

	private Hero currentHero;
	/// <summary>
	/// Set by ShowHero and read by ClickedPurchase and by the refresh delegate it hands to the item
	/// panel.
	/// </summary>
	private List<Item> equippedItems;
	private Action itemViewedCallback;

        public override void SetupPanel(PanelSetupBase panelData)
        {
            // Only the setup's type is checked; its data string is not used by this panel.
            var setup = panelData as PanelSetup;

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

        public class PanelSetup : PanelSetupBase
        {
            public string data;
            public PanelSetup(string data)
            {
                this.data = data;
            }
        }

        public void ClickedClose()
        {
	        CanvasController.ReturnToPreviousPanel();
        }

	    /// <summary>
	    /// The id is compared with each item's template type cast to int, and the loop does not
	    /// break, so if two items share a type the later one in the list is chosen.
	    /// </summary>
	    public void ClickedPurchase(int id)
	    {
			if(equippedItems == null)
				return;
			
		    Item selectedItem = null;
		    for (int i = 0; i < equippedItems.Count; i ++)
		    {
			    if ((int) equippedItems[i].template.type == id)
			    {
				    selectedItem = equippedItems[i];
			    }
		    }
		    if (selectedItem == null)
		    {
			    return;
		    }
		    CanvasController.OpenPanel(Panels.Menu.Item);
		    var itemPanel = CanvasController.GetPanel<UI_Menu_Item>();
		    if (itemPanel != null)
		    {
			    // A copy is used so removing the selected item does not change the stored
			    // equippedItems list.
			    var otherItems = new List<Item>(equippedItems);
			    otherItems.Remove(selectedItem);
				// The selected item is passed as both the displayed item and the current item.
				itemPanel.ShowItem(selectedItem, selectedItem, otherItems, delegate {ShowHero(currentHero, equippedItems, itemViewedCallback); if (itemViewedCallback != null) itemViewedCallback();});
		    }
	    }
		
	    public void ShowHero(Hero hero, List<Item> equippedItems, Action upgradeItemCallback)
	    {
			itemViewedCallback = upgradeItemCallback;
			this.equippedItems = equippedItems;
		    currentHero = hero;
		    // The loop is bounded by itemSlots.Count but also indexes upgradeValues and
		    // itemLevelCount, so those lists need at least as many entries. Only the sprite is
		    // cleared here; colour and rarity sprite are overwritten later only for equipped
		    // slots.
		    for (int i = 0; i < itemSlots.Count; i ++)
		    {
			    itemSlots[i].sprite = null;
				if (upgradeValues[i] != null)
					upgradeValues[i].SetValue(-1, -1, false);
			    itemLevelCount[i].text = string.Empty;
		    }

		    // Every frame is hidden first; the equipment loop turns on only the frames of types
		    // that hold an item.
		    for (int i = 0; i < frameSlots.Count; i++)
		    {
			    frameSlots[i].gameObject.SetActive(false);
		    }
		  // Slots and stat totals come from the GameData equipment for the hero, not from the
		  // equippedItems parameter, which only feeds ClickedPurchase.
		  var equipment = GameData.GetInstance().GetEquipment(hero);
		    int attack = 0, defence = 0, hp = 0;

		    if (equipment != null)
		    {
		        for (int i = 0; i < equipment.equipedItems.Count; i++)
		        {
			        frameSlots[(int) equipment.equipedItems[i].type].gameObject.SetActive(true);
		            itemSlots[(int) equipment.equipedItems[i].type].sprite = equipment.equipedItems[i].image;
		            itemSlots[(int) equipment.equipedItems[i].type].color = Color.white;
		            itemRaritys[(int) equipment.equipedItems[i].type].sprite = rarityImages[(int) equipment.equipedItems[i].dropRate];
					if (upgradeValues[(int) equipment.equipedItems[i].type] != null)
						upgradeValues[(int) equipment.equipedItems[i].type].SetValue(equipment.equipedItems[i].stackCount, equipment.equipedItems[i].GetStackUpgradeCost(), equipment.equipedItems[i].IsMaxUpgraded());
		            itemLevelCount[(int) equipment.equipedItems[i].type].text = "<b>" + equipment.equipedItems[i].level + "</b>";
			        attack +=equipment.equipedItems[i].GetAttackValue();
			        defence += equipment.equipedItems[i].GetDefenceValue();
			        hp += equipment.equipedItems[i].GetHpValue();
		        }
		    }
            portrait.sprite = hero.icon;
		    header.text = Localizer.GetString(hero.name); 
		    description.text = Localizer.GetString(hero.description); 
		    
		    // Each shown value is the hero's base stat plus the item sum; for example, baseAttack
		    // 10 with items giving 5 and 3 shows "18".
		    attackValue.text = (hero.baseAttack + attack).ToString();
		    defenceValue.text = (hero.baseDefence + defence).ToString();
		    HpValue.text = (hero.baseHp + hp).ToString();
	    }
}
