/*
 * Makes grid cells as wide as this RectTransform and cellHeight tall, reapplied on enable and on
 * Inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCellSize : MonoBehaviour {

	public float cellHeight = 400;

	void OnEnable () {
		RectTransform r = GetComponent<RectTransform>();
		GridLayoutGroup g = GetComponent<GridLayoutGroup>();
		g.cellSize = new Vector2(r.rect.width, cellHeight);
		Debug.Log("Cell size " + g.cellSize);
	}

	void OnValidate() {
		OnEnable();
	}
}
