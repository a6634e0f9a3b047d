/*
 * Accepts UI raycasts only inside a ring around the rect's pivot. The hit counts when the squared
 * local distance lies strictly between the squares of the inner and outer radii. With basedOnSize
 * the point first goes through Div with sizeDelta, so the radii are compared in those units.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class TorusRaycaster : MonoBehaviour, ICanvasRaycastFilter {
	public float radiusInner;
	public float radiusOuter;

	public bool basedOnSize = true;

	void Start () {
	
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		RectTransform rt = transform as RectTransform;

		Vector2 local;

		// The local point is measured from the pivot, so the ring is centered on the pivot.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out local);
		
		if(basedOnSize) {
			local = local.Div(rt.sizeDelta);
		}

		float sqrMagnitude = local.sqrMagnitude;
		
		if(sqrMagnitude > (radiusInner*radiusInner) && sqrMagnitude < (radiusOuter*radiusOuter)) {
			return true;
		}

		return false;
	}
}
