using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenleLio.UI {
	/// <summary>
	/// Lists the panel prefabs of a scene. Instance is the one in the loaded scene (null if the
	/// scene has none); CanvasController also keeps an all-scenes copy as an asset.
	/// </summary>
	public class SceneResources : MonoBehaviour {
		public static SceneResources Instance {
			get { return FindObjectOfType<SceneResources>(); }
		}

		public List<ScenePanelData> uiPanels;
	}

	[Serializable]
	public class ScenePanelData {
		public UI_PanelBase prefab;
	}
}
