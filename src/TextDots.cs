/*
 * Animates a Text as a loading ellipsis while enabled: it shows zero to five dots, adding one
 * every tenth of a second, then starts again from empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextDots : MonoBehaviour {

	Text text;
	float fps = 10;
	int dotCount = 5;

	void Awake () {
		text = GetComponent<Text>();
	}

	void OnEnable () {
		StartCoroutine (SetText (""));
	}

	void OnDisable() {
		StopAllCoroutines ();
	}

	IEnumerator SetText(string s) {
		while (true) {
			text.text = s;
			if (s.Length < dotCount) {
				s += '.';
			} else {
				s = "";
			}
			yield return new WaitForSeconds (1 / fps);
		}
	}
}
