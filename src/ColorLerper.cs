using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the colour of the Graphic on the same object, through a gradient when one is given.
/// </summary>
public class ColorLerper : MonoBehaviour
{
    private Gradient gradient;
    private bool forward;
    private Color from;
    private Color to;
    private float maxDuration;
    private float currentDuration;

    void Awake()
    {
        // Idle until LerpTo is called.
        enabled = false;
    }

    void Update()
    {
        // The component disables itself when done; LerpTo enables it again.
        currentDuration += Time.deltaTime;
        SetColor(maxDuration <= 0f ? 1f : Mathf.Clamp01(currentDuration / maxDuration));
        if (currentDuration >= maxDuration)
        {
            enabled = false;
        }
    }

    void SetColor(float t)
    {
        GetComponent<Graphic>().color = gradient != null ? gradient.Evaluate(forward ? t : 1f - t) : Color.Lerp(from, to, t);
    }

    public void LerpTo(Color to, float duration)
    {
        LerpTo(GetComponent<Graphic>().color, to, duration);
    }

    public void LerpTo(Color from, Color to, float duration)
    {
        gradient = null;
        this.from = from;
        this.to = to;
        Begin(duration);
    }

    /// <summary>
    /// Fades from the gradient's start colour to its end colour, or back when forward is false.
    /// </summary>
    public void LerpTo(Gradient gradient, float duration, bool forward)
    {
        this.gradient = gradient;
        this.forward = forward;
        Begin(duration);
    }

    // A duration of 0 sets the end colour at once.
    void Begin(float duration)
    {
        maxDuration = duration;
        currentDuration = 0f;
        SetColor(duration <= 0f ? 1f : 0f);
        enabled = duration > 0f;
    }
}
