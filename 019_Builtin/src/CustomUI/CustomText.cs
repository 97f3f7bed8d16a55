/*
 * Extends Unity's UI Text so that text running past the right edge of its rect is cut and ended
 * with three dots, and can cap the width it reports to layout. OnPopulateMesh runs the text
 * generator and asks IsOverEdge whether the last glyph passes the edge. If it does,
 * CalcNeedReplaceWithEllipsisCharacterCount counts the trailing quads to drop and measures the
 * dots; the vertex loop then stops early and PopulateEllipsis draws the dots after the last kept
 * glyph. Those measurements live in fields, so they must be computed in the same pass before the
 * dots are drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Profiling;

namespace CustomUI
{
    public class CustomText : Text
    {
        /// <summary>
        /// Shared by every instance. The first character's quad supplies the dot size and UVs, and
        /// the span of the whole string sets the ellipsis width.
        /// </summary>
        public static string Ellipsis = "...";
        protected TextGenerator ellipsisGenerator;
        protected Vector3 dotSpace;
        protected Vector3 ellipsisSpace;
        /// <summary>
        /// Number of trailing glyph quads to drop; reset to 0 at the start of each mesh pass.
        /// </summary>
        private int replacedWithEllipsisCharacterCount = 0;
        private bool _isOverEdge;
        public bool UseEllipsis;
        public bool LimitPreferredWidth;
        public float MaxPreferredWidth;

        /// <summary>
        /// Scratch buffer for one quad, filled by vertex index modulo 4 and reused by
        /// PopulateEllipsis after the main loop has finished.
        /// </summary>
        readonly UIVertex[] m_TempVerts = new UIVertex[4];
        protected UIVertex[] tmpEllipsisDotVerts = new UIVertex[4];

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
            if (UseEllipsis)
            {
                // With no wrapping the line runs past the right edge, so the overflow can be
                // detected and trimmed; this also skips the best-fit search below, which needs
                // Wrap.
                settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            }
            if (resizeTextForBestFit && settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.verticalOverflow == VerticalWrapMode.Truncate)
            {
                // CalcBestFitMin rewrites cachedTextGenerator while it searches, so it must run
                // before the final PopulateWithErrors.
                int minSize = settings.resizeTextMinSize;
                int maxSize = settings.resizeTextMaxSize;
                settings.resizeTextMinSize = CalcBestFitMin(settings, settings.resizeTextMaxSize, ref minSize, ref maxSize);
            }
            cachedTextGenerator.PopulateWithErrors(text, settings, gameObject);

            // Apply the offset to the vertices
            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;
            //Last 4 verts are always a new line...
            if (verts.Count == 0)
            {
                toFill.Clear();
                return;
            }

            replacedWithEllipsisCharacterCount = 0;
            if (UseEllipsis)
            {
                // Index Count - 2 is the third corner of the last quad, and IsOverEdge compares it
                // with the rect's right edge.
                _isOverEdge = IsOverEdge(verts[verts.Count - 2]);
                if (_isOverEdge)
                {
                    replacedWithEllipsisCharacterCount = CalcNeedReplaceWithEllipsisCharacterCount(settings, verts);
                }
            }


            int vertCount = verts.Count;
            // Rounds the first vertex to the pixel grid and keeps only the rounding delta, which
            // is then added to every vertex so the text shifts as a whole.
            Vector2 anchorOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
            anchorOffset = PixelAdjustPoint(anchorOffset) - anchorOffset;

            toFill.Clear();
            // Used only if the loop never breaks; a break sets it to the third corner of the last
            // kept quad.
            int length = vertCount - 2;

            // Both loops are the same except that this one adds the anchor offset.
            if (anchorOffset != Vector2.zero)
                for (int i = 0; i < vertCount; ++i)
                {
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                    m_TempVerts[tempVertsIndex].position.x += anchorOffset.x;
                    m_TempVerts[tempVertsIndex].position.y += anchorOffset.y;
                    if (tempVertsIndex == 3)
                    {
                        // Stops at the first quad inside the trimmed tail, and i > 3 always keeps
                        // the first quad. Example: 40 verts and 3 quads to replace give a
                        // threshold of 28, so the quad ending at i = 31 breaks, length becomes 26
                        // (third corner of quad 24..27), and seven quads are drawn.
                        if (EllipsisActive && i > 3 && i >= vertCount - replacedWithEllipsisCharacterCount * 4)
                        {
                            length = i - 5;
                            break;
                        }
                        toFill.AddUIVertexQuad(m_TempVerts);
                    }

                }
            else
                for (int i = 0; i < vertCount; ++i)
                {
                    int tempVertsIndex = i & 3;
                    m_TempVerts[tempVertsIndex] = verts[i];
                    m_TempVerts[tempVertsIndex].position *= unitsPerPixel;

                    if (tempVertsIndex == 3)
                    {
                        if (EllipsisActive && i > 3 && i >= vertCount - replacedWithEllipsisCharacterCount * 4)
                        {
                            length = i - 5;
                            break;
                        }
                        toFill.AddUIVertexQuad(m_TempVerts);
                    }
                }
            if (EllipsisActive && length > 0)
            {
                // A raw generator vertex in pixels; PopulateEllipsis scales it to units itself.
                UIVertex startVert = verts[length];
                PopulateEllipsis(startVert, toFill);
            }
            m_DisableFontTextureRebuiltCallback = false;
        }

        /// <summary>
        /// True only after a pass that had ellipsis on, found overflow and counted at least one
        /// quad to drop.
        /// </summary>
        public virtual bool EllipsisActive => UseEllipsis && _isOverEdge && replacedWithEllipsisCharacterCount > 0;


        /// <summary>
        /// Returns how many trailing quads of sourceVerts must be dropped to fit the ellipsis. It
        /// also stores the dot size, the ellipsis width and the first dot's vertices for
        /// PopulateEllipsis. It returns 0 when there are fewer than 4 verts or the ellipsis fails
        /// to generate.
        /// </summary>
        protected int CalcNeedReplaceWithEllipsisCharacterCount(TextGenerationSettings settings, IList<UIVertex> sourceVerts)
        {
            //最后4个verts必定为换行
            if (sourceVerts.Count < 4)
                return 0;
            if (ellipsisGenerator != null)
            {
                // Invalidate makes the generator rebuild even though the string is unchanged, so
                // new settings such as font size take effect.
                ellipsisGenerator.Invalidate();
            }

            if (ellipsisGenerator == null)
            {
                // Created once per instance and reused by later passes.
                ellipsisGenerator = new TextGenerator(Ellipsis.Length);
            }

            // Uses the same settings as the main text, so the dots match its font and size.
            if (!ellipsisGenerator.PopulateWithErrors(Ellipsis, settings, gameObject))
            {
                return 0;
            }
            var needReplaceCount = 0;
            //calc dot width and ellipsis width
            var ellipsisVerts = ellipsisGenerator.verts;
            tmpEllipsisDotVerts[0] = ellipsisVerts[0];
            tmpEllipsisDotVerts[1] = ellipsisVerts[1];
            tmpEllipsisDotVerts[2] = ellipsisVerts[2];
            tmpEllipsisDotVerts[3] = ellipsisVerts[3];
            //... charactor count
            var vertCount = ellipsisVerts.Count;
            // The diagonal from the first to the third corner of the first dot gives one dot's
            // width and height.
            var dotV1Offset = ellipsisVerts[2].position - ellipsisVerts[0].position;
            dotSpace.x = Mathf.Abs(dotV1Offset.x);
            dotSpace.y = Mathf.Abs(dotV1Offset.y);
            ellipsisSpace = dotSpace * 3f;
            // With at least 8 verts, the measured span from the first quad's start to the third
            // corner of the last quad replaces the three-dot estimate, so real spacing is counted.
            if (vertCount >= 8)//最后4个verts必定为换行
            {
                //... is combine with two text character so need add second char offset
                var lastQuadV2Offset = ellipsisVerts[vertCount - 2].position - ellipsisVerts[0].position;
                ellipsisSpace.x = Mathf.Abs(lastQuadV2Offset.x);
                ellipsisSpace.y = Mathf.Abs(lastQuadV2Offset.y);
            }

            var cutLineX = ellipsisSpace.x;

            var max = sourceVerts.Count;
            var maxVec = rectTransform.rect.max;
            // Walks the quads from the end, comparing each quad's third-corner x with the right
            // edge in pixels minus the ellipsis width. Example: a right edge of 100 units at 1
            // pixel per unit and a cutLineX of 12 give a limit of 88; each trailing quad ending
            // beyond 88 is counted until one ends at or before it.
            for (int i = max - 1; i >= 0; i -= 4)
            {
                //mock ...'s width is two text char compose
                if (sourceVerts[i - 2].position.x <= maxVec.x * pixelsPerUnit - cutLineX)
                {
                    break;
                }
                needReplaceCount++;
            }

            return needReplaceCount;
        }

        /// <summary>
        /// Draws three dot quads from startVert, offset in pixels and then scaled to units. Each
        /// corner takes UV, color, normal and tangent from the matching corner of the measured dot,
        /// so the font's dot glyph is sampled.
        /// </summary>
        protected void PopulateEllipsis(UIVertex startVert, VertexHelper toFill)
        {
            float unitsPerPixel = 1 / pixelsPerUnit;
            //开始点偏移需要专门计算
            var space= Mathf.Max(0, (ellipsisSpace.x - dotSpace.x * 3) / 2);
            for (int i = 0; i < 3; i++)
            {//ellipsis dot quad position offseton start vert
                m_TempVerts[0] = startVert;
                // Corners 0 and 1 sit dotSpace.y above startVert and corners 2 and 3 sit at its
                // height, so each dot rests on startVert's line.
                m_TempVerts[0].position += new Vector3((dotSpace.x + space) * i, dotSpace.y);
                m_TempVerts[0].position *= unitsPerPixel;
                m_TempVerts[0].uv0 = tmpEllipsisDotVerts[0].uv0;
                m_TempVerts[0].color = tmpEllipsisDotVerts[0].color;
                m_TempVerts[0].normal = tmpEllipsisDotVerts[0].normal;
                m_TempVerts[0].tangent = tmpEllipsisDotVerts[0].tangent;

                m_TempVerts[1] = startVert;
                m_TempVerts[1].position += new Vector3((dotSpace.x + space) * i + dotSpace.x, dotSpace.y);
                m_TempVerts[1].position *= unitsPerPixel;
                m_TempVerts[1].uv0 = tmpEllipsisDotVerts[1].uv0;
                m_TempVerts[1].color = tmpEllipsisDotVerts[1].color;
                m_TempVerts[1].normal = tmpEllipsisDotVerts[1].normal;
                m_TempVerts[1].tangent = tmpEllipsisDotVerts[1].tangent;

                m_TempVerts[2] = startVert;
                m_TempVerts[2].position += new Vector3((dotSpace.x + space) * i + dotSpace.x, 0);
                m_TempVerts[2].position *= unitsPerPixel;
                m_TempVerts[2].uv0 = tmpEllipsisDotVerts[2].uv0;
                m_TempVerts[2].color = tmpEllipsisDotVerts[2].color;
                m_TempVerts[2].normal = tmpEllipsisDotVerts[2].normal;
                m_TempVerts[2].tangent = tmpEllipsisDotVerts[2].tangent;

                m_TempVerts[3] = startVert;
                m_TempVerts[3].position += new Vector3((dotSpace.x + space) * i, 0);
                m_TempVerts[3].position *= unitsPerPixel;
                m_TempVerts[3].uv0 = tmpEllipsisDotVerts[3].uv0;
                m_TempVerts[3].color = tmpEllipsisDotVerts[3].color;
                m_TempVerts[3].normal = tmpEllipsisDotVerts[3].normal;
                m_TempVerts[3].tangent = tmpEllipsisDotVerts[3].tangent;

                toFill.AddUIVertexQuad(m_TempVerts);
            }
        }

        /// <summary>
        /// When LimitPreferredWidth is set, layout sees at most MaxPreferredWidth; example: a max
        /// of 200 and a natural width of 350 give 200.
        /// </summary>
        public override float preferredWidth
        {
            get
            {
                if (LimitPreferredWidth)
                {
                    return Mathf.Min(MaxPreferredWidth, base.preferredWidth);
                }
                else
                {
                    return base.preferredWidth;
                }
            }
        }

        /// <summary>
        /// Compares the character count with the vertices at four per character; example: 5
        /// characters with 20 verts gives true, with 24 verts false.
        /// </summary>
        protected bool IsOverEdge(int textLength, int vertCount) => textLength > 0 && textLength * 4 >= vertCount;

        /// <summary>
        /// Positions are in pixels, so the rect edge is multiplied by pixelsPerUnit; the 2 gives
        /// slack before a glyph counts as past the edge.
        /// </summary>
        protected bool IsOverEdge(UIVertex lastVert)
        {
            //2 Single character width unit
            return lastVert.position.x - 2 > rectTransform.rect.max.x * pixelsPerUnit;
        }

        /// <summary>
        /// Finds the largest minimum font size at which every character stays visible, which
        /// becomes resizeTextMinSize for the final generation. It tries tempSize; if that fits it
        /// steps up one at a time until a size fails, otherwise it recurses on the midpoint of the
        /// minimum and tempSize. Example: min 10, max 40: 40 fails, 25 fails, 17 fits, 18 to 20
        /// fit, 21 fails, so 20 is returned.
        /// </summary>
        protected int CalcBestFitMin(TextGenerationSettings originSettings,
            int tempSize, ref int originMinSize, ref int originMaxSize)
        {
            // A gap of one or less can't be narrowed further, so the original minimum is kept.
            if (tempSize <= (originMinSize + 1))
            {
                return originMinSize;
            }

            // TextGenerationSettings is a struct passed by value, so this changes only the local
            // copy.
            originSettings.resizeTextMinSize = tempSize;
            if (!cachedTextGenerator.PopulateWithErrors(text, originSettings, gameObject))
            {
                return originMinSize;
            }

            if (cachedTextGenerator.characterCountVisible == text.Length)
            {
                // Climbs at most originMaxSize - tempSize - 1 steps; a failed generation or a
                // hidden character backs off to the last size that fit.
                for (int t = 1; t < originMaxSize - tempSize; t++)
                {
                    tempSize++;
                    originSettings.resizeTextMinSize = tempSize;
                    if (!cachedTextGenerator.PopulateWithErrors(text, originSettings, gameObject))
                    {
                        tempSize--;
                        break;
                    }

                    if (cachedTextGenerator.characterCountVisible != text.Length)
                    {
                        tempSize--;
                        break;
                    }
                }

                return tempSize;
            }

            return CalcBestFitMin(originSettings, (originMinSize + tempSize) / 2, ref originMinSize, ref originMaxSize);
        }
    }
}
