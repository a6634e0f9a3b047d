using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A ScrollRect whose drag in progress can be cancelled: while cancelCurrentDrag is set, drag events are ignored.
/// </summary>
public class ScrollRectCancelInput : ScrollRect
{
    public bool cancelCurrentDrag = false;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (!cancelCurrentDrag)
        {
            base.OnBeginDrag(eventData);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!cancelCurrentDrag)
        {
            base.OnDrag(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!cancelCurrentDrag)
        {
            base.OnEndDrag(eventData);
        }
    }
}
