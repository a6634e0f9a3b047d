// Stand-in for UnityEngine text layout: TextGenerator, TextGenerationSettings, UICharInfo, UIVertex and the text enums.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = new Vector3(0f, 0f, -1f),
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
        };
    }

    public struct UICharInfo
    {
        /// <summary>Top-left of the character, in the generator's space (origin at the rect's pivot).</summary>
        public Vector2 cursorPos;
    }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    /// <summary>
    /// Headless text layout with a fixed-advance font: each character is half the font size wide, a line is
    /// 1.15 × font size × lineSpacing high. Wraps at spaces (or mid-word when a word is longer than the line), honours
    /// "\n", rich-text tags take no room, Truncate hides the lines below the extents, best fit picks the largest size
    /// from max down to min at which everything is visible. Every character of a visible line counts as visible.
    /// </summary>
    public class TextGenerator
    {
        public const float AdvancePerSize = 0.5f;
        public const float LineHeightPerSize = 1.15f;
        private static readonly Regex s_Tag = new Regex(@"</?(b|i|size|color|material|quad)(=[^<>]*)?>", RegexOptions.IgnoreCase);

        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<UICharInfo> m_Chars = new List<UICharInfo>();
        private string m_LastString;
        private TextGenerationSettings m_LastSettings;
        private bool m_Valid;

        public TextGenerator() { }

        public IList<UIVertex> verts { get { return m_Verts; } }
        /// <summary>
        /// Unity's generator also reports its lines (lineCount and lines); this stub keeps the line
        /// breaks only inside Layout and exposes none of them.
        /// </summary>
        public IList<UICharInfo> characters { get { return m_Chars; } }
        public int characterCountVisible { get; private set; }
        public int fontSizeUsedForBestFit { get; private set; }

        /// <summary>
        /// The context object is ignored and nothing is logged; Unity's PopulateWithErrors logs any
        /// layout errors against that object.
        /// </summary>
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            return Populate(str, settings);
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            if (m_Valid && m_LastString == str && m_LastSettings.Equals(settings)) return true;
            m_LastString = str;
            m_LastSettings = settings;
            m_Valid = true;

            int size = Math.Max(1, settings.fontSize);
            if (settings.resizeTextForBestFit)
            {
                int max = Math.Max(1, settings.resizeTextMaxSize), min = Math.Max(1, Math.Min(settings.resizeTextMinSize, max));
                size = min;
                for (int s = max; s >= min; s--)
                {
                    if (Layout(str, settings, s) == str.Length) { size = s; break; }
                }
            }
            fontSizeUsedForBestFit = size;
            characterCountVisible = Layout(str, settings, size);
            return true;
        }

        /// <summary>Lays out str at the given size into chars/lines/verts; returns the number of visible characters.</summary>
        private int Layout(string str, TextGenerationSettings settings, int size)
        {
            m_Verts.Clear();
            m_Chars.Clear();

            float advance = size * AdvancePerSize;
            float lineHeight = size * LineHeightPerSize * (settings.lineSpacing == 0f ? 1f : settings.lineSpacing);
            Vector2 ext = settings.generationExtents;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap;

            // Zero-width characters: rich text tags.
            var zero = new bool[str.Length];
            if (settings.richText)
            {
                // In Unity a quad tag takes room in the line as a placeholder for an image; here
                // it is hidden and takes no room, like the other tags.
                foreach (Match m in s_Tag.Matches(str))
                {
                    for (int i = m.Index; i < m.Index + m.Length; i++) zero[i] = true;
                }
            }

            // Break into lines: list of [start, end) and widths.
            var starts = new List<int>();
            var widths = new List<float>();
            int lineStart = 0, lastSpace = -1;
            float width = 0f, widthAtSpace = 0f;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\n')
                {
                    starts.Add(lineStart); widths.Add(width);
                    lineStart = i + 1; width = 0f; lastSpace = -1;
                    continue;
                }
                if (zero[i]) continue;
                if (wrap && ext.x > 0f && width + advance > ext.x + 0.001f && i > lineStart && c != ' ')
                {
                    if (lastSpace >= lineStart)
                    {
                        starts.Add(lineStart); widths.Add(widthAtSpace);
                        width -= widthAtSpace + advance;
                        lineStart = lastSpace + 1;
                    }
                    else
                    {
                        starts.Add(lineStart); widths.Add(width);
                        lineStart = i; width = 0f;
                    }
                    lastSpace = -1;
                }
                if (c == ' ') { lastSpace = i; widthAtSpace = width; }
                width += advance;
            }
            starts.Add(lineStart); widths.Add(width);

            int lineCountAll = starts.Count;
            int visibleLines = lineCountAll;
            if (settings.verticalOverflow == VerticalWrapMode.Truncate)
            {
                visibleLines = Math.Min(lineCountAll, (int)Math.Floor((ext.y + 0.001f) / lineHeight));
            }

            float totalHeight = visibleLines * lineHeight;
            int h = (int)settings.textAnchor % 3, v = (int)settings.textAnchor / 3;
            float left = -ext.x * settings.pivot.x, top = ext.y * (1f - settings.pivot.y);
            float yStart = top - (ext.y - totalHeight) * (v * 0.5f);

            int visible = 0;
            for (int l = 0; l < visibleLines; l++)
            {
                int end = l + 1 < lineCountAll ? starts[l + 1] : str.Length;
                float x = left + (ext.x - widths[l]) * (h * 0.5f);
                float y = yStart - l * lineHeight;
                for (int i = starts[l]; i < end; i++)
                {
                    bool hidden = zero[i] || str[i] == '\n';
                    float w = hidden ? 0f : advance;
                    m_Chars.Add(new UICharInfo { cursorPos = new Vector2(x, y) });
                    if (!hidden && !char.IsWhiteSpace(str[i])) AddQuad(x, y, w, lineHeight, settings.color);
                    x += w;
                    visible++;
                }
            }
            return visible;
        }

        private void AddQuad(float x, float y, float w, float hgt, Color color)
        {
            UIVertex vtx = UIVertex.simpleVert;
            vtx.color = color;
            vtx.position = new Vector3(x, y); vtx.uv0 = new Vector2(0f, 1f); m_Verts.Add(vtx);
            vtx.position = new Vector3(x + w, y); vtx.uv0 = new Vector2(1f, 1f); m_Verts.Add(vtx);
            vtx.position = new Vector3(x + w, y - hgt); vtx.uv0 = new Vector2(1f, 0f); m_Verts.Add(vtx);
            vtx.position = new Vector3(x, y - hgt); vtx.uv0 = new Vector2(0f, 0f); m_Verts.Add(vtx);
        }
    }
}
