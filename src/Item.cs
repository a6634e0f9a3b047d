/*
 * Drives the look of one item slot: it fades the slot's colours by ownership and equip state,
 * shows or hides the not-found state, and fills the upgrade progress bar along with the type and
 * rarity icons. SetProgress reads `template`, so that field must be assigned before SetProgress is
 * called. Fading is handed to ColorLerper components, and `canBeEquipped` keeps the last state
 * that was passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Item : MonoBehaviour {

    public ItemTemplate template;
    public Image selectedFrame;
    public Image notFoundIcon;
    public Image backgroundIcon;
    public Image itemIcon;
    public Image itemFrameOverlay;
    public Image legendaryGlow;
    public Image TypeIcon;
    public Image rarityIcon;
    public RectTransform levelProgress;
    public ColorLerper lerper;
    public ColorLerper iconLerper;
    public Sprite progressBarColorDone;
    public Sprite progressBarColorInProgress;
    public Image UpgradeArrow;


    public List<Sprite> attackTypes = new List<Sprite>();

    public List<Sprite> rarityImages = new List<Sprite>();

    public List<Image> levelImages = new List<Image>();

	public TMPro.TextMeshProUGUI levelAmount;
	public TMPro.TextMeshProUGUI amount;
	public TMPro.TextMeshProUGUI NotFoundText;
	public FenleLio.UI.UI_Button upgrade;
   
    public float levelMaxSize = 245f;
    public Color equippableColor = new Color(1f, 1f, 1f, 1f);
    public Color notEquippableColor = new Color(0.7f, 0.7f, 0.7f, 1f);
    public Color notOwnedColor = new Color(0, 0, 0, 1f);

    
    bool canBeEquipped = true;

    void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It fills `lerper` from
    /// the same GameObject, adding a ColorLerper if there is none, because SetEquippable calls
    /// `lerper` without a null check.
    /// </summary>
    void Reset()
    {
        if (lerper == null)
        {
            lerper = GetComponent<ColorLerper>();
            if (lerper == null)
            {
                lerper = gameObject.AddComponent<ColorLerper>();
            }
        }
    }

    /// <summary>
    /// Ownership is checked first, so an unowned item gets `notOwnedColor` whatever `canBeEquipped`
    /// says. `updateFast` makes the fade take 0 seconds instead of 0.2. `iconLerper` is optional.
    /// </summary>
    public void SetEquippable(bool isOwned, bool canBeEquipped, bool updateFast = false)
    {
        this.canBeEquipped = canBeEquipped;

        if (!isOwned)
        {
			lerper.LerpTo(notOwnedColor, updateFast ? 0f : 0.2f);
			if (iconLerper != null)
			{
				iconLerper.LerpTo(notOwnedColor, updateFast ? 0f : 0.2f);
			}
		}
        else if (canBeEquipped) {
			lerper.LerpTo(equippableColor, updateFast ? 0f : 0.2f);
       
            if (iconLerper != null)
            {
				iconLerper.LerpTo(equippableColor, updateFast ? 0f : 0.2f);
			}
        }
        else
        {
			lerper.LerpTo(notEquippableColor, updateFast ? 0f : 0.2f);
        
            if (iconLerper != null)
            {
				iconLerper.LerpTo(notEquippableColor, updateFast ? 0f : 0.2f);
			}
        }
    }

	public void ShowNotFound(bool showIt)
	{
		if(notFoundIcon != null)
		{
			// `notFoundIcon` is hidden in both cases. The not-found state shows only through the
			// black item icon, the amount text and the hidden level images.
			notFoundIcon.gameObject.SetActive(false);
		}
        if (itemIcon != null)
        {
            itemIcon.color = showIt ? Color.black : Color.white;
        }

		if (showIt) {
			amount.text = FenleLio.TextLocalization.Localizer.GetString("Hero_Items_NotFound", FenleLio.TextLocalization.TextType.SwipeFighters);		
		}
		
		for (int i = 0; i < this.levelImages.Count; i++)
		{
			this.levelImages[i].gameObject.SetActive(!showIt);
		}
	}

    public void SetProgress(float percentage)
    {
        // Clamping keeps the bar width between 0 and `levelMaxSize`. For example, 0.5 × 245 gives
        // a width of 122.5.
        percentage = Mathf.Clamp01(percentage);
        levelProgress.SetWidth(levelMaxSize * percentage);

        for (int i = 0; i < levelImages.Count; i++)
        {
            // The 0.999 threshold counts a nearly full bar as done, so 0.9995 shows the done
            // sprite and the upgrade arrow. The arrow is set inside this loop, so it stays
            // unchanged when `levelImages` is empty.
            levelImages[i].sprite = percentage >= 0.999f  ? progressBarColorDone : progressBarColorInProgress;
            if(UpgradeArrow != null)
                this.UpgradeArrow.gameObject.SetActive(percentage >= 0.999f  ? true : false);
        }

        // Both lists are indexed by the enum's numeric value, so they need one sprite per enum
        // value, in enum order.
        TypeIcon.sprite = attackTypes[(int)template.type];
        rarityIcon.sprite = rarityImages[(int)template.dropRate];
        legendaryGlow.enabled = template.dropRate == ItemTemplate.ItemDropRate.Legendary;
    }

}
