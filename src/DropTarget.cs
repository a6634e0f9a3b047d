/*
 * Receives dragged objects on a UI target, records what was dropped and raises either a plain drop
 * callback or a swap callback. OnDrop from the event system finds the DragHandler whose finger id
 * matches the pointer, then passes it to AddDragged. AddDragged ignores objects that are not
 * detached and multi-touch drops unless overridden, then stores the new occupant in droppedObject.
 * Relase destroys an entry's button and rescales its remaining siblings by how many are left, and
 * Update hides the hover graphic whenever more than one finger is down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.Events;

public class DropTarget : MonoBehaviour, IDropHandler
{
    public bool dropEventSubscribed = false;
    private bool hasInited;
    public GameObject HoverGraphic;
    public GameObject droppedObject;
    public DropCallback onDrop;
    public DropSwapCallback onDropSwap;
    /// <summary>
    /// Scale step applied once for more than three entries and twice for more than six.
    /// </summary>
    readonly float scaleFactor = 0.8f;

    public void OnDrop(PointerEventData eventData)
    {
        for (int i = 0; i < DragHandler.draggedFingers.Count; i++)
        {
            // draggedFingers and dragged are read as parallel lists, so the finger found at index
            // i owns the handler at the same index; a pointer with no match is ignored.
            if (eventData.pointerId == DragHandler.draggedFingers[i])
            {
                OnDrop(eventData, DragHandler.dragged[i]);
                break;
            }
        }
    }

    [System.Serializable]
    public class DropCallback : UnityEvent<DropTarget, DragHandler> { }

    [System.Serializable]
    public class DropSwapCallback : UnityEvent<DropTarget, DragHandler, DragHandler> { }

    public void OnDrop(PointerEventData eventData, DragHandler dropped)
    {
        AddDragged(dropped);
    }

    public delegate void HoverEvent(bool hoveringOver);

    public void AddDragged(DragHandler dropped, bool overrideTouchCount = false)
    {
        if (dropped.IsDetached() == false)
            return;
        // A drop made while several fingers touch the screen is ignored unless overrideTouchCount
        // is set.
        if (Input.touchCount > 1 && !overrideTouchCount)
            return;

        // GetBase is read before Remove is called, so the callbacks get the value from before
        // removal.
        DragHandler previouslyDropped = dropped.GetBase();
        dropped.Remove(null);
        if (previouslyDropped != null)
        {
            // An empty target raises onDrop; an occupied one raises onDropSwap with the current
            // occupant's DragHandler as the third argument.
            if (droppedObject == null)
            {
                if (onDrop != null)
                    onDrop.Invoke(this, previouslyDropped);
            }
            else
            {
                if (onDropSwap != null)
                    onDropSwap.Invoke(this, previouslyDropped, droppedObject.GetComponent<DragHandler>());
            }
            // The occupant changes only when previouslyDropped was not null.
            droppedObject = dropped.gameObject;
        }
    }

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // The guard makes Init callable more than once, with only the first call setting the flag.
        if (hasInited)
            return;
        hasInited = true;
    }

    void Update()
    {
        if (Input.touchCount > 1 && HoverGraphic != null)
            HoverGraphic.SetActive(false);
    }

    public void Relase(GameObject toRelease)
    {
        System.Collections.Generic.List<GameObject> objs = new System.Collections.Generic.List<GameObject>();
        // The button is taken to be the grandparent of toRelease, and its siblings are the entries
        // that stay.
        GameObject btn = toRelease.transform.parent.parent.gameObject;
        foreach (Transform sibling in btn.transform.parent)
        {
            if (sibling.gameObject != btn)
                objs.Add(sibling.gameObject);
        }
        // Destroy takes effect at the end of the frame, so btn is left out of objs rather than
        // relying on it vanishing at once.
        Destroy(btn);
        foreach (GameObject obj in objs)
        {
            obj.transform.GetChild(0).localScale = Vector3.one;
        }
        // For example, seven remaining entries end at 0.8 × 0.8 = 0.64, four to six end at 0.8,
        // and three or fewer stay at 1.
        if (objs.Count > 3)
        {
            foreach (GameObject obj in objs)
            {
                Vector3 newScale = Vector3.one * scaleFactor;
                obj.transform.GetChild(0).localScale = newScale;
            }
            if (objs.Count > 6)
            {
                foreach (GameObject obj in objs)
                {
                    Vector3 newScale = Vector3.one * scaleFactor * scaleFactor;
                    obj.transform.GetChild(0).localScale = newScale;
                }
            }
        }
    }

    void OnHover(bool hoveringOver)
    {
        Debug.LogError("Is hovering?");
    }

    IEnumerator HoverOff()
    {
        yield return new WaitForSeconds(0.1f);
        HoverGraphic.SetActive(false);
    }

}
