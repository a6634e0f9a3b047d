using System;
using System.Collections.Generic;
using FenleLio.Loading;
using FenleLio.Management;
using PanelData = FenleLio.UI.Panels.PanelData;
using FenleLio.Singletons;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FenleLio.UI {
	/// <summary>
	/// Singleton that owns every scene panel, one parent per PanelType layer, the back stacks and
	/// the layer fades. Panels move between activePanels and inactivePanels; a panel is expected to
	/// sit in exactly one of them.
	/// </summary>
	public class CanvasController : SingletonLoad<CanvasController> {
		public Canvas canvas;
		public bool verbose;
		public static bool Verbose { get { return Debug.isDebugBuild; } }

		// All our canvases need an interactionBlocker and eventsystem for our UI framework to work properly
		bool isInit;
		[SerializeField]
		RectTransform blankPanelPrefab;

		public static SceneResources SceneResources_AllScenes { get { return SingletonLoad<CanvasController>.Instance.sceneResources_AllScenes; } }
		[SerializeField]
		SceneResources sceneResources_AllScenes;

		[SerializeField]
		RectTransform interactionBlocker;
		[SerializeField]
		Transform eventSystem;

		public Camera UICanvasCamera;

		public List<UI_PanelBase> activePanels;
		public List<UI_PanelBase> inactivePanels;

		[Tooltip("This will leave all scenes in memory")]
		public bool enableFastSceneToggle;

		Dictionary<PanelType, RectTransform> activeTransforms;
		Dictionary<PanelType, List<PanelData>> panelStacks;
		Dictionary<PanelType, UI_Fade> panelFade;
		RectTransform inactiveTransform;
		int _animatingPanelCount = 0;

		/// <summary>
		/// Every setter call toggles the blocker, so input stays blocked while at least one open or
		/// close animation is pending. Each increment must be matched by exactly one decrement or
		/// the blocker stays on.
		/// </summary>
		int animatingPanelCount {
			get { return _animatingPanelCount; }
			set {
				_animatingPanelCount = value;
				interactionBlocker.gameObject.SetActive(value > 0);
			}
		}

		/// <summary>
		/// Newest active panel that is not on a UI layer such as BackgroundUI or ForegroundUI. Back
		/// navigation and same-layer replacement act on this panel. Null when only UI-layer panels
		/// are open.
		/// </summary>
		UI_PanelBase topActivePanel {
			get {
				for(int i = activePanels.Count-1; i >= 0; i--) {
					if(!PanelManager.GetLayerData(activePanels[i].panelType).isUIPanel) {
						return activePanels[i];
					}
				}
				return null;
			}
		}

		// Indicates if any panels are animating in or out
		public static bool IsAnimating {
			get { return SingletonLoad<CanvasController>.Instance.animatingPanelCount > 0; }
		}


		// Indicates if any window, popup, or overlay panel is open
		public static bool uiOpen {
			get { return SingletonLoad<CanvasController>.Instance.HasActivePanelType(
					PanelType.Window, PanelType.Popup, PanelType.Overlay );
			}
		}

		public static bool mouseOverUI {
			get {
				if(EventSystem.current == null) return false;
				// A touch that just began is checked by its finger id, because the parameterless
				// call below only covers the mouse pointer.
				foreach(Touch touch in Input.touches) {
					var fingerID = touch.fingerId;
					if(touch.phase == TouchPhase.Began) {
						if(EventSystem.current.IsPointerOverGameObject(fingerID))
							return true;
					}
				}
				return EventSystem.current.IsPointerOverGameObject();
			}
		}

		public override void Awake () {
			base.Awake();
			Initialize();
		}


		/// <summary>
		/// Guarded by isInit so the private OpenPanel and ClosePanel can call it on every request
		/// without rebuilding the layers.
		/// </summary>
		public void Initialize() {
			if(isInit) {
				return;
			}
			isInit = true;

			DontDestroyOnLoad(gameObject);

			// Create our faders, each gets a little parent object to easily close all panels at once
			CreateBasePanels();

			LoadPanels();

			interactionBlocker.gameObject.SetActive(false);
		}

		public void CreateBasePanels() {
			// The inactive parent is created last here, so a non-null value means the layer
			// parents already exist.
			if(inactiveTransform != null) return;

			activeTransforms = new Dictionary<PanelType, RectTransform>();
			panelStacks = new Dictionary<PanelType, List<PanelData>>();
			panelFade = new Dictionary<PanelType, UI_Fade>();

			// One blank parent is created per PanelType in enum order, and the sibling order sets
			// the draw order, so later enum values render on top.
			EnumExtension.Foreach<PanelType>(delegate (PanelType pt) {
				activeTransforms.Add(pt, CreateBlankPanel(pt.ToString()));
				PanelTypeData layer = PanelManager.GetLayerData(pt);
				if(layer.hasStack) {
					panelStacks.Add(pt, new List<PanelData>());
				}
				if(layer.hasBGFade) {
					CreateFadePanel(pt, layer.fadePrefab);
				}
			});

			inactiveTransform = CreateBlankPanel("Inactive");
			inactiveTransform.gameObject.SetActive( false );

			// The blocker and event system are moved after every layer so that the blocker covers
			// all panels while animations run.
			interactionBlocker.transform.SetAsLastSibling();
			eventSystem.SetAsLastSibling();
		}

		void DestroyChildren() {
			for(int i = 0; i < canvas.transform.childCount; i++) {
				var child = canvas.transform.GetChild(i);
				if(child != eventSystem && child != interactionBlocker.transform) {
					Debug.LogError("CanvasController prefab is not clean!! " + child.name);
					if(Application.isPlaying) {
						Destroy(child.gameObject);
					} else {
						DestroyImmediate(child.gameObject);
					}
				}
			}
		}

		RectTransform CreateBlankPanel(string panelName) {
			RectTransform p = Instantiate(blankPanelPrefab);
			p.name = panelName;
			p.SetParent( canvas.transform, false );
			return p;
		}

		void CreateFadePanel( PanelType pt, UI_Fade bgFadePrefab ) {
			var fade = Instantiate( bgFadePrefab );
			fade.name = bgFadePrefab.name;
			fade.transform.SetParent( activeTransforms[pt], false );
			panelFade.Add( pt, fade );
			fade.Initialize();
		}

		/// <summary>
		/// LoadingScene and None tear down the scene's panels; any other scene loads its panels.
		/// With fast scene toggle, panels are only parked as inactive so they can be reused on the
		/// next load.
		/// </summary>
		public void OnLoadedScene(SceneName sceneName) {
			if(sceneName == SceneName.LoadingScene || sceneName == SceneName.None) {
				if(!enableFastSceneToggle) {
					// Clear our lists of UI_PanelBase objects for this scene
					foreach(var p in activePanels) {
						Destroy(p.gameObject);
					}
					foreach(var p in inactivePanels) {
						Destroy(p.gameObject);
					}
					activePanels.Clear();
					inactivePanels.Clear();
				} else {
					while(activePanels.Count > 0) {
						MoveToInactivePanels(activePanels[0]);
					}
					// The counter is reset through the setter, so the blocker goes off with it.
					animatingPanelCount = 0;
				}

				EnumExtension.Foreach<PanelType>(delegate (PanelType pt) {
					if(panelStacks.ContainsKey(pt)) {
						panelStacks[pt].Clear();
					}
					if(panelFade.ContainsKey(pt)) {
						panelFade[pt].ForceOff();
					}
				});

			} else {
				LoadPanels();
			}
		}

		void LoadPanels() {
			if(LoadingController.CurrentScene != SceneName.None
				&& LoadingController.CurrentScene != SceneName.LoadingScene
				&& SceneResources.Instance != null) {

				// Scene-specific panels are listed before the all-scenes panels. With fast toggle,
				// the panelName check below skips any name that already exists, so a duplicate
				// across both lists is created only once.
				var uiPanels = new List<ScenePanelData>();
				uiPanels.AddRange( SceneResources.Instance.uiPanels );
				uiPanels.AddRange( sceneResources_AllScenes.uiPanels );

				for(int i = 0; i < uiPanels.Count; i++) {
					var ui = uiPanels[i];
					if(ui == null) {
						continue;
					}

					if(enableFastSceneToggle) {
						var alreadyCreated = false;

						for(int j = 0; j < activePanels.Count; j++) {
							if(activePanels[j].panelData.panelName == ui.prefab.panelData.panelName) {
								alreadyCreated = true;
							}
						}
						for(int j = 0; j < inactivePanels.Count; j++) {
							if(inactivePanels[j].panelData.panelName == ui.prefab.panelData.panelName) {
								alreadyCreated = true;
							}
						}

						if(alreadyCreated) {
							continue;
						}
					}

					var newPanel = Instantiate( ui.prefab );
					if( newPanel != null ) {
						newPanel.name = ui.prefab.name;
						inactivePanels.Add( newPanel );
					} else {
						Debug.LogError("CanvasController.LoadPanels - Prefab does not have a UI_PanelBase component!!!", ui.prefab);
					}
				}

				// Every inactive panel is initialized again, including panels kept from earlier
				// scenes, with its layer parent and the inactive parent.
				for(int i = 0; i < inactivePanels.Count; i++) {
					inactivePanels[i].Initialize( activeTransforms[inactivePanels[i].panelType], inactiveTransform );
				}
			}
		}

		public static U GetPanel <U>() where U : UI_PanelBase {
			foreach (UI_PanelBase panel in SingletonLoad<CanvasController>.Instance.activePanels) {
				// The match is on the exact runtime type, so a subclass of U does not match.
				// Active panels are searched before inactive ones.
				if (panel.GetType() == typeof(U)) {
					return panel as U;
				}
			}
			foreach (UI_PanelBase panel in SingletonLoad<CanvasController>.Instance.inactivePanels) {
				if (panel.GetType() == typeof(U)) {
					return panel as U;
				}
			}
			Debug.LogError("Panel is not loaded in current scene! " + typeof(U).ToString());
			return null;
		}

		// Returns to the last panel if not panels are open, calls the given action once the panel is open
		public static void ReturnToPreviousPanel(Action onOpenedPanel = null) {
			SingletonLoad<CanvasController>.Instance.GoBackToPreviousPanel( onOpenedPanel );
		}

		// Closes all panels or panels above excluded type
		// Calls back given action once all panels close
		public static void CloseAllNonUIPanels( Action onClosedPanel = null ) {
			CloseAllPanels( PanelManager.uiPanelTypesList, onClosedPanel );
		}

		// Closes all panels or panels above excluded type
		// Calls back given action once all panels close
		public static void CloseAllPanels( List<PanelType> excludedPanelTypes = null, Action onClosedPanel = null ) {
			SingletonLoad<CanvasController>.Instance.ClosePanels( excludedPanelTypes, onClosedPanel );
		}

		/*
		 * OpenPanel can be called by panel type, panel data, or UI_PanelBase (also with panelData)
		 * You can open by type like:     CanvasController.OpenPanel<PanelType_SignIn>()
		 * You can open using a panel data object, and pass in a setup object to the panel (use ScriptableObject.CreateInstance or a new setup object)
		 *      	OpenPanel( PanelType_SignIn.panelData, Panel_SignIn.SetupPanel_SignIn )
		 ******/

		// Opens the panel of type if can be found globally, can add a onOpened callback, and also if we want to toggle off panels over this when opening
		//				CanvasController.OpenPanel<PanelType_SignIn>()
		public static void OpenPanel <U>(
			UI_PanelBase.PanelSetupBase panelSetup,
			Action onOpened = null,
			bool addCurrentToStack = true
			) where U : UI_PanelBase {

			var panel = GetPanel<U>();
			if(panel != null) {
				OpenPanel( panel.panelData, panelSetup, onOpened, addCurrentToStack );
			} else {
				Debug.LogError("Panel is not loaded in current scene! " + typeof(U).ToString());
			}
		}

		// Simple open command to open a panel of specific type
		//					CanvasController.OpenPanel<PanelType_SignIn>()
		public static void OpenPanel <U>(
			Action onOpened = null,
			bool addCurrentToStack = true
			) where U : UI_PanelBase {
			OpenPanel<U>( null, onOpened, addCurrentToStack );
		}

		// Open a panel by panel data, asks for onOpened callback and if to add current panel to stack,
		//		also incudes a panelSetup for additional setup of the panel
		//			OpenPanel(PanelType_SignIn.panelData, Panel_SignIn.SetupPanel_SignIn);
		public static bool OpenPanel( PanelData panelData, UI_PanelBase.PanelSetupBase panelSetup, Action onOpenedPanel = null, bool addCurrentPanelToStack = true ) {
			return SingletonLoad<CanvasController>.Instance.OpenPanel(panelData, panelSetup, onOpenedPanel, false, addCurrentPanelToStack, false);
		}

		public static bool OpenPanel( PanelData panelData, Action onOpenedPanel = null, bool addCurrentPanelToStack = true, bool skipAnim = false ) {
			return SingletonLoad<CanvasController>.Instance.OpenPanel(panelData, null, onOpenedPanel, false, addCurrentPanelToStack, skipAnim);
		}

		// Force open ignores anyone other panel closing and doesn't move it to PreviousStack
		public static bool ForceOpenPanel( PanelData panelData, UI_PanelBase.PanelSetupBase panelSetup, Action onOpenedPanel = null, bool addCurrentPanelToStack = true ) {
			return SingletonLoad<CanvasController>.Instance.OpenPanel(panelData, panelSetup, onOpenedPanel, true, addCurrentPanelToStack, false);
		}
		public static bool ForceOpenPanel( PanelData panelData, Action onOpenedPanel = null, bool addCurrentPanelToStack = true ) {
			return SingletonLoad<CanvasController>.Instance.OpenPanel(panelData, null, onOpenedPanel, true, addCurrentPanelToStack, false);
		}

		public static void ClosePanel <U>(
			Action onClosedPanel = null,
			bool addPanelToStack = true
			) where U : UI_PanelBase {

			var panel = GetPanel<U>();
			if(panel != null) {
				ClosePanel( panel.panelData, onClosedPanel, addPanelToStack );
			} else {
				Debug.LogError("Panel is not loaded in current scene! " + typeof(U).ToString());
			}
		}

		public static bool ClosePanel( PanelData panelData, Action onClosedPanel = null, bool addPanelToStack = false, bool skipAnim = false ) {
			return SingletonLoad<CanvasController>.Instance.ClosePanel(panelData, onClosedPanel, false, addPanelToStack, skipAnim);
		}

		public static bool ForceClosePanel( PanelData panelData, Action onClosedPanel = null, bool addPanelToStack = false, bool skipAnim = false ) {
			return SingletonLoad<CanvasController>.Instance.ClosePanel(panelData, onClosedPanel, true, addPanelToStack, skipAnim);
		}


		/// <summary>
		/// The top panel is closed first. Only after its close finishes is the most recent entry
		/// popped from that layer's stack and opened. When there is no stack or the stack is empty,
		/// the callback still runs.
		/// </summary>
		void GoBackToPreviousPanel( Action onOpenedPanel = null ) {
			var topPanel = topActivePanel;
			if(topPanel != null) {
				topPanel.ClosePanel( delegate () {
					if(panelStacks.ContainsKey(topPanel.panelType)) {
						if(panelStacks[ topPanel.panelType ].Count > 0) {
							var last = panelStacks[topPanel.panelType][panelStacks[topPanel.panelType].Count-1];
							panelStacks[ topPanel.panelType ].Remove( last );
							OpenPanel( last, onOpenedPanel );
						} else if(onOpenedPanel != null) {
							onOpenedPanel();
						}
					} else if(onOpenedPanel != null) {
						onOpenedPanel();
					}
				} );
			}
		}

		/// <summary>
		/// Every back stack is cleared, including those of excluded layers. Closing then works on a
		/// copy because each close callback changes activePanels.
		/// </summary>
		void ClosePanels( List<PanelType> excludedPanelTypes = null, Action onClosedPanel = null ) {
			EnumExtension.Foreach<PanelType>(delegate ( PanelType pt ) {
				if(panelStacks.ContainsKey(pt)) {
					panelStacks[pt].Clear();
				}
			});

			var activeCopy = new List<UI_PanelBase>();
			activeCopy.AddRange( activePanels );
			CloseAllActivePanels( activeCopy, excludedPanelTypes, onClosedPanel );
		}

		// Calls close on the top most panel and continues recursively until they are all closed.
		void CloseAllActivePanels( List<UI_PanelBase> l, List<PanelType> excludedPanelTypes, Action onClosedPanels = null ) {
			while( l.Count > 0
				&& excludedPanelTypes != null
				&& (
					( excludedPanelTypes.Contains( l[l.Count-1].panelType ))
				)
			) {
				l.RemoveAt( l.Count-1 );
			}
			if( l.Count > 0 ){
				l[l.Count-1].ClosePanel( delegate () { CloseAllActivePanels( l, excludedPanelTypes, onClosedPanels ); } );
				// The panel is removed right after ClosePanel is called. If that close completes
				// synchronously, the recursive call runs first and sees the same last element.
				l.RemoveAt( l.Count-1 );
			} else if( onClosedPanels != null ) {
				onClosedPanels();
			}
		}


		/// <summary>
		/// The panel must currently be inactive. Opening over a higher active non-UI layer is
		/// refused. Opening on the same layer as the top panel first closes that panel, optionally
		/// pushing it onto the stack. The fade is not re-shown in that case because it is already
		/// up.
		/// </summary>
		bool OpenPanel( PanelData panelData, UI_PanelBase.PanelSetupBase panelSetup, Action onOpenedPanel, bool forceOn, bool addCurrentPanelToStack, bool skipAnim = false ) {
			Initialize();

			// Find if we have this panel in our list
			int idx = GetPanelIdx ( panelData.panelType, panelData.panelName, inactivePanels );

			if(idx >= 0) {
				if(!HasPanelOpenAbove(panelData.panelType)) {
					UI_PanelBase panel = inactivePanels[idx];
					UI_PanelBase topPanel = topActivePanel;

					// if top panel is the same we are closing the other panel first,
					if(topPanel != null && panel.panelType == topPanel.panelType) {
						// If we are moving to PreviousStack, there may be situation where the open panel is stacked
						if(addCurrentPanelToStack && panelStacks.ContainsKey(topPanel.panelType)) {
							if(Verbose) Debug.Log("Add to stack: " + topPanel.panelData.panelType+"," + topPanel.panelData.panelName);
							panelStacks[ topPanel.panelType ].Add( topPanel.panelData );
						}

						// Close the top panel before opening
						ClosePanel( topPanel, delegate () {
							if(panelSetup != null) panel.SetupPanel( panelSetup );
							OpenPanel( panel, onOpenedPanel, forceOn, skipAnim );

						}, forceOn, skipAnim );
					} else {
						TryEnableFade( panel.panelType, forceOn );
						if(panelSetup != null) panel.SetupPanel( panelSetup );
						OpenPanel( panel, onOpenedPanel, forceOn, skipAnim );
					}

					return true;
				} else {
					Debug.LogError("CanvasController.OpenPanel - Trying to open a " + panelData.panelType + " while another is open over it " + panelData.panelName);
				}
			} else {
				if(topActivePanel != null && topActivePanel.panelType == panelData.panelType) {
					if(topActivePanel.panelData.panelName == panelData.panelName) {
						Debug.LogError("CanvasController.OpenPanel - Panel already open " + panelData.panelType + ":" + panelData.panelName);
					} else {
						Debug.LogError("CanvasController.OpenPanel - Could not find panel " + panelData.panelType + ":" + panelData.panelName);
					}
				} else {
					Debug.LogError("CanvasController.OpenPanel - Could not find panel " + panelData.panelType + ":" + panelData.panelName);
				}
			}

			return false;
		}

		bool ClosePanel( PanelData panelData, Action onClosedPanel, bool forceOff, bool addToPanelStack, bool skipAnim = false ) {
			Initialize();

			// Find if we have this panel in our list
			int idx = GetPanelIdx ( panelData.panelType, panelData.panelName, activePanels );
			if(idx >= 0) {
				UI_PanelBase panel = activePanels[idx];

				// Pushing onto the stack skips hiding the fade, so the layer background stays up
				// for the panel that replaces this one.
				if(addToPanelStack) {
					// If we don't have a stack for this level, do nothing
					if(panelStacks.ContainsKey(panel.panelType)) {
						if(Verbose) Debug.Log("Add to stack: " + panelData.panelType+"," + panelData.panelName);
						panelStacks[ panel.panelType ].Add( panelData );
					}
				} else {
					TryHideFade( panel.panelType, forceOff );
				}

				// Close
				ClosePanel( panel, onClosedPanel, forceOff, skipAnim );
				return true;
			} else {
				Debug.LogError("CanvasController.OpenPanel - Could not find panel " + panelData.panelType + ":" + panelData.panelName);
			}

			return false;
		}


		// callbacks from our panels to let us know when they are closed/opened
		void OpenPanel( UI_PanelBase panel, Action onOpenedPanel = null, bool forceOn = false, bool skipAnim = false ) {
			// The panel becomes active before its animation starts, so topActivePanel and
			// HasPanelOpenAbove see it immediately.
			MoveToActivePanels( panel );

			animatingPanelCount++;
			Action Callback = delegate () {
				animatingPanelCount--;
				if(onOpenedPanel != null) {
					onOpenedPanel();
				}
			};

			if(skipAnim) {
				Callback();
			} else {
				panel.ShowPanel( Callback, forceOn );
			}
		}

		void ClosePanel( UI_PanelBase panel, Action onClosedPanel = null, bool forceOff = false, bool skipAnim = false ) {
			animatingPanelCount++;
			Action Callback = delegate() {
				// The panel counts as active until its hide animation completes.
				MoveToInactivePanels( panel );

				animatingPanelCount--;
				if( onClosedPanel != null ) {
					onClosedPanel();
				}
			};

			if(skipAnim) {
				Callback();
			} else {
				panel.HidePanel( Callback, forceOff );
			}
		}

		// This method assumes we are going to open this panel afterwards (which we should always be doing)
		void TryEnableFade( PanelType panelType, bool forceOn ) {
			if( panelFade.ContainsKey( panelType )) {
				if(!forceOn) {
					panelFade[panelType].Show( null );
				} else {
					panelFade[panelType].ForceOn();
				}
			}
		}

		/// <summary>
		/// While the stack still holds entries, the fade is kept, because a back step will reopen a
		/// panel on this layer.
		/// </summary>
		void TryHideFade( PanelType panelType, bool forceOff ) {
			var disableFade = true;
			if(panelStacks.ContainsKey( panelType )) {
				disableFade = panelStacks[ panelType ].Count <= 0;
			}
			if(disableFade) {
				if( panelFade.ContainsKey( panelType )) {
					if(!forceOff) {
						panelFade[panelType].Hide( null );
					} else {
						panelFade[panelType].ForceOff();
					}
				}
			}
		}

		public void RemovePanel (UI_PanelBase panel) {
			activePanels.Remove( panel );
			inactivePanels.Remove( panel );
		}

		void MoveToActivePanels( UI_PanelBase panel ) {
			activePanels.Add( panel );
			inactivePanels.Remove( panel );
		}

		void MoveToInactivePanels( UI_PanelBase panel ) {
			inactivePanels.Add( panel );
			activePanels.Remove( panel );
		}

		// For our canvas open/close/stack features
		bool HasPanelOpenAbove(PanelType panelType) {
			if(PanelManager.uiPanelTypesList.Contains( panelType )) {
				return false;
			}

			int layerIndex = (int)panelType;
			for(int i = 0; i < activePanels.Count; i++) {
				if(PanelManager.uiPanelTypesList.Contains( activePanels[i].panelType )) {
					continue;
				}

				if((int)activePanels[i].panelType > layerIndex) {
					return true;
				}
			}
			return false;
		}
		int GetPanelIdx( PanelType panelType, string panelName, List<UI_PanelBase> list) {
			for(int i = 0; i < list.Count; i++) {
				// Matching uses the GameObject name, which LoadPanels sets to the prefab name.
				// This works only while that name equals panelData.panelName.
				if(list[i].panelType == panelType  && list[i].name == panelName) {
					return i;
				}
			}
			return -1;
		}

		bool HasActivePanelType(params PanelType[] panelTypes) {
			foreach(var ap in activePanels) {
				for(int i = 0; i < panelTypes.Length; i++) {
					if(ap.panelType == panelTypes[i]) {
						return true;
					}
				}
			}
			return false;
		}

		public bool IsPanelActive <U>() {
			foreach(var panel in activePanels) {
				if(panel.GetType() == typeof(U)) {
					return true;
				}
			}
			return false;
		}

		/*
		 * Public Helper Functions
		 */
		public UI_Fade GetFadeForLayer( PanelType pt ) {
			if(panelFade.ContainsKey( pt )) {
				return panelFade[ pt ];
			}
			return null;
		}

		public Transform GetLayerParent( PanelType panelType ) {
			return activeTransforms[panelType];
		}


		public void OnLevelWasLoaded( int level ) {
			// This workaround toggles the event system off and on:
			EventSystem e = GetComponentInChildren<EventSystem>();
			if( e != null ){
				e.gameObject.SetActive( false );
				e.gameObject.SetActive( true );
			}
		}
	}
}
