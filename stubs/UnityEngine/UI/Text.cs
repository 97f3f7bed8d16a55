// Stand-in for UnityEngine.UI.Text (plain .NET): holds the text and font values; layout sizes are estimated.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        private static readonly Regex s_RichTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] private float m_LineSpacing = 1f;
        [NonSerialized] private TextGenerator m_TextCache;
        [NonSerialized] private TextGenerator m_TextCacheForLayout;
        [NonSerialized] protected bool m_DisableFontTextureRebuiltCallback;

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; }
                else if (m_Text != value) m_Text = value;
                else return;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
        public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }

        public TextGenerator cachedTextGenerator { get { return m_TextCache ?? (m_TextCache = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); } }

        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                if (c == null) return 1f;
                // Always the canvas scale factor here, or 1 when there is no canvas or the factor
                // is not above 0; for a non-dynamic font Unity uses the font's size over fontSize.
                return c.scaleFactor > 0f ? c.scaleFactor : 1f;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var s = new TextGenerationSettings();
            s.generationExtents = extents;
            s.font = m_Font;
            s.fontSize = m_FontSize;
            s.fontStyle = m_FontStyle;
            s.color = color;
            s.lineSpacing = m_LineSpacing;
            s.richText = m_RichText;
            s.textAnchor = m_Alignment;
            s.scaleFactor = pixelsPerUnit;
            s.resizeTextForBestFit = m_BestFit;
            s.resizeTextMinSize = m_MinSize;
            s.resizeTextMaxSize = m_MaxSize;
            s.updateBounds = false;
            s.verticalOverflow = m_VerticalOverflow;
            s.horizontalOverflow = m_HorizontalOverflow;
            s.generateOutOfBounds = true;
            s.pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f);
            return s;
        }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int i = (int)anchor;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }

        /// <summary>
        /// Leaves the mesh empty, so mesh effects get no vertices; Unity fills it from the text
        /// generator's glyph quads.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }

        // No font engine: a glyph is taken as one em wide for CJK and wide symbols, 0.55 em otherwise.
        private float LineWidth(string line)
        {
            float w = 0f;
            foreach (char ch in line) w += ch >= 0x2E80 ? 1f : 0.55f;
            return w * m_FontSize;
        }
        private string Visible() { string t = m_Text ?? ""; return m_RichText ? s_RichTag.Replace(t, "") : t; }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get { return 0f; } }
        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (string line in Visible().Split('\n')) w = Mathf.Max(w, LineWidth(line));
                return w;
            }
        }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float preferredHeight
        {
            get
            {
                // Ignores best fit and font style here; Unity gets the height from the layout text
                // generator with the font's line metrics.
                float width = m_HorizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in Visible().Split('\n'))
                    lines += width > 0f ? Mathf.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
                return lines * m_FontSize * m_LineSpacing;
            }
        }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }

    }
}
