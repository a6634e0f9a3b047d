/*
 * Sizes a bar by value over max and labels it, coloring every image as full or not full.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBar : MonoBehaviour
{
    public Color full, notFull;
    public TextMeshProUGUI label;
    public Vector2 rectSizes;
    public RectTransform rectToUse;
    public List<Image> images;
    
    public void Reset() {
        this.label = this.GetComponentInChildren<TextMeshProUGUI>();
        this.images.AddRange(this.GetComponentsInChildren<Image>());
        this.rectToUse = this.transform as RectTransform;
    }

    public void SetValue(int value, int maxVal, bool isMaxUpgraded = false) {
        for (int i = 0; i < images.Count; i++) {
            // Images switch to the full color once value reaches maxVal.
            this.images[i].color = value < maxVal ? notFull : full;
        }

        // Width comes from rectSizes at the fraction value / maxVal clamped to 0..1: 3 of 4 passes
        // 0.75, and 5 of 4 passes 1.
        this.rectToUse.SetWidth(this.rectSizes.Lerp(Mathf.Clamp01((float)value / maxVal)));

        // At max upgrade the label shows only the value; otherwise it shows "value / max".
        if (isMaxUpgraded) {
            this.label.text = value.ToBoldString();
        } else {
            this.label.text = (value.ToString() + " / " + maxVal.ToString()).ToBoldString();
        }
    }
}
