/*
 * Marks a UI element as a place that accepts drops and lets a designer lay out an ordered path of
 * screen points that is drawn as a gizmo while the object is selected. The points in positions are
 * read in pairs by OnDrawGizmosSelected, and ReverseDirection flips their order, which changes
 * which side each direction tick is drawn on. Drop handling here only logs an error and does not
 * raise onDrop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DropAccepter : MonoBehaviour, IDropHandler
{
    public UnityEvent onDrop;
    public System.Collections.Generic.List<Vector2> positions = new System.Collections.Generic.List<Vector2>();

    void Start()
    {
    }

    [ContextMenu("Reverse Direction")]
    public void ReverseDirection()
    {
        positions.Reverse();
    }

    /// <summary>
    /// The item is the first child GameObject, or null when there are no children.
    /// </summary>
    public GameObject item
    {
        get
        {
            if (transform.childCount > 0)
                return transform.GetChild(0).gameObject;
            return null;
        }
    }

    public void OnDrawGizmosSelected()
    {
        if (enabled)
        {
            RectTransform rectTransform = (RectTransform)transform;
            Gizmos.color = new Color(0.3f, 0.9f, 0.3f, 1);
            // Each step draws one segment between neighbouring points, so fewer than two points
            // draws nothing.
            for (int i = 0; i < positions.Count - 1; i++)
            {
                Vector3 vec1;
                Vector3 vec2;
                // A segment is drawn only when both screen points map onto the rectangle's plane,
                // here with no camera.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, positions[i], null, out vec1) && RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, positions[i + 1], null, out vec2))
                {
                    vec1 = vec1.GetVector2Z().Mul(rectTransform.sizeDelta.Mul(rectTransform.lossyScale.GetVector2Z())).GetVector3Z(0);
                    vec2 = vec2.GetVector2Z().Mul(rectTransform.sizeDelta.Mul(rectTransform.lossyScale.GetVector2Z())).GetVector3Z(0);
                    Gizmos.DrawLine(vec1 + transform.position, vec2 + transform.position);
                    Vector3 mid = Vector3.Lerp(vec1 + transform.position, vec2 + transform.position, 0.5f);
                    Vector2 dir = vec1 - vec2;
                    dir /= dir.magnitude;
                    // nextC is dir turned a quarter turn, so the tick is perpendicular to the
                    // segment; dir runs from the second point to the first, and reversing the list
                    // puts the tick on the other side.
                    Vector2 nextC = new Vector2();
                    nextC.x = -dir.y;
                    nextC.y = dir.x;
                    // Because dir is normalised, the tick is a fixed fifth of a unit long.
                    Gizmos.DrawLine(mid, mid - nextC.GetVector3Z(0) / 5);
                }
            }
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.LogError("Dropped something?");
    }

}
