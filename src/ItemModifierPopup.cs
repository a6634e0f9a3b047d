/*
 * Builds rich-text stat lines for an item popup. SetModifier composes the value line from coloured
 * parts and hides the comparison row. SetCompare then shows that row, but only for a nonzero
 * difference, so SetModifier must run first.
 */
using UnityEngine;
using TMPro;

public class ItemModifierPopup : MonoBehaviour {

    public TextMeshProUGUI header;
    public TextMeshProUGUI value;
    public TextMeshProUGUI modifier;
    public TextMeshProUGUI ComparedWithHeader;
    public TextMeshProUGUI ComparedWithValue;

    public ColorLerper modiferColor;
    public Color normalColor = Color.white;
    public Color plusValue = new Color(0.2f, 1f, 0.15f, 1f);
    public Color minusValue = new Color(1f, 0.2f, 0.15f, 1f);
    public Color SetBonusValue = new Color(1f, 0.945f, 0.15f, 1f);

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void SetModifier(int value, int upgradeValue, float setBonus)
    {
        string normalHex = ColorUtility.ToHtmlStringRGBA(normalColor);
        string setBonusHex = ColorUtility.ToHtmlStringRGBA(SetBonusValue);

        string hex = upgradeValue > 0 ? ColorUtility.ToHtmlStringRGBA(plusValue) : ColorUtility.ToHtmlStringRGBA(minusValue);
        // The sign comes after the number: an upgradeValue of 3 gives "3+" in the plus colour, and
        // 0 leaves an empty coloured span.
        string upgradePart = "<color=#" + hex + ">" + (upgradeValue != 0 ? (Mathf.Abs(upgradeValue)) + (upgradeValue > 0 ? "+" : "-") + "</color>" : "</color>");
        // The set bonus is shown to one decimal place in parentheses, so 2.5 gives "(2.5)". It is
        // left out when it is exactly zero.
        string setPart = setBonus != 0f ? "<color=#" + setBonusHex + ">(" + setBonus.ToString("0.0") + ")</color>" : string.Empty;
        string finalValue = upgradePart + setPart + "<color=#" + normalHex + ">" + value + "</color>";

        this.value.text = "<b>" + finalValue + "</b>";

        ComparedWithHeader.gameObject.SetActive(false);
        ComparedWithValue.gameObject.SetActive(false);
    }

    public void SetCompare(int modifier)
    {
        // A zero leaves the comparison row as it was, which is hidden if SetModifier ran before. A
        // value of -4 shows "-4" in the minus colour.
        if(modifier != 0)
        {
            string modifierHex =  modifier > 0 ? ColorUtility.ToHtmlStringRGBA(plusValue) : ColorUtility.ToHtmlStringRGBA(minusValue);
            ComparedWithHeader.gameObject.SetActive(true);
            ComparedWithValue.gameObject.SetActive(true);

            ComparedWithValue.text = "<b><color=#"+modifierHex+">"+(modifier > 0 ? "+" : "-")+Mathf.Abs(modifier) +"</color></b>";
        }
    }


}
