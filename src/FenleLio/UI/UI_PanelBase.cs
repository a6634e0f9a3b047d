using System;
using System.Collections;
using FenleLio.Audio;
using UnityEngine;

namespace FenleLio.UI {
	/// <summary>
	/// Base of every panel. A hidden panel waits under CanvasController's inactive parent; showing
	/// moves it to its layer parent. Show and hide each take animationTime (no art to animate) and
	/// report to their callback exactly once, because CanvasController keeps its input blocker up
	/// until every pending show and hide has reported.
	/// </summary>
	public class UI_PanelBase : MonoBehaviour {
		/// <summary>
		/// Data handed to SetupPanel before a show; each panel nests its own PanelSetup.
		/// </summary>
		public class PanelSetupBase {
		}

		// panelData.panelName must equal the prefab (and so the GameObject) name: CanvasController finds panels by it.
		public Panels.PanelData panelData;
		public string hideSoundName = string.Empty;
		public float animationTime = 0.2f;
		public Action panelClosed;

		RectTransform layerParent;
		RectTransform inactiveParent;

		public PanelType panelType {
			get { return panelData.panelType; }
		}

		public void Initialize(RectTransform layerParent, RectTransform inactiveParent) {
			this.layerParent = layerParent;
			this.inactiveParent = inactiveParent;
			transform.SetParent(inactiveParent, false);
		}

		public void ShowPanel(Action onDone, bool forceOn) {
			transform.SetParent(layerParent, false);
			gameObject.SetActive(true);
			OnShowStarted();
			Run(forceOn, OnShowComplete, onDone);
		}

		public void HidePanel(Action onDone, bool forceOff) {
			OnHideStarted();
			if(!string.IsNullOrEmpty(hideSoundName)) {
				SoundManager.PlaySingleFire(hideSoundName);
			}
			Run(forceOff, delegate () {
				OnHideComplete();
				transform.SetParent(inactiveParent, false);
				if(panelClosed != null) {
					panelClosed();
				}
			}, onDone);
		}

		/// <summary>
		/// Closes through CanvasController so its panel lists, stacks and fades stay in step.
		/// </summary>
		public void ClosePanel(Action onClosed = null) {
			CanvasController.ClosePanel(panelData, onClosed);
		}

		// The wait runs on CanvasController rather than on the panel, so a panel's own
		// StopAllCoroutines cannot swallow a callback.
		void Run(bool instant, Action complete, Action onDone) {
			if(instant) {
				Finish(complete, onDone);
			} else {
				CanvasController.Instance.StartCoroutine(RunAfter(animationTime, complete, onDone));
			}
		}

		IEnumerator RunAfter(float seconds, Action complete, Action onDone) {
			for(float t = 0f; t < seconds; t += Time.unscaledDeltaTime) {
				yield return null;
			}
			Finish(complete, onDone);
		}

		// A panel destroyed meanwhile (scene teardown) still reports, then leaves the panel lists.
		void Finish(Action complete, Action onDone) {
			if(this != null) {
				complete();
			}
			if(onDone != null) {
				onDone();
			}
			if(this == null) {
				CanvasController.Instance.RemovePanel(this);
			}
		}

		public virtual void SetupPanel(PanelSetupBase panelSetup) {
		}

		public virtual void OnShowStarted() {
		}

		public virtual void OnShowComplete() {
		}

		public virtual void OnHideStarted() {
		}

		public virtual void OnHideComplete() {
		}
	}
}
