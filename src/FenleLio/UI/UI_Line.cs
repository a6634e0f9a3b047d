/*
 * Positions, stretches and rotates this RectTransform so its height spans from start to end.
 */
using UnityEngine;

namespace FenleLio.UI {
	public class UI_Line : MonoBehaviour {

		RectTransform rectTransform;

		public void SetPosition( Vector2 start, Vector2 end ) {
			rectTransform = GetComponent<RectTransform>();

			rectTransform.localPosition = start;

			Vector2 diff = end - start;
			rectTransform.sizeDelta = new Vector2( rectTransform.sizeDelta.x, diff.magnitude );

			// For diff (1,0), Atan2 gives 0, rot is 90, and Z rotation -90 turns local up toward
			// +x.
			float rot = 90f - Mathf.Atan2( diff.y, diff.x ) * Mathf.Rad2Deg;
			rectTransform.rotation = Quaternion.Euler( 0, 0, -rot );
		}
	}
}
