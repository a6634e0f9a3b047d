using UnityEngine;

/// <summary>
/// Marker only; Detach parents copies under the nearest one in the hierarchy.
/// </summary>
public class DragParent : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
