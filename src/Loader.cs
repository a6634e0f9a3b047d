/*
 * Animates an Image's radial fill in a loop, restarted on each enable: the fill grows to 1 over
 * about a second, then shrinks back to 0 with the fill direction flipped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Loader : MonoBehaviour {

	Image image;

	void OnEnable() {
		if (image == null) {
			image = GetComponent<Image> ();
		}

		StopAllCoroutines ();
		StartCoroutine ( DoLoader() );
	}

	IEnumerator DoLoader() {
		image.fillClockwise = false;
		image.fillAmount = 0;
		float fill = 0;
		while (true) {
			fill += Time.deltaTime * (image.fillClockwise ? 1 : -1);

			if (!image.fillClockwise && fill < 0) {
				image.fillClockwise = true;
			} else if (fill > 1) {
				image.fillClockwise = false;
			}
			image.fillAmount = fill;
			yield return null;
		}
	}
}
