/*
 * Runs every scene change through one singleton that owns a fade, a loading-screen object, a
 * splash object and a progress slider. The static entry points reset the slider, queue optional
 * one-shot callbacks, and start a coroutine. LoadScene and LoadSceneNow pass through LoadingScene
 * before the target, while StartupScene loads the target directly. Whenever the target is not
 * GameScene, LoadingScene or PreloaderScene, it is saved as LastSceneOpen and may be swapped for a
 * pending OverrideScene, which is then reset to -1. The sceneLoaded hook informs the canvas and
 * sound managers of each load, and onEnteredScene listeners run after the final fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using FenleLio.Data;
using FenleLio.UI;
using FenleLio.Audio;
using FenleLio.Singletons;

namespace FenleLio.Loading {

	public class LoadingController : SingletonLoad<LoadingController> {
		public static SceneName CurrentScene {
			get {
				// The build index is cast straight to SceneName, so enum values must follow
				// build-settings order; a scene at build index 3 reads as the member whose value
				// is 3.
				return (SceneName)SceneManager.GetActiveScene().buildIndex;
			}
		}
		[SerializeField]
		private UI_Fade fade;
		[SerializeField]
		private GameObject loadingScene;
		[SerializeField]
		private GameObject splashScene;
		[SerializeField]
		private Slider loadSlider;
		/// <summary>
		/// Stored through PersistentData under a string key, with GameScene as the default.
		/// </summary>
		static PersistentData<int> lastScene = new PersistentData<int> ("LoadingController:LastSceneOpen", (int)SceneName.GameScene);
		/// <summary>
		/// -1 means no override, and any value of 0 or more redirects the next eligible load once.
		/// </summary>
		static PersistentData<int> overrideScene = new PersistentData<int>("LoadingController:OverrideSceneOpen", -1);
		public static SceneName LastSceneOpen {
			get {
				return (SceneName)lastScene.value;
			}
			set {
				lastScene.value = (int)value;
			}
		}

		/// <summary>
		/// Seconds of Time.time, counted from just before the loading scene is requested, that the
		/// loading screen stays up at minimum.
		/// </summary>
		public float minimumLoadDuration = 0.5f;

		public static int OverrideScene {
			get {
				return overrideScene.value;
			}
			set {
				overrideScene.value = value;
			}
		}

		public static void AddOnEnteredSceneCallback (Action<SceneName> action) {
			onEnteredScene += action;
		}
		public static void RemoveOnEnteredSceneCallback (Action<SceneName> action) {
			onEnteredScene -= action;
		}
		public static void AddOnLoadedSceneCallback(Action<SceneName> action) {
			onLoadedScene += action;
		}
		public static void RemoveOnLoadedSceneCallback(Action<SceneName> action) {
			onLoadedScene -= action;
		}

		/// <summary>
		/// These are static, so subscriptions persist independently of any instance; the Once
		/// wrappers remove themselves.
		/// </summary>
		static Action<SceneName> onEnteredScene;
		static Action<SceneName> onLoadedScene;
		void OnEnable () {
			// The handler is attached only while the component is enabled, so scene-load
			// notifications stop when it is disabled.
			SceneManager.sceneLoaded += DidLevelLoaded;
		}
		void OnDisable () {
			SceneManager.sceneLoaded -= DidLevelLoaded;
		}
		public static void LoadSceneNow (SceneName sceneName, Action<SceneName> onEnteredScene = null, bool forceEnableUI = false) {
			Instance.loadSlider.value = 0f;
			// A caller's callback fires on the next scene entry only.
			if (onEnteredScene != null) LoadingController.onEnteredScene += Once(onEnteredScene);
			
			// Both branches activate the loading object and start the same coroutine;
			// forceEnableUI only calls fade.ForceOn first.
			if (!forceEnableUI) {
				Instance.loadingScene.gameObject.SetActive(true);
				Instance.StartCoroutine(Instance.LoadSceneNow((int)sceneName));
			}
			else {
				Instance.fade.ForceOn();
				Instance.loadingScene.gameObject.SetActive(true);
				Instance.StartCoroutine(Instance.LoadSceneNow((int)sceneName));
			}
		}
		
		public static void LoadScene (SceneName sceneName, Action<SceneName> onEnteredScene = null, bool forceEnableUI = false) {
			Instance.loadSlider.value = 0f;
			if (onEnteredScene != null) LoadingController.onEnteredScene += Once(onEnteredScene);
			// The fade shows, the loading object is activated behind it, and the fade hides; only
			// then does the load coroutine start.
			if (!forceEnableUI) {
				Instance.fade.Show(() => {
					Instance.loadingScene.gameObject.SetActive(true);
					Instance.fade.Hide(() => {
						Instance.StartCoroutine(Instance.LoadScene((int)sceneName));
					});
				});
			}
			else {
				// With forceEnableUI the fade snaps on instead of animating, then hides to reveal
				// the loading screen.
				Instance.fade.ForceOn();
				Instance.loadingScene.gameObject.SetActive(true);
				Instance.fade.Hide(() => {
					Instance.StartCoroutine(Instance.LoadScene((int)sceneName));
				});
			}
		}

		// Wraps a caller's callback so that it leaves onEnteredScene on its first call.
		static Action<SceneName> Once (Action<SceneName> action) {
			// once starts as null so the lambda can refer to itself when unsubscribing.
			Action<SceneName> once = null;
			once = delegate (SceneName entered) {
				// The wrapper is removed before action runs, so it stays unsubscribed even if
				// action throws.
				onEnteredScene -= once;
				action(entered);
			};
			return once;
		}

		public static void StartupScene (SceneName sceneName) {
			Instance.StartCoroutine(Instance.StartupScene((int)sceneName));
		}

		void DidLevelLoaded (Scene scene, LoadSceneMode mode) {
			SceneName sceneName = (SceneName)scene.buildIndex;
			CanvasController.Instance.OnLoadedScene(sceneName);
			SoundManager.Instance.OnLoadedScene(sceneName);
			// The two transitional scenes are skipped, so onLoadedScene listeners and the asset
			// unload happen only when a destination scene arrives.
			if (sceneName != SceneName.LoadingScene && sceneName != SceneName.PreloaderScene) {
				if (onLoadedScene != null) onLoadedScene(sceneName);
				Resources.UnloadUnusedAssets();
			}
		}

		public override void Awake () {
			base.Awake();
			Initialize();
		}
		bool isInit = false;
		public void Initialize () {
			// This guard lets Awake and any later caller invoke Initialize repeatedly, while only
			// the first call deactivates the loading object.
			if (isInit) return;
			isInit = true;
			loadingScene.gameObject.SetActive(false);
		}
		public void Startup () {
			// Only an OverrideScene equal to 6 is used here; any other value, including -1, starts
			// GameScene.
			if (OverrideScene == 6) {
				StartupScene((SceneName)OverrideScene);
			} else {
				StartupScene(SceneName.GameScene);
			}
		}
		IEnumerator StartupScene (int sceneIdx) {
			Instance.loadSlider.value = 0f;
			Instance.loadSlider.gameObject.SetActive(true);
			Instance.splashScene.gameObject.SetActive(true);

			SceneName sceneName = (SceneName)sceneIdx;
			// From Startup's default GameScene path this block is skipped, so a pending override
			// is neither used nor cleared.
			if (sceneName != SceneName.GameScene &&
				sceneName != SceneName.LoadingScene &&
				sceneName != SceneName.PreloaderScene) {
				LastSceneOpen = sceneName;

				if (OverrideScene >= 0) {
					sceneName = (SceneName)OverrideScene;
					OverrideScene = -1;
				}
			}
			Instance.loadSlider.value = 0f;
			fade.ForceOff();
			AsyncOperation task = SceneManager.LoadSceneAsync((int)sceneName);
			// The slider tracks the operation's progress only while it is unfinished.
			while (!task.isDone) {
				Instance.loadSlider.value = task.progress;
				yield return null;
			}
			Instance.fade.Show(() => {
				Instance.loadingScene.gameObject.SetActive(false);
				Instance.splashScene.gameObject.SetActive(false);
				Instance.fade.Hide(() => {
					if (LoadingController.onEnteredScene != null) LoadingController.onEnteredScene(LoadingController.CurrentScene);
				});
			});
		}

		IEnumerator LoadSceneNow (int sceneIdx) {
			SceneName sceneName = (SceneName)sceneIdx;

			if (sceneName != SceneName.GameScene &&
				sceneName != SceneName.LoadingScene &&
				sceneName != SceneName.PreloaderScene) {
				LastSceneOpen = sceneName;

				if (OverrideScene >= 0) {
					sceneName = (SceneName)OverrideScene;
					OverrideScene = -1;
				}
			}
			// Load time counts toward the minimum, so a 0.2-second load with the default 0.5 waits
			// about 0.3 seconds more.
			float startTime = Time.time;

			SceneManager.LoadScene((int)SceneName.LoadingScene);

			SceneManager.LoadScene((int)sceneName);
			// The synchronous loads report no progress, so the slider jumps straight to full.
			Instance.loadSlider.value = 1f;
			
			while (Time.time - startTime < minimumLoadDuration) {
				yield return null;
			}
			Instance.loadingScene.gameObject.SetActive(false);
			Instance.splashScene.gameObject.SetActive(false);
			// Listeners receive CurrentScene as read at this moment, not the requested sceneName.
			if (LoadingController.onEnteredScene != null) LoadingController.onEnteredScene(LoadingController.CurrentScene);
		}

		IEnumerator LoadScene (int sceneIdx) {

			Instance.loadSlider.gameObject.SetActive(true);
			SceneName sceneName = (SceneName)sceneIdx;

			if (sceneName != SceneName.GameScene &&
				sceneName != SceneName.LoadingScene &&
				sceneName != SceneName.PreloaderScene) {
				LastSceneOpen = sceneName;

				if (OverrideScene >= 0) {
					sceneName = (SceneName)OverrideScene;
					OverrideScene = -1;
				}
			}

			float startTime = Time.time;

			// LoadingScene is loaded by itself first, so the previous scene is replaced before the
			// target load begins.
			AsyncOperation empty = SceneManager.LoadSceneAsync((int)SceneName.LoadingScene);
			while (!empty.isDone) {
				yield return null;
			}
			AsyncOperation task = SceneManager.LoadSceneAsync((int)sceneName);
			while (!task.isDone) {
				Instance.loadSlider.value = task.progress;
				yield return null;
			}
			// This is set explicitly because the loop above exits without writing the final
			// progress.
			Instance.loadSlider.value = 1f;

			while (Time.time - startTime < minimumLoadDuration) {
				yield return null;
			}
			
			Instance.fade.Show(() => {
				Instance.loadingScene.gameObject.SetActive(false);
				Instance.splashScene.gameObject.SetActive(false);
				Instance.fade.Hide(() => {
					if (LoadingController.onEnteredScene != null) LoadingController.onEnteredScene(LoadingController.CurrentScene);
				});
			});
		}
	}
}
