/*
 * Shows a fighter's rage in up to three optional ways: as an x scale on a sprite, as an x scale on
 * a UI bar, and as a shader strength on a UI image. For the bar that belongs to Players[0], Update
 * turns the input special sign on when rage reaches 100 and off when it drops below 100.
 * specialSignOn remembers the last state sent so each crossing triggers one call. The threshold is
 * a fixed 100, independent of _maxRage.
 */
using UnityEngine;
using UnityEngine.UI;

public class RageBar : MonoBehaviour
{
    public SpriteRenderer GreenBar;
    public RectTransform greenBarUI;
    public Image uiImage;
    private float _rageValue = 100.0f;
    private float _maxRage = 100.0f;
    public float maxScale = 1.0f;

    public bool animateMaterial = false;

    private bool specialSignOn = false;

    // Use this for initialization
    void Start()
    {
        if (uiImage != null)
        {
            // A copy of the material is made so that changing _Strength affects only this image,
            // not others that share the original material.
            Material material = Instantiate(uiImage.material);
            material.SetFloat("_Strength", 1.0f);
            uiImage.material = material;
        }
        _rageValue = 0f;
        SetRage(_rageValue);
    }

    private void OnEnable()
    {
        specialSignOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Only the first player's own bar drives the special sign; other bars only draw.
        if (InGameManager.instance.Players[0].rageBarObj == this)
        {
            if (_rageValue >= 100f && !specialSignOn)
            {
                InputManager.instance.TurnOnSpecialSign();
                specialSignOn = true;
            }
            else if (_rageValue < 100f && specialSignOn)
            {
                InputManager.instance.TurnOffSpecialSign();
                specialSignOn = false;
            }
        }
    }

    public void SetRage(float aValue)
    {
        _rageValue = aValue;

        // Rage is shown as a fraction of _maxRage, for example 50 rage with a max of 200 gives 0.5.
        // Values under zero are clamped, values over the max are not.
        float value = _rageValue / _maxRage;
        if (value < 0.0f)
        {
            value = 0.0f;
        }

        if (GreenBar != null)
        {
            // The fraction is multiplied by maxScale. For example, a fraction of 0.5 with maxScale
            // 2 gives an x scale of 1.
            GreenBar.transform.localScale = new Vector3(value * maxScale, 1, 1);
        }

        if (greenBarUI != null)
        {
            greenBarUI.transform.localScale = new Vector3(value * maxScale, 1, 1);
        }

        if (uiImage != null)
        {
            Material material = uiImage.material;
            material.SetFloat("_Strength", value);
            uiImage.material = material;
        }
    }

    /// <summary>
    /// Does not redraw; the new maximum takes effect on the next SetRage call.
    /// </summary>
    public void SetMaxRage(float max)
    {
        _maxRage = max;
    }

    /// <summary>
    /// Clears the value without redrawing the bar. Only a LOCAL caller also turns off the special
    /// sign.
    /// </summary>
    public void Reset(NetworkType aCaller)
    {
        if (aCaller == NetworkType.LOCAL)
        {
            specialSignOn = false;
            InputManager.instance.TurnOffSpecialSign();
        }
        _rageValue = 0f;
    }
}
