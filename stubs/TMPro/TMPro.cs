// Stand-in for TextMeshPro (TMPro): TMP_Text, TextMeshProUGUI and TMP_InputField; text held as set, laid out by the headless TextGenerator.
// Serialized: m_text, m_fontSize, m_enableAutoSizing, m_fontSizeMin, m_fontSizeMax, m_isRichText, m_enableWordWrapping (+ Graphic's m_Color).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;

        [NonSerialized] private TextGenerator m_Generator;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (value == null) value = string.Empty;
                if (m_text == value) return;
                m_text = value;
                SetVerticesDirty();
            }
        }

        public void SetText(string text) { this.text = text; }

        private TextGenerationSettings Settings(Vector2 extents)
        {
            // Font sizes, including the auto-size minimum and maximum, are rounded to whole
            // numbers for TextGenerator in this stub, while TextMeshPro keeps fractional point
            // sizes.
            return new TextGenerationSettings
            {
                generationExtents = extents,
                fontSize = Mathf.RoundToInt(m_fontSize),
                lineSpacing = 1f,
                richText = m_isRichText,
                horizontalOverflow = m_enableWordWrapping ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow,
                verticalOverflow = VerticalWrapMode.Overflow,
                resizeTextForBestFit = m_enableAutoSizing,
                resizeTextMinSize = Mathf.RoundToInt(m_fontSizeMin),
                resizeTextMaxSize = Mathf.RoundToInt(m_fontSizeMax),
                pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
                color = color,
            };
        }

        private TextGenerator Generator { get { return m_Generator ?? (m_Generator = new TextGenerator()); } }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            Vector2 extents = rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            TextGenerationSettings s = Settings(extents);
            if (m_enableAutoSizing) s.verticalOverflow = VerticalWrapMode.Truncate;
            Generator.Populate(m_text, s);
            toFill.Clear();
            var quad = new UIVertex[4];
            for (int i = 0; i + 3 < Generator.verts.Count; i += 4)
            {
                for (int j = 0; j < 4; j++) quad[j] = Generator.verts[i + j];
                toFill.AddUIVertexQuad(quad);
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// An input field: setting text shows it on m_TextComponent (m_CharacterLimit applies). The host types by setting text.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] protected string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        /// <summary>
        /// sendCallback is ignored in this stub and no change event is raised, unlike TextMeshPro's
        /// input field, which invokes onValueChanged when sendCallback is true.
        /// </summary>
        protected virtual void SetText(string value, bool sendCallback)
        {
            if (value == null) value = string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
    }
}
