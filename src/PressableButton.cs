/*
 * Turns pointer events into three UnityEvents: onDown fires once on press, onPressed fires every
 * frame while held, and onReleased fires once when the pointer lifts or leaves. The isDown flag
 * links the handlers to Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class PressableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	bool isDown;
	public UnityEvent onDown = new UnityEvent();
	public UnityEvent onPressed= new UnityEvent();
	public UnityEvent onReleased= new UnityEvent();

	#region IPointerEnterHandler
	
	public void OnPointerEnter(PointerEventData eventData)
	{
		
	}

	#endregion

	#region IPointerDownHandler
	
	public void OnPointerDown(PointerEventData eventData)
	{
		onDown.Invoke();
		isDown = true;
	}
	
	#endregion

	#region IPointerUpHandler
	
	public void OnPointerUp(PointerEventData eventData)
	{
		// onReleased fires only if a press began on this button.
		if(isDown) {
			onReleased.Invoke();
		}
		
		isDown = false;
	}

	#endregion

	#region IPointerExitHandler
	
	public void OnPointerExit(PointerEventData eventData)
	{
		// Leaving counts as a release and clears isDown, so a later pointer-up does not fire
		// onReleased a second time.
		if(isDown) {
			onReleased.Invoke();
		}
		isDown = false;
	}

	#endregion

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if(isDown) {
			onPressed.Invoke();
		}
	}
}
