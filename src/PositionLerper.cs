/*
 * Animates a RectTransform's anchored position between two stored points. Move records where the
 * target is now, picks startPosition or endPosition as the goal, resets the timer and enables the
 * component. Update then eases toward the goal along the curve each frame and disables itself on
 * arrival. Disabling it early snaps to the goal, and SetPercentage places the target directly on
 * the start-to-end path without using the timer.
 */
using UnityEngine;

public class PositionLerper : MonoBehaviour
{
    public Vector2 startPosition;
    public Vector2 endPosition;

    Vector2 currentPosition;
    Vector2 targetPosition;

    public RectTransform target;

    public AnimationCurve curve = new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));

    float maxDuration;
    float currentDuration;

    // Use this for initialization
    void Start()
    {
    }

    void OnDisable()
    {
        // Disabling mid-move finishes the move at once, so the target is never left between
        // points; a finished or never-started move returns here.
        if (currentDuration >= maxDuration)
            return;
        currentDuration = maxDuration;
        target.anchoredPosition = targetPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentDuration < maxDuration)
        {
            currentDuration += Time.deltaTime;

            if (currentDuration >= maxDuration)
            {
                target.anchoredPosition = targetPosition;
                enabled = false;
            }
            else
            {
                // Interpolates from the position captured in Move rather than startPosition, so a
                // move reversed halfway carries on from where the panel is; with duration 2 s and
                // 0.5 s elapsed the curve is read at 0.25.
                target.anchoredPosition = Vector2.Lerp(currentPosition, targetPosition, curve.Evaluate(currentDuration / maxDuration));
            }
        }
    }

    void Reset()
    {
        target = transform as RectTransform;
        // Only the start point is captured here; endPosition keeps its previous value.
        startPosition = target.anchoredPosition;
    }

    public void Move(bool toStart, float duration)
    {
        currentPosition = target.anchoredPosition;
        if (toStart)
        {
            targetPosition = startPosition;
        }
        else
        {
            targetPosition = endPosition;
        }
        // With a duration of zero or less, the next Update snaps the panel to the target.
        maxDuration = Mathf.Max(duration, float.Epsilon);
        currentDuration = 0;
        enabled = true;
    }

    public void SetPercentage(float percentage)
    {
        // The percentage goes straight into the curve, so values outside 0..1 follow the curve's
        // wrap mode.
        target.anchoredPosition = Vector2.Lerp(startPosition, endPosition, curve.Evaluate(percentage));
    }
}
