/*
 * Holds the per-layer settings for the panel system as a singleton asset, mainly a list of
 * PanelTypeData entries with flags for UI layers, back stacks and background fades. GetLayerData
 * looks a type up in that list, and uiPanelTypesList collects the types flagged as UI panels.
 * CheckPanelLayersList repairs the list so each enum value has exactly one entry.
 */
using System;
using System.Collections.Generic;
using FenleLio.Singletons;
using UnityEngine;

namespace FenleLio.UI {
	public class PanelManager : SingletonAsset<PanelManager> {
		public string sceneResourcesPath = "FenleLio/Prefabs/SceneResources";
		public string panelPrefabsPath = "FenleLio/Prefabs/UI/Panels";
		public string panelsPath = "FenleLio/Scripts/UI_Base/Panels";
		public string panelTypePath = "FenleLio/Scripts/UI_Base/Panels";


		//### Layers ###

		[Serializable]
		public class PanelLayerData {
			public string name;
			public int layer;

			public PanelLayerData( string name, int layer ) {
				this.name = name;
				this.layer = layer;
			}
		}

		public List<PanelLayerData> layerNames = new List<PanelLayerData>{
			new PanelLayerData("BackgroundUI", 0),
			new PanelLayerData("Window", 1),
			new PanelLayerData("ForegroundUI", 2),
			new PanelLayerData("Popup", 3),
			new PanelLayerData("Overlay", 4)
		};


		public List<PanelTypeData> panelLayers = new List<PanelTypeData> {
			new PanelTypeData( PanelType.BackgroundUI, isUIPanel: true ),
			new PanelTypeData( PanelType.Window, hasStack: true, hasBGFade: true ),
			new PanelTypeData( PanelType.ForegroundUI, isUIPanel: true ),
			new PanelTypeData( PanelType.Popup, hasBGFade: true ),
			new PanelTypeData( PanelType.Overlay )
		};

		public void CheckPanelLayersList() {
			// Ensure we have every layer
			var newList = new List<PanelTypeData>();
			EnumExtension.Foreach<PanelType>(delegate ( PanelType pt ) {
				var hasType = false;
				// The first entry matching the type is moved into newList and removed from
				// panelLayers; any later duplicates are dropped, and a type with no entry gets a
				// default one.
				for(int i = 0; i < panelLayers.Count; i++) {
					if(panelLayers[i].panelType == pt) {
						newList.Add( panelLayers[i] );
						panelLayers.RemoveAt( i );
						hasType = true;
						break;
					}
				}
				if(!hasType) {
					newList.Add( new PanelTypeData( pt ));
				}
			});

			// Resort just in case
			newList.Sort( delegate( PanelTypeData a, PanelTypeData b ) {
				// Sorting by integer value matters because layer height is compared by casting
				// PanelType to int.
				return ((int)a.panelType).CompareTo( (int)b.panelType );
			});

			panelLayers = newList;
		}

		/// <summary>
		/// Linear scan; returns null when the type has no entry.
		/// </summary>
		public static PanelTypeData GetLayerData( PanelType panelType ) {
			foreach(var l in SingletonAsset<PanelManager>.Instance.panelLayers) {
				if(l.panelType == panelType) {
					return l;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new list on each read; every enum value needs an entry, since the lookup result
		/// is dereferenced.
		/// </summary>
		public static List<PanelType> uiPanelTypesList {
			get {
				var uiPanelTypes = new List<PanelType>();
				EnumExtension.Foreach<PanelType>(delegate ( PanelType pt ) {
					if(GetLayerData( pt ).isUIPanel) {
						uiPanelTypes.Add( pt );
					}
				});
				return uiPanelTypes;
			}
		}
	}
}
