// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem (graphic raycast + pointer input module) and ExecuteEvents.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Drives pointer input for the UI. Each tick the current EventSystem reads the left mouse
    /// button and the mouse position, and raycasts every raycast-target Graphic on an active
    /// canvas. It sorts the hits from the topmost down, then uses ExecuteEvents to send enter/exit,
    /// down, up, click and drag events to the first object, from the hit upwards, that handles
    /// them. The state of each pointer lives in a PointerEventData kept between frames, so press,
    /// drag and release must arrive in that order.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        /// <summary>Called (by name) when the RectTransform's size changes.</summary>
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>
    /// Unity's ExecuteEvents: call a handler interface on the components of an object.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);

        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (T h in target.GetComponents<T>())
            {
                Behaviour b = h as Behaviour;
                if (b != null && !b.enabled) continue;
                list.Add(h);
            }
            return list;
        }

        /// <summary>Calls every enabled T on target; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            // Unity catches an exception thrown by a handler, logs it and goes on. Here an
            // exception stops the remaining handlers and reaches the caller.
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        /// <summary>The first object from root upwards that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            Transform t = root == null ? null : root.transform;
            while (t != null)
            {
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
                t = t.parent;
            }
            return null;
        }

        /// <summary>Executes T on the first object from root upwards that handles it; returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }

    /// <summary>
    /// The scene's event system. Each frame (before the scripts' Update) it reads Input (the mouse's left button; no finger touches this screen) like Unity's
    /// StandaloneInputModule: raycasts the UI Graphics under the pointer and sends enter/exit, down, up, click,
    /// begin-drag/drag/end-drag and drop to the handlers.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { if (value != null) { s_Systems.Remove(value); s_Systems.Insert(0, value); } }
        }

        public int pixelDragThreshold = 10;

        private GameObject m_CurrentSelected;
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        [NonSerialized] private Dictionary<int, PointerEventData> m_Pointers;
        [NonSerialized] private Vector2 m_LastMouse = new Vector2(float.NaN, float.NaN);

        protected override void OnEnable()
        {
            base.OnEnable();
            Engine.Track(s_Systems, this, Tick);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        private void OnDestroy()
        {
            s_Systems.Remove(this);
        }

        // ---------- raycast ----------

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<Graphic>();
            // Every Graphic in the scene is tested, whether or not its canvas has a
            // GraphicRaycaster, and no physics raycasters take part. In Unity only registered
            // raycasters add hits.
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget) continue;
                Canvas canvas = g.canvas;
                if (canvas == null || !canvas.isActiveAndEnabled) continue;
                Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!PassesFilters(g.transform, eventData.position, cam)) continue;
                hits.Add(g);
            }
            hits.Sort((a, b) => CompareDrawOrder(b, a));
            for (int i = 0; i < hits.Count; i++)
            {
                Canvas canvas = hits[i].canvas;
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].gameObject,
                    eventCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera,
                });
            }
        }

        /// <summary>ICanvasRaycastFilter on the object and its parents, and blocking CanvasGroups.</summary>
        private static bool PassesFilters(Transform t, Vector2 sp, Camera cam)
        {
            bool ignoreGroups = false;
            for (; t != null; t = t.parent)
            {
                foreach (ICanvasRaycastFilter f in t.gameObject.GetComponents<ICanvasRaycastFilter>())
                {
                    Behaviour b = f as Behaviour;
                    if (b != null && !b.enabled) continue;
                    if (!f.IsRaycastLocationValid(sp, cam)) return false;
                }
                if (!ignoreGroups)
                {
                    CanvasGroup group = t.GetComponent<CanvasGroup>();
                    if (group != null && group.enabled)
                    {
                        if (!group.blocksRaycasts) return false;
                        if (group.ignoreParentGroups) ignoreGroups = true;
                    }
                }
            }
            return true;
        }

        /// <summary>&lt; 0 when a is drawn before (below) b.</summary>
        private static int CompareDrawOrder(Graphic a, Graphic b)
        {
            int so = a.canvas.rootCanvas.sortingOrder.CompareTo(b.canvas.rootCanvas.sortingOrder);
            if (so != 0) return so;
            List<int> pa = SiblingPath(a.transform), pb = SiblingPath(b.transform);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
            {
                if (pa[i] != pb[i]) return pa[i].CompareTo(pb[i]);
            }
            return pa.Count.CompareTo(pb.Count); // a parent is drawn before its children
        }

        private static List<int> SiblingPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        /// <summary>True when a UI Graphic is under the mouse (-1); no finger touches this screen, so a finger id answers false.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (pointerId >= 0) return false;
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { pointerId = pointerId, position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        // ---------- input module ----------

        /// <summary>Before the scripts' Update, as Unity's EventSystem (execution order -1000) runs.</summary>
        private static void Tick()
        {
            if (current != null) current.Process();
        }

        private void Process()
        {
            Vector2 mouse = Input.mousePosition;
            // Only the left mouse button is read. Unity's standalone module also processes the
            // right and middle buttons and touches.
            bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0), held = Input.GetMouseButton(0);
            bool moved = mouse != m_LastMouse;
            m_LastMouse = mouse;
            if (down || up || held || moved) ProcessPointer(-1, mouse, down, up, held || down);
        }

        private PointerEventData GetPointer(int id)
        {
            if (m_Pointers == null) m_Pointers = new Dictionary<int, PointerEventData>();
            PointerEventData data;
            if (!m_Pointers.TryGetValue(id, out data))
            {
                data = new PointerEventData(this) { pointerId = id, position = new Vector2(float.NaN, float.NaN) };
                m_Pointers[id] = data;
            }
            return data;
        }

        private void ProcessPointer(int id, Vector2 position, bool pressed, bool released, bool held)
        {
            PointerEventData data = GetPointer(id);
            data.position = position;
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            data.pointerCurrentRaycast = results.Count > 0 ? results[0] : new RaycastResult();
            GameObject hit = data.pointerCurrentRaycast.gameObject;

            HandleEnterExit(data, hit);

            if (pressed)
            {
                data.eligibleForClick = true;
                data.dragging = false;
                data.pressPosition = position;
                data.pointerPressRaycast = data.pointerCurrentRaycast;
                Selectable sel = hit == null ? null : hit.GetComponentInParent<Selectable>();
                SetSelectedGameObject(sel == null ? null : sel.gameObject);
                GameObject newPressed = ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerDownHandler);
                if (newPressed == null) newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                data.pointerPress = newPressed;
                // No initialize-potential-drag event is sent to the drag handler on press, unlike
                // Unity's module, which sends it here.
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
            }
            else if (held && !released)
            {
                if (data.pointerDrag != null && !data.dragging
                    && (data.pressPosition - data.position).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
                if (data.dragging && data.pointerDrag != null)
                {
                    if (data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                    }
                    // OnDrag is sent on every tick while the button is held and dragging, even
                    // when the mouse has not moved. Unity sends it only when the pointer moved.
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            }

            if (released)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
                if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                }
                else if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.dropHandler);
                }
                if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                }
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.dragging = false;
                data.pointerDrag = null;
            }
        }

        /// <summary>Exit to the objects no longer under the pointer, enter to the new ones (object and its parents).</summary>
        private static void HandleEnterExit(PointerEventData data, GameObject hit)
        {
            if (data.pointerEnter == hit) return;
            var oldChain = Chain(data.pointerEnter);
            var newChain = Chain(hit);
            foreach (GameObject go in oldChain)
            {
                if (!newChain.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = hit;
            foreach (GameObject go in newChain)
            {
                if (!oldChain.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }
    }
}
