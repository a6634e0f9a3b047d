using UnityEngine;
using TMPro;

/// <summary>
/// A fighter's health on the in-game HUD. The bar scales on X with health over the max health, like RageBar does
/// with rage, and the text shows the health left.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public RectTransform greenBarUI;
    public TextMeshProUGUI healthText;
    public float maxScale = 1.0f;

    private float _health = 100.0f;
    private float _maxHealth = 100.0f;

    public void SetMaxHealth(float aMax)
    {
        _maxHealth = aMax;
        SetHealth(_health);
    }

    public void SetHealth(float aValue)
    {
        _health = aValue;

        // Health below zero shows an empty bar and 0, and a max of 0 counts as a full bar.
        float value = _maxHealth > 0.0f ? Mathf.Clamp01(_health / _maxHealth) : 1.0f;
        if (greenBarUI != null)
        {
            greenBarUI.localScale = new Vector3(value * maxScale, 1, 1);
        }
        if (healthText != null)
        {
            healthText.text = Mathf.CeilToInt(Mathf.Max(_health, 0.0f)).ToString();
        }
    }
}
