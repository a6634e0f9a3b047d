using FenleLio.Loading;
using FenleLio.Singletons;

namespace FenleLio.Management {
	/// <summary>
	/// One per scene: GameManager hands it the scene events, which it passes to the scene's own setup.
	/// </summary>
	public class SceneManagerBase : SingletonScene<SceneManagerBase> {
		public SceneName sceneName;

		void Awake() {
			sceneName = LoadingController.CurrentScene;
		}

		public void OnLoadedScene(SceneName scene) {
			InitializeScene();
		}

		public void OnEnteredScene(SceneName scene) {
			EnteredScene();
		}

		public virtual void InitializeScene() {
		}

		public virtual void EnteredScene() {
		}
	}
}
