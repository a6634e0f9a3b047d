/*
 * Base for game manager singletons that react to scene loading. The singleton is typed by the
 * derived class. Initialize registers OnLoadedLevel and OnEnteredLevel with LoadingController.
 * Both handlers throw unless a subclass overrides them, so Initialize must only be called on a
 * subclass that does. Subclasses can hand a scene event to the scene's SceneManagerBase through
 * the two Default helpers.
 */
using UnityEngine;

namespace FenleLio.Management
{
	using FenleLio.Singletons;
	using FenleLio.Loading;

	public class GameManagerBase<T> : SingletonCreate<T> where T : GameManagerBase<T>
	{
		public virtual void Initialize()
		{
			LoadingController.AddOnLoadedSceneCallback(OnLoadedLevel);
			LoadingController.AddOnEnteredSceneCallback(OnEnteredLevel);
		}

		public virtual void OnLoadedLevel(SceneName scene)
		{
			throw new System.NotImplementedException("You must implement OnLoadedLevel in the child class!");
		}

		public virtual void OnEnteredLevel(SceneName scene)
		{
			throw new System.NotImplementedException("You must implement OnEnteredLevel in the child class!");
		}

		protected virtual void LoadSceneDefault(SceneName scene)
		{
			// The scene manager is looked up on each call, so the one found belongs to the scene
			// active at that moment.
			SceneManagerBase sceneManager = SingletonScene<SceneManagerBase>.Instance;

			if (sceneManager != null)
			{
				sceneManager.OnLoadedScene(scene);
			}
			else
			{
				// A missing scene manager is logged, not thrown, so scene loading continues.
				Debug.LogError("Could not find a SceneManager for scene: " + scene);
			}
		}

		protected virtual void EnterSceneDefault(SceneName scene)
		{
			SceneManagerBase sceneManager = SingletonScene<SceneManagerBase>.Instance;

			if (sceneManager != null)
			{
				sceneManager.OnEnteredScene(scene);
			}
			else
			{
				Debug.LogError("Could not find a SceneManager for scene: " + scene);
			}
		}
	}
}
