/*
 * A Text that rewrites its own text before it is drawn. Each time vertices are marked dirty,
 * HandleCustomLabel turns "<a href=name:color url=...>label</a>" links into color tags and records
 * the range of glyph quads each link will occupy. The rewritten string is stored in m_OutputText.
 * OnPopulateMesh lays out m_OutputText instead of text, then uses those quad ranges to build one
 * hit box and one underline quad per line of each link. OnPointerClick tests the local click point
 * against those boxes and raises onHrefClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;

namespace Dravinix.LanviRo
{
    public class LanviRoLinkImageText : Text, IPointerClickHandler
    {
        /// <summary>
        /// Shared by every instance; HandleCustomLabel clears it first and reads it out before
        /// returning, so nothing carries over between components.
        /// </summary>
        protected static readonly StringBuilder s_TextBuilder = new StringBuilder();

        /// <summary>
        /// Matches a slash, two digits and "E", e.g. "/12E"; only IsPureEmojiText uses it.
        /// </summary>
        private static readonly Regex s_ImageRegex = new Regex(@"/\d\dE", RegexOptions.Singleline);

        /// <summary>
        /// Matches a slash, four digits and "AE", e.g. "/0123AE", the form that ParseAniEmojiIndex
        /// reads.
        /// </summary>
        private static readonly Regex s_AniEmojRegex = new Regex(@"/\d\d\d\dAE", RegexOptions.Singleline);

        /// <summary>
        /// Group 1 is the href value (a name, optionally followed by ":color"), group 3 is the
        /// optional url and group 4 is the label. For example, "&lt;a href=shop:red
        /// url=x&gt;Buy&lt;/a&gt;" gives "shop:red", "x" and "Buy".
        /// </summary>
        private static readonly Regex s_HrefRegex = new Regex(@"<a\shref=([^>\n\s]+)( url=(.*?))?>(.*?)(</a>)", RegexOptions.Singleline);

        /// <summary>
        /// Hypertext list.
        /// </summary>
        private readonly List<HrefInfo> m_HrefInfos = new List<HrefInfo>();

        [Serializable]
        public class HrefClickEvent : UnityEvent<string, string> { }

        [SerializeField]
        private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

        /// <summary>
        /// Matches one rich-text tag pair such as &lt;color=x&gt;...&lt;/color&gt; and captures the
        /// inner text; used both to find tags and to strip them. The closing tag must name the
        /// opening one, so a pair nested inside stays within the match.
        /// </summary>
        private readonly Regex m_LabelRegex = new Regex(@"<(?<tag>[^/=>\s]+)[^>]*>(.*?)<\s?/\k<tag>\s?>", RegexOptions.Singleline);

        /// <summary>
        /// Href marks a link match, which is rewritten. Unity marks any other tag pair, which is
        /// copied unchanged but advances the glyph counter only by its visible characters.
        /// </summary>
        public enum MatchMode
        {
            Href = 0,
            Unity = 1
        }

        /// <summary>
        /// StartIndex and EndIndex are inclusive positions of the whole match in text. Length is
        /// the number of non-space characters left once tags are stripped, which is how far the
        /// glyph counter moves past the match.
        /// </summary>
        public class MatchItem
        {
            public MatchMode MatchMode;
            public Match Match;
            public int Length;
            public string Text;
            public int StartIndex;
            public int EndIndex;
            public int AniEmojiId;

            public override string ToString()
            {
                return $"MatchMode: {MatchMode} , StartIndex: {StartIndex} , EndIndex {EndIndex} , Length: {Length} , AniEmojiId: {AniEmojiId} , Text: {Text} , Match: {Match}";
            }
        }

        /// <summary>
        /// Output of the last HandleCustomLabel run; the mesh and the layout sizes are built from
        /// this string, not from text.
        /// </summary>
        public string m_OutputText { get; private set; }

        private string m_TextWithHrefButNoEmojiTag;

        /// <summary>
        /// Text事件传递
        /// </summary>
        public HrefClickEvent onHrefClick
        {
            get { return m_OnHrefClick; }
            set { m_OnHrefClick = value; }
        }

        /// <summary>
        /// Rebuilding here keeps m_OutputText and the link ranges in step with every change that
        /// dirties the mesh, such as assigning text, before OnPopulateMesh next runs.
        /// </summary>
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            HandleCustomLabel();
        }

        private MatchItem FillMatchItem(Match match, MatchMode matchMode)
        {
            var item = new MatchItem
            {
                MatchMode = matchMode,
                Match = match,
                Text = StripLabels(match.Groups[0].Value),
            };
            // Spaces are excluded so that Length matches the glyph counter in HandleCustomLabel;
            // e.g. "<b>a b</b>" strips to "a b", giving a Length of 2.
            item.Length = item.Text.Length - item.Text.Count(ch => ch == ' ');
            item.StartIndex = match.Index;
            // EndIndex is inclusive: a 10-character match at index 3 ends at 12, which
            // HandleCustomLabel assigns to strIndex before the loop increments it.
            item.EndIndex = item.StartIndex + item.Match.Length - 1;
            return item;
        }

        private string StripLabels(string value)
        {
            string stripped;
            // Repeats until nothing changes, because one pass replaces only the outermost pair:
            // "<b><color=red>hi</color></b>" becomes "<color=red>hi</color>" and then "hi".
            while ((stripped = m_LabelRegex.Replace(value, _match => _match.Groups[1].Value)) != value)
            {
                value = stripped;
            }

            return value;
        }

        private readonly List<MatchItem> matchItemList = new List<MatchItem>();

        private void HandleCustomLabel()
        {
            matchItemList.Clear();
            foreach (Match match in s_HrefRegex.Matches(text))
            {
                matchItemList.Add(FillMatchItem(match, MatchMode.Href));
            }

            foreach (Match match in m_LabelRegex.Matches(text))
            {
                var matchItem = FillMatchItem(match, MatchMode.Unity);
                // An href link also matches the tag pattern (with tag "a") over exactly the same
                // span, so this check keeps it from being added again as a plain tag.
                if (matchItemList.Find(item => item.StartIndex == matchItem.StartIndex && item.EndIndex == matchItem.EndIndex) == null)
                {
                    matchItemList.Add(matchItem);
                }
            }

            // Sorting lets the walk below meet matches in text order. A match that starts inside
            // one already consumed is never found, because strIndex jumps past it.
            matchItemList.Sort((match, match1) => match.StartIndex.CompareTo(match1.StartIndex));
            
            var builder = new StringBuilder();

            m_HrefInfos.Clear();
            s_TextBuilder.Length = 0;

            // strCount counts the characters written so far that are neither spaces nor newlines.
            // It serves as the glyph quad index that OnPopulateMesh multiplies by 4.
            var strCount = 0;
            for (var strIndex = 0; strIndex < text.Length; strIndex++)
            {
                var matchItem = matchItemList.Find(match => match.StartIndex == strIndex);
                if (matchItem != null)
                {
                    switch (matchItem.MatchMode)
                    {
                        case MatchMode.Href:
                            {
                                var info = new HrefInfo();
                                // The href "shop:red" splits into the name "shop" and the color
                                // "red". A bare "shop", or a second part that is not a usable
                                // color, falls back to blue.
                                var data = matchItem.Match.Groups[1].Value.Split(':');
                                if (data.Length >= 2 && IsColorStr(data[1]))
                                {
                                    info.color = data[1];
                                }
                                else
                                {
                                    info.color = "blue";
                                }

                                info.url = matchItem.Match.Groups[3].Value;

                                var color = $"<color={info.color}>";
                                info.text = matchItem.Match.Groups[4].Value;
                                // For "Go <a href=shop>buy now</a>", strCount is 2 here and len is
                                // 6. The link therefore covers quads 2 to 7, and endIndex is 8,
                                // one past the last quad.
                                var len = StripLabels(info.text).Count(ch => ch != ' ');
                                var startIndex = strCount;
                                info.startIndex = startIndex;
                                info.endIndex = startIndex + len;
                                info.name = data[0];
                                m_HrefInfos.Add(info);

                                // Only the colored label reaches the generated text; the name and
                                // url survive in m_HrefInfos.
                                var labelStr = $"{color}{info.text}</color>";
                                s_TextBuilder.Append(labelStr);
                                builder.Append(labelStr);

                                break;
                            }
                        case MatchMode.Unity:
                            {
                                s_TextBuilder.Append(matchItem.Match.Value);
                                builder.Append(matchItem.Match.Value);
                                break;
                            }
                    }

                    // Moves strIndex to the last character of the match, so the loop increment
                    // resumes right after it.
                    strCount += matchItem.Length;
                    strIndex = matchItem.EndIndex;
                }
                else
                {
                    s_TextBuilder.Append(text[strIndex]);
                    builder.Append(text[strIndex]);
                    // Spaces and line breaks are not counted, matching the way link lengths are
                    // counted.
                    if (text[strIndex] != ' ' && text[strIndex] != '\n') strCount++;
                }
            }

            m_OutputText = s_TextBuilder.ToString();
            m_TextWithHrefButNoEmojiTag = builder.ToString();
        }

        private int ParseAniEmojiIndex(string specialTag)
        {
            // Reads the four characters after the first one: "/0123AE" gives 123, and a failed
            // parse leaves 0.
            int.TryParse(specialTag.Substring(1, 4), out var result);
            return result;
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (font == null)
                return;

            // We don't care if we the font Texture changes while we are doing our Update.
            // The end result of cachedTextGenerator will be valid for this instance.
            // Otherwise we'd need a new cachedTextGenerator, we might as well use the 
            // cache in this instance.
            m_DisableFontTextureRebuiltCallback = true;

            var rectSize = rectTransform.rect.size;

            TextGenerationSettings generationSettings = GetGenerationSettings(rectSize);

            // Unless best fit is on or either axis already overflows, vertical overflow is forced,
            // so lines below the rect are generated instead of truncated.
            if (generationSettings.resizeTextForBestFit == false &&
                generationSettings.horizontalOverflow != HorizontalWrapMode.Overflow &&
                generationSettings.verticalOverflow != VerticalWrapMode.Overflow)
            {
                generationSettings.verticalOverflow = VerticalWrapMode.Overflow;
            }

            // Laying out m_OutputText, not text, keeps the raw link markup out of the mesh.
            cachedTextGenerator.PopulateWithErrors(m_OutputText, generationSettings, gameObject);

            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;

            int vertCount = verts.Count;

            // We have no verts to process just return (case 1037923)
            if (vertCount == 0)
            {
                toFill.Clear();
                return;
            }

            int imagePageIndex = 0;
            var anchorPos = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
            var orignalOffset = PixelAdjustPoint(anchorPos) - anchorPos;

            toFill.Clear();

            var quatCount = vertCount - imagePageIndex * 4;
            var offset = Vector2.zero * unitsPerPixel;
            UIVertex vert = new UIVertex();
            var offsetPos = (Vector3)(offset + orignalOffset);
            int sprIndex = -1, eSprIndex = -1;
            // Every four consecutive vertices form one glyph quad, which is added once its fourth
            // vertex is filled.
            for (int i = 0; i < quatCount; ++i)
            {
                int tempPos = i & 3;
                if (i >= sprIndex && i <= eSprIndex)
                {
                    m_TempVerts[tempPos] = verts[sprIndex];
                }
                else
                {
                    m_TempVerts[tempPos] = verts[i];
                    m_TempVerts[tempPos].position *= unitsPerPixel;
                    m_TempVerts[tempPos].position += offsetPos;
                }

                if (tempPos == 3)
                    toFill.AddUIVertexQuad(m_TempVerts);

            }

            // Link boxes are built only after all glyph quads are in place. The underline quads
            // are therefore appended past the glyph range and do not shift the startIndex*4
            // lookups of later links.
            foreach (var pair in m_HrefInfos)
            {
                pair.boxes.Clear();
                // A link whose first quad was not generated gets no boxes, so it cannot be
                // clicked.
                if (pair.startIndex * 4 >= toFill.currentVertCount)
                {
                    continue;
                }

                // Glyph quads are read as vertex 0 top-left, 2 bottom-right and 3 bottom-left; the
                // box starts at the first glyph's top-left corner.
                toFill.PopulateUIVertex(ref vert, pair.startIndex * 4);
                var pos = vert.position;
                var bounds = new Bounds(pos, Vector3.zero);
                for (var i = pair.startIndex; i < pair.endIndex; i++)
                {
                    if (i * 4 >= toFill.currentVertCount)
                    {
                        break;
                    }

                    if (i * 4 >= quatCount)
                    {
                        break;
                    }

                    toFill.PopulateUIVertex(ref vert, i * 4 + 3);
                    var pos1 = vert.position;
                    toFill.PopulateUIVertex(ref vert, i * 4 + 2);
                    var pos2 = vert.position;
                    // A glyph whose bottom-left corner lies left of the box has wrapped onto a new
                    // line. The current box and its underline are then closed, and a new box
                    // starts at that glyph. For example, "buy now" wrapped after "buy" gives two
                    // boxes and two underlines.
                    if (pos1.x < bounds.min.x)
                    {
                        pair.boxes.Add(new Rect(bounds.min, bounds.size));
                        AddUnderline(toFill, bounds, pair.color);
                        toFill.PopulateUIVertex(ref vert, i * 4);
                        var pos0 = vert.position;
                        bounds = new Bounds(pos0, Vector3.zero);
                    }
                    else
                    {
                        bounds.Encapsulate(pos1);
                    }

                    bounds.Encapsulate(pos2);
                }

                // The box and underline for the link's last line are added after the loop.
                pair.boxes.Add(new Rect(bounds.min, bounds.size));

                AddUnderline(toFill, bounds, pair.color);
            }

            m_DisableFontTextureRebuiltCallback = false;
        }

        /// <summary>
        /// Draws a quad 2 units high along the bottom edge of bounds, tinted with the link color.
        /// </summary>
        private void AddUnderline(VertexHelper vh, Bounds bounds, string linkColor)
        {
            var rectSize = rectTransform.rect.size;
            TextGenerationSettings generationSettings = GetGenerationSettings(rectSize);
            var cachedTextGenerator = new TextGenerator();
            // A "_" glyph is generated only to borrow font-atlas vertices. Its UV midpoint is used
            // for all four corners, so the whole quad samples a single point of that glyph.
            cachedTextGenerator.Populate("_", generationSettings);
            IList<UIVertex> verts = cachedTextGenerator.verts;

            if (verts.Count < 4)
                return;

            var bl = bounds.min;
            var tr = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);

            // Install verts
            var v = new UIVertex[4];
            var min = new Vector3(verts[0].uv0.x, verts[0].uv0.y);
            var max = new Vector3(verts[0].uv0.x, verts[0].uv0.y);

            for (int i = 1; i < 4; i++)
            {
                min = Vector3.Min(min, new Vector3(verts[i].uv0.x, verts[i].uv0.y));
                max = Vector3.Max(max, new Vector3(verts[i].uv0.x, verts[i].uv0.y));
            }

            ColorUtility.TryParseHtmlString(linkColor, out var underlineColor);
            var uv = (Vector3)Vector2.Lerp(min, max, 0.5f);
            for (int i = 0; i < 4; i++)
            {
                v[i] = verts[i];
                v[i].color = underlineColor;
                v[i].uv0 = uv;
            }

            v[0].position = bl;
            v[1].position = tr;

            v[2].position = tr - Vector3.up * 2;
            v[3].position = bl - Vector3.up * 2;

            vh.AddUIVertexQuad(v);
        }

        /// <summary>
        /// Accepts only a string that parses to a color with non-zero alpha: "red" and "#FF0000"
        /// pass, while "#FF000000" is rejected.
        /// </summary>
        private bool IsColorStr(string lnkColor)
        {
            ColorUtility.TryParseHtmlString(lnkColor, out var color);
            return color.a != 0;
        }

        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        /// <summary>
        /// 点击事件的检测
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // lp is in the rect's local space, the same space in which the boxes were recorded
            // from mesh vertices.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rectTransform,
                eventData.position,
                eventData.pressEventCamera,
                out var lp
            );

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            foreach (var link in m_HrefInfos)
            {
                var boxes = link.boxes;
                for (var i = 0; i < boxes.Count; ++i)
                {
                    if (boxes[i].Contains(lp))
                    {
                        // The first box that contains the point wins. The second argument is the
                        // url, or the label when the href had no url part.
                        m_OnHrefClick.Invoke(link.name, string.IsNullOrEmpty(link.url) ? link.text : link.url);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// startIndex is the first glyph quad of the link and endIndex is one past its last. boxes
        /// holds one local-space rect per line the link spans and is refilled on every mesh build.
        /// </summary>
        private class HrefInfo
        {
            public int startIndex;
            public int endIndex;
            public string name;
            public string color;
            public string url;
            public string text;

            public readonly List<Rect> boxes = new List<Rect>();
        }

        /// <summary>
        /// Layout measures m_OutputText, so link markup does not add to the preferred size.
        /// </summary>
        public override float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(
            m_OutputText, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;

        public override float preferredHeight
        {
            get
            {
                var sizeDelta = GetPixelAdjustedRect().size;

                var settings = GetGenerationSettings(new Vector2(sizeDelta.x, 0.0f));
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, settings) / pixelsPerUnit;
            }
        }

        public float GetPreferredHeightOnWidth(float targetWidth)
        {
            var bounds = new Vector2(targetWidth, 0f);
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, GetGenerationSettings(bounds)) / pixelsPerUnit;
        }

        /// <summary>
        /// These variants set scaleFactor explicitly and divide by it instead of by pixelsPerUnit,
        /// so a size can be measured for a given scale.
        /// </summary>
        public float GetPreferredWidthWithoutCanvas(float scaleFactor)
        {
            var setting = GetGenerationSettings(Vector2.zero);
            setting.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredWidth(m_OutputText, setting) / scaleFactor;
        }

        public float GetPreferredHeightWithoutCanvas(float scaleFactor)
        {
            var setting = GetGenerationSettings(Vector2.zero);
            setting.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, setting) / scaleFactor;
        }

        public float GetPreferredHeightOnWidthWithoutCanvas(float targetWidth, float scaleFactor)
        {
            var bounds = new Vector2(targetWidth, 0f);
            var setting = GetGenerationSettings(bounds);
            setting.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, setting) / scaleFactor;
        }

        public string GetTranslationSourceText()
        {
            return m_TextWithHrefButNoEmojiTag;
        }

        /// <summary>
        /// 判断是否是图片表情
        /// </summary>
        /// <param name="sourceText"></param>
        /// <returns></returns>
        private static bool IsPureEmojiText(string sourceText)
        {
            // Deletes every two-digit image tag; the text is pure emoji when only whitespace
            // remains. For example, "/12E /34E" gives true, "/12E hi" gives false, and an empty
            // string gives true.
            var replaceString = s_ImageRegex.Replace(sourceText, EvaluatorEmoji);
            return replaceString.Trim().Length <= 0;
        }

        private static string EvaluatorEmoji(Match match)
        {
            return string.Empty;
        }
    }
}
