/*
 * Displays one reward tile: an item, a gold or XP amount, or a hero, styled by rarity. AnimateTo
 * flies the tile from its current anchored position to a target while shrinking it from 1.5 to its
 * final scale, after an optional delay. On arrival it fades the rarity overlay, runs the shine and
 * invokes a one-shot callback. AnimateItemProgress sets up an optional progress bar that Update
 * grows alongside the fly-in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FenleLio;
using FenleLio.TextLocalization;
using TMPro;

public class RewardItem : MonoBehaviour {
    public GameObject newTag;
    public Image itemBackground, glow;
    public GameObject sparks;
    public GameObject sparksRare;
    public GameObject flash;

    public Image shine, itemIcon;
    public TextMeshProUGUI amount;
    public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    /// <summary>
    /// currentDuration starts above maxDuration, which defaults to 0, so no fly-in runs until
    /// AnimateTo resets both.
    /// </summary>
    float currentDuration = 1, moveScale = 0.3f, finalScale = 1f,shineTime = 0.43f;

    public ColorLerper lerper;
    public MaterialLerper matLerper;
    [Header("Rarity")]
    public List<Sprite> backgroundRarity = new List<Sprite>();
    public List<Sprite> flashRarity = new List<Sprite>();
    public List<Color> iconColorRarity = new List<Color>();

    public Sprite heroGlow, gold, xp;

    [Header("Progressbar")]
    public RectTransform progressbar;
    public Sprite blueProgressbar, greenProgressbar;
    public GameObject upgradeArrow;
    public TextMeshProUGUI xpText;
    Vector2 startPos, targetPos;
    /// <summary>
    /// Bar widths are in UI units; AnimateItemProgress maps a 0..1 fraction to 0..244.
    /// </summary>
    float maxDuration, progressStart, progressEnd = 245f;
    Color overLayColor;
    private float delayTime;
    private bool triggerEffect;
    private Action currentCallback;

    void Awake() {
    }

    public void AddNewTag() {
        newTag.SetActive(true);
    }

    void Start() {
        if(this.matLerper != null) {
            this.matLerper.LerpTo(0, 0, 0.03f);
        }
    }

    void Update() {
        // The delay holds everything, the bar included, until it runs out.
        if(delayTime > 0) {
            delayTime -= Time.deltaTime;
            return;
        } else {
            if(currentDuration < maxDuration) {
                currentDuration += Time.deltaTime;
                // Overshooting the duration snaps position and scale exactly to their end values
                // instead of leaving the last lerped frame.
                if(currentDuration > maxDuration) {
                    ((RectTransform)transform).anchoredPosition = targetPos;
                    transform.localScale = new Vector3(finalScale, finalScale, finalScale);
                    if (triggerEffect) {
                        if(this.lerper != null) {
                            // Fades the overlay from the rarity color to the same color at zero
                            // alpha over a third of a second.
                            this.lerper.LerpTo(overLayColor, new Color(overLayColor.r, overLayColor.g, overLayColor.b, 0), 0.333f);
                        }
                        if(this.matLerper != null) {
                            this.matLerper.LerpTo(1, 0, 0.4f);
                        }
                        if (shine.GetComponent<MaterialLerper>() != null) {
                            this.shine.GetComponent<MaterialLerper>().LerpTo(0, 2, shineTime);
                        }
                    }

                    // The callback is cleared before it runs, so a callback that starts a new
                    // AnimateTo keeps its own callback, and each is invoked at most once per
                    // flight.
                    var callback = currentCallback;
                    currentCallback = null;
                    callback?.Invoke();
                } else {
                    ((RectTransform)transform).anchoredPosition = Vector2.Lerp(startPos, targetPos, curve.Evaluate(currentDuration / maxDuration));
                    transform.localScale = Vector2.Lerp(new Vector3(1.5f, 1.5f, 1.5f), Vector3.one, curve.Evaluate(currentDuration / maxDuration));
                }
            }
        }
        // The bar grows at 65 units per second until it reaches progressEnd; the component
        // disables itself only once both the bar and the fly-in are finished. A tile without a
        // bar has only the fly-in.
        if (this.progressbar != null && this.progressStart < this.progressEnd) {
            this.progressStart += Time.deltaTime * 65f;
            this.progressbar.SetWidth(this.progressStart);
        } else if (currentDuration > maxDuration) {
            this.enabled = false;
        }
    }

    public void Show(ItemTemplate item, int stack) {
        this.itemIcon.sprite = item.image;
        this.glow.enabled = item.dropRate == ItemTemplate.ItemDropRate.Legendary;
        this.amount.text = "<b>+" + stack.ToString() + "</b>";
        this.xpText.gameObject.SetActive(false);
        this.sparks.gameObject.SetActive(item.dropRate == ItemTemplate.ItemDropRate.Legendary);
        this.sparksRare.gameObject.SetActive(item.dropRate == ItemTemplate.ItemDropRate.Rare);


        // Rarities ordered above Common shine longer: 0.43 s becomes 0.58 s.
        if(item.dropRate > ItemTemplate.ItemDropRate.Common) {
            shineTime += 0.15f;
        }

        if (this.itemBackground != null && this.backgroundRarity.Count > (int)item.dropRate && this.backgroundRarity[(int)item.dropRate] != null) {
            this.itemBackground.sprite = backgroundRarity[(int)item.dropRate];
        }

        if (this.flash != null && this.flashRarity.Count > (int)item.dropRate && this.flashRarity[(int)item.dropRate] != null) {
            // The flash image's material takes the rarity texture with a white tint, and its
            // sprite is swapped to match.
            this.flash.GetComponent<Image>().material.SetTexture("_MainTex", this.flashRarity[(int)item.dropRate].texture);
            this.flash.GetComponent<Image>().material.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
            this.flash.GetComponent<Image>().sprite = flashRarity[(int)item.dropRate];
        }

        if (this.iconColorRarity != null && this.iconColorRarity.Count > (int)item.dropRate) {
            overLayColor = this.iconColorRarity[(int)item.dropRate];
        }

        // overLayColor also drives the fade at the end of AnimateTo. If no color exists for this
        // rarity, it keeps whatever value it held before.
        this.shine.material.SetColor("_Color", overLayColor);
    }

    public void Show(int stack, bool isGold = true) {
        this.itemIcon.sprite = isGold ? gold : xp;
        this.glow.enabled = false;
        this.amount.text = "<b>+ " + stack.ToString() + "</b>";
        this.xpText.gameObject.SetActive(!isGold);

        // Gold tiles use a yellow tint and XP tiles a green one, applied to the flash, the shine
        // and the end-of-flight fade.
        if (this.flash != null && this.flashRarity.Count > 0 && this.iconColorRarity.Count > 0 && this.shine != null) {
            Color color = new Color(.1f, 1, 0.1f, 1);
            if (isGold) {
                color = new Color(1f, 0.8f, 0f, 1);
            }
            this.flash.GetComponent<Image>().material.SetTexture("_MainTex", this.flashRarity[0].texture);
            this.flash.GetComponent<Image>().material.SetColor("_Color", color);
            this.flash.GetComponent<Image>().sprite = flashRarity[0];
            this.overLayColor = color;
            this.shine.material.SetColor("_Color", color);
        }
    }

    public void Show(Hero hero) {
        this.itemIcon.sprite = hero.icon;
        this.glow.sprite = heroGlow;
        this.glow.enabled = false;
        this.amount.text = "<b>" + Localizer.GetString(hero.name, TextType.SwipeFighters).ToString() + "</b>";
        this.xpText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scale jumps to 1.5 at once to match the first lerp frame. Re-enabling is needed because
    /// Update may have disabled the component after an earlier flight.
    /// </summary>
    public void AnimateTo(Vector2 targetPos, float duration, Action callback = null, float delay = 0, bool showEffect = true) {
        this.triggerEffect = showEffect;
        this.delayTime = delay;
        this.startPos = ((RectTransform)transform).anchoredPosition;
        this.targetPos = targetPos;
        this.maxDuration = duration;
        this.currentDuration = 0;
        gameObject.SetActive(true);
        transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        this.currentCallback = callback;
        this.enabled = true;
    }

    /// <summary>
    /// Fractions are scaled to 244 units: old 0.25 and new 0.75 draw the bar at 61 and grow it to
    /// 183, about 1.9 seconds at 65 units per second.
    /// </summary>
    public void AnimateItemProgress(float oldAmount, float newAmount, bool isFull, bool isItem = true) {
        if (isItem && this.progressbar != null) {
            newAmount *= 244f;
            this.progressEnd = newAmount;
            this.progressbar.gameObject.SetActive(true);
            this.progressbar.SetWidth(oldAmount * 244f);
        }

        // The start width is set only when the green sprite and upgrade arrow are both assigned. A
        // full bar turns green and shows the arrow.
        if(this.progressbar != null && this.greenProgressbar != null && this.upgradeArrow != null) {
            if (isFull) {
                this.progressStart = oldAmount * 244f;
                this.progressbar.gameObject.GetComponent<Image>().sprite = this.greenProgressbar;
                this.upgradeArrow.SetActive(true);
            } else {
                this.progressStart = oldAmount * 244f;
            }
        }
    }
}
