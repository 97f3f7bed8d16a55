/*
 * Draws a ParticleSystem's live particles as UI quads inside a MaskableGraphic, so they follow
 * Canvas sorting and masking. Initialize, called from Awake, finds the system and its renderer,
 * turns the renderer off, caps the particle count, and prepares the particle buffer and
 * sprite-sheet tile data. On each rebuild, OnPopulateMesh copies the particles and builds one
 * rotated, coloured, UV-mapped quad per particle. Update keeps marking the mesh dirty while the
 * system runs, and Play, Stop and StopSmoothly switch the state field that OnPopulateMesh reads.
 * When a controller is assigned, OnEnable and OnDisable leave playing and stopping to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    [Obsolete("将删除，请使用ParticleToUI")]
    [DisallowMultipleComponent]
    public class UIParticleUnit : MaskableGraphic
    {
        private Renderer myRenderer;

        /// <summary>
        /// A scratch quad reused for every particle, so no vertex arrays are allocated per rebuild.
        /// </summary>
        private UIVertex[] m_Quad = new UIVertex[4];
        /// <summary>
        /// The full texture UV rect as (uMin, vMin, uMax, vMax); sheet animation replaces it with a
        /// single tile's rect.
        /// </summary>
        private Vector4 m_ImageUV = Vector4.zero;

        [SerializeField] private bool m_AutoPlay = true;
        [SerializeField] private ParticleSystem m_pSystem;
        [NonSerialized] private ParticleSystemRenderer m_pRenderer;
        [NonSerialized] private ParticleSystem.Particle[] m_Particles;

        /// <summary>
        /// An upper bound applied to the system's maxParticles in Initialize; an existing lower
        /// value is kept.
        /// </summary>
        [Range(1, 15)]
        [SerializeField] private int m_MaxParticleCount = 15;
        [Tooltip("是否使用原来粒子效果的颜色?")]
        [SerializeField] private bool m_UseParticleColor = true;
        /// <summary>
        /// Used by Blend when UseParticleColor is off: 1 gives the graphic's own color, and 0 gives
        /// the pure overlay result.
        /// </summary>
        [Range(0, 1f)]
        [SerializeField] private float m_BlendRatio = 1f;

        [NonSerialized] private ParticleSystem.MainModule m_MainModule;
        [NonSerialized] private ParticleSystem.TextureSheetAnimationModule m_TextureSheetAnimation;
        private int m_TextureSheetAnimationFrames;
        private Vector2 m_TextureSheetAnimationFrameSize;

        public enum ControlState : byte { Play, Stop }
        public ControlState state;

        public UIParticleUnitController controller;

        public override Texture mainTexture
        {
            get { return m_CurrentTexture; }
        }

        public bool AutoPlay
        {
            get { return m_AutoPlay; }
            set { m_AutoPlay = value; }
        }

        public int MaxParticleCount
        {
            get { return m_MaxParticleCount; }
            set { m_MaxParticleCount = value; }
        }

        public bool UseParticleColor
        {
            get { return m_UseParticleColor; }
            set { m_UseParticleColor = value; }
        }

        public float BlendRatio
        {
            get { return m_BlendRatio; }
            set { m_BlendRatio = value; }
        }

        private bool IsControlled
        {
            get { return this.controller != null; }
        }

        private Texture m_CurrentTexture;

        private Color Blend(Color color1, Color color2)
        {
            var color = new Color();
            color.r = OverlayBlendMode(color1.r, color2.r);
            color.g = OverlayBlendMode(color1.g, color2.g);
            color.b = OverlayBlendMode(color1.b, color2.b);
            color.a = OverlayBlendMode(color1.a, color2.a);

            // Lerps toward color1 by the ratio, so a BlendRatio of 1 returns color1 unchanged.
            color = Color.Lerp(color, color1, Mathf.Clamp01(m_BlendRatio));
            return color;
        }

        private float OverlayBlendMode(float basePixel, float blendPixel)
        {
            // Overlay blend per channel. For example, base 0.25 with blend 0.8 gives 2 × 0.25 ×
            // 0.8 = 0.4, and base 0.75 with blend 0.8 gives 1 − 2 × 0.25 × 0.2 = 0.9.
            if (basePixel < 0.5f)
            {
                return 2 * basePixel * blendPixel;
            }
            return 1.0f - 2 * (1.0f - basePixel) * (1.0f - blendPixel);
        }

        /// <summary>
        /// Returns false when no ParticleSystem or ParticleSystemRenderer can be found. Awake calls
        /// it, so the particle buffer and sheet data are set before the first rebuild.
        /// </summary>
        protected bool Initialize()
        {
            if (m_pSystem == null)
            {
                m_pSystem = GetComponent<ParticleSystem>();

                if (m_pSystem == null)
                {
                    return false;
                }
            }
            if (m_pRenderer == null)
            {
                m_pRenderer = m_pSystem.GetComponent<ParticleSystemRenderer>();
                if (m_pRenderer == null)
                {
                    return false;
                }
                // Hiding the system's own renderer leaves the UI mesh as the only visible output.
                m_pRenderer.enabled = false;
            }
            m_MainModule = m_pSystem.main;
            // Lowers maxParticles to the cap, which also limits the size of the buffer allocated
            // below.
            if (m_MainModule.maxParticles > m_MaxParticleCount)
            {
                m_MainModule.maxParticles = m_MaxParticleCount;
            }

            // Falls back to the white texture when the material has _MainTex but no texture;
            // without such a material, m_CurrentTexture keeps its previous value.
            if (this.material && this.material.HasProperty("_MainTex"))
            {
                m_CurrentTexture = this.material.mainTexture;
                if (m_CurrentTexture == null)
                {
                    m_CurrentTexture = Texture2D.whiteTexture;
                }
            }
            // Hierarchy scaling makes the system apply the scale of this transform and all its
            // parents.
            m_MainModule.scalingMode = ParticleSystemScalingMode.Hierarchy;
            if (m_Particles == null)
            {
                // Allocated only on the first call, sized to the capped maxParticles.
                m_Particles = new ParticleSystem.Particle[m_pSystem.main.maxParticles];
            }

            m_ImageUV = new Vector4(0, 0, 1, 1);

            m_TextureSheetAnimation = m_pSystem.textureSheetAnimation;
            m_TextureSheetAnimationFrames = 0;
            m_TextureSheetAnimationFrameSize = Vector2.zero;
            if (m_TextureSheetAnimation.enabled)
            {
                // Tile size in UV units; for example, a 4 × 2 sheet gives 8 frames of 0.25 × 0.5.
                m_TextureSheetAnimationFrames = m_TextureSheetAnimation.numTilesX * m_TextureSheetAnimation.numTilesY;
                m_TextureSheetAnimationFrameSize = new Vector2(1f / m_TextureSheetAnimation.numTilesX, 1f / m_TextureSheetAnimation.numTilesY);
            }

            return true;
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            // When stopped, a single quad of default vertices is emitted. Every corner sits at the
            // origin, so nothing visible is drawn.
            if (state == ControlState.Stop)
            {
                m_Quad[0] = UIVertex.simpleVert;
                m_Quad[1] = UIVertex.simpleVert;
                m_Quad[2] = UIVertex.simpleVert;
                m_Quad[3] = UIVertex.simpleVert;
                vh.AddUIVertexQuad(m_Quad);
                return;
            }

            if (!gameObject.activeInHierarchy) return;

            var uv0 = Vector2.zero;
            var pos0 = Vector2.zero;
            var pos1 = Vector2.zero;

            // GetParticles fills the buffer and returns the live count, so only that many quads
            // are built.
            var count = m_pSystem.GetParticles(m_Particles);
            for (int i = 0; i < count; ++i)
            {
                ParticleSystem.Particle currentParticle = m_Particles[i];

                // Local-space particles are already relative to this transform; world-space
                // particles are converted into this rect's local space. Only x and y are kept.
                var particlePosition = (Vector2)(m_MainModule.simulationSpace == ParticleSystemSimulationSpace.Local ? currentParticle.position : rectTransform.InverseTransformPoint(currentParticle.position));

                // The rotation is negated and converted to radians; c0 is the perpendicular
                // direction, 90° further on.
                var angle = -currentParticle.rotation * Mathf.Deg2Rad;
                var c0 = angle + Mathf.PI / 2;

                var color = (Color32)currentParticle.GetCurrentColor(m_pSystem);
                if (!m_UseParticleColor)
                {
                    color = Blend(this.color, color);
                }
                // Half the particle size, used as the distance from the centre to each edge.
                var currentSize = currentParticle.GetCurrentSize(m_pSystem) * 0.5f;
                if (m_MainModule.scalingMode == ParticleSystemScalingMode.Shape)
                {
                    particlePosition /= canvas.scaleFactor;
                }

                var currentUV = m_ImageUV;
                if (m_TextureSheetAnimation.enabled)
                {
                    // Normalized age, from 0 at birth to 1 at death. It is replaced by the
                    // frame-over-time curve or constant when one is set.
                    float ratio = 1.0f - currentParticle.remainingLifetime / currentParticle.startLifetime;
                    if (m_TextureSheetAnimation.frameOverTime.curveMin != null)
                    {
                        ratio = m_TextureSheetAnimation.frameOverTime.curveMin.Evaluate(1.0f - currentParticle.remainingLifetime / currentParticle.startLifetime);
                    }
                    else if (m_TextureSheetAnimation.frameOverTime.curve != null)
                    {
                        ratio = m_TextureSheetAnimation.frameOverTime.curve.Evaluate(1.0f - currentParticle.remainingLifetime / currentParticle.startLifetime);
                    }
                    else
                    {
                        ratio = m_TextureSheetAnimation.frameOverTime.constant;
                    }
                    // cycleCount repeats the sheet over the particle's lifetime, and Repeat wraps
                    // the product back into the 0 to 1 range.
                    ratio = Mathf.Repeat(ratio * m_TextureSheetAnimation.cycleCount, 1f);

                    int index = 0;
                    switch (m_TextureSheetAnimation.animation)
                    {
                        case ParticleSystemAnimationType.WholeSheet:
                            // Example on a 4 × 2 sheet: ratio 0.3 gives floor(2.4) = 2, which is
                            // column 2 of row 0, so u runs from 0.5 to 0.75 and v from 0.5 to 1.
                            index = Mathf.FloorToInt(ratio * m_TextureSheetAnimationFrames);
                            break;
                        case ParticleSystemAnimationType.SingleRow:
                            // SingleRow picks a column from the ratio and adds the offset of the
                            // configured row.
                            index = Mathf.FloorToInt(ratio * m_TextureSheetAnimation.numTilesX);
                            var row = m_TextureSheetAnimation.rowIndex;

                            index += row * m_TextureSheetAnimation.numTilesX;
                            break;
                    }
                    // Wraps the index into the sheet's frame count.
                    index %= m_TextureSheetAnimationFrames;

                    currentUV.x = (index % m_TextureSheetAnimation.numTilesX) * m_TextureSheetAnimationFrameSize.x;
                    // The tile row comes from integer division of the index by the column count.
                    // For example, index 5 on a 4-wide sheet gives column 1 and row 1. Row 0 is the
                    // top of the texture, where v = 1.
                    currentUV.y = 1f - (Mathf.FloorToInt(index / m_TextureSheetAnimation.numTilesX) + 1) * m_TextureSheetAnimationFrameSize.y;
                    currentUV.z = currentUV.x + m_TextureSheetAnimationFrameSize.x;
                    currentUV.w = currentUV.y + m_TextureSheetAnimationFrameSize.y;
                }

                uv0.x = currentUV.x;
                uv0.y = currentUV.y;
                // Corners run bottom-left, top-left, top-right, bottom-right, matching the UV
                // corners assigned here.
                m_Quad[0] = UIVertex.simpleVert;
                m_Quad[0].color = color;
                m_Quad[0].uv0 = uv0;

                uv0.x = currentUV.x;
                uv0.y = currentUV.w;
                m_Quad[1] = UIVertex.simpleVert;
                m_Quad[1].color = color;
                m_Quad[1].uv0 = uv0;

                uv0.x = currentUV.z;
                uv0.y = currentUV.w;
                m_Quad[2] = UIVertex.simpleVert;
                m_Quad[2].color = color;
                m_Quad[2].uv0 = uv0;

                uv0.x = currentUV.z;
                uv0.y = currentUV.y;
                m_Quad[3] = UIVertex.simpleVert;
                m_Quad[3].color = color;
                m_Quad[3].uv0 = uv0;

                // 角度为0时无需旋转，直接计算顶点
                // 减少计算量
                if (angle == 0)
                {
                    pos0.x = particlePosition.x - currentSize;
                    pos0.y = particlePosition.y - currentSize;

                    pos1.x = particlePosition.x + currentSize;
                    pos1.y = particlePosition.y + currentSize;

                    uv0.x = pos0.x;
                    uv0.y = pos0.y;
                    m_Quad[0].position = uv0;

                    uv0.x = pos0.x;
                    uv0.y = pos1.y;
                    m_Quad[1].position = uv0;

                    uv0.x = pos1.x;
                    uv0.y = pos1.y;
                    m_Quad[2].position = uv0;

                    uv0.x = pos1.x;
                    uv0.y = pos0.y;
                    m_Quad[3].position = uv0;
                }
                else
                {
                    // pos_a is the half-size vector along the rotated x axis and pos_b the one
                    // along the rotated y axis. Adding and subtracting them gives the four rotated
                    // corners, in the same order as the UVs.
                    var pos_a = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * currentSize;
                    var pos_b = new Vector2(Mathf.Cos(c0), Mathf.Sin(c0)) * currentSize;

                    m_Quad[0].position = particlePosition - pos_a - pos_b;
                    m_Quad[1].position = particlePosition - pos_a + pos_b;
                    m_Quad[2].position = particlePosition + pos_a + pos_b;
                    m_Quad[3].position = particlePosition + pos_a - pos_b;
                }

                // Each particle adds its own quad to the mesh.
                vh.AddUIVertexQuad(m_Quad);
            }
        }

        public void Play()
        {
            state = ControlState.Play;
            // Rewinds the system to time 0 and simulates zero seconds before playing, so playback
            // starts from the beginning.
            m_pSystem.time = 0;
            m_pSystem.Simulate(0, false, false, true);
            m_pSystem.Play();
        }

        public void Stop()
        {
            state = ControlState.Stop;
            // StopEmittingAndClear removes live particles at once; SetAllDirty rebuilds the mesh
            // so the empty stopped quad replaces them.
            m_pSystem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            SetAllDirty();
        }

        public void StopSmoothly(bool withChidren = true)
        {
            // Stays in Play so the mesh keeps refreshing; Update marks Stop once the system has stopped.
            state = ControlState.Play;
            m_pSystem.Stop(withChidren, ParticleSystemStopBehavior.StopEmitting);
            SetAllDirty();
        }


        public bool isPlaying()
        {
            return m_pSystem.isPlaying;
        }

        protected void Update()
        {
            // In play mode, a stopped unit does no work; in the editor, the checks below still
            // run.
            if (Application.isPlaying && state == ControlState.Stop)
            {
                return;
            }
            // Once the system has fully stopped, including after StopSmoothly, the unit switches
            // to Stop.
            if (m_pSystem.isStopped)
            {
                state = ControlState.Stop;
                return;
            }
            // The mesh is rebuilt only while the point from GetWidgetWorldPoint lies inside the
            // canvas rect, so units outside it are not rebuilt each frame.
            if (RectTransformUtility.RectangleContainsScreenPoint(this.canvas.transform as RectTransform, rectTransform.GetWidgetWorldPoint()))
            {
                SetMaterialDirty();
                SetVerticesDirty();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // A controller owns playing and stopping, so the unit's own AutoPlay is not used here.
            if (IsControlled) return;

            if (m_AutoPlay)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Controlled units are left for the controller to stop.
            if (IsControlled) return;

            Stop();
        }
    }
}
