/*
 * Draws a filled polygon, such as a radar chart, with one spoke per dimension whose length is
 * scaled by the matching percents entry through percentMap. OnPopulateMesh builds a triangle fan
 * from a centre vertex over the texture. SetPercents replaces the values either at once or through
 * a DOTween sequence that grows the spokes from zero while fading the graphic in, marking the mesh
 * dirty on each step.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CustomUI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class DimensionImage : MaskableGraphic
    {
        public Texture texture;

        [Header("初始顶点所在的角度")]
        public int startAngle = 30;

        [MinAttribute(1)]
        public int dimension;

        /// <summary>
        /// Must hold at least dimension entries when the mesh is built; only the first dimension
        /// entries are read.
        /// </summary>
        [RangeAttribute(0, 1)]
        public float[] percents = Array.Empty<float>();

        [Header("实际值到显示值的映射")]
        public AnimationCurve percentMap = AnimationCurve.Linear(0, 0, 1, 1);
        
        [Header("动画")]
        public bool useAnim = false;
        public AnimationCurve percentEase = AnimationCurve.EaseInOut(0,0,1,1);
        public AnimationCurve fadeEase = AnimationCurve.EaseInOut(0,0,1,1);
        public float animTime = 0.5f;

        public override Texture mainTexture
        {
            get { return texture; }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (texture == null)
            {
                base.OnPopulateMesh(vh);
                return;
            }

            Color32 color = this.color;
            vh.Clear();

            Vector2 center = Vector2.one * 0.5f;
            vh.AddVert(Vector3.zero, color, center);
            // Integer division: 7 dimensions give 51-degree steps, so the closing gap from the
            // last spoke back to the first is 54 degrees.
            int offsetDegree = 360 / dimension;
            var t_degree = startAngle;
            // The spoke length makes the first spoke reach half the width horizontally: width 200
            // and startAngle 30 give 100 / cos 30° ≈ 115.5. Angles that are multiples of 90 use
            // half the height instead, which also avoids dividing by a zero cosine at 90 and 270.
            float length = t_degree % 90 == 0
                ? rectTransform.rect.height / 2
                : rectTransform.rect.width / 2 / Mathf.Cos(t_degree * Mathf.Deg2Rad);

            for (int i = 0; i < dimension; i++)
            {
                var t_percent = GetDisplayPercent(percents[i]);
                var t_radians = t_degree * Mathf.Deg2Rad;
                Vector2 pos = new Vector2(length * t_percent * Mathf.Cos(t_radians),
                    length * t_percent * Mathf.Sin(t_radians));
                // UVs ignore the percent, so each spoke maps to the edge of the texture's
                // inscribed circle at its angle, and the texture is squeezed along shorter spokes.
                Vector2 uv = new Vector2(0.5f + 0.5f * Mathf.Cos(t_radians), 0.5f + 0.5f * Mathf.Sin(t_radians));
                vh.AddVert(pos, color, new Vector2(uv.x, uv.y));
                t_degree += offsetDegree;
            }

            // Fan triangles (0, i, i+1) join neighbouring spokes; the last triangle closes the
            // ring from spoke dimension back to spoke 1.
            for (int i = 1; i < dimension; ++i)
            {
                vh.AddTriangle(0, i, i + 1);
            }

            vh.AddTriangle(0, dimension, 1);
        }

        private float GetDisplayPercent(float percent)
        {
            return percentMap.Evaluate(percent);
        }

        [InspectorButton]
        public override void SetNativeSize()
        {
            if (texture != null)
            {
                // Only the width follows the texture; the height is left unchanged.
                float width = texture.width;
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            }
        }

        private Sequence _seq;
        public void SetPercents(float[] arr)
        {
            if (arr == null) return;
            // Values missing from a short arr count as zero. Without animation, percents becomes
            // arr itself when it holds at least dimension values.
            if (arr.Length != dimension)
                Array.Resize(ref percents, dimension);
            if (useAnim)
            {
                float percent = 0;
                // A running sequence is completed before it is killed, so the old values are
                // written out in full before the new animation starts from zero.
                if (_seq != null && _seq.IsActive() && _seq.IsPlaying())
                {
                    _seq.Complete();
                    _seq.Kill(false);
                }

                _seq = DOTween.Sequence();
                // Each step writes percent times arr[i] into percents: percent 0.5 and arr[i] 0.8
                // give 0.4, and entries past the end of arr get zero.
                _seq.Append(DOTween.To(() => percent, (p) =>
                {
                    percent = p;
                    for (int i = 0; i < dimension; i++)
                        percents[i] = percent * (i < arr.Length ? arr[i] : 0);
                    SetVerticesDirty();
                }, 1, animTime).SetEase(percentEase));
                // Alpha drops to zero at once and fades back to one alongside the spoke growth, on
                // the fadeEase curve.
                color = new Color(color.r,color.g,color.b, 0);
                _seq.Join(this.DOFade(1, animTime).SetEase(fadeEase));
                // The sequence is killed when it completes.
                _seq.SetAutoKill();
            }
            else
            {
                if (arr.Length < dimension)
                {
                    percents = new float[dimension];
                    Array.Copy(arr, percents, arr.Length);
                }
                else
                    percents = arr;
                // Restores full alpha, since an animated call starts from zero alpha.
                color = new Color(color.r,color.g,color.b, 1);
                SetVerticesDirty();
            }
        }
    }
}
