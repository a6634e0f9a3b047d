using System;
using System.Collections;
using UnityEngine;

namespace FenleLio.UI {
	/// <summary>
	/// A full-screen cover: Show fades it in, then calls back; Hide fades it out, then calls back and
	/// switches it off. A new Show or Hide cuts short the one running, whose callback then fires at once.
	/// </summary>
	public class UI_Fade : MonoBehaviour {
		public CanvasGroup canvasGroup;
		public float fadeTime = 0.25f;

		Coroutine running;
		Action pending;

		public void Initialize() {
			ForceOff();
		}

		public void Show(Action onDone) {
			gameObject.SetActive(true);
			FadeTo(1f, onDone);
		}

		public void Hide(Action onDone) {
			if(!gameObject.activeInHierarchy) {
				ForceOff();
				if(onDone != null) onDone();
				return;
			}
			FadeTo(0f, onDone);
		}

		public void ForceOn() {
			Stop();
			gameObject.SetActive(true);
			canvasGroup.alpha = 1f;
		}

		public void ForceOff() {
			Stop();
			canvasGroup.alpha = 0f;
			gameObject.SetActive(false);
		}

		void FadeTo(float target, Action onDone) {
			Stop();
			pending = onDone;
			running = StartCoroutine(Fade(target));
		}

		IEnumerator Fade(float target) {
			float start = canvasGroup.alpha;
			for(float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime) {
				canvasGroup.alpha = Mathf.Lerp(start, target, t / fadeTime);
				yield return null;
			}
			canvasGroup.alpha = target;
			running = null;
			if(target <= 0f) {
				gameObject.SetActive(false);
			}
			Done();
		}

		void Stop() {
			if(running != null) {
				StopCoroutine(running);
				running = null;
			}
			Done();
		}

		void Done() {
			Action a = pending;
			pending = null;
			if(a != null) a();
		}
	}
}
