/*
 * Defines panel descriptors, a static catalog of named panels, two uGUI Text subclasses and a
 * localizing MonoBehaviour. TextFormatted removes <a href=…> and <u> markup from its text and
 * records where each link and underline falls in the remaining string. After each mesh rebuild it
 * measures those spans with the text generator to get click rectangles and to place child Image
 * underlines. TextShortened trims text from the end and appends an ending string until the
 * generator reports every character visible, parsing rich-text tags into a TT tree so tags stay
 * paired. TextFormatted also calls this shortening through the static GetTextShortened.
 * TextLocalizer keeps a template string, either looked up or given directly, and writes its
 * formatted result to a Text and/or TextMeshProUGUI on the same object.
 */
using System.Text.RegularExpressions;

namespace FenleLio.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TextLocalization;
    using System.Linq;
    using System.Collections;
    using System.Text;
    using UnityEngine.SceneManagement;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using TMPro;

    /// <summary>
    /// Settings for one panel category; Unity serializes the public instance fields, so values can
    /// be set in the Inspector.
    /// </summary>
    [Serializable]
    public class PanelTypeData
    {
        public PanelType panelType;
        public bool isUIPanel;
        public bool hasStack;
        public bool hasBGFade;
        /// <summary>
        /// The constructor does not set this, so it stays null until it is assigned elsewhere, for
        /// example in the Inspector.
        /// </summary>
        public UI_Fade fadePrefab;

        /// <summary>
        /// Only panelType is required; the three flags default to false when omitted.
        /// </summary>
        public PanelTypeData(PanelType panelType, bool isUIPanel = false, bool hasStack = false, bool hasBGFade = false)
        {
            this.panelType = panelType;
            this.isUIPanel = isUIPanel;
            this.hasStack = hasStack;
            this.hasBGFade = hasBGFade;
        }

        /// <summary>
        /// Static, so Unity does not serialize it; it is one editor asset path shared by every
        /// instance.
        /// </summary>
        public static string bgPrefabPath = "Assets/FenleLio/Prefabs/UI/BackgroundFade.prefab";
    }

    /// <summary>
    /// Catalog of panels grouped by area; each entry pairs a PanelType with a name string such as
    /// "Menu_Settings".
    /// </summary>
    public static class Panels
    {
        public static class Game
        {
            public static readonly PanelData Hero = new PanelData(PanelType.BackgroundUI, "Game_Hero");
            public static readonly PanelData LevelUp = new PanelData(PanelType.Window, "Game_LevelUp");
            public static readonly PanelData Main = new PanelData(PanelType.BackgroundUI, "Game_Main");
            public static readonly PanelData Shop = new PanelData(PanelType.BackgroundUI, "Game_Shop");
        }

        public static class InGame
        {
            public static readonly PanelData FightBegin = new PanelData(PanelType.Popup, "InGame_FightBegin");
            public static readonly PanelData FightEnd = new PanelData(PanelType.Window, "InGame_FightEnd");
            public static readonly PanelData Main = new PanelData(PanelType.BackgroundUI, "InGame_Main");
        }

        public static class Alert
        {
            public static readonly PanelData Generic = new PanelData(PanelType.Popup, "Alert_Generic");
        }

        public static class Menu
        {
            public static readonly PanelData Arenas = new PanelData(PanelType.Window, "Menu_Arenas");
            public static readonly PanelData BuyHero = new PanelData(PanelType.Window, "Menu_BuyHero");
            public static readonly PanelData ChestOptions = new PanelData(PanelType.Window, "Menu_ChestOptions");
            public static readonly PanelData Hero = new PanelData(PanelType.Window, "Menu_Hero");
            public static readonly PanelData IAPAd = new PanelData(PanelType.Window, "Menu_IAPAd");
            public static readonly PanelData Item = new PanelData(PanelType.Window, "Menu_Item");
            public static readonly PanelData Leaderboard = new PanelData(PanelType.Window, "Menu_Leaderboard");
            public static readonly PanelData Loader = new PanelData(PanelType.OverlayUI, "Menu_Loader");
            public static readonly PanelData Main = new PanelData(PanelType.BackgroundUI, "Menu_Main");
            public static readonly PanelData Matchmaking = new PanelData(PanelType.Window, "Menu_Matchmaking");
            public static readonly PanelData NoConnection = new PanelData(PanelType.Window, "Menu_NoConnection");
            public static readonly PanelData PlayerLevelUp = new PanelData(PanelType.Popup, "Menu_PlayerLevelUp");
            public static readonly PanelData Reward = new PanelData(PanelType.Popup, "Menu_Reward");
            public static readonly PanelData RewardOpen = new PanelData(PanelType.Window, "Menu_RewardOpen");
            public static readonly PanelData RewardTutorial = new PanelData(PanelType.Window, "Menu_RewardTutorial");
            public static readonly PanelData SelectName = new PanelData(PanelType.Window, "Menu_SelectName");
            public static readonly PanelData Settings = new PanelData(PanelType.Window, "Menu_Settings");
            public static readonly PanelData Shop = new PanelData(PanelType.Popup, "Menu_Shop");
            public static readonly PanelData StartingHero = new PanelData(PanelType.Window, "Menu_StartingHero");
            public static readonly PanelData TopBar = new PanelData(PanelType.OverlayUI, "Menu_TopBar");
            public static readonly PanelData UpdateNeeded = new PanelData(PanelType.Window, "Menu_UpdateNeeded");
            public static readonly PanelData WatchAdVideo = new PanelData(PanelType.Window, "Menu_WatchAdVideo");
        }

        /// <summary>
        /// Because PanelData is a struct held in static readonly fields, the compiler rejects
        /// assigning to its fields through Panels, and reading an entry yields a copy, so catalog
        /// entries cannot be changed at run time.
        /// </summary>
        [Serializable]
        public struct PanelData
        {
            public PanelType panelType;
            public string panelName;

            public PanelData(PanelType panelType, string panelName)
            {
                this.panelType = panelType;
                this.panelName = panelName;
            }
        }
    }

    /// <summary>
    /// A span of the displayed, already stripped string: start is a character offset into it and
    /// length a character count. rects holds one rectangle per text line the span covers, in
    /// text-generator units.
    /// </summary>
    public class TextAreaFormatted
    {
        public int start;
        public int length;
        /// <summary>
        /// Cleared and refilled on every OnPopulateMesh; empty when the span lies past the visible
        /// characters.
        /// </summary>
        public List<Rect> rects;

        public TextAreaFormatted(int start, int length)
        {
            this.start = start;
            this.length = length;
            rects = new List<Rect>();
        }
    }

    /// <summary>
    /// A span that also carries the target string taken from an &lt;a href=…&gt; tag, passed to
    /// OnClickedLink when clicked.
    /// </summary>
    public class TextAreaClickable : TextAreaFormatted
    {
        public string link;

        public TextAreaClickable(string link, int start, int length) : base(start, length)
        {
            this.link = link;
        }
    }

    /// <summary>
    /// Text component whose serialized _text may contain &lt;a href=…&gt;…&lt;/a&gt; and
    /// &lt;u&gt;…&lt;/u&gt; markup. Setting text strips these tags and records their spans.
    /// OnPopulateMesh turns the spans into rectangles, OnPointerClick hit-tests link rectangles,
    /// and SetUnderlines draws child Image objects over underline rectangles.
    /// </summary>
    public class TextFormatted : Text, IPointerClickHandler
    {
        /// <summary>
        /// Raw text including link and underline markup; base.text only ever holds the stripped
        /// (and possibly shortened) result.
        /// </summary>
        [SerializeField]
        [TextArea] private string _text;

        [SerializeField]
        private bool shortenText;

        [SerializeField]
        private string textEnd = "...";

        /// <summary>
        /// Both are multiples of the font size used for rendering: the underline's distance below
        /// the line's cursor position and its height.
        /// </summary>
        [SerializeField][Range(0.8f, 1.5f)] private float underlineOffset = 1.1f;
        [SerializeField][Range(0.001f, 0.5f)] private float underlineThickness = 0.1f;

        [SerializeField] public UnityEventString OnClickedLink;
        [SerializeField] private Color underlineColor = Color.white;

        /// <summary>
        /// Rebuilt by ReadAndStripFormatting each time text is set; the rects inside are refreshed
        /// by OnPopulateMesh.
        /// </summary>
        private List<TextAreaClickable> links = new List<TextAreaClickable>();
        private List<TextAreaFormatted> underlines = new List<TextAreaFormatted>();
        /// <summary>
        /// Child RectTransforms named "Underline", reused across updates so objects are not
        /// recreated on every rebuild.
        /// </summary>
        private List<RectTransform> underlineObjects = new List<RectTransform>();
        /// <summary>
        /// Last pointer position, kept only so OnDrawGizmosSelected can draw it.
        /// </summary>
        private Vector2 lastClick;
        private bool isInit;

        /// <summary>
        /// Matches either a whole tag (&lt;…&gt;) or a run of text; Regex.Split includes captured
        /// groups in its output, so splitting yields tag tokens and text tokens in order, mixed
        /// with empty strings.
        /// </summary>
        private static Regex _regex = new Regex(@"(<.[^>]*?>)|(.*?[^<>]+)", RegexOptions.Singleline);

        public override string text
        {
            get
            {
                // Ensures the serialized markup has been applied before the first read, even if
                // Awake has not run yet.
                Initialize();
                return base.text;
            }
            set
            {
                // On the first ever set, Initialize renders the old _text before the new value
                // overwrites it below.
                Initialize();
                _text = value;
                // Fills links and underlines with offsets into this stripped string; shortening
                // runs afterwards on the stripped output.
                string output = ReadAndStripFormatting(value);
                if(shortenText)
                {
                    output = TextShortened.GetTextShortened(this, output, textEnd);
                }
                base.text = output;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        /// <summary>
        /// Runs once per instance, on Awake or on the first access to text, whichever comes first.
        /// </summary>
        private void Initialize()
        {
            if(isInit)
            {
                return;
            }
            // The flag is set before assigning text because the setter calls Initialize again;
            // without it the two would recurse without end.
            isInit = true;
            text = _text;
        }

        /// <summary>
        /// Reassigning the raw text re-runs stripping and, when shortenText is on, re-fits the text
        /// to the new rectangle size.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            text = _text;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Treats the pointer's screen position as a world point, converts it to local space,
            // then multiplies by the canvas scale factor to match the units of the rectangles
            // computed from the text generator.
            Vector2 lp = rectTransform.InverseTransformPoint(eventData.position) * canvas.scaleFactor;
            bool found = false;
            foreach(TextAreaClickable link in links)
            {
                foreach(Rect r in link.rects)
                {
                    // The first rectangle containing the point wins; its link is logged and sent
                    // to OnClickedLink, and both loops stop.
                    if(r.Contains(lp))
                    {
                        Debug.Log(link.link);
                        if(OnClickedLink != null)
                        {
                            OnClickedLink.Invoke(link.link);
                        }
                        found = true;
                        break;
                    }
                }

                if(found)
                {
                    break;
                }
            }
            lastClick = eventData.position;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            // Prefers the generator used for drawing and falls back to the layout generator when
            // it is null.
            TextGenerator tpGen = cachedTextGenerator;
            if(tpGen == null)
            {
                tpGen = cachedTextGeneratorForLayout;
            }
            // Spans that extend past this count, for example text cut off by overflow, get no
            // rectangles.
            int charactersOnScreen = tpGen.characterCountVisible;
            if(links.Count > 0)
            {
                foreach(TextAreaClickable link in links)
                {
                    link.rects.Clear();
                    if(link.start + link.length > charactersOnScreen)
                    {
                        continue;
                    }
                    link.rects.Clear();
                    // A span that wraps is split into one index pair per line. The end index is
                    // start + length, the character right after the span, so its cursor x marks
                    // where the span's last character ends.
                    List<int[]> indexBreakPoints = CheckForLineBreaks(tpGen, link.start, link.start + link.length);
                    foreach(int[] ints in indexBreakPoints)
                    {
                        Vector2 cp1 = tpGen.characters[ints[0]].cursorPos;
                        Vector2 cp2 = tpGen.characters[ints[1]].cursorPos;
                        // fontSizeUsedForBestFit is the size actually rendered, so rectangle
                        // heights follow Best Fit shrinking.
                        link.rects.Add(GetLinkRect(cp1.x, cp2.x, cp1.y, tpGen.fontSizeUsedForBestFit));
                    }
                }
            }
            if(underlines.Count > 0)
            {
                // Picks up existing "Underline" children before the rectangles are recomputed.
                GetAllUnderlineObjects();
                for(int i = 0; i < underlines.Count; i++)
                {
                    underlines[i].rects.Clear();
                    if(underlines[i].start + underlines[i].length > charactersOnScreen)
                    {
                        continue;
                    }
                    List<int[]> indexBreakPoints =
                        CheckForLineBreaks(tpGen, underlines[i].start, underlines[i].start + underlines[i].length);
                    foreach(int[] ints in indexBreakPoints)
                    {
                        Vector2 cp1 = tpGen.characters[ints[0]].cursorPos;
                        Vector2 cp2 = tpGen.characters[ints[1]].cursorPos;
                        underlines[i].rects.Add(GetUnderlineRect(cp1.x, cp2.x, cp1.y, tpGen.fontSizeUsedForBestFit));
                    }
                }
            }
            // Underline objects are placed one frame later by the coroutine, so the child
            // hierarchy is not changed during mesh population; in edit mode SetUnderlines must be
            // called directly.
            if(Application.isPlaying)
            {
                StartCoroutine(DelayedSetUnderlines());
            }
        }

        /// <summary>
        /// Returns the text with every tag token removed and tag contents kept, e.g. "Tap
        /// &lt;b&gt;here&lt;/b&gt;" becomes "Tap here". Null or empty input is returned unchanged,
        /// and links and underlines are not touched.
        /// </summary>
        public static string RemoveAllFormatting(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return value;
            }

            // text is split into the raw string (str) and the regex components (regexMatched)
            string[] stripped = _regex.Split(value);
            var sb = new StringBuilder();

            // only take the raw string, not the regex stuff
            foreach(var str in stripped)
            {
                if(str.Length <= 0)
                {
                    continue;
                }
                // Any token starting with "<" is a tag match, so only the tag itself is dropped
                // and the enclosed text is appended as a separate token.
                if(str.StartsWith("<"))
                { // just remove the beginning, not the "content"
                    continue;
                }
                sb.Append(str);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Strips only link and underline tags and records their spans in the output. For "Tap
        /// &lt;a href=shop&gt;here&lt;/a&gt;!" it returns "Tap here!" with one link "shop" at start
        /// 4, length 4. Other tags such as &lt;b&gt; stay in the output and count toward the
        /// offsets.
        /// </summary>
        private string ReadAndStripFormatting(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return value;
            }

            // text is split into the raw string (str) and the regex components (regexMatched)
            string[] stripped = _regex.Split(value);
            var sb = new StringBuilder();

            // Spans from a previous text are discarded, so each set describes only the current
            // string.
            links.Clear();
            underlines.Clear();
            // Placeholders so a closing tag always has an object to finish; an opening tag
            // replaces the pending one, so spans of the same kind do not nest.
            TextAreaClickable newLink = new TextAreaClickable(string.Empty, 0, 0);
            TextAreaFormatted newUnderline = new TextAreaFormatted(0, 0);

            // only take the raw string, not the regex stuff
            foreach(string str in stripped)
            {
                if(str.Length <= 0)
                {
                    continue;
                }
                if(str.StartsWith("<a href="))
                {
                    // Drops the 8 characters of "<a href=" and then the final ">", so "<a
                    // href=shop>" yields "shop"; any quotes around the value are kept.
                    string strNew = str.Remove(0, 8);
                    strNew = strNew.Remove(strNew.Length - 1, 1);
                    // The span starts at the current length of the stripped output, i.e. at the
                    // next character that will be appended.
                    newLink = new TextAreaClickable(strNew, sb.Length, 0);
                }
                else if(str.Equals("</a>"))
                {
                    // The length is everything appended since the opening tag; the span is only
                    // registered in links when its closing tag is reached.
                    newLink.length = sb.Length - newLink.start;
                    links.Add(newLink);
                }
                else if(str.Equals("<u>"))
                {
                    newUnderline = new TextAreaFormatted(sb.Length, 0);
                }
                else if(str.Equals("</u>"))
                {
                    newUnderline.length = sb.Length - newUnderline.start;
                    underlines.Add(newUnderline);
                }
                else
                {
                    // Plain text and every tag other than the four handled above are copied
                    // through unchanged.
                    sb.Append(str);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The clickable area spans the line from x1 to x2 and reaches 1.1 × font size down from
        /// the cursor y; with size 40 it is 44 units tall, ending at y.
        /// </summary>
        private Rect GetLinkRect(float x1, float x2, float y, int size)
        {
            float offset = size * 1.1f;
            return new Rect(x1, y - offset, x2 - x1, offset);
        }

        /// <summary>
        /// With size 40, offset 1.1 and thickness 0.1, the bar starts 44 units below the cursor y
        /// and is 4 units tall.
        /// </summary>
        private Rect GetUnderlineRect(float x1, float x2, float y, int size)
        {
            float offset = size * underlineOffset;
            float thickness = size * underlineThickness;
            return new Rect(x1, y - offset, x2 - x1, thickness);
        }

        /// <summary>
        /// Splits the inclusive index range [start, end] wherever the cursor y changes, recursing
        /// on the remainder. For 10..20 with a wrap before 15 it returns [10,14] and [15,20].
        /// </summary>
        private List<int[]> CheckForLineBreaks(TextGenerator cTextGen, int start, int end)
        {
            List<int[]> newInts = new List<int[]>();
            UICharInfo ici1 = cTextGen.characters[start];
            bool hasLineBreak = false;
            for(int i = start+1; i <= end; i++)
            {
                UICharInfo ici2 = cTextGen.characters[i];
                // A small tolerance so float noise on the same line is not taken for a line break.
                if(Mathf.Abs(ici1.cursorPos.y - ici2.cursorPos.y) > 0.01f)
                {
                    newInts.Add(new int[] {start, i - 1});
                    // Each pair ends at the last character on its line (i - 1), and the next line
                    // is scanned from i.
                    newInts.AddRange(CheckForLineBreaks(cTextGen, i, end));
                    hasLineBreak = true;
                    break;
                }
            }
            if(!hasLineBreak)
            {
                newInts.Add(new int[] {start, end});
            }
            return newInts;
        }

        private IEnumerator DelayedSetUnderlines()
        {
            // Waits one frame so rectangles from OnPopulateMesh exist before the child objects are
            // placed.
            yield return null;
            SetUnderlines();
        }

        /// <summary>
        /// Matches child Image objects to underline rectangles in order, creating objects when
        /// there are too few. When the text has no underlines, it destroys every existing underline
        /// child.
        /// </summary>
        public void SetUnderlines()
        {
            if(underlines.Count > 0) // If this text area contains underlines
            {
                GetAllUnderlineObjects();
                // Rectangles are in generator units; dividing by the world scale converts them to
                // this transform's local units.
                float scaleFactor = 1f/transform.lossyScale.y;
                int amountOfUnderlines = 0;
                for(int i = 0; i < underlines.Count; i++)
                {
                    amountOfUnderlines += underlines[i].rects.Count;
                }
                // Creates enough children for every rectangle of every underline span; a wrapped
                // underline needs one object per line.
                while(underlineObjects.Count < amountOfUnderlines)
                {
                    underlineObjects.Add(CreateUnderlineObject());
                }
                // A single running index walks the object list while the nested loops walk spans
                // and their rectangles.
                int underlineObjectIndex = 0;
                for(int i = 0; i < underlines.Count; i++)
                {
                    for(int j = 0; j < underlines[i].rects.Count; j++)
                    {
                        Rect rect = underlines[i].rects[j];
                        Image image = underlineObjects[underlineObjectIndex].GetComponent<Image>();
                        image.color = underlineColor;
                        underlineObjects[underlineObjectIndex].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.size.x * scaleFactor);
                        underlineObjects[underlineObjectIndex].SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.size.y * scaleFactor);
                        // A new RectTransform has its pivot at the centre by default, so placing
                        // it at the rectangle's centre lines it up with the rectangle.
                        underlineObjects[underlineObjectIndex].localPosition = rect.center * scaleFactor;
                        underlineObjectIndex++;
                    }
                }
            }
            else // There are no underlines in this text area
            {
                // Existing children are collected first so that underlines left over from an
                // earlier text are destroyed too.
                GetAllUnderlineObjects();
                if(underlineObjects.Count > 0)
                {
                    foreach(RectTransform rt in underlineObjects)
                    {
                        Destroy(rt.gameObject);
                    }
                    underlineObjects.Clear();
                }
            }
        }

        /// <summary>
        /// Adds every child named "Underline" that is not yet tracked, so objects created earlier
        /// or saved with the scene are reused, then drops null entries from the list.
        /// </summary>
        private void GetAllUnderlineObjects()
        {
            for(int i = 0; i < transform.childCount; i++)
            {
                if(transform.GetChild(i).name == "Underline")
                {
                    RectTransform child = transform.GetChild(i).GetComponent<RectTransform>();
                    if(!underlineObjects.Contains(child))
                    {
                        underlineObjects.Add(child);
                    }
                }
            }
            while(underlineObjects.Contains(null))
            {
                underlineObjects.Remove(null);
            }
        }

        private RectTransform CreateUnderlineObject()
        {
            GameObject underlineObject = new GameObject("Underline");
            var childRectTransform = underlineObject.AddComponent<RectTransform>();
            // Passing false keeps the local transform values, so the new object starts at the
            // parent's origin, ready for SetUnderlines to position it.
            childRectTransform.SetParent(transform, false);
            Image image = underlineObject.AddComponent<Image>();
            image.color = underlineColor;
            return childRectTransform;
        }

        /// <summary>
        /// Editor aid: a red sphere at the last click, blue boxes for link areas and
        /// underline-coloured boxes for underline areas; the colour is reset to white afterwards.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(lastClick, 10 * canvas.scaleFactor);
            Gizmos.color = Color.blue;
            foreach(TextAreaClickable link in links)
            {
                foreach(Rect r in link.rects)
                {
                    // Rectangles are relative to the text, so the transform's world position is
                    // added to draw them in place.
                    Vector3 pos = (Vector2)transform.position + r.center;
                    Gizmos.DrawWireCube(pos, r.size);
                }
            }
            Gizmos.color = underlineColor;
            foreach(TextAreaFormatted underline in underlines)
            {
                foreach(Rect r in underline.rects)
                {
                    Vector3 pos = (Vector2)transform.position + r.center;
                    Gizmos.DrawWireCube(pos, r.size);
                }
            }
            Gizmos.color = Color.white;
        }
    }

    /// <summary>
    /// Holds a template string, either fetched from Localizer by id and TextType or given directly,
    /// and writes it, optionally string.Format-ed, to a Text and/or TextMeshProUGUI on the same
    /// GameObject.
    /// </summary>
    public class TextLocalizer : MonoBehaviour
    {
        private Text _textComponent;
        private TextMeshProUGUI _textMeshProComponent;

        [SerializeField]
        private TextType textType;

        private bool isInit;

        /// <summary>
        /// The unformatted template; the formatted result goes only to the text components, so this
        /// can be formatted again with new parameters.
        /// </summary>
        [TextArea(3, 10)]
        [SerializeField]
        private string localizedText = string.Empty;

        [SerializeField]
        private string localizerId = string.Empty;

        /// <summary>
        /// Looks up the component lazily when the cached reference is null. The private SetText
        /// reads the field directly and relies on Initialize having filled it.
        /// </summary>
        public Text textComponent
        {
            get
            {
                if(_textComponent == null)
                {
                    _textComponent = GetComponent<Text>();
                }
                return _textComponent;
            }
        }

        public TextMeshProUGUI TextMeshProComponent
        {
            get
            {
                if(_textMeshProComponent == null)
                {
                    _textMeshProComponent = GetComponent<TextMeshProUGUI>();
                }
                return _textMeshProComponent;
            }
        }

        public string Text
        {
            get { return localizedText; }
        }

        public TextType TextType
        {
            get { return textType; }
        }

        public string LocalizerId
        {
            get { return localizerId; }
        }

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Runs once; caches both component kinds, as either may be absent, and applies the
        /// serialized text.
        /// </summary>
        private void Initialize()
        {
            if(isInit)
            {
                return;
            }
            isInit = true;
            _textComponent = GetComponent<Text>();
            _textMeshProComponent = GetComponent<TextMeshProUGUI>();
            RefreshText();
        }

        /**
         *  Only used in editor
         **/
        private void OnValidate()
        {
            // Initialize already refreshes on its first run, so the first validation refreshes
            // twice; later validations refresh once.
            Initialize();
            RefreshText();
        }

        public void RefreshText()
        {
            // An id together with a TextType takes priority; otherwise the stored literal text is
            // shown. When both are empty nothing is written.
            if(textType != TextType.None && localizerId.Length > 0)
            {
                SetText(localizerId, textType);
            }
            else if(localizedText.Length > 0)
            {
                SetText(localizedText);
            }
        }

        /**
         *  Sets the text with the localizerId and localized text
         *  param formatParams is the params to be formated in the end result, for instance {0} or {1}
         **/
        public void SetText(string localizerId, TextType textType, params string[] formatParams)
        {
            Initialize();
            this.textType = textType;
            this.localizerId = localizerId;
            // The looked-up string replaces the template, so later RefreshText or SetTextParams
            // calls format this value.
            localizedText = Localizer.GetString(localizerId, textType);
            SetTextParams(formatParams);
        }

        /**
         *  Sets the text with a non-localized text, saves formatParams in case the text will be changed (after a language change for instance)
         **/
        public void SetText(string nonLocalizedText, params string[] formatParams)
        {
            Initialize();
            // Clearing the id and type makes RefreshText show this literal instead of looking up
            // the old id.
            localizerId = string.Empty;
            textType = TextType.None;
            localizedText = nonLocalizedText;
            SetTextParams(formatParams);
        }

        /**
         *  Fetches the current localizedText and formats it with the formatParams with string.Format
         **/
        public void SetTextParams(params string[] formatParams)
        {
            // With parameters, e.g. template "Level {0}" and ["5"], the components show "Level 5".
            // string.Format throws FormatException when the template references an index past the
            // given parameters.
            if(formatParams != null && formatParams.Length > 0)
            {
                // A single string argument binds to the private SetText(string) overload, which is
                // preferred over the params form, so localizedText keeps the unformatted template.
                SetText(string.Format(localizedText, formatParams));
            }
            else
            {
                SetText(localizedText);
            }
        }

        /// <summary>
        /// Writes to whichever cached components exist, so an object with both a Text and a
        /// TextMeshProUGUI gets the same text in both.
        /// </summary>
        private void SetText(string text)
        {
            if(_textComponent != null)
            {
                _textComponent.text = text;
            }
            if(_textMeshProComponent != null)
            {
                _textMeshProComponent.text = text;
            }
        }
    }

    /// <summary>
    /// Text component that shortens its content to fit its rectangle. ExecuteInEditMode lets
    /// resizing in the editor re-run the shortening as well.
    /// </summary>
    [ExecuteInEditMode]
    public class TextShortened : Text
    {
        /// <summary>
        /// The full, unshortened text, reapplied whenever the rectangle changes size.
        /// </summary>
        [TextArea][SerializeField] private string _text = string.Empty;
        [SerializeField] private string textEnd = "...";

        public override string text
        {
            get { return base.text; }
            set
            {
                _text = value;
                base.text = GetTextShortened(this, _text, textEnd);
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            text = _text;
        }

        /// <summary>
        /// Returns text unchanged when it fits in textComp's rectangle. Otherwise it drops
        /// characters from the end and appends endString. A null text throws on the Length check.
        /// Tags are handled through the TT tree so opening and closing tags stay paired.
        /// </summary>
        public static string GetTextShortened(Text textComp, string text, string endString)
        {
            if(text.Length <= 0)
            {
                return text;
            }
            // Link and underline tags are skipped while parsing, so they are absent from every
            // string returned from here on.
            TTList ttl = TTList.FromString(text);
            TextGenerator textGen = textComp.cachedTextGenerator;
            // Generation settings for the current rectangle size, so the fit is tested against the
            // space actually available.
            TextGenerationSettings tgs = textComp.GetGenerationSettings(textComp.rectTransform.rect.size);
            string formattedText = ttl.fullText;
            int length = formattedText.Length;
            if(TextFitsInArea(textGen, tgs, formattedText)) // If the full text fits in the area
            {
                return formattedText;
            }
            // The failed fit above left the generator populated with the full text. For 20
            // characters with 15 visible, this first guess is 5.
            int charsToRemove = length - textGen.characterCountVisible;
            // If the guess plus the ending already fits, too much may have been removed, so
            // AddChars tries removing fewer; otherwise RemoveChars removes more.
            if(TextFitsInArea(textGen, tgs, ttl.GetTextMinusChars(charsToRemove) + endString))
            {
                return AddChars(textGen, tgs, ttl, charsToRemove, endString);
            }
            return RemoveChars(textGen, tgs, ttl, charsToRemove, endString, length);
        }

        /// <summary>
        /// Steps charsToRemove down by one per call and returns the last count that still fits with
        /// endString. E.g. starting from 5, if removing 4 no longer fits it returns the text minus
        /// 5 plus endString.
        /// </summary>
        private static string AddChars(TextGenerator textGen, TextGenerationSettings tgs, TTList ttl, int charsToRemove, string endString)
        {
            charsToRemove--;
            // Once the count reaches zero, the untrimmed text is returned if it fits; otherwise
            // the text minus one character plus the ending.
            if(charsToRemove <= 0)
            {
                string newStr = ttl.fullText;
                if(!TextFitsInArea(textGen, tgs, newStr))
                {
                    return ttl.GetTextMinusChars(charsToRemove + 1) + endString;
                }
                return newStr;
            }
            string newText = ttl.GetTextMinusChars(charsToRemove);
            if(!TextFitsInArea(textGen, tgs, newText + endString))
            {
                return ttl.GetTextMinusChars(charsToRemove + 1) + endString;
            }
            // Stops with an empty string when trimming has left nothing to show.
            if(newText.Length <= 0)
            {
                return string.Empty;
            }
            return AddChars(textGen, tgs, ttl, charsToRemove, endString);
        }

        /// <summary>
        /// Steps charsToRemove up by one per call until the trimmed text plus endString fits. It
        /// returns an empty string once the count reaches the full text length.
        /// </summary>
        private static string RemoveChars(TextGenerator textGen, TextGenerationSettings tgs, TTList ttl, int charsToRemove, string endString, int fullTextLength)
        {
            charsToRemove++;
            if(charsToRemove >= fullTextLength)
            {
                return string.Empty;
            }
            string newText = ttl.GetTextMinusChars(charsToRemove);
            if(TextFitsInArea(textGen, tgs, newText + endString))
            {
                return newText + endString;
            }
            return RemoveChars(textGen, tgs, ttl, charsToRemove, endString, fullTextLength);
        }

        /// <summary>
        /// Fits means every character of the string is reported visible. Populating overwrites the
        /// generator's state, so it afterwards reflects the last string tested.
        /// </summary>
        protected static bool TextFitsInArea(TextGenerator textGen, TextGenerationSettings tgs, string text)
        {
            textGen.Populate(text, tgs);
            return text.Length == textGen.characterCountVisible;
        }

        /// <summary>
        /// Node of a parsed rich-text tree. GetTextMinusChars removes characters from the end and
        /// reports how many were still left to remove, so a sibling further left can take them.
        /// </summary>
        public abstract class TT // Formatted text elements
        {
            /// <summary>
            /// Exact type comparison, so a subclass of TTString or TTTag would not count.
            /// </summary>
            public bool isString
            {
                get { return GetType() == typeof(TTString); }
            }

            public bool isTag
            {
                get { return GetType() == typeof(TTTag); }
            }

            public TTString asString
            {
                get { return (TTString) this; }
            }

            public TTTag asTag
            {
                get { return (TTTag)this; }
            }

            public virtual string fullText
            {
                get {return GetTextMinusChars(0);}
            }

            /// <summary>
            /// Convenience overload that discards the remaining count.
            /// </summary>
            public virtual string GetTextMinusChars(int amountToRemove)
            {
                int dummyInt = 0;
                return GetTextMinusChars(amountToRemove, out dummyInt);
            }

            /**
             *  Removes X amount of characters from the text, starts from the last character
             **/
            public abstract string GetTextMinusChars(int amountToRemove, out int amountToRemoveRemaining);
        }

        public class TTString : TT // Simple string
        {
            public string content;

            public TTString(string content)
            {
                this.content = content;
            }

            /// <summary>
            /// "Hello" minus 2 gives "Hel" with 0 remaining; minus 7 gives "" with 2 remaining.
            /// Zero or a negative count returns the content unchanged.
            /// </summary>
            public override string GetTextMinusChars(int amountToRemove, out int amountToRemoveRemaining)
            {
                if(amountToRemove <= 0)
                {
                    amountToRemoveRemaining = 0;
                    return content;
                }
                if(content.Length <= amountToRemove)
                {
                    amountToRemoveRemaining = amountToRemove - content.Length;
                    return string.Empty;
                }
                amountToRemoveRemaining = 0;
                int index = content.Length - amountToRemove;
                if(index >= 1)
                {
                    return content.Substring(0, index);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A start tag, its parsed content and the matching end tag, e.g. &lt;b&gt;…&lt;/b&gt;.
        /// endTag is filled in only when FromString meets the closing tag.
        /// </summary>
        public class TTTag : TT // If string begins with "<" this is an object with a content and a opposite tag, for instance <b> content </b>
        {
            public string startTag;
            public TTList content;
            public string endTag;

            public TTTag(string startTag)
            {
                this.startTag = startTag;
                this.content = new TTList();
            }

            public override string GetTextMinusChars(int amountToRemove, out int amountToRemoveRemaining)
            {
                // The same variable receives what the content could not absorb.
                string newStr = content.GetTextMinusChars(amountToRemove, out amountToRemove);
                if(newStr.Length > 0)
                {
                    //Return the formatted tags together
                    if(newStr.Length > 0)
                    {
                        newStr = startTag + newStr + endTag;
                    }
                }
                else
                {
                    //Remove the amount of characters that would have been in the tags
                    amountToRemove -= startTag.Length + endTag.Length;
                }
                amountToRemoveRemaining = amountToRemove;
                return newStr;
            }
        }

        /// <summary>
        /// Ordered sequence of nodes; a TTTag's content is itself a TTList, giving the nesting.
        /// </summary>
        public class TTList : TT // A list of TT
        {
            public List<TT> content;

            public TTList()
            {
                this.content = new List<TT>();
            }

            public override string GetTextMinusChars(int amountToRemove, out int amountToRemoveRemaining)
            {
                string newStr = string.Empty;
                // Walks from the last element backwards so removal happens at the end, prepending
                // each result and handing the leftover count to the element on its left.
                for(int i = content.Count - 1; i >= 0; i--)
                {
                    newStr = content[i].GetTextMinusChars(amountToRemove, out amountToRemove) + newStr;
                }
                amountToRemoveRemaining = amountToRemove;
                return newStr;
            }

            /**
             *  Takes the text and turns it into a TTList
             **/
            private static Regex _regex = new Regex(@"(<.[^>]*?>)|([^<>]+)", RegexOptions.Singleline);
            /// <summary>
            /// Parser state lives in static fields and is reset at the start of each FromString
            /// call, so all callers share it.
            /// </summary>
            private static List<TTList> stack = new List<TTList>();
            private static TTList currentList;
            private static TTList startList;

            /// <summary>
            /// Builds a tree from the string: "&lt;b&gt;Hi&lt;/b&gt; you" becomes a
            /// TTTag("&lt;b&gt;") holding "Hi" with end "&lt;/b&gt;", followed by the string "
            /// you".
            /// </summary>
            public static TTList FromString(string s)
            {
                stack = new List<TTList>();
                currentList = new TTList();
                startList = currentList;
                string[] stripped = _regex.Split(s);
                foreach(string str in stripped)
                {
                    // Link and underline tags are skipped, but the text between them is kept as
                    // plain strings.
                    if(str.Length <= 0 || str.StartsWith("<a") || str.StartsWith("<u") || str.StartsWith("</a") || str.StartsWith("</u"))
                    {
                        continue;
                    }
                    if(str.StartsWith("</")) // This is the end of a tag
                    {
                        // A closing tag returns to the parent list. That list's last element must
                        // be the TTTag that was opened, and it receives this end tag; a closing
                        // tag without any opener indexes an empty stack and throws.
                        currentList = stack[stack.Count - 1];
                        stack.RemoveAt(stack.Count - 1);
                        if(currentList.content[currentList.content.Count - 1].isTag )
                        {
                            TTTag tag = currentList.content[currentList.content.Count - 1].asTag;
                            tag.endTag = str;
                        }
                        else
                        {
                            Debug.LogError("Formatting error!!");
                        }
                    }
                    else if(str.StartsWith("<")) // This is the beginning of a tag
                    {
                        // An opening tag is added to the current list, and following tokens go
                        // into its content until the closing tag pops back.
                        TTTag tag = new TTTag(str);
                        currentList.content.Add(tag);
                        stack.Add(currentList);
                        currentList = tag.content;
                    }
                    else // This is just a simple string
                    {
                        TTString plainText = new TTString(str);
                        currentList.content.Add(plainText);
                    }
                }
                return startList;
            }
        }
    }
}
