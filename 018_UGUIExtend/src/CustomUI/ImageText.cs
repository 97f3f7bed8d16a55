/*
 * Renders text mixed with sprites written as <sprite name=... /> tags. SetVerticesDirty first
 * gathers the tags: it finds where each one lands among the visible characters, fetches its sprite
 * through the static SpriteLoader and sets up a child Image per tag. It then swaps every tag for a
 * quad tag in m_OutputText and works out the best-fit minimum font size. OnPopulateMesh lays out
 * m_OutputText, centres each tag's Image on the quad generated for it, collapses that quad to a
 * point and records the width left for the image, which Update applies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace CustomUI
{
    /// <summary>
    /// 混排文字
    /// </summary>
    public class ImageText : CustomText
    {
        #region 成员变量

        /// <summary>
        /// Child images, matched by index to m_ImageDataList; slots beyond the current tag count
        /// are kept but disabled.
        /// </summary>
        private List<Image> m_TargetImages = new List<Image>();

        [SerializeField] private float m_OffsetY = -5;
        [SerializeField] private float m_QuadScale = 1.5f;

        private readonly Regex s_ImageRegex = new Regex(@"<sprite\sname=(.+?)\s/>", RegexOptions.Singleline);

        //识别tag的正则表达式
        private readonly Regex m_ImageRegex = new Regex(@"<sprite\sname=(.+?)\s/>", RegexOptions.Singleline);

        // <color=#ffffff>test</color>
        private readonly Regex m_LabelRegex = new Regex(@"<[^/]+?>(.*?)<\s?/.+?>", RegexOptions.Singleline);

        /// <summary>
        /// Matches runs of whitespace that are not inside a tag, so the spaces inside &lt;sprite
        /// name=x /&gt; that m_ImageRegex needs survive.
        /// </summary>
        private readonly Regex m_SpaceRegex = new Regex(@"(?<!<[^>]*)(\s+)(?![^<]*>)", RegexOptions.Singleline);
        /// <summary>
        /// The {0} slot receives m_QuadScale.
        /// </summary>
        private readonly string QuadTag = "<quad width={0} />";
        /// <summary>
        /// Holds the four corners of one glyph quad while vertices are copied.
        /// </summary>
        private readonly UIVertex[] m_TempVerts = new UIVertex[4];

        /// <summary>
        /// Caches sprites by name; only non-null results are stored, so a missing name is asked for
        /// again each time.
        /// </summary>
        private readonly Dictionary<string, Sprite> spritesPools = new Dictionary<string, Sprite>();
        private readonly List<ImageData> m_ImageDataList = new List<ImageData>();

        /// <summary>用于输出实际显示的图文</summary>
        public string m_OutputText { get; private set; }

        public float OffsetY
        {
            get { return m_OffsetY; }
            set { m_OffsetY = value; }
        }

        public float QuadScale
        {
            get { return m_QuadScale; }
            set { m_QuadScale = value; }
        }

        #endregion

        /// <summary>
        /// Must be assigned before any text with a sprite tag is processed, because GetSprite calls
        /// it on every cache miss.
        /// </summary>
        public static Func<string, Sprite> SpriteLoader;

        private Sprite GetSprite(string spName)
        {
            if (spritesPools.ContainsKey(spName))
                return spritesPools[spName];

            var sp = SpriteLoader(spName);
            if (sp)
            {
                spritesPools.Add(spName, sp);
                return sp;
            }
            return null;
        }

        /// <summary>
        /// 收集替换项的信息
        /// </summary>
        private void CollectImageInfo()
        {
            m_ImageDataList.Clear();
            // Rich-text wrappers are cut down to their inner text, so <color=#ffffff>ab</color>
            // becomes ab, and whitespace outside tags is removed. The indexes below then count
            // only characters, each of which the code takes to own one four-vertex quad in the
            // generated mesh.
            var newText = m_LabelRegex.Replace(text, match => { return match.Groups[1].Value; });

            newText = m_SpaceRegex.Replace(newText, "");

            int removedLength = 0;
            foreach (Match match in m_ImageRegex.Matches(newText))
            {
                // Each earlier tag will stand for one character, so its length minus one is
                // subtracted: in ab<sprite name=x />c<sprite name=y />, the first tag (17
                // characters) is at 2, and the second, at 20, maps to 20 - 16 = 4.
                int startIndex = match.Index - removedLength;
                removedLength += match.Length - 1;
                ImageData newData = new ImageData
                {
                    startIndex = startIndex,
                    originTagLength = match.Length
                };
                m_ImageDataList.Add(newData);
                var spriteName = ParseSpriteName(match.Groups[0].Value);

                // Images are requested in tag order, so image i belongs to the i-th tag.
                var image = GetImage(m_ImageDataList.Count - 1);

                // With no sprite found, the image gets no sprite and its ratio is set to zero,
                // giving it zero height.
                var sprite = GetSprite(spriteName);
                image.sprite = sprite;

                //设置数据
                newData.ratio = sprite ? image.sprite.rect.height / image.sprite.rect.width : 0f;

                var imageRectTransform = image.rectTransform;
                imageRectTransform.pivot = Vector2.one * 0.5f;
                // Anchoring at the text's pivot with a centred pivot puts anchoredPosition, set
                // later from mesh vertices, in the same local space as those vertices.
                imageRectTransform.anchorMin = imageRectTransform.anchorMax = rectTransform.pivot;
                // Size starts at zero and is set in Update once a mesh pass has measured the slot.
                imageRectTransform.sizeDelta = Vector2.zero;
                image.enabled = true;
                image.raycastTarget = false;
            }

            //禁用多余的Image
            for (int i = m_ImageDataList.Count; i < m_TargetImages.Count; i++)
            {
                // Destroyed slots are skipped.
                if (m_TargetImages[i])
                {
                    m_TargetImages[i].enabled = false;
                }
            }
        }

        private string ParseSpriteName(string tag)
        {
            // Takes the characters after name= up to the last '/', stopping at the first
            // whitespace: <sprite name=coin /> gives coin, and an empty name gives an empty
            // string.
            int endTagIndex = tag.LastIndexOf('/');
            int startIndex = tag.IndexOf("name=", StringComparison.Ordinal);
            StringBuilder nameBuilder = new StringBuilder();

            int firstChar = startIndex + 5;
            if (endTagIndex > firstChar)
            {
                for (int i = firstChar; i < endTagIndex; ++i)
                {
                    char s = tag[i];
                    if (char.IsWhiteSpace(s)) break;

                    nameBuilder.Append(s);
                }
            }

            return nameBuilder.ToString();
        }

        private Image GetImage(int index)
        {
            //获得Image
            if (index >= m_TargetImages.Count || m_TargetImages[index] == null)
            {
                // Indexes come in order from zero, so an index past the end equals Count and the
                // appended image lands in that slot.
                m_TargetImages.Add(CreateImage());
            }

            if (m_TargetImages[index] == null)
            {
                m_TargetImages[index] = CreateImage();
            }

            return m_TargetImages[index];
        }

        private Image CreateImage()
        {
            // The new object is named after the current child count, placed on the text's layer
            // and given a CustomImage, which is fetched below as an Image.
            GameObject imageObject = new GameObject("Icon_" + transform.childCount,
                new[] { typeof(RectTransform), typeof(CustomImage) })
            {
                layer = gameObject.layer
            };

            var rt = imageObject.transform as RectTransform;
            if (rt)
            {
                // Parented under the text with identity local position, rotation and scale.
                rt.SetParent(rectTransform);
                rt.localPosition = Vector3.zero;
                rt.localRotation = Quaternion.identity;
                rt.localScale = Vector3.one;
            }

            Image image = imageObject.GetComponent<Image>();
            return image;
        }

        private string GetRenderText(string sourceText)
        {
            // Tags are swapped for quads only when every tag has an image; otherwise the raw text,
            // tags included, is rendered.
            if (m_TargetImages.Count >= m_ImageDataList.Count && m_ImageDataList.Count > 0)
            {
                var quadStr = string.Format(QuadTag, m_QuadScale);
                var outputText = m_ImageRegex.Replace(sourceText, match => { return quadStr; });

                return outputText;
            }

            return sourceText;
        }

        /// <summary>
        /// Computed in SetVerticesDirty and used by OnPopulateMesh as the minimum size; zero when
        /// best fit is off.
        /// </summary>
        private int bestMinSize = 0;
        /// <summary>
        /// True when the last mesh pass found at least one image quad; Update resizes images only
        /// then.
        /// </summary>
        private bool hasImage2Render;

        private void CalcBestMinSize()
        {
            // расчет размера шрифта
            if (resizeTextForBestFit)
            {
                TextGenerationSettings settings = GetGenerationSettings(rectTransform.rect.size);
                bestMinSize = CalcBestFitMin(settings, fontSize, ref settings.resizeTextMinSize,
                    ref settings.resizeTextMaxSize);
            }
            else
            {
                bestMinSize = 0;
            }
        }

        /// <summary>
        /// Order matters: tag data and images must exist before GetRenderText compares their
        /// counts, and m_OutputText must be ready before the mesh is rebuilt.
        /// </summary>
        public override void SetVerticesDirty()
        {
            CollectImageInfo();
            m_OutputText = GetRenderText(text);
            CalcBestMinSize();

            base.SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (font == null) return;
            // This Text flag makes font-texture-rebuild callbacks be ignored while the text is
            // generated.
            m_DisableFontTextureRebuiltCallback = true;

            TextGenerationSettings settings = GetGenerationSettings(rectTransform.rect.size);
            // The precomputed best-fit minimum replaces the one in the settings.
            settings.resizeTextMinSize = bestMinSize;

            cachedTextGenerator.PopulateWithErrors(m_OutputText, settings, gameObject);

            IList<UIVertex> verts = cachedTextGenerator.verts;
            int charCount = verts.Count;
            if (charCount == 0)
            {
                toFill.Clear();
                return;
            }

            float unitsPerPixel = 1 / pixelsPerUnit;

            int vertCount = verts.Count;

            // Pixel snapping is based on the first vertex alone: the offset that moves it onto the
            // pixel grid is added to every vertex.
            Vector2 roundingOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
            roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;

            toFill.Clear();

            int imagePositionIndex = 0;
            hasImage2Render = false;
            List<int> imageVertIndexes = new List<int>();
            if (roundingOffset != Vector2.zero)
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    // i & 3 is the corner within the glyph's quad; the quad is emitted after its
                    // fourth corner.
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                    m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                    m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;

                    // IsImageVert reads the unmodified source vertices, so image positions do not
                    // include the rounding offset.
                    if (IsImageVert(ref imagePositionIndex, i, verts, unitsPerPixel))
                    {
                        imageVertIndexes.Add(i);
                        if (!hasImage2Render)
                            hasImage2Render = true;
                    }

                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
            else
            {
                for (int i = 0; i < vertCount; ++i)
                {
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;

                    if (IsImageVert(ref imagePositionIndex, i, verts, unitsPerPixel))
                    {
                        imageVertIndexes.Add(i);
                        if (!hasImage2Render)
                            hasImage2Render = true;
                    }

                    if (tempVertsIndex == 3)
                        toFill.AddUIVertexQuad(m_TempVerts);
                }
            }

            // Each image quad is collapsed: its first corner (index & 3 == 0) is read back and the
            // other three are set to it, so the quad has no area and only the child Image shows
            // there. Indexes arrive in aligned groups of four because each group starts at
            // startIndex * 4.
            UIVertex v = new UIVertex();
            for (int i = 0; i < imageVertIndexes.Count; i++)
            {
                var index = imageVertIndexes[i];
                if ((index & 3) == 0)
                {
                    toFill.PopulateUIVertex(ref v, index);
                }
                else
                {
                    toFill.SetUIVertex(v, index);
                }
            }

            m_DisableFontTextureRebuiltCallback = false;
        }

        private void Update()
        {
            if (hasImage2Render)
            {
                for (int i = 0; i < m_ImageDataList.Count; i++)
                {
                    if (i < m_TargetImages.Count)
                    {
                        // Width comes from the last mesh pass and height follows the sprite's
                        // ratio: targetWidth 30 and ratio 0.5 give 30 by 15.
                        m_TargetImages[i].rectTransform.sizeDelta = m_ImageDataList[i].imageSize;
                    }
                }
            }
        }

        /// <summary>
        /// Pixels removed from each image's width, converted with the same unit scale as the
        /// vertices.
        /// </summary>
        [SerializeField] private float m_SpacingX;
        public float SpacingX
        {
            get { return m_SpacingX; }
            set { m_SpacingX = value; }
        }

        /// <summary>
        /// Checks only the current image and advances imagePositionIndex after its last corner,
        /// which relies on tags in ascending startIndex order, as CollectImageInfo produces them;
        /// the image at that index must exist in m_TargetImages.
        /// </summary>
        private bool IsImageVert(ref int imagePositionIndex, int vertIndex, IList<UIVertex> verts, float unitPerPixel)
        {
            if (imagePositionIndex >= m_ImageDataList.Count) return false;

            var vertBeginIndex = m_ImageDataList[imagePositionIndex].startIndex * 4;
            var vertEndIndex = vertBeginIndex + 3;
            if (vertIndex >= vertBeginIndex && vertIndex <= vertEndIndex)
            {
                if (vertIndex == vertEndIndex)
                {
                    // Corners 0 and 2 are opposite corners of the glyph quad, so their midpoint is
                    // its centre and their x distance is its width.
                    Vector3 lbPos = verts[vertBeginIndex].position * unitPerPixel;
                    Vector3 rbPos = verts[vertEndIndex - 1].position * unitPerPixel;
                    var imageRectTransform = m_TargetImages[imagePositionIndex].rectTransform;
                    Vector3 imagePos = (lbPos + rbPos) / 2;
                    // m_OffsetY is in pixels: the default -5 with pixelsPerUnit 1 moves the image
                    // five units down.
                    imagePos.y += m_OffsetY * unitPerPixel;
                    var width = rbPos.x - lbPos.x;

                    if (imagePositionIndex < m_ImageDataList.Count)
                    {
                        m_ImageDataList[imagePositionIndex].targetWidth = width - m_SpacingX * unitPerPixel;
                    }

                    imageRectTransform.anchoredPosition = imagePos;
                    imagePositionIndex++;
                }

                return true;
            }

            return false;
        }

        public void ReloadImageText()
        {
            // Destroys every child image at once, then rebuilds so fresh images are created for
            // the current tags.
            for (int i = 0, count = m_TargetImages.Count; i < count;
                 i++)
            {
                if (m_TargetImages[i] != null)
                    GameObject.DestroyImmediate(m_TargetImages[i].gameObject);
            }

            m_TargetImages.Clear();
            SetVerticesDirty();
        }

        public override float preferredHeight
        {
            get
            {
                TextGenerationSettings generationSettings =
                    GetGenerationSettings(new Vector2(GetPixelAdjustedRect().size.x, 0.0f));
                // Measured on m_OutputText, so tags count as their quads rather than as their
                // literal characters.
                return cachedTextGeneratorForLayout.GetPreferredHeight(m_OutputText, generationSettings) /
                       pixelsPerUnit;
            }
        }

        public override float preferredWidth
        {
            get
            {
                TextGenerationSettings generationSettings = GetGenerationSettings(Vector2.zero);
                return cachedTextGeneratorForLayout.GetPreferredWidth(m_OutputText, generationSettings) /
                       pixelsPerUnit;
            }
        }

        private class ImageData
        {
            /// <summary>
            /// Position of the tag among the visible characters; multiplied by four, it gives the
            /// first vertex of its quad.
            /// </summary>
            public int startIndex;
            public int originTagLength;
            public int finalTagLength;
            /// <summary>
            /// Sprite height divided by width.
            /// </summary>
            public float ratio;
            /// <summary>
            /// Quad width minus spacing, in local units, written during mesh population.
            /// </summary>
            public float targetWidth;

            public Vector2 imageSize => new Vector2(targetWidth, targetWidth * ratio);

            public override string ToString()
            {
                return "startIndex: " + startIndex + " , originTagLength: " + originTagLength +
                       " , finalTagLength: " + finalTagLength + " , ratio: " + ratio + " , targetWidth: " + targetWidth;
            }
        }
    }
}
