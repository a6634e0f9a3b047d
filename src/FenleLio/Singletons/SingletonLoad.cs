using UnityEngine;

namespace FenleLio.Singletons {
	/// <summary>
	/// Component singleton that lives on a configured prefab: the first Instance read instantiates
	/// the prefab at Resources/&lt;type name&gt; unless one is already in the scene. It survives scene loads.
	/// </summary>
	public class SingletonLoad<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		public static T Instance {
			get {
				if(instance == null) {
					instance = FindObjectOfType<T>();
				}
				if(instance == null) {
					GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
					GameObject go = Instantiate(prefab);
					go.name = prefab.name;
					instance = go.GetComponent<T>();
				}
				return instance;
			}
		}

		public virtual void Awake() {
			if(instance != null && instance != this) {
				Destroy(gameObject);
				return;
			}
			instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}
}
