/*
 * Lets a UI element be dragged by mouse or touch, even inside a ScrollRect, and tells a scroll
 * gesture apart from a drag. The three static lists are parallel: entry i pairs the handler that
 * moves, the pointer id driving it and the handler it started from. OnPointerDown adds an entry,
 * Update follows the pointer and calls Detach once the press counts as a drag, and Detach
 * re-registers the entry with this object or a copy. Remove and OnEndDrag(DropTarget) clear the
 * entry, dropping onto a DropTarget or moving back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IPointerDownHandler
{



	public static List<int> draggedFingers=new List<int>();
	public static List<DragHandler> dragged=new List<DragHandler>();
	public static List<DragHandler> draggedFrom = new List<DragHandler>();

	/// <summary>
	/// When true, Detach leaves this object in place and drags a copy of it instead.
	/// </summary>
	public bool dragDuplicate = false;

	Transform originalParent;
	Vector3 initialScale;

	Vector3 startPos;
	Vector2 startTouchPos;

	/// <summary>
	/// Given in inches and turned into pixels in Start, so 0.1 on a 160 dpi screen allows 16 pixels
	/// of movement before a press counts as a scroll.
	/// </summary>
	public float dragLimit = 0.1f;
	private float dragduration;
	private static readonly float detachLimit = 0.1f;
	private bool canBeDetached = true;

	ScrollRect scroller;

	bool isDetached=false;
	List<Image> childImages = new List<Image>();
	List<bool> childImagesRaycastTarget = new List<bool>();

	void Start(){
		dragLimit *= Screen.dpi;
		originalParent = transform.parent;
		initialScale = transform.localScale;
		startPos = transform.localPosition;
		UpdateChildImages ();
	}
	/// <summary>
	/// The flags are kept in the same order as the images, so each raycastTarget can be restored by
	/// index.
	/// </summary>
	private void UpdateChildImages () {
		childImages.Clear ();
		var image = GetComponent<Image>();
		if(image!=null)childImages.Add (image);
		childImages.AddRangeAbsent( GetComponentsInChildren<Image> (true));
		for (int i = 0; i < childImages.Count; i++) {
			childImagesRaycastTarget.Add (childImages [i].raycastTarget);
		}
	}
	void Update(){
		dragduration += Time.deltaTime;

		// Only entries whose moving handler is this one are handled; pointer id -1 stands for the
		// left mouse button.
		for (int i = 0; i < draggedFingers.Count; i++) {
			if (dragged [i] != this)
				continue;

			bool found = false;
			Vector2 pos = Vector2.zero;

			for (int t = 0; t < Input.touches.Length; t++) {
				if (draggedFingers [i] == Input.touches [t].fingerId) {
					pos = Input.touches [t].position;
					found = true;
					break;
				}      
			}

			if (draggedFingers[i]==-1 && Input.GetMouseButton (0)) {
				pos = Input.mousePosition.GetVector2Z ();
				found = true;
			}
			
			// A pointer that is no longer down releases the drag as if it had ended without a drop
			// target.
			if (!found) {
				Remove (null);
				continue;
			}

			if (isDetached) {
				UpdatePosition (draggedFingers[i]);
			} else {
				// With no ScrollRect the element detaches at once. Inside one, moving beyond
				// dragLimit within detachLimit seconds marks a scroll, and setting dragduration to
				// 1 closes that window; holding still until it closes detaches the element.
				if (dragduration < detachLimit) {
					if (scroller == null) {
						Detach ();
					} else {
						var sqrDistance = (startTouchPos - pos).sqrMagnitude;
						if (sqrDistance > dragLimit * dragLimit) {
							canBeDetached = false;
							dragduration = 1;
						}
					}
				} else if (canBeDetached) {
					Detach ();
				}
			}
		}
	}
	void UpdatePosition (int fingerID) {
		Transform resizeTransform = transform;
		Vector2 vector = Vector2.zero;
		if (fingerID == -1) {
			vector = Input.mousePosition.GetVector2Z ();
		} else {
			for (int i = 0; i < Input.touches.Length; i++) {
				if (Input.touches [i].fingerId == fingerID) {

					vector = Input.touches [i].position;
				}
			}
		}
		Canvas canvas = (GetComponentInParent<Canvas> ());
		// The screen point is mapped into the parent's local space, using the canvas camera when
		// there is one, so the element sits under the pointer.
		RectTransformUtility.ScreenPointToLocalPointInRectangle ((RectTransform)resizeTransform.parent, vector, canvas == null ? null : canvas.worldCamera, out vector);
		resizeTransform.localPosition = vector.GetVector3Z ();
		resizeTransform.localScale = Vector3.one;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		scroller = GetComponentInParent<ScrollRect> ();

		// A handler that is already being dragged, or is already the source of a drag, ignores
		// further presses such as a second finger.
		for (int i = 0; i < dragged.Count; i++) {
			if (dragged [i] == this) {
				return;
			}
		}
		for (int i = 0; i < draggedFrom.Count; i++) {
			if (draggedFrom [i] == this) {
				return;
			}
		}

		dragged.Add (this);
		draggedFingers.Add (eventData.pointerId);
		draggedFrom.Add (this);
		startPos = transform.localPosition;
		startTouchPos = eventData.position;
		dragduration = 0;
		canBeDetached = true;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		scroller = GetComponentInParent<ScrollRect> ();
		// Drag events go to this handler and not to the parent ScrollRect, so they are forwarded
		// to keep scrolling working.
		if (scroller != null) scroller.OnBeginDrag (eventData);
	}

	void Detach(){

		dragduration = 0;
		bool foundToDetach=false;
		int fingerToDetach = -1;
		int idToDetach = -1;


		// The entry may be found through either list, and the last match gives the index and
		// pointer id. It is removed and then re-added at the end, so draggedFrom holds this
		// handler afterwards.
		for (int i = 0; i < dragged.Count; i++) {
			if (dragged [i] == this) {
				fingerToDetach = draggedFingers [i];
				foundToDetach = true;
				idToDetach = i;
			}
		}

		for (int i = 0; i < draggedFrom.Count; i++) {
			if (draggedFrom [i] == this) {
				fingerToDetach = draggedFingers [i];
				foundToDetach = true;
				idToDetach = i;
			}
		}


		if (!foundToDetach && idToDetach==-1) {
			return;
		}

		isDetached = true;

		dragged.RemoveAt (idToDetach);
		draggedFingers.RemoveAt (idToDetach);
		draggedFrom.RemoveAt (idToDetach);

		if (dragDuplicate) {
			GameObject dragAndDrop = Instantiate(gameObject);



			DragParent dragParent = gameObject.GetComponentInParent<DragParent>();
			dragAndDrop.transform.parent = dragParent == null ? transform.parent : dragParent.transform;



			DragHandler dropScript = dragAndDrop.GetComponent<DragHandler> ();
			dropScript.dragDuplicate = false;
			dropScript.startPos = startPos;
			dropScript.startTouchPos = startTouchPos;
			dropScript.isDetached = true;
			dropScript.scroller = scroller;
			dropScript.UpdateChildImages ();
			// The copy ignores raycasts while it is carried, so pointer raycasts reach the objects
			// beneath it.
			for (int i = 0; i < dropScript.childImages.Count; i++) {
				dropScript.childImages [i].raycastTarget = false;
			}

			RectTransform rtransform = (dragAndDrop.transform) as RectTransform;
			if (rtransform != null) {
				rtransform.SetHeight ((transform as RectTransform).GetHeight ());
				rtransform.SetWidth ((transform as RectTransform).GetWidth ());
			}
			dragged.Add (dropScript);
		} else {
			dragged.Add (this);
		}
		draggedFingers.Add (fingerToDetach);
		draggedFrom.Add (this);

	}
	public void OnDrag (PointerEventData eventData)
	{
		// An id of -1 or a different pointer means this handler is not the one moving under this
		// pointer. The event then goes to detached entries for that pointer that are still in
		// their window or marked as scrolls, or to the scroller when nothing is dragged.
		var id = dragged.GetId (this);
		if (id == -1 || draggedFingers [id] != eventData.pointerId) {
			for (int i = 0; i < draggedFingers.Count; i++) {
				if (draggedFingers [i] == eventData.pointerId && dragged [i].isDetached) {
					if (dragged [i].dragduration < detachLimit || !dragged [i].canBeDetached ) {
						dragged [i].OnDrag (eventData);
					}
				}
			}
			if (draggedFingers.Count == 0) {
				if(dragduration < detachLimit || !canBeDetached) {
					if (scroller != null) {
						scroller.OnDrag (eventData);
					}
				}
			}
			return;
		}

		if (isDetached) {
			Vector2 vector;
			RectTransformUtility.ScreenPointToLocalPointInRectangle ((RectTransform)transform.parent, eventData.position, eventData.pressEventCamera, out vector);
			transform.localPosition = vector.GetVector3Z ();
		} else {
			if (scroller != null) {
				if (dragduration < detachLimit || !canBeDetached ) {
					scroller.OnDrag (eventData);
				}
			}
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		Remove (eventData);
	}



	/// <summary>
	/// A copy appears in dragged but not in draggedFrom, so for a copy this returns the source at
	/// the same index; otherwise it returns the handler itself.
	/// </summary>
	public DragHandler GetBase(){
		var idDragging = dragged.GetId (this);
		var idIn = draggedFrom.GetId (this);
		if (idDragging != -1) {
			var foundIdIn = draggedFrom.GetId (this);
			var foundIddragging = dragged.GetId (this);

			if (foundIdIn != foundIddragging && foundIdIn==-1) {
				return draggedFrom [foundIddragging];
			} else {
				return this;
			}
		} else {
			return this;
		}
	}
	public void Remove(PointerEventData eventData){
		isDetached = false;
		var idDragging = dragged.GetId (this);
		var idIn = draggedFrom.GetId (this);
		// First case, a copy being dragged: given an event, only its own pointer ends it. It then
		// ends its source's drag and destroys its own object.
		if (idDragging != -1 && idIn == -1) {
			if (eventData != null && draggedFingers [idDragging] != eventData.pointerId)
				return;

			var foundIdIn = draggedFrom.GetId (this);
			var foundIddragging = dragged.GetId (this);

			if (foundIdIn == -1 && foundIddragging == -1)
				return;
			
			if (foundIdIn != foundIddragging && foundIdIn == -1) {
				draggedFrom [foundIddragging].OnEndDrag (eventData);
				Destroy (gameObject);
			} else {
				DropTarget target = eventData == null ||  eventData.selectedObject == null ? null : eventData.selectedObject.GetComponent<DropTarget> ();
				if (target != null) {
					target.OnDrop (eventData, this);
				}
				else {
					MoveBack ();
				}


			}
		} else if (idIn != -1) {
			// Second case, the source of a drag: it drops onto a DropTarget on the event's
			// selected object or moves back, then destroys any copy made for the entry and removes
			// the entry.
			var foundIdIn = draggedFrom.GetId (this);
			var foundIddragging = dragged.GetId (this);

			if (foundIdIn == -1 && foundIddragging == -1)
				return;

			if (foundIdIn != foundIddragging && foundIdIn == -1) {
				draggedFrom [foundIddragging].OnEndDrag (eventData);
				Destroy (gameObject);
			} else {
				DropTarget target = eventData == null || eventData.selectedObject == null ? null : eventData.selectedObject.GetComponent<DropTarget> ();
				if (target != null)
					target.OnDrop (eventData,this);
				else
					MoveBack ();
			}

			if (dragged [idIn] != draggedFrom [idIn]) {
				Destroy (dragged [idIn].gameObject);
			}
			draggedFrom.RemoveAt (foundIdIn);
			dragged.RemoveAt (foundIdIn);
			draggedFingers.RemoveAt (foundIdIn);
		}
		canBeDetached = true;
	}

	public void OnEndDrag (DropTarget target)
	{

		// The raycast flags recorded by UpdateChildImages are restored before the entry is
		// cleared.
		for (int i = 0; i < childImages.Count; i++) {
			childImages [i].raycastTarget = childImagesRaycastTarget [i];
		}


		var foundIdIn = draggedFrom.GetId (this);
		var foundIddragging = dragged.GetId (this);

		// For a copy, the source finishes the drop and only this component is destroyed; otherwise
		// the entry is removed.
		if (foundIdIn != foundIddragging && foundIdIn == -1) {
			draggedFrom [foundIddragging].OnEndDrag (target);
			Destroy (this);
		} else {
			dragged.RemoveAt (foundIdIn);
			draggedFrom.RemoveAt (foundIdIn);
			draggedFingers.RemoveAt (foundIdIn);
		}
	}
	public void OnDrop(PointerEventData eventData)
	{
		// An object dropped on this element is forwarded to the nearest DropTarget among its
		// parents, which receives this handler.
		var drop = GetComponentInParent<DropTarget>();

		if (drop != null) {
			drop.OnDrop (eventData, this);
		}
	}

	public void SetDrop(GameObject droppedOn, bool isDropped){

	}

	public void UnAttach(){
		MoveBack ();
	}
	public void MoveBack ()
	{
		transform.SetParent(originalParent);
		transform.localScale = initialScale;
		transform.localPosition = startPos;
		transform.localRotation = Quaternion.identity;
	}

	public bool IsDetached() {
		return isDetached;
	}

}
