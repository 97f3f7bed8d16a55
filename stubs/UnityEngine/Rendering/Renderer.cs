// Stand-in for UnityEngine's Renderer and its kinds (plain .NET; hold fields, draw nothing).
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool m_Instanced;
        [NonSerialized] private MaterialPropertyBlock m_Block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// True when enabled and active, whereas Unity reports whether any camera sees the
        /// renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public virtual Bounds bounds
        {
            // A zero-size box at the transform position; Unity's bounds enclose the rendered
            // geometry in world space.
            get { Transform t = transform; return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero); }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
        }
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }
        private void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            m_Instanced = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties != null ? properties.Copy() : null;
        /// <summary>
        /// The material index is ignored here, unlike Unity, which sets the block for that material
        /// only.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetPropertyBlock(properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (dest == null) return; dest.Clear(); if (m_Block != null) dest.CopyFrom(m_Block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) => GetPropertyBlock(dest);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Vector2 m_Size;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; if (value != null) m_Size = value.rect.size / value.pixelsPerUnit; } }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public override Bounds bounds
        {
            get { Transform t = transform; return new Bounds(t != null ? t.position : Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0f)); }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public LineTextureMode textureMode { get; set; }
        public int positionCount
        {
            get => m_Positions.Length;
            set { if (value < 0) value = 0; Array.Resize(ref m_Positions, value); }
        }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
