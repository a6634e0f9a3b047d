// Stand-in for UnityEngine.UI.Text: the legacy UI text, laid out by the headless TextGenerator.
// Serialized fields (prefab data): m_Text, m_FontSize, m_LineSpacing, m_RichText, m_Alignment, m_BestFit,
// m_MinSize, m_MaxSize, m_HorizontalOverflow, m_VerticalOverflow (+ Graphic's m_Color, m_Material, m_RaycastTarget).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        [NonSerialized] private TextGenerator m_TextCache;
        [NonSerialized] private TextGenerator m_TextCacheForLayout;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        /// <summary>
        /// Unity's setter returns early when the value is unchanged and also marks layout dirty;
        /// this one always marks only vertices dirty.
        /// </summary>
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetVerticesDirty(); } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; SetVerticesDirty(); } }

        /// <summary>The generator of the last mesh rebuild (or of whoever populated it last).</summary>
        public TextGenerator cachedTextGenerator
        {
            get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
        }

        public TextGenerator cachedTextGeneratorForLayout
        {
            get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                generationExtents = extents,
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                textAnchor = m_Alignment,
                resizeTextForBestFit = m_BestFit,
                resizeTextMinSize = m_MinSize,
                resizeTextMaxSize = m_MaxSize,
                horizontalOverflow = m_HorizontalOverflow,
                verticalOverflow = m_VerticalOverflow,
                color = color,
                pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
            };
        }

        /// <summary>
        /// Unity's Text returns early when its font is null and scales vertices by its pixels per
        /// unit; this stub has no font and copies the generator's quads as they are.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            Vector2 extents = rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            cachedTextGenerator.PopulateWithErrors(text, GetGenerationSettings(extents), gameObject);
            toFill.Clear();
            IList<UIVertex> verts = cachedTextGenerator.verts;
            var quad = new UIVertex[4];
            for (int i = 0; i + 3 < verts.Count; i += 4)
            {
                for (int j = 0; j < 4; j++) quad[j] = verts[i + j];
                toFill.AddUIVertexQuad(quad);
            }
        }
    }
}
