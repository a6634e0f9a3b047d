using UnityEngine;

namespace FenleLio.Singletons {
	/// <summary>
	/// Component singleton that needs no scene object: the first Instance read creates it on a new,
	/// persistent GameObject when none exists. A second copy is dropped in Awake.
	/// </summary>
	public class SingletonCreate<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		public static T Instance {
			get {
				if(instance == null) {
					instance = FindObjectOfType<T>();
				}
				if(instance == null) {
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return instance;
			}
		}

		public virtual void Awake() {
			if(instance != null && instance != this) {
				Destroy(this);
				return;
			}
			instance = this as T;
			if(transform.parent == null) {
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
