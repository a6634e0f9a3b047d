/*
 * Each LateUpdate keeps this object at the sibling index offset, counted from the first or last
 * child of its parent.
 */
using UnityEngine;

public class SetChildPosition : MonoBehaviour {

	public enum From {
		Top, Bottom
	}
		public int offset;

		public From origin;

	// Use this for initialization
	void Start () {
		
	}
	
	void LateUpdate () {
		if (transform.parent == null)
			return;

		if(origin==From.Top){
			if (transform.parent.childCount<=offset) {
				transform.SetSiblingIndex(transform.parent.childCount-1);
			} else {
				transform.SetSiblingIndex(offset);
			}
		} else if(origin==From.Bottom) {
			// Offsets past either end clamp to the first or last slot.
			if(transform.parent.childCount-1-offset<0) {
				transform.SetSiblingIndex(0);
			} else {
				transform.SetSiblingIndex(transform.parent.childCount-1-offset);
			}
		}
	}
}
