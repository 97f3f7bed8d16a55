/*
 * Turns tagged source text into a rich-text string for Unity's text generator, then draws links
 * with underlines and emoji as pooled RawImages placed over quad placeholders. HandleCustomLabel
 * runs on every SetVerticesDirty: it finds link, rich-text and emoji spans, builds m_OutputText
 * and records each emoji's and link's glyph index. OnPopulateMesh then builds the mesh from
 * m_OutputText, moves each emoji image onto its placeholder and builds link hit boxes.
 * OnPointerClick tests those boxes. A glyph index N maps to mesh vertices 4N..4N+3, so every stage
 * must count characters the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CustomUI
{
    [AddComponentMenu("UI/LinkImageText", 10)]
    public class LinkImageText : CustomText, IPointerClickHandler
    {
        /// <summary>
        /// Serializable so the inspector can show it; the arguments are the link name and then
        /// either the url or, when the url is empty, the link text.
        /// </summary>
        [Serializable]
        public class HrefClickEvent : UnityEvent<string, string> { }

        /// <summary>
        /// One span found in the source text. StartIndex and EndIndex are inclusive positions in
        /// the source text, and Length is the number of glyph slots the span adds to the output.
        /// </summary>
        public class MatchItem
        {
            public MatchMode MatchMode;
            public Match Match;
            public int Length;
            public string Text;
            public int StartIndex;
            public int EndIndex;

            public override string ToString()
            {
                return "MatchMode: " + MatchMode.ToString() + " , StartIndex: " + StartIndex.ToString() + " , EndIndex " + EndIndex.ToString() + " , Length: " + Length.ToString() + " , Text: " + Text + " , Match: " + Match?.ToString();
            }
        }

        /// <summary>
        /// One link, kept in glyph-index units. startIndex is inclusive and endIndex exclusive;
        /// boxes holds its hit rectangles in this rect's local space and is rebuilt on every mesh
        /// fill.
        /// </summary>
        private class HrefInfo
        {
            public int startIndex;
            public int endIndex;
            public string name;
            public string color;
            public string text;
            public string url;
            public readonly List<Rect> boxes = new List<Rect>();
        }

        public enum MatchMode
        {
            Href = 0,
            Emoji = 1,
            Unity = 2,
        }

        /// <summary>
        /// Image i shows the i-th emoji in text order; images beyond the current emoji count are
        /// disabled or moved out of view.
        /// </summary>
        private readonly List<RawImage> m_ImagesPool = new List<RawImage>();

        //自己增加解析表情功能，考虑到<quad>的高度是根据对应行的行高进行缩放 #from unity bbs
        private readonly List<int> m_EmojiIndexList = new List<int>();

        /// <summary>
        /// Rebuilt by HandleCustomLabel and filled with boxes by OnPopulateMesh; OnPointerClick
        /// reads it.
        /// </summary>
        private readonly List<HrefInfo> m_HrefInfos = new List<HrefInfo>();

        [SerializeField]
        private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

        /// <summary>
        /// Matches an opening tag with no '/' in it, the shortest content, and then the next
        /// closing tag; group 1 is the content, so "&lt;b&gt;x&lt;/b&gt;" gives "x". Nested tags
        /// pair the first opening tag with the first closing tag.
        /// </summary>
        private readonly Regex m_LabelRegex = new Regex(@"<[^/]+?>(.*?)<\s?/.+?>", RegexOptions.Singleline);
        
        /// <summary>
        /// Emoji tag: a slash, two digits and an 'E', for example "/12E".
        /// </summary>
        private static readonly Regex s_ImageRegex = new Regex(@"/\d\dE", RegexOptions.Singleline);
        
        /// <summary>
        /// Group 1 is the href value (name, optionally ":color"), group 3 is the optional url and
        /// group 4 is the link text. For "&lt;a href=item:red url=abc&gt;Sword&lt;/a&gt;" these are
        /// "item:red", "abc" and "Sword".
        /// </summary>
        private static readonly Regex s_HrefRegex = new Regex(@"<a\shref=([^>\n\s]+)( url=(.*?))?>(.*?)(</a>)", RegexOptions.Singleline);
        
        /// <summary>
        /// Scratch quad that is reused both to emit glyphs and to read vertices back out of the
        /// VertexHelper.
        /// </summary>
        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        /// <summary>
        /// One quad placeholder per emoji; its size is EmojiSize, so a wrapped line makes room for
        /// the image.
        /// </summary>
        private readonly string QuadTag = "<quad size={0} />";

        private readonly Vector2 InvisiblePosition = new Vector2(-5000, -5000);

        /// <summary>
        /// Static, so all instances share it; HandleCustomLabel empties it before use and copies it
        /// into m_OutputText before returning.
        /// </summary>
        protected static readonly StringBuilder s_TextBuilder = new StringBuilder();

        private readonly List<MatchItem> matchItemList = new List<MatchItem>();

        /// <summary>
        /// The same walk as m_OutputText, but each emoji is written as a single space instead of a
        /// quad tag.
        /// </summary>
        private string m_TextWithHrefButNoEmojiTag;

        private GameObject _bubbleRectObj;

        /// <summary>
        /// The string handed to the text generator for drawing and for preferred-size queries, not
        /// the raw text.
        /// </summary>
        public string m_OutputText
        {
            get;
            private set;
        }

        public HrefClickEvent onHrefClick
        {
            get { return m_OnHrefClick; }
            set { m_OnHrefClick = value; }
        }

        private RectTransform m_emojiRoot;
        /// <summary>
        /// Created on first use. Every access re-parents it to this transform and resets it to
        /// stretch over the whole rect with no offset, rotation or scale.
        /// </summary>
        private RectTransform EmojiRoot
        {
            get
            {
                if (m_emojiRoot == null)
                {
                    GameObject go = new GameObject("EmojiRoot");
                    m_emojiRoot = go.AddComponent<RectTransform>();
                }
                m_emojiRoot.SetParent(transform);
                m_emojiRoot.anchorMin = Vector2.zero;
                m_emojiRoot.anchorMax = Vector2.one;
                m_emojiRoot.sizeDelta = Vector2.zero;
                m_emojiRoot.anchoredPosition3D = Vector3.zero;
                m_emojiRoot.localRotation = Quaternion.identity;
                m_emojiRoot.localScale = Vector3.one;
                return m_emojiRoot;
            }
        }

        [SerializeField]private float m_EmojiSize;    //真实的emoij大小
        
        /// <summary>
        /// Never less than fontSize in either direction: with fontSize 24, a stored 0 reads as 24
        /// and setting 10 stores 24.
        /// </summary>
        public float EmojiSize
        {
            get { return Mathf.Max(m_EmojiSize, fontSize); }
            set { m_EmojiSize = Mathf.Max(value, fontSize); }
        }
        [SerializeField]private float m_EmojiOffsetY;  //emojiy方向的偏移量
        public float EmojiOffsetY
        {
            get { return m_EmojiOffsetY; }
            set { m_EmojiOffsetY = value; }
        }
        [SerializeField]private float m_AnchorOffsetYWhenEmoji;    //包含表情时的偏移量
        public float AnchorOffsetYWhenEmoji
        {
            get { return m_AnchorOffsetYWhenEmoji; }
            set { m_AnchorOffsetYWhenEmoji = value; }
        }
        [SerializeField]private float m_AnchorOffsetYWhenNoEmoji;  //不包含表情时的偏移量
        public float AnchorOffsetYWhenNoEmoji
        {
            get { return m_AnchorOffsetYWhenNoEmoji; }
            set { m_AnchorOffsetYWhenNoEmoji = value; }
        }

        private bool _isEmojiText = false;  //是否是含有表情的文本

        private int quadStrLength = 0;

        /// <summary>
        /// Re-parses after every vertex invalidation, so m_OutputText and the emoji list are
        /// current before the canvas rebuild calls OnPopulateMesh.
        /// </summary>
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            HandleCustomLabel();
        }

        /// <summary>
        /// Text is the full match with every inner tag pair replaced by its content.
        /// </summary>
        private MatchItem FillMatchItem(Match match, MatchMode matchMode)
        {
            MatchItem matchItem = new MatchItem
            {
                MatchMode = matchMode,
                Match = match,
                Text = m_LabelRegex.Replace(match.Groups[0].Value, _match => _match.Groups[1].Value),
            };
            // An emoji takes one glyph slot. Other spans count their visible characters without
            // spaces: "<color=red>hi there</color>" gives Text "hi there" and Length 7.
            matchItem.Length = matchMode == MatchMode.Emoji ? 1 : matchItem.Text.Length - matchItem.Text.Count(ch => ch == ' ');
            matchItem.StartIndex = match.Index;
            // Inclusive end: a 27-character match at index 5 ends at 31.
            matchItem.EndIndex = matchItem.StartIndex + matchItem.Match.Length - 1;
            return matchItem;
        }

        /// <summary>
        /// A one-pass walk over the source text. Each match is consumed whole and the index jumps
        /// past it, so a match that starts inside an earlier span is skipped. emojiCount tracks the
        /// glyph index that matches the generator's quad order.
        /// </summary>
        private void HandleCustomLabel()
        {
            matchItemList.Clear();

            foreach (Match match in s_HrefRegex.Matches(text))
            {
                matchItemList.Add(FillMatchItem(match, MatchMode.Href));
            }

            foreach (Match match in m_LabelRegex.Matches(text))
            {
                // A link span is also matched by the label pattern with the same start and end;
                // this check keeps only its Href item.
                MatchItem matchItem = FillMatchItem(match, MatchMode.Unity);

                //此类匹配已经包含在表情匹配中了，不能重复添加
                if (matchItemList.Find(item => item.StartIndex == matchItem.StartIndex && item.EndIndex == matchItem.EndIndex) == null)
                {
                    matchItemList.Add(matchItem);
                }
            }

            foreach (Match match in s_ImageRegex.Matches(text))
            {
                matchItemList.Add(FillMatchItem(match, MatchMode.Emoji));
            }

            // Sorted so the walk can look a match up by its exact start index.
            matchItemList.Sort((match, match1) => match.StartIndex.CompareTo(match1.StartIndex));

            // quadStrLength is the number of glyph quads one quad tag produces; IsEmojiVert uses
            // it.
            var quadStr = string.Format(QuadTag, EmojiSize);   //每个表情大小,适应换行
            quadStrLength = 1;
            var m_OutputTextBuilder = new StringBuilder();     //不带表情标签字符串
            m_EmojiIndexList.Clear();
            _isEmojiText = false;
            m_HrefInfos.Clear();

            s_TextBuilder.Length = 0;

            int emojiCount = 0;

            // strIndex moves either by one character or past a whole matched span.
            for (int strIndex = 0; strIndex < text.Length; )
            {
                var match = matchItemList.Find(matchItem => matchItem.StartIndex == strIndex);
                if (match != null)
                {
                    switch (match.MatchMode)
                    {
                        case MatchMode.Href:
                        {
                            // "name:color" splits into key and color; a missing or unparseable
                            // color falls back to "blue".
                            var values = match.Match.Groups[1].Value.Split(':');
                            string hrefColor = values.Length >= 2 && IsColorStr(values[1]) ? values[1] : "blue";
                            string hrefKey = values[0];
                            string hrefValue = match.Match.Groups[3].Value;
                            string txt = match.Match.Groups[4].Value;

                            // Link glyph range is [emojiCount, emojiCount + non-space count). It
                            // is written as a color tag, so only its text adds glyphs.
                            int length = txt.Count(ch => ch != ' ');

                            var info = new HrefInfo
                            {
                                startIndex = emojiCount,
                                endIndex = emojiCount + length,
                                name = hrefKey,
                                url = hrefValue,
                                color = hrefColor,
                                text = txt,

                            };

                            m_HrefInfos.Add(info);
                            string tempStr = string.Format("<color={0}>{1}</color>", hrefColor, txt);
                            s_TextBuilder.Append(tempStr);
                            m_OutputTextBuilder.Append(tempStr);

                            emojiCount += length;
                        }
                        break;
                        case MatchMode.Emoji:
                        {
                            // Records the glyph index of this emoji's quad; IsEmojiVert and
                            // OnPopulateMesh find the placeholder by it.
                            if (!_isEmojiText) 
                            {
                                _isEmojiText = true;
                            }
                            //提取对应的index,设置对应的sprite
                            m_EmojiIndexList.Add(emojiCount);
                            
                            s_TextBuilder.Append(quadStr);
                            m_OutputTextBuilder.Append(' ');
                            //由于文本显示方式通过 quad替换，因此“抢夺”了正常文本所有行内显示的元素此处使用图片来进行替换
                            m_ImagesPool.RemoveAll(image => image == null);
                            // Destroyed images are pruned; an empty pool is refilled from images
                            // already under EmojiRoot.
                            if (m_ImagesPool.Count == 0)
                            {
                                // 获取所有子对象相对应的组件
                                EmojiRoot.GetComponentsInChildren<RawImage>(m_ImagesPool);
                            }
                            // Adds at most one image per emoji, so the pool always has an entry
                            // for the current emoji.
                            if (m_EmojiIndexList.Count > m_ImagesPool.Count)
                            {
                                // The new image takes this object's layer.
                                var go = new GameObject("Emoji_" + EmojiRoot.childCount,typeof(RectTransform),typeof(CustomRawImage));
                                //修复堆栈爆内存问题，图片层级修前与修复后的区别
                                //1、修复前 当图片发生变化时，会执行restart生成多一个image，此时在IndexMG map表中增加一个新的映射表，
                                //              该映射表的key是原来对应的索引，此时导致相同的ID的image会无限创建--导致堆栈爆内存
                                //2、修复后 此时由于前面restart机制没有改变，所以会生成大量的图片，但是该图片有绑定的layer，这样只有显示相关界面的由同企的image会生成
                                //              其他无关界面不生成该冗余image
                                go.layer = this.gameObject.layer;

                                var rectTransform = go.transform as RectTransform;
                                if (rectTransform != null)
                                {
                                    rectTransform.SetParent(EmojiRoot);
                                    // Zero pivot, so the anchoredPosition set in OnPopulateMesh
                                    // places the image's bottom-left corner; the anchors sit at
                                    // this text's pivot, which the generator's vertex coordinates
                                    // are relative to.
                                    rectTransform.pivot = Vector2.zero;
                                    rectTransform.anchorMin = rectTransform.anchorMax = base.rectTransform.pivot;
                                    rectTransform.localPosition = Vector3.zero;
                                    rectTransform.localRotation = Quaternion.identity;
                                    rectTransform.localScale = Vector3.one;
                                }

                                m_ImagesPool.Add(go.GetComponent<CustomRawImage>());
                            }

                            // 根据tag设置图片的texture及对应的sprite

                            int emojiIndex = ParseEmojiIndex(match.Match.Groups[0].Value);
                            // The image for this emoji is the one at its position among emoji in
                            // the text.
                            RawImage image1 = m_ImagesPool[m_EmojiIndexList.Count - 1];
                            // Cell lookup in the sprite sheet; rows count from the bottom because
                            // UV y starts at the bottom. With 8 columns, 4 rows and index 10, the
                            // cell is column 2 and row 4-1-1 = 2.
                            int colIndex = emojiIndex % EmojiUI.EmojiSetting.SpriteColCount;
                            int rowIndex = EmojiUI.EmojiSetting.SpriteRowCount - 1 - Mathf.FloorToInt(emojiIndex * 1.0f / EmojiUI.EmojiSetting.SpriteColCount);
                            // 根据tag设置图片的texture
                            image1.texture = EmojiUI.EmojiSetting.EmojiTexture;
                            image1.uvRect = new Rect(colIndex * EmojiUI.EmojiSetting.Step.x, rowIndex * EmojiUI.EmojiSetting.Step.y, EmojiUI.EmojiSetting.Step.x, EmojiUI.EmojiSetting.Step.y);
                            image1.rectTransform.sizeDelta = new Vector2(EmojiSize, EmojiSize);
                            image1.enabled = true;
                            image1.raycastTarget = false;

                            // Advances by 1, the single quad.
                            emojiCount += match.Length;
                        }
                        break;
                        case MatchMode.Unity:
                        {
                            // Rich-text spans are copied with their tags so Unity styles them;
                            // only the content's non-space characters add glyphs.
                            s_TextBuilder.Append(match.Match.Value);
                            m_OutputTextBuilder.Append(match.Match.Value);

                            emojiCount += match.Length;
                        }
                        break;
                    }
                    strIndex = match.EndIndex + 1;
                }
                else
                {
                    s_TextBuilder.Append(text[strIndex]);
                    m_OutputTextBuilder.Append(text[strIndex]);
                    // Spaces and newlines add no glyph slot, so they do not advance the index.
                    if (text[strIndex] != ' ' && text[strIndex] != '\n')
                    {
                        ++emojiCount;
                    }
                    ++strIndex;
                }
            }

            m_OutputText = s_TextBuilder.ToString();
            m_TextWithHrefButNoEmojiTag = m_OutputTextBuilder.ToString();

            //重绘
            for (int i = m_EmojiIndexList.Count; i < m_ImagesPool.Count; ++i)
            {
                // Surplus pool entries are disabled rather than destroyed so a later text can
                // reuse them.
                if (m_ImagesPool[i])
                {
                    m_ImagesPool[i].enabled = false;
                }
            }

            //根据是否有emoji设置高度
            Vector2 posVec = rectTransform.anchoredPosition;
            // The vertical anchored offset switches between the two configured values, depending
            // on whether any emoji is present.
            posVec.y = m_EmojiIndexList.Count > 0 ? AnchorOffsetYWhenEmoji : AnchorOffsetYWhenNoEmoji;
            rectTransform.anchoredPosition = posVec;
        }
        private int ParseEmojiIndex(string specialTag)
        {
            int index;
            // Reads the two digits after the slash: "/05E" gives 5 and "/12E" gives 12. The result
            // is clamped into the sheet's range.
            int.TryParse(specialTag[1] == '0' ? specialTag.Substring(2, 1) : specialTag.Substring(1, 2), out index);
            index = Mathf.Clamp(index, 0, EmojiUI.EmojiSetting.MaxEmojiCount - 1);
            return index;
        }
        /// <summary>
        /// emojiIndex counts emoji in order; the test checks whether vertIndex falls in that
        /// emoji's quad. If m_EmojiIndexList[0] is 3, vertices 12..15 qualify.
        /// </summary>
        private bool IsEmojiVert(int emojiIndex, int vertIndex)
        {
            if (emojiIndex >= m_EmojiIndexList.Count)
            {
                return false;
            }
            int quadStartVertIndex = m_EmojiIndexList[emojiIndex] * 4;
            int quadEndVertIndex = quadStartVertIndex + quadStrLength * 4 - 1;
            return vertIndex >= quadStartVertIndex && vertIndex <= quadEndVertIndex;
        }

        /// <summary>
        /// Builds glyph quads from m_OutputText, hides emoji placeholders behind images, optionally
        /// cuts the tail for an ellipsis, then adds link boxes and underlines. Glyph quads are
        /// added in generator order, so the vertex indices of glyph N stay at 4N..4N+3 for the link
        /// pass.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (font == null)
                return;

            // We don't care if we the font Texture changes while we are doing our Update.
            // The end result of cachedTextGenerator will be valid for this instance.
            // Otherwise we can get issues like Case 619238.
            m_DisableFontTextureRebuiltCallback = true;

            Vector2 extents = rectTransform.rect.size;

            var settings = GetGenerationSettings(extents);
            // 添加省略号支持
            if (UseEllipsis)
            {
                // With ellipsis on, lines are not wrapped, so overflowing characters are generated
                // and can be counted and cut.
                settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
            if (!settings.resizeTextForBestFit && settings.horizontalOverflow != HorizontalWrapMode.Overflow && settings.verticalOverflow != VerticalWrapMode.Overflow)
            {
                settings.verticalOverflow = VerticalWrapMode.Overflow;
            }
            
            // Generates from m_OutputText, so quad tags and link color tags are in effect.
            cachedTextGenerator.PopulateWithErrors(m_OutputText, settings, gameObject);

            IList<UIVertex> verts = cachedTextGenerator.verts;

            if (verts.Count == 0)
            {
                toFill.Clear();
                return;
            }

            // Checks a vertex of the last generated glyph; when an ellipsis applies, the helper
            // returns how many trailing glyph quads to drop.
            bool isEllipsis = UseEllipsis && IsOverEdge(verts[verts.Count - 2]);//verts[0]和verts[1]是文字的第一个字符，verts[verts.Count-2]和verts[verts.Count-1]是最后一个字符
            int needReplaceWithEllipsisCharacterCount = 0;
            if (isEllipsis)
            {
                needReplaceWithEllipsisCharacterCount = CalcNeedReplaceWithEllipsisCharacterCount(settings, verts);
            }
            bool realEllipsis = isEllipsis && needReplaceWithEllipsisCharacterCount > 0;

            // Generator positions are in pixels; this converts them to local units.
            float unitsPerPixel = 1 / pixelsPerUnit;
            int vertCount = verts.Count;

            // Snaps the whole text by the offset that puts the first vertex on a pixel.
            Vector2 roundingOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
            roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;
            toFill.Clear();

            int imageIndex = 0;
            // The default vertCount - 2 is above every glyph's first vertex (at most vertCount -
            // 4), so without an ellipsis it never stops the link pass.
            int ellipsisStartVertIndex = vertCount - 2;
            for (int i = 0; i < vertCount; ++i)
            {
                // Position within the current quad, 0..3.
                int tempVertsIndex = i & 3;

                bool isEmojiVert = IsEmojiVert(imageIndex, i);

                // Emoji placeholder: all four vertices are still added to keep glyph indices
                // aligned, but slots 1–3 are copied from the quad's first generator vertex instead
                // of their own corners.
                if (isEmojiVert && tempVertsIndex != 0)
                {
                    //emoji优化
                    m_TempVerts[tempVertsIndex] = verts[i - tempVertsIndex];
                }
                else
                {
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                    if (roundingOffset != Vector2.zero)
                    {
                        m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                        m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;
                    }
                }


                if (tempVertsIndex == 3)
                {
                    //省略号判定
                    if (realEllipsis && i > 3 && i >= vertCount - needReplaceWithEllipsisCharacterCount * 4)
                    {
                        // Everything from this quad on is dropped. i - 5 is vertex 2 of the
                        // previous, last kept quad: with 40 vertices and 2 quads to cut, i = 35
                        // stops the loop and 30 is stored.
                        ellipsisStartVertIndex = i - 5;
                        break;
                    }
                    
                    toFill.AddUIVertexQuad(m_TempVerts);
                    if (isEmojiVert)
                    {
                        // The image is placed at the quad's fourth vertex, in local units, then
                        // raised by EmojiOffsetY.
                        Vector3 localPosition = verts[i].position * unitsPerPixel;
                        localPosition.y += EmojiOffsetY;
                        var rt = m_ImagesPool[imageIndex].rectTransform;
                        rt.anchoredPosition = localPosition;

                        ++imageIndex;
                    }
                }
            }

            // Images for emoji that were not reached, for example those cut by the ellipsis, are
            // moved to InvisiblePosition.
            for (int i = imageIndex; i < m_ImagesPool.Count; ++i)
            {
                m_ImagesPool[i].rectTransform.anchoredPosition = InvisiblePosition;
            }

            if (realEllipsis && ellipsisStartVertIndex > 0)
            {
                PopulateEllipsis(verts[ellipsisStartVertIndex], toFill);
            }

            // Boxes are built from vertices already in toFill, so they share the local space
            // OnPointerClick converts into.
            foreach (HrefInfo hrefInfo in m_HrefInfos)
            {
                hrefInfo.boxes.Clear();
                // Skips a link whose first glyph was not emitted, for example after truncation.
                if (hrefInfo.startIndex * 4 >= toFill.currentVertCount)
                {
                    continue;
                }

                toFill.PopulateUIVertex(ref m_TempVerts[0], hrefInfo.startIndex * 4);
                Vector3 pos = m_TempVerts[0].position;
                var bounds = new Bounds(pos, Vector3.zero);
                for (int j = hrefInfo.startIndex; j < hrefInfo.endIndex; ++j)
                {
                    // Stops at the end of the emitted glyphs or at the ellipsis cut.
                    if (j * 4 >= toFill.currentVertCount || j * 4 >= ellipsisStartVertIndex)
                    {
                        break;
                    }
                    // Reads the glyph's vertices 3 and 2; together they widen the box to the
                    // glyph's far corner.
                    toFill.PopulateUIVertex(ref m_TempVerts[1], j * 4 + 3);
                    var pos2 = m_TempVerts[1].position;
                    toFill.PopulateUIVertex(ref m_TempVerts[2], j * 4 + 2);
                    var pos3 = m_TempVerts[2].position;

                    // A vertex left of the box's start means the link wrapped. The finished line
                    // gets its box and underline, and a new box starts at this glyph.
                    if (pos2.x < bounds.min.x)
                    {
                        // this is a new line, break current bounds and record it, and start a new bounds
                        hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
                        AddUnderline(toFill, bounds, hrefInfo.color);

                        toFill.PopulateUIVertex(ref m_TempVerts[0], j * 4);
                        pos = m_TempVerts[0].position;
                        bounds = new Bounds(pos, Vector3.zero);
                    }
                    else
                    {
                        bounds.Encapsulate(pos2); // this includes the underline
                    }

                    bounds.Encapsulate(pos3);
                }
                // Closes the last line; a link with no visible characters leaves a zero-size box
                // at its start vertex.
                hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
                AddUnderline(toFill, bounds, hrefInfo.color);
            }

            m_DisableFontTextureRebuiltCallback = false;
        }

        /// <summary>
        /// 加下划线
        /// </summary>
        /// <param name="vh"></param>
        /// <param name="bounds"></param>
        /// <param name="linkColor"> 颜色 </param>
        private void AddUnderline(VertexHelper vh, Bounds bounds, string linkColor)
        {
            // Generates an underscore with the current settings only to borrow the font texture
            // coordinates of its glyph.
            TextGenerationSettings settings = GetGenerationSettings(rectTransform.rect.size);
            TextGenerator textGenerator = new TextGenerator();
            textGenerator.Populate("_", settings);        //官方实现下划线的方式，下划线当成普通的字符串来绘制
            IList<UIVertex> verts = textGenerator.verts;
            if (verts.Count == 0)
            {
                return;         //不绘制下划线
            }

            Vector3 startPos = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
            Vector3 endPos = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z);

            UIVertex[] v = new UIVertex[4];
            // Gets the UV range of the underscore glyph's first quad; all four underline vertices
            // use its center, so the underline shows one color sample.
            Bounds uvBounds = new Bounds(verts[0].uv0, Vector2.zero);
            for (var i = 1; i < 4; i++)
            {
                uvBounds.Encapsulate(verts[i].uv0);
            }
            Color underlineColor;
            // The link color string is parsed again here to tint the underline.
            ColorUtility.TryParseHtmlString(linkColor, out underlineColor);
            Vector2 uvCenter = Vector3.Lerp(uvBounds.min, uvBounds.max, 0.5f);
            for (var i = 0; i < 4; i++)
            {
                v[i] = verts[i];
                v[i].color = underlineColor;            //此处更换颜色
                v[i].uv0 = uvCenter;
            }

            // A strip 2 units tall just below the box, running along its bottom edge from its left
            // side to its right.
            v[0].position = startPos;
            v[1].position = endPos;
            v[2].position = endPos - Vector3.up * 2;
            v[3].position = startPos - Vector3.up * 2;
            vh.AddUIVertexQuad(v);
        }

        //简单的判断字符串是否是颜色字符串
        private bool IsColorStr(string lnkColor)
        {
            // A string counts as a color only if it parses to a non-zero alpha: "red" passes, and
            // a fully transparent hex color fails.
            Color color;
            ColorUtility.TryParseHtmlString(lnkColor, out color);    //随意添加一个字符串，如果非颜色字符串则返回颜色alpha为0
            return color.a != 0;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector2 localPosition;
            // Works in this rect's local space, the same space as the boxes from OnPopulateMesh.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPosition);
            foreach (var hrefInfo in m_HrefInfos)
            {
                var boxes = hrefInfo.boxes;
                for (var i = 0; i < boxes.Count; ++i)
                {
                    // The first link box that contains the point wins; after handling it the
                    // method returns.
                    if (boxes[i].Contains(localPosition))
                    {
                        // 链接点击之后的水波纹特效处理
                        if (this._bubbleRectObj != null)
                        {
                            // Only one ripple object exists at a time; the previous one is
                            // destroyed first.
                            UnityEngine.Object.Destroy(this._bubbleRectObj);
                        }
                        this._bubbleRectObj = new GameObject("bubbleRect");
                        var boxRect = this._bubbleRectObj.AddComponent<RectTransform>();
                        boxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, boxes[i].width);
                        boxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, boxes[i].height);
                        boxRect.parent = this.transform;
                        boxRect.localScale = Vector3.one;
                        // Anchored at the top-left corner and sized to the hit box; it is made the
                        // EventSystem's selected object.
                        boxRect.anchorMin = new Vector2(0f, 1f);
                        boxRect.anchorMax = new Vector2(0f, 1f);
                        boxRect.anchoredPosition = boxes[i].center;
                        EventSystem.current.SetSelectedGameObject(this._bubbleRectObj);
                        // Calls back with the link name and the url, or the link text when no url
                        // was given.
                        m_OnHrefClick.Invoke(hrefInfo.name, string.IsNullOrEmpty(hrefInfo.url) ? hrefInfo.text : hrefInfo.url);

                        return;
                    }
                }
            }
        }

        //重写计算方式，补偿效果
        public override float preferredWidth
        {
            // Measured on m_OutputText so layout includes quad placeholders and drops tags that
            // are not shown.
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(m_OutputText, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }
        /// <summary>
        /// Height for the current pixel-adjusted width with unlimited vertical room.
        /// </summary>
        public override float preferredHeight
        {
            get { return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, GetGenerationSettings(new Vector2(GetPixelAdjustedRect().size.x, 0.0f))) / pixelsPerUnit; }
        }

        /// <summary>
        /// Same measurement, but at a width chosen by the caller.
        /// </summary>
        public float GetPreferredHeightOnWidth(float targetWidth)
        {
            var extents = new Vector2(targetWidth,0);
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, GetGenerationSettings(extents)) / pixelsPerUnit;
        }

        /// <summary>
        /// Uses the given scale factor in place of the canvas's, and divides by that factor to
        /// return local units.
        /// </summary>
        public float GetPreferredWidthWithoutCanvas(float scaleFactor)
        {
            var settings = GetGenerationSettings(Vector2.zero);
            settings.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredWidth(m_OutputText, settings) / scaleFactor;
        }

        public float GetPreferredHeightWithoutCanvas(float scaleFactor)
        {
            var settings = GetGenerationSettings(Vector2.zero);
            settings.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, settings) / scaleFactor;
        }

        public float GetPreferredHeightOnWidthWithoutCanvas(float targetWidth, float scaleFactor)
        {
            var extents = new Vector2(targetWidth, 0);
            var settings = GetGenerationSettings(extents);
            settings.scaleFactor = scaleFactor;
            return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, settings) / scaleFactor;
        }

        /// <summary>
        /// The parsed text with links as color tags, rich-text tags kept and each emoji as a space;
        /// it is valid only after HandleCustomLabel has run.
        /// </summary>
        public string GetTranslationSourceText()
        {
            return m_TextWithHrefButNoEmojiTag;
        }

        /// <summary>
        /// True when nothing but emoji tags and whitespace is left: "/01E /02E" becomes empty.
        /// </summary>
        private static bool IsPureEmojiText(string sourceText)
        {
            return s_ImageRegex.Replace(sourceText, EvaluatorEmoji).Trim().Length <= 0;
        }

        private static string EvaluatorEmoji(Match match)
        {
            return string.Empty;
        }

        private static bool IsLinkText(string sourceText)
        {
            return false;
        }

        /// <summary>
        /// Null or empty text is rejected. Because IsLinkText returns false, the result then
        /// depends only on whether anything other than emoji tags remains.
        /// </summary>
        public static bool CanTranslate(string sourceText)
        {
            if (string.IsNullOrEmpty(sourceText))
            {
                return false;
            }
            return !LinkImageText.IsLinkText(sourceText) && !LinkImageText.IsPureEmojiText(sourceText);
        }
    }
}
