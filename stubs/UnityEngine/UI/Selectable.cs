// Stand-in for UnityEngine.UI controls: Selectable + ColorBlock, Button (onClick), Slider (value), ScrollRect (drag/normalized position), GridLayoutGroup (cell layout).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
                    disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
                    colorMultiplier = 1f,
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { if (m_Interactable == value) return; m_Interactable = value; ApplyTint(); }
        }

        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; ApplyTint(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        /// <summary>Interactable, and every CanvasGroup above allows interaction (up to one that ignores its parents).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ApplyTint();
        }

        /// <summary>Color tint transition: the target's CanvasRenderer color (normal or disabled).</summary>
        private void ApplyTint()
        {
            // The tint is set only on enable and in the interactable and colors setters; a later
            // CanvasGroup change does not retint here, whereas Unity re-evaluates on canvas group
            // changes.
            if (m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
            // Only the normal and disabled colors are ever picked, since there are no pointer
            // handlers here; unlike Unity, highlighted and pressed never apply, and SpriteSwap and
            // Animation transitions do nothing.
            Color c = IsInteractable() ? m_Colors.normalColor : m_Colors.disabledColor;
            m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, 0f, true, true);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        /// <summary>A click reaches onClick only when the button is active and interactable (as in Unity).</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        /// <summary>
        /// sendCallback is ignored, and no handle or fill is moved, because this stub has no
        /// onValueChanged; Unity invokes onValueChanged when sendCallback is true and updates the
        /// visuals.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
        }
    }

    /// <summary>
    /// Drags move the content inside the viewport (Clamped and Elastic both keep it inside; no inertia).
    /// normalizedPosition is read from and written to the content's place in the viewport: 0 = left/bottom, 1 = right/top.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private RectTransform m_Viewport;

        [NonSerialized] private Vector2 m_PointerStartLocalCursor;
        [NonSerialized] private Vector2 m_ContentStartPosition;
        [NonSerialized] private bool m_Dragging;


        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        /// <summary>There is no inertia, so nothing moves on its own to stop.</summary>
        public void StopMovement() { }

        /// <summary>Min and max corner of a rect in the viewport's local space.</summary>
        private void Bounds(RectTransform rt, out Vector2 min, out Vector2 max)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 c in corners)
            {
                Vector3 l = viewRect.InverseTransformPoint(c);
                min = new Vector2(Mathf.Min(min.x, l.x), Mathf.Min(min.y, l.y));
                max = new Vector2(Mathf.Max(max.x, l.x), Mathf.Max(max.y, l.y));
            }
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Vector2 cMin, cMax, vMin, vMax;
            Bounds(m_Content, out cMin, out cMax);
            Bounds(viewRect, out vMin, out vMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            if (hidden <= 0f) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Vector2 cMin, cMax, vMin, vMax;
            Bounds(m_Content, out cMin, out cMax);
            Bounds(viewRect, out vMin, out vMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            float wantedMin = vMin[axis] - value * hidden;
            float offset = wantedMin - cMin[axis];
            if (Mathf.Abs(offset) < 0.001f) return;
            Vector2 pos = m_Content.anchoredPosition;
            pos[axis] += offset;
            m_Content.anchoredPosition = pos;
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            Vector2 pos = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            if (!m_Horizontal) pos.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) pos.y = m_Content.anchoredPosition.y;
            if (pos == m_Content.anchoredPosition) return;
            m_Content.anchoredPosition = pos;
            if (m_MovementType != MovementType.Unrestricted)
            {
                for (int axis = 0; axis < 2; axis++)
                {
                    float n = GetNormalized(axis);
                    if (n < 0f || n > 1f) SetNormalized(Mathf.Clamp01(n), axis);
                }
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
    }

    /// <summary>Places the active children in cells (row by row from the upper left), each LateUpdate.</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] private RectOffset m_Padding = new RectOffset();
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] private Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }

        private void LateUpdate()
        {
            SetLayout();
        }

        public void SetLayout()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            var children = new System.Collections.Generic.List<RectTransform>();
            foreach (Transform child in rt)
            {
                // Every active RectTransform child is placed, including those Unity leaves out
                // through LayoutElement.ignoreLayout, and the grid is never shifted by a child
                // alignment as Unity's is.
                if (child.gameObject.activeSelf && child is RectTransform) children.Add((RectTransform)child);
            }
            if (children.Count == 0) return;
            RectOffset pad = m_Padding ?? new RectOffset();
            int columns;
            if (m_Constraint == Constraint.FixedColumnCount) columns = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) columns = Mathf.CeilToInt(children.Count / (float)m_ConstraintCount);
            else
            {
                float width = rt.rect.width - pad.horizontal;
                columns = Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            }
            columns = Mathf.Max(1, columns);
            int rows = Mathf.CeilToInt(children.Count / (float)columns);
            for (int i = 0; i < children.Count; i++)
            {
                int col, row;
                if (m_StartAxis == Axis.Horizontal) { col = i % columns; row = i / columns; }
                else { row = i % rows; col = i / rows; }
                RectTransform c = children[i];
                c.anchorMin = new Vector2(0f, 1f);
                c.anchorMax = new Vector2(0f, 1f);
                c.sizeDelta = m_CellSize;
                float x = pad.left + col * (m_CellSize.x + m_Spacing.x);
                float y = pad.top + row * (m_CellSize.y + m_Spacing.y);
                // The cell's place in this rect's local space (top-left start), whatever the anchors make of it.
                Rect r = rt.rect;
                c.localPosition = new Vector3(r.xMin + x + c.pivot.x * m_CellSize.x, r.yMax - y - (1f - c.pivot.y) * m_CellSize.y, c.localPosition.z);
            }
        }
    }
}
