using UnityEngine;

namespace FenleLio.Singletons {
	/// <summary>
	/// ScriptableObject singleton loaded from Resources/&lt;type name&gt;; without that asset a fresh
	/// instance with the field defaults is used.
	/// </summary>
	public class SingletonAsset<T> : ScriptableObject where T : ScriptableObject {
		static T instance;

		public static T Instance {
			get {
				if(instance == null) {
					instance = Resources.Load<T>(typeof(T).Name);
				}
				if(instance == null) {
					instance = CreateInstance<T>();
				}
				return instance;
			}
		}
	}
}
