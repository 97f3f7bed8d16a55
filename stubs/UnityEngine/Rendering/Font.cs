// Stand-in for UnityEngine's Font, TextGenerator, TextGenerationSettings, TextMesh and text enums (plain .NET; no glyphs drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Font : Object
    {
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

    // No font engine: a glyph is taken as one em wide for CJK and wide symbols, 0.55 em otherwise; no vertices are made.
    public sealed class TextGenerator
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { }

        public IList<UIVertex> verts => m_Verts;

        public int characterCountVisible { get; private set; }

        public void Invalidate() { m_Verts.Clear(); characterCountVisible = 0; }
        // Counts the characters that fit the extents, wrapping and truncating with the glyph widths below.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            Invalidate();
            str = str ?? string.Empty;
            int size = settings.resizeTextForBestFit && settings.resizeTextMinSize > 0 ? settings.resizeTextMinSize : (settings.fontSize > 0 ? settings.fontSize : 14);
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            float lineH = size * (settings.lineSpacing > 0f ? settings.lineSpacing : 1f) * scale;
            float width = settings.generationExtents.x, height = settings.generationExtents.y;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f;
            int maxLines = settings.verticalOverflow == VerticalWrapMode.Truncate && height > 0f ? (int)Math.Floor(height / lineH + 1e-4f) : int.MaxValue;
            int line = 1, visible = 0; float cur = 0f;
            foreach (char ch in str)
            {
                if (ch == '\n') { line++; cur = 0f; if (line > maxLines) break; visible++; continue; }
                float w = Width(ch) * size * scale;
                if (wrap && cur + w > width && cur > 0f) { line++; cur = 0f; }
                if (line > maxLines) break;
                cur += w; visible++;
            }
            characterCountVisible = visible;
            // Populate always returns true in this stub, while Unity returns false when text
            // generation fails.
            return true;
        }
        /// <summary>
        /// The context argument is ignored here; Unity uses it when it reports generation errors.
        /// </summary>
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
    }
}
