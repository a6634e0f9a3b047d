/*
 * Animates either the anchored position or the size of a RectTransform between stored start and
 * end values, chosen by usedType. Move captures the current position and size along with both
 * goals, resets the timer and enables the component. Update eases the chosen property along the
 * curve each frame, applies the exact goal when time runs out and disables itself. Disabling it
 * early snaps the chosen property to its goal. SetPercentage sets the chosen property directly
 * between start and end without using the timer. Only one property is animated at a time; the
 * other one's captured values are ignored.
 */
using UnityEngine;

public class RectLerper : MonoBehaviour
{
    public enum LerpType
    {
        Position,
        Size
    }

    public Vector2 startPosition;
    public Vector2 startSize;

    public Vector2 endPosition;
    public Vector2 endSize;

    Vector2 currentPosition;
    Vector2 targetPosition;

    Vector2 currentSize;
    Vector2 targetSize;

    public RectTransform target;

    public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    float maxDuration;
    float currentDuration;

    /// <summary>
    /// Decides which property Update, OnDisable and SetPercentage write; the default is Size.
    /// </summary>
    public LerpType usedType = LerpType.Size;

    void OnDisable()
    {
        if (currentDuration >= maxDuration)
            return;
        // Marking the move as finished keeps a later Update from resuming it.
        currentDuration = maxDuration;
        if (usedType == LerpType.Position)
        {
            target.anchoredPosition = targetPosition;
        }
        else if (usedType == LerpType.Size)
        {
            target.SetSize(targetSize);
        }
    }
    // Use this for initialization
    void Start( )
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Time only advances while a move set up by Move is still running.
        if (currentDuration < maxDuration)
        {
            currentDuration += Time.deltaTime;

            if (currentDuration >= maxDuration)
            {
                if (usedType == LerpType.Position)
                {
                    target.anchoredPosition = targetPosition;
                }
                else if (usedType == LerpType.Size)
                {
                    target.SetSize(targetSize);
                }
                enabled = false;
            }
            else if (usedType == LerpType.Position)
            {
                // Starts from the value captured in Move; with the default linear curve, 0.25 s of
                // a 1 s move from (0,0) to (100,0) gives (25,0).
                target.anchoredPosition = Vector2.Lerp(currentPosition, targetPosition, curve.Evaluate(currentDuration / maxDuration));
            }
            else if (usedType == LerpType.Size)
            {
                target.SetSize(Vector2.Lerp(currentSize, targetSize, curve.Evaluate(currentDuration / maxDuration)));
            }
        }
    }

    void Reset()
    {
        target = transform as RectTransform;
        // startSize is not captured here and keeps its previous value.
        startPosition = target.anchoredPosition;
    }

    public void Move(bool toStart, float duration)
    {
        currentPosition = target.anchoredPosition;
        // Both values are captured whatever usedType is, so switching usedType before Update still
        // has a valid starting point.
        currentSize = target.GetSize();
        if (toStart)
        {
            targetPosition = startPosition;
            targetSize = startSize;
        }
        else
        {
            targetPosition = endPosition;
            targetSize = endSize;
        }
        // With a duration of zero or less, the next Update applies the target.
        maxDuration = Mathf.Max(duration, float.Epsilon);
        currentDuration = 0;
        enabled = true;
    }

    public void SetPercentage(float percentage)
    {
        if (usedType == LerpType.Position)
        {
            target.anchoredPosition = Vector2.Lerp(startPosition, endPosition, curve.Evaluate(percentage));
        }
        else if (usedType == LerpType.Size)
        {
            target.SetSize(Vector2.Lerp(startSize, endSize, curve.Evaluate(percentage)));
        }
    }
}
