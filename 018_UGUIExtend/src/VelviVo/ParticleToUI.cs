/*
 * Draws a ParticleSystem's live particles as UI geometry, so they render through the Canvas and
 * can be masked like other graphics. Awake calls Init once. Init takes the particle renderer's
 * material for this graphic, disables that renderer, caps the particle count and precomputes
 * texture-sheet tile sizes; if no ParticleSystem is found, isWorking stays false and nothing is
 * drawn. Update then marks the graphic dirty on each frame the widget passes the canvas check.
 * OnPopulateMesh turns every alive particle into one coloured, rotated and textured quad. Play,
 * Stop and StopSmoothly drive the particle system, and the two stops also force a rebuild.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace VelviVo
{
    /// <summary>
    /// UGUI 粒子系统
    /// 将ParticleSystem Render到CanvasRenderer上
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(ParticleSystem), typeof(RectTransform), typeof(CanvasRenderer))]
    public class ParticleToUI : MaskableGraphic
    {
        private ParticleSystem m_pSystem = null;//粒子系统
        public override Texture mainTexture
        {
            get
            {
                return m_CurrentTexture;
            }
        }
        /// <summary>
        /// 同屏幕最大可存在的粒子数量
        /// </summary>
        public static int MaxParticleCount = 30;

        /// <summary>
        /// 是否已完成初始化并可以渲染
        /// </summary>
        private bool isWorking = false;
        private int m_TextureSheetAnimationFrames = 0;//TextureSheetAnimation总帧数
        private Vector2 m_TextureSheetAnimationFrameSize; //TextureSheetAnimation一帧影像尺寸
        private ParticleSystem.Particle[] m_Particles; //粒子列表数组
        private ParticleSystem.MainModule m_MainModule;//ParticleSystem的mainModule
        private ParticleSystem.TextureSheetAnimationModule m_TextureSheetAnimation;//动画播放模块

        /// <summary>
        /// Scratch vertex buffer reused for every particle; OnPopulateMesh fills it and hands it to
        /// AddUIVertexQuad before moving on to the next particle.
        /// </summary>
        private UIVertex[] m_Quad = new UIVertex[4];//四边形

        private Texture m_CurrentTexture = null;//当前使用的纹理
        /// <summary>
        /// Holds xMin, yMin, xMax, yMax in UV space; Init sets it to the full texture (0,0,1,1),
        /// and only texture-sheet animation narrows a particle's copy to one tile.
        /// </summary>
        private Vector4 m_ImageUV = Vector4.zero;//Sprite矩形大小

        /// <summary>
        /// When true, Update skips the canvas containment test and dirties the mesh every frame.
        /// </summary>
        [SerializeField] private bool m_IgnoreRectContain = false;//是否忽略rectTransform检测，做优化时可关闭
        public bool IgnoreRectContain
        {
            get { return m_IgnoreRectContain; }
            set { m_IgnoreRectContain = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        /// <summary>
        /// The tile counts, the particle buffer size and the texture are cached here, so changing
        /// them after Awake has no effect on this instance; reads through m_MainModule and
        /// m_TextureSheetAnimation elsewhere stay live, because those module structs refer back to
        /// the system.
        /// </summary>
        private void Init()
        {
            // Particle quads never take raycasts, so this graphic does not block input to UI
            // behind it.
            this.raycastTarget = false;

            //初始化粒子系统
            this.m_pSystem = GetComponent<ParticleSystem>();
            if (!m_pSystem)
            {
                isWorking = false;
                return;  //如果没有粒子组件则不继续执行
            }

            this.m_MainModule = m_pSystem.main;

            /// 粒子数量限制
            if (this.m_MainModule.maxParticles > MaxParticleCount)
            {
                // Writes through the module to the system itself: for example, a system set to 100
                // is reduced to 30, one set to 20 keeps 20, and the particle buffer below is sized
                // from the result.
                this.m_MainModule.maxParticles = MaxParticleCount;
            }

            /// 不允许被改变大小的属性
            this.m_MainModule.scalingMode = ParticleSystemScalingMode.Hierarchy;

            //提取ParticleSystemRenderer组件上的Material，并保存用于Render渲染
            ParticleSystemRenderer renderer = m_pSystem.GetComponent<ParticleSystemRenderer>();

            if (renderer)
            {
                if (renderer.sharedMaterial)
                {
                    this.material = renderer.sharedMaterial; //保存材质
                    // Clearing the renderer's material and disabling it below stop the
                    // ParticleSystemRenderer from drawing the particles itself, so they appear
                    // only once, through this graphic.
                    renderer.sharedMaterial = null;          //抹除Renderer（不执行Render）
                }

                renderer.enabled = false;
            }
            //设置材质球
            if (this.material && this.material.HasProperty("_MainTex"))
            {
                // The mainTexture getter returns this field to the CanvasRenderer; it stays null
                // when there is no material with _MainTex, and a material without a texture falls
                // back to white so tinted particles still show.
                m_CurrentTexture = this.material.mainTexture;

                if (m_CurrentTexture == null)
                    m_CurrentTexture = Texture2D.whiteTexture;
            }

            //设置粒子数组
            this.m_Particles = new ParticleSystem.Particle[this.m_MainModule.maxParticles];

            //当前影像大小
            m_ImageUV = new Vector4(0, 0, 1, 1);

            //读取TextureSheetAnimation帧动画
            m_TextureSheetAnimation = m_pSystem.textureSheetAnimation;

            m_TextureSheetAnimationFrames = 0;//TextureSheetAnimation总帧数
            m_TextureSheetAnimationFrameSize = Vector2.zero; //TextureSheetAnimation一帧影像尺寸

            //获取TextureSheetAnimation总帧数
            if (m_TextureSheetAnimation.enabled)
            {
                // For example, a 4x2 sheet gives 8 frames, each 0.25 wide and 0.5 tall in UV
                // space; both values stay zero if the module was disabled at Init.
                m_TextureSheetAnimationFrames = m_TextureSheetAnimation.numTilesX * m_TextureSheetAnimation.numTilesY;
                m_TextureSheetAnimationFrameSize = new Vector2(1f / m_TextureSheetAnimation.numTilesX, 1f / m_TextureSheetAnimation.numTilesY);
            }

            // Only from here on do OnPopulateMesh and Update do any work.
            isWorking = true;
        }

        /// <summary>
        /// 当有任何可能影响该Graphic显示的东西变更时调用。刷新粒子顶点。
        /// </summary>
        /// <param name="vh"></param>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing first means an idle or inactive graphic yields an empty mesh instead of
            // keeping the last frame's quads.
            vh.Clear();

            if (!isWorking)
                return;

            if (!gameObject.activeInHierarchy) //粒子Gameobject未激活时不渲染
                return;

            Vector2 corner1 = Vector2.zero;
            Vector2 corner2 = Vector2.zero;
            Vector2 position = Vector2.zero;

            //获取当前激活的粒子
            int particleCount = this.m_pSystem.GetParticles(m_Particles);

            // GetParticles copies at most m_Particles.Length alive particles, so no more quads are
            // built than the capped maxParticles.
            for (int i = 0; i < particleCount; i++)
            {
                //粒子信息
                ParticleSystem.Particle particle = this.m_Particles[i];

                // Local-space positions are used directly as RectTransform-local coordinates,
                // which holds because RequireComponent keeps the particle system on this same
                // GameObject; world-space positions are first converted into that local space.
                if (this.m_MainModule.simulationSpace == ParticleSystemSimulationSpace.Local)
                { //Local空间坐标
                    position = particle.position;
                }
                else //World空间的粒子需要进行一次转换
                    position = this.rectTransform.InverseTransformPoint(particle.position);

                //计算旋转角度
                float angle0 = -particle.rotation * Mathf.Deg2Rad;
                // angle0 is the particle's rotation, negated and in radians; angle90 is a quarter
                // turn further on and gives the square's second axis.
                float angle90 = angle0 + Mathf.PI / 2;

                //粒子颜色
                Color32 color = particle.GetCurrentColor(this.m_pSystem);

                //粒子影响尺寸
                float size = particle.GetCurrentSize(this.m_pSystem) * 0.5f;

                //Render Mode
                if (m_MainModule.scalingMode == ParticleSystemScalingMode.Shape)
                {
                    position /= canvas.scaleFactor;
                }

                //UV坐标（默认1张材质）
                Vector4 imageUV = m_ImageUV;

                //TextureSheetAnimation动画
                if (m_TextureSheetAnimation.enabled)
                {
                    // Normalised age runs from 0 at birth to 1 at death; for example, 2 s
                    // remaining of a 4 s lifetime gives 0.5.
                    float frameTime = 1 - particle.remainingLifetime / particle.startLifetime;

                    // The first non-null of curveMin and curve is sampled at that age; if neither
                    // exists, the constant is used.
                    if (m_TextureSheetAnimation.frameOverTime.curveMin != null)
                    {
                        frameTime = m_TextureSheetAnimation.frameOverTime.curveMin.Evaluate(1 - particle.remainingLifetime / particle.startLifetime);
                    }
                    else if (m_TextureSheetAnimation.frameOverTime.curve != null)
                    {
                        frameTime = m_TextureSheetAnimation.frameOverTime.curve.Evaluate(1 - particle.remainingLifetime / particle.startLifetime);
                    }
                    else
                    {
                        // With a constant of 0.5, this gives 0.5 for the whole lifetime.
                        frameTime = m_TextureSheetAnimation.frameOverTime.constant;
                    }

                    // Plays the sheet cycleCount times over the lifetime and wraps into [0,1); for
                    // example, cycleCount 2 at age 0.75 gives 1.5, which wraps to 0.5.
                    frameTime = Mathf.Repeat(frameTime * m_TextureSheetAnimation.cycleCount, 1);

                    /// 设置影像expended到的UV坐标
                    int expendFrame = 0;

                    switch (m_TextureSheetAnimation.animation)
                    {
                        case ParticleSystemAnimationType.WholeSheet:
                            // For example, 8 frames at time 0.5 gives frame 4.
                            expendFrame = Mathf.FloorToInt(frameTime * m_TextureSheetAnimationFrames);
                            break;
                        case ParticleSystemAnimationType.SingleRow:
                            expendFrame = Mathf.FloorToInt(frameTime * m_TextureSheetAnimation.numTilesX);
                            // Offsets the index into the chosen row; with 4 tiles across, rowIndex
                            // 1 and time 0.5 give 2 + 4 = frame 6.
                            expendFrame += m_TextureSheetAnimation.rowIndex * m_TextureSheetAnimation.numTilesX;
                            break;
                    }

                    // Keeps the index inside the sheet; any other animation type leaves frame 0.
                    expendFrame %= m_TextureSheetAnimationFrames;

                    // Column times tile width: frame 6 of a 4x2 sheet is column 2, so x = 0.5.
                    imageUV.x = (expendFrame % m_TextureSheetAnimation.numTilesX) * m_TextureSheetAnimationFrameSize.x;
                    // Row 0 maps to the top of the texture, since v = 1 is the top in Unity UV
                    // space, so the tile order runs from the top row down.
                    imageUV.y = 1f - (Mathf.FloorToInt(expendFrame / m_TextureSheetAnimation.numTilesX) + 1) * m_TextureSheetAnimationFrameSize.y;
                    // z and w close the tile one tile size further on; for frame 6 the y line
                    // gives 1 - 2*0.5 = 0, so the rect is (0.5, 0, 0.75, 0.5).
                    imageUV.z = imageUV.x + m_TextureSheetAnimationFrameSize.x;
                    imageUV.w = imageUV.y + m_TextureSheetAnimationFrameSize.y;
                }

                Vector2 uv0 = Vector2.zero, uv1 = Vector2.zero, uv2 = Vector2.zero, uv3 = Vector2.zero;

                /// 设置当前UV坐标
                corner1.x = imageUV.x;
                // corner1 serves only as scratch here: uv0..uv3 become the tile's (xMin,yMin),
                // (xMin,yMax), (xMax,yMax) and (xMax,yMin).
                corner1.y = imageUV.y;
                uv0 = corner1;

                corner1.x = imageUV.x;
                corner1.y = imageUV.w;
                uv1 = corner1;

                corner1.x = imageUV.z;
                corner1.y = imageUV.w;
                uv2 = corner1;

                corner1.x = imageUV.z;
                corner1.y = imageUV.y;
                uv3 = corner1;

                /// vh部分
                if (angle0 == 0)
                {
                    //没有旋转时直接以两个定点为基础，然后+ - size求出四个定点
                    corner1.x = position.x - size;
                    corner1.y = position.y - size;

                    corner2.x = position.x + size;
                    corner2.y = position.y + size;
                }
                else
                {
                    //有旋转时计算旋转后的两个方向向量
                    corner1 = new Vector2(Mathf.Cos(angle0), Mathf.Sin(angle0)) * size;
                    // corner1 and corner2 are the half-size axes rotated by angle0; at angle 0
                    // they would be (size,0) and (0,size), which yields the same corners as the
                    // unrotated branch, so that branch is a shortcut for the common case.
                    corner2 = new Vector2(Mathf.Cos(angle90), Mathf.Sin(angle90)) * size;
                }

                // Each vertex starts from simpleVert and gets the particle colour and its matching
                // UV, pairing index 0..3 with uv0..uv3.
                m_Quad[0] = UIVertex.simpleVert;
                m_Quad[0].color = color;
                m_Quad[0].uv0 = uv0;

                m_Quad[3] = UIVertex.simpleVert;
                m_Quad[3].color = color;
                m_Quad[3].uv0 = uv3;

                m_Quad[2] = UIVertex.simpleVert;
                m_Quad[2].color = color;
                m_Quad[2].uv0 = uv2;

                m_Quad[1] = UIVertex.simpleVert;
                m_Quad[1].color = color;
                m_Quad[1].uv0 = uv1;

                if (angle0 == 0)
                {
                    //没有旋转的情况下进行定点计算。

                    //upper left corner
                    uv0.x = position.x - size;
                    // uv0 is reused as a scratch position, since its UV is already stored in
                    // m_Quad[0]; the corners run min-x/min-y, min-x/max-y, max-x/max-y,
                    // max-x/min-y, the same order as the UVs.
                    uv0.y = position.y - size;
                    m_Quad[0].position = uv0;

                    //lower left corner
                    uv0.x = position.x - size;
                    uv0.y = position.y + size;
                    m_Quad[1].position = uv0;

                    //lower right corner
                    uv0.x = position.x + size;
                    uv0.y = position.y + size;
                    m_Quad[2].position = uv0;

                    //upper right corner
                    uv0.x = position.x + size;
                    uv0.y = position.y - size;
                    m_Quad[3].position = uv0;
                }
                else
                {
                    // Same corner order as above, built from the rotated axes so the square turns
                    // about the particle position.
                    m_Quad[0].position = position - corner1 - corner2;
                    m_Quad[3].position = position + corner1 - corner2;
                    m_Quad[2].position = position + corner1 + corner2;
                    m_Quad[1].position = position - corner1 + corner2;
                }

                //当前Mesh渲染信息
                vh.AddUIVertexQuad(m_Quad);
            }
        }

        /// <summary>
        /// The mesh is dirtied only when the widget passes the check; otherwise Update leaves the
        /// last mesh in place, so its particles stop changing until the check passes again.
        /// </summary>
        protected void Update()
        {
            if (!isWorking)
                return;


            /// 刷新mesh，将增加的粒子渲染上去
            if (m_IgnoreRectContain || RectTransformUtility.RectangleContainsScreenPoint(canvas.transform as RectTransform, rectTransform.GetWidgetWorldPoint()))
            {
                /// 针对脏数据刷新材质与顶点
                this.SetMaterialDirty();
                this.SetVerticesDirty();
            }
        }

        #region 粒子控制
        public void Play()
        {
            if (!m_pSystem)
                return;

            // Sets playback time to 0 and advances this system by zero seconds (children excluded,
            // no restart) before Play; Play with no arguments also covers child systems.
            m_pSystem.time = 0.0f;
            m_pSystem.Simulate(0.0f, false, false, true);
            m_pSystem.Play();
        }

        public void Stop()
        {
            if (!m_pSystem)
                return;

            // StopEmittingAndClear removes alive particles at once, and SetAllDirty rebuilds now
            // so the quads vanish even when Update skips the refresh.
            m_pSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            this.SetAllDirty();
        }

        public void StopSmoothly(bool withChidren = true)
        {
            if (!m_pSystem)
                return;

            // Only emission stops; alive particles finish their lifetime and keep being drawn by
            // Update's refreshes.
            m_pSystem.Stop(withChidren, ParticleSystemStopBehavior.StopEmitting);
            this.SetAllDirty();
        }
        #endregion
    }
}
