// Stand-in for UnityEngine.UI: Graphic, MaskableGraphic, Image, BaseMeshEffect and the canvas rebuild of dirty graphics.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    /// <summary>
    /// Graphics marked dirty (SetVerticesDirty) are rebuilt once per frame (from Engine.OnFrame, at the start of the
    /// next frame, before Update) and on Canvas.ForceUpdateCanvases: OnPopulateMesh, then the IMeshModifiers on the object.
    /// </summary>
    public static class CanvasUpdateRegistry
    {
        private static readonly List<Graphic> s_Dirty = new List<Graphic>();

        internal static void Register(Graphic g) => Engine.Track(s_Dirty, g, Rebuild);

        public static void Rebuild()
        {
            while (s_Dirty.Count > 0)
            {
                Graphic[] batch = s_Dirty.ToArray();
                s_Dirty.Clear();
                foreach (Graphic g in batch)
                {
                    if (g != null) g.Rebuild();
                }
            }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        /// <summary>The shared default UI material (what Unity's material getter answers when none is set).</summary>
        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
        }

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        [NonSerialized] private VertexHelper m_Mesh;

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>
        /// Both bodies are empty in this stub, so layout and material changes mark nothing; Unity
        /// registers the graphic for a layout or material rebuild and fires its dirty callbacks.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            CanvasUpdateRegistry.Register(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            SetVerticesDirty();
        }

        public virtual void Rebuild()
        {
            if (!IsActive()) return;
            // The built mesh stays in m_Mesh and is never handed to the CanvasRenderer, whereas
            // Unity's rebuild fills the renderer's mesh with it.
            if (m_Mesh == null) m_Mesh = new VertexHelper();
            m_Mesh.Clear();
            OnPopulateMesh(m_Mesh);
            foreach (IMeshModifier m in GetComponents<IMeshModifier>())
            {
                Behaviour b = m as Behaviour;
                if (b == null || b.enabled) m.ModifyMesh(m_Mesh);
            }
        }

        /// <summary>The default mesh: one quad over the rect, in the graphic's color.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Headless: the tint is applied at once (no fade over time).</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Duration, ignoreTimeScale and useAlpha are ignored, so targetColor's alpha is always
            // applied; Unity keeps the renderer's alpha when useAlpha is false.
            canvasRenderer.SetColor(targetColor);
        }
    }

    /// <summary>
    /// Empty in this stub, so nothing is masked or clipped, unlike Unity, where this class handles
    /// Mask and RectMask2D.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// No mesh of its own here: every type, fill amount and sprite gets Graphic's plain quad, while
    /// Unity builds the mesh from the sprite, type and fill.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); }
        }

        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; SetVerticesDirty(); } }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic { get { return GetComponent<Graphic>(); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>Vertices and triangle indices of a graphic's mesh.</summary>
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            m_Verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        /// <summary>Replaces the mesh with a triangle list (three vertices per triangle).</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            Clear();
            for (int i = 0; i < verts.Count; i++)
            {
                m_Verts.Add(verts[i]);
                m_Indices.Add(i);
            }
        }

        /// <summary>The mesh as a triangle list: one vertex per index (six per quad).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }

        public void Dispose() { Clear(); }
    }
}
