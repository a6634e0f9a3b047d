using UnityEngine;

/// <summary>
/// Remembers the object's start position so a shake can put it back.
/// </summary>
public class OriginalPositionStore : MonoBehaviour
{
    private Vector3 originalPosition;

    void Awake()
    {
        originalPosition = transform.localPosition;
    }

    public void ResetPosition()
    {
        transform.localPosition = originalPosition;
    }
}
