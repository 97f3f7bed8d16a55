// Stand-in for UnityEngine's Font, TextGenerator, TextGenerationSettings, TextMesh and text enums (plain .NET; no glyphs drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic => true;
        public int fontSize => 0;
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public struct UICharInfo { public Vector2 cursorPos; public float charWidth; }
    public struct UILineInfo { public int startCharIdx; public int height; public float topY; public float leading; }

    // No font engine: a glyph is taken as one em wide for CJK and wide symbols, 0.55 em otherwise; no vertices are made.
    public sealed class TextGenerator
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<UICharInfo> m_Chars = new List<UICharInfo>();
        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { }

        public IList<UIVertex> verts => m_Verts;
        public IList<UICharInfo> characters => m_Chars;
        public IList<UILineInfo> lines => m_Lines;
        public int vertexCount => m_Verts.Count;
        public int characterCount => m_Chars.Count;
        public int characterCountVisible => m_Chars.Count;
        public int lineCount => m_Lines.Count;
        public Rect rectExtents { get; private set; }
        public int fontSizeUsedForBestFit { get; private set; }

        public void Invalidate() { m_Verts.Clear(); m_Chars.Clear(); m_Lines.Clear(); }
        public bool Populate(string str, TextGenerationSettings settings)
        {
            Invalidate();
            str = str ?? string.Empty;
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            fontSizeUsedForBestFit = size;
            float x = 0f; int line = 0;
            m_Lines.Add(new UILineInfo { startCharIdx = 0, height = size, topY = 0f });
            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                float w = Width(ch) * size;
                m_Chars.Add(new UICharInfo { cursorPos = new Vector2(x, -line * size), charWidth = w });
                if (ch == '\n') { line++; x = 0f; m_Lines.Add(new UILineInfo { startCharIdx = i + 1, height = size, topY = -line * size }); }
                else x += w;
            }
            rectExtents = new Rect(0f, 0f, GetPreferredWidth(str, settings), GetPreferredHeight(str, settings));
            return true;
        }
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) => Populate(str, settings);
        private static float Width(char ch) => ch >= 0x2E80 ? 1f : 0.55f;
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            float best = 0f, cur = 0f;
            foreach (char ch in str ?? string.Empty)
            {
                if (ch == '\n') { best = Math.Max(best, cur); cur = 0f; } else cur += Width(ch) * size;
            }
            return Math.Max(best, cur) * (settings.scaleFactor > 0f ? settings.scaleFactor : 1f);
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            float spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
            int lineCount = 1;
            float width = settings.generationExtents.x, cur = 0f;
            foreach (char ch in str ?? string.Empty)
            {
                if (ch == '\n') { lineCount++; cur = 0f; continue; }
                float w = Width(ch) * size;
                if (settings.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && cur + w > width && cur > 0f) { lineCount++; cur = 0f; }
                cur += w;
            }
            return lineCount * size * spacing * (settings.scaleFactor > 0f ? settings.scaleFactor : 1f);
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
        public bool richText { get; set; } = true;
    }
}
