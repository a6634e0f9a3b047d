using UnityEngine;

namespace FenleLio.Singletons {
	/// <summary>
	/// The active object of type T (subclasses included) in the loaded scene, or null. Looked up on
	/// every read, so it follows scene loads.
	/// </summary>
	public class SingletonScene<T> : MonoBehaviour where T : MonoBehaviour {
		public static T Instance {
			get { return FindObjectOfType<T>(); }
		}
	}
}
