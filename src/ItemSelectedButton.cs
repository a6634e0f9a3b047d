using UnityEngine;
using TMPro;

/// <summary>
/// The info/upgrade button that follows the selected item in the hero screen's item list.
/// </summary>
public class ItemSelectedButton : MonoBehaviour
{
    public Follower follower;
    public TextMeshProUGUI secondLable;

    public float GetHeight()
    {
        return ((RectTransform)transform).rect.height;
    }
}
