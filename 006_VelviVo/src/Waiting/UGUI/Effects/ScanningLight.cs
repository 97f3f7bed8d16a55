/*
 * UGUI mesh effect that draws a moving band over an Image by replacing the positions and alpha of
 * its first six vertices, placing them around a center that slides along one axis, with optional
 * mirroring and animated size. Three DOTween tweens drive Range, Alpha and the size ratio; Awake
 * builds them paused and reusable. OnEnable restarts the range tween, whose OnPlay handler resets
 * Range and Alpha and restarts the other two. Its completion restarts it after PuaseTime, so the
 * sweep loops. The Range and Alpha setters dirty the vertices, so ModifyMesh rebuilds the mesh on
 * each tween step.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Waiting.UGUI.Effects
{
    /// <summary>
    /// Flip settings. The Range setter sets curFlipping to Positive while Range grows and to
    /// Negative while it shrinks, and Use gates both that choice and the vertex mirroring.
    /// </summary>
    [Serializable]
    public class FlippingData
    {
        /// <summary>
        /// 当前图像的翻转模式
        /// </summary>
        [Header("当前的翻转模式")]
        [InspectorReadOnly]
        public Flipping curFlipping;
        [Header("是否使用")]
        public bool Use = false;

        /// <summary>
        /// 正向翻转模式
        /// </summary>
        [Header("正向翻转")]
        public Flipping Positive;
        /// <summary>
        /// 反向翻转模式
        /// </summary>
        [Header("负向翻转")]
        public Flipping Negative;
    }

    /// <summary>
    /// Size animation settings. SizeRange is a ratio driven by the size tween and turned into Size
    /// = SizeRange * Criterion.
    /// </summary>
    [Serializable]
    public class SizeRangeData
    {
        [Header("是否使用")]
        public bool Use = false;
        [Range(0f, 2f)]
        [SerializeField]
        [Header("这个是基准长度的比例值,最终显示的长度为 Criterion * sizeRange")]
        private float sizeRange;
        /// <summary>
        /// The setter does not clamp, so values outside the Inspector's 0 to 2 slider are kept.
        /// </summary>
        public float SizeRange
        {
            get
            {
                return sizeRange;
            }

            set
            {
                sizeRange = value;
            }
        }
        [Header("基准长度")]
        public float Criterion = 10f;
        /// <summary>
        /// 大小百分比关键帧
        /// </summary>
        private readonly List<Keyframe> sizekeyframes = new List<Keyframe>()
        {
            new Keyframe(0f,0f, 0f, 0f),//start 正向
            new Keyframe(0.25f,1, 0f, 0f),
            new Keyframe(0.35f,1, 0f, 0f),
            new Keyframe(0.5f,0f,0f,0f),//keep
            new Keyframe(0.65f,1, 0f, 0f),//start 反向
            new Keyframe(0.75f,1, 0f, 0f),
            new Keyframe(1f,0f,0f,0f)//end 反向
        };
        [Header("大小动画曲线")]
        public AnimationCurve sizeCurve = new AnimationCurve();

        /// <summary>
        /// Rebuilds sizeCurve from the keyframes above, which rise to 1 by 0.25, hold until 0.35,
        /// fall to 0 at 0.5, then rise and fall again. Awake calls this only when sizeCurve is
        /// null.
        /// </summary>
        public void Reset()
        {
            sizeCurve = new AnimationCurve(sizekeyframes.ToArray());
        }
    }
    /// <summary>
    /// 扫描光,使用了dotween的动画进行控制图片的显示
    /// </summary>
    [AddComponentMenu("UI/Effects/ScanningLight")]
    public class ScanningLight : UIBaseEffect
    {
        #region # 视觉模型数据(序列化Inspector变量)...
        /// <summary>
        /// Used by all three tweens but read only in Awake, so changing it later does not alter
        /// tweens that already exist.
        /// </summary>
        [Header("持续时间")]
        public float duration = 2f;
        /// <summary>
        /// Delay before each automatic replay of the range tween after it completes.
        /// </summary>
        [Header("上一次播放完的间隔时间")]
        public float PuaseTime = 3f;
        /// <summary>
        /// -1 and 1 place the band at the two ends of the axis; RectCenter shows how.
        /// </summary>
        [Range(-1, 1)]
        [SerializeField]
        [Header("显示作用")]
        private float range = 1f;

        /// <summary>
        /// Horizontal slides the band along x, and Vertical slides it along y.
        /// </summary>
        [SerializeField]
        private GridLayoutGroup.Axis axis;
        [Header("位置动画曲线")]
        public AnimationCurve rangeCurve = new AnimationCurve();

        /// <summary>
        /// Starting alpha. Each sweep resets it to 0, and the fade tween raises it toward 1 along
        /// fadeCurve.
        /// </summary>
        [Range(0,1f)]
        [SerializeField]
        [Header("当前Alpha,也作为初始值")]
        private float alpha = 0;
        [Header("Alpha曲线")]
        public AnimationCurve fadeCurve = new AnimationCurve();
        /// <summary>
        /// 这个是大小基准的百分比值,最终显示的长度为 Criterion * sizeRange
        /// </summary>
        [SerializeField]
        private float size = 10;
        [Header("动画翻转属性")]
        public FlippingData flippingData = new FlippingData();
        [Header("动画大小属性")]
        public SizeRangeData sizeRangeData = new SizeRangeData();
        #endregion

        #region # 视觉模型...
        /// <summary>
        /// UI轴向
        /// </summary>
        public GridLayoutGroup.Axis Axis { get => axis; set => axis = value; }
        /// <summary>
        /// 图像扫描的作用程度,必须在-1到1之间
        /// </summary>
        public float Range{
            get => range;
            set
            {
                // The direction is taken before range is overwritten, and an unchanged value keeps
                // the current flip.
                if (flippingData.Use)
                {
                    if (range > value)
                    {
                        flippingData.curFlipping = flippingData.Negative;
                    }
                    else if (range < value)
                    {
                        flippingData.curFlipping = flippingData.Positive;
                    }
                }
                
                range = value;
                // Marks the mesh dirty so ModifyMesh runs again on the next canvas rebuild.
                graphic.SetVerticesDirty();
            }
        }
        /// <summary>
        /// 透明度,图像渐变的作用程度 0到1之间
        /// </summary>
        public float Alpha{
            get => alpha;
            set
            {
                alpha = value;
                graphic.SetVerticesDirty();
            }
        }
        /// <summary>
        /// 这个是基准长度的比例值,最终显示的长度为 Criterion * sizeRange
        /// </summary>
        public float Size{
            // A non-positive size is replaced by 1 the first time it is read; for example, size -3
            // becomes 1 and 1 is returned.
            get => size <= 0 ? size = 1 : size;
            set => size = value;
        }
        //扫描光移动的偏移值
        public float xOffset => Axis != GridLayoutGroup.Axis.Vertical ? Size : Width / 2;
        /// <summary>
        /// Along the moving axis the offset scale is Size, and across it the scale is half the
        /// rect's width or height. Example: with the Horizontal axis, xOffset = Size and yOffset =
        /// Height / 2.
        /// </summary>
        public float yOffset => Axis != GridLayoutGroup.Axis.Horizontal ? Size : Height / 2;
        /// <summary>
        /// 计算的Rect中心向量
        /// </summary>
        public override Vector2 RectCenter {
            get
            {
                //重新计算中心位置:范围取值 ,用轴向偏移出图像
                Vector2 result = RectTransform.rect.center;
                // Example: with Horizontal axis, Width 200 and Size 10, Range -1 moves the center
                // 90 left of the rect center, and Range 1 moves it 90 right.
                result.x += Axis == GridLayoutGroup.Axis.Horizontal ? (Width / 2 - xOffset) * Range : 0;
                result.y += Axis == GridLayoutGroup.Axis.Vertical ? (Height / 2 - yOffset) * Range : 0;
                return result;
            }
        }
        #endregion

        #region # 私有变量...
        private Tween rangeTween;
        private Tween fadeTween;
        private Tween sizeTween;
        #endregion

        #region # 绘制逻辑...
        /// <summary>
        /// 修改Mesh的逻辑
        /// </summary>
        /// <param name="vh"></param>
        public override void ModifyMesh(VertexHelper vh)
        {
            // When the effect is inactive, the mesh is left as the graphic built it.
            if (!IsActive())
            {
                return;
            }
            //使用CollectionPool来实现
            List<UIVertex> verts = CollectionPool<List<UIVertex>, UIVertex>.Get();
            // The pooled list receives the mesh as a flat triangle list and goes back to the pool
            // after the rebuild, so it must not be kept.
            vh.GetUIVertexStream(verts);

            ApplyNewVertexInfo(verts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
            CollectionPool<List<UIVertex>, UIVertex>.Release(verts);
        }
        public void ApplyNewVertexInfo(List<UIVertex> verts)
        {
            // Meshes with fewer than six vertices, and graphics other than Image, are left
            // unchanged.
            if (verts == null || verts.Count < 6 || !IsActive())
            {
                return;
            }
            if (!(graphic is Image))
            {
                return;
            }
            UIVertex vert = verts[0];
            int i = 0;
            // Only the first six vertices are moved; any further vertices keep their original
            // positions and colors.
            for (; i < 6; i++)
            {
                vert = verts[i];
                float x = ImageOffset[i].x;
                float y = ImageOffset[i].y;
                //修改UV映射
                if (flippingData.Use)
                {
                    // Negating an offset mirrors that vertex across the band center.
                    switch (flippingData.curFlipping)
                    {
                        case Flipping.None:
                            break;
                        case Flipping.Both:
                            x = -x;
                            y = -y;
                            break;
                        case Flipping.Horizontal:
                            x = -x;
                            break;
                        case Flipping.Vertical:
                            y = -y;
                            break;
                    }
                }

                //图片渐变的展现
                Vector3 tem = new Vector3
                {
                    x = RectCenter.x + x * xOffset,
                    y = RectCenter.y + y * yOffset
                };
                // The new position has z = 0, since only x and y are set.
                vert.position = tem;
                //颜色的改变
                Color c = vert.color;
                // Alpha replaces each vertex's alpha outright instead of scaling it.
                c.a = alpha;
                vert.color = c;
                //重新设置
                verts[i] = vert;
            }
        }

        #endregion

        #region # 生命周期,初始化,只处理动画逻辑...
        protected override void Awake()
        {
            base.Awake();
            //透明度动画
            fadeTween = DOTween.To(() => Alpha, pNewValue => Alpha = pNewValue, 1f, duration)
                .SetAutoKill(false).SetEase(fadeCurve).Pause() ;
            //大小动画
            if (sizeRangeData.sizeCurve == null)
            {
                // A null curve is rebuilt from the default keyframes before it is used as the size
                // ease.
                sizeRangeData.Reset();
            }
            // The curve is used as the ease, so at each point of duration it gives how far
            // SizeRange has moved toward 1.
            sizeTween = DOTween.To(() => sizeRangeData.SizeRange, pNewValue => sizeRangeData.SizeRange = pNewValue, 1, duration)
                 .SetAutoKill(false).SetEase(sizeRangeData.sizeCurve)
                 .OnUpdate(() => {
                     // Example: SizeRange 0.5 with Criterion 10 gives Size 5. Setting Size does
                     // not dirty the mesh; the running range tween's setter does that.
                     Size = sizeRangeData.SizeRange * sizeRangeData.Criterion;
                 }).Pause();
            //范围动画
            rangeTween = DOTween.To(() => Range, pNewValue => Range = pNewValue, 1, duration)
                .SetAutoKill(false).SetEase(rangeCurve).Pause()
                .OnPlay(() =>
                {
                    //片头初始化
                    Range = -1;
                    // Each pass starts from Range -1 and full transparency. Restarting fade and
                    // size here starts them together with the range tween, over the same duration.
                    Alpha = 0f;
                    fadeTween.Restart(true,-1);
                    // Without Use the size tween never plays, so Size keeps its serialized value.
                    if (sizeRangeData.Use) {
                        sizeTween.Restart(true,-1);
                    }
                })
                 .OnComplete(() =>
                 {
                     //自动循环
                     rangeTween.Restart(true, PuaseTime);
                 });
        }
        #endregion

        #region # 基础生命周期...
        protected override void OnEnable()
        {
            base.OnEnable();
            //播放前行的动画
            if (rangeTween != null)
            {
                // Awake runs first, so the tween normally exists by now, and each enable restarts
                // the sweep from the beginning.
                rangeTween.Restart(true,-1);
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            //暂停动画
            if (rangeTween != null)
            {
                // Only the range tween is paused; the fade and size tweens are not touched here.
                rangeTween.Pause();
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            //销毁动画
            if (rangeTween != null)
            {
                // With AutoKill off these tweens would outlive the component, so each one is
                // killed here.
                rangeTween.Kill();
            }
            if (fadeTween != null)
            {
                fadeTween.Kill();
            }
            if (sizeTween != null)
            {
                sizeTween.Kill();
            }
        }
        #endregion
    }
}
