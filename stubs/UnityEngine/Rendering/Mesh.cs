// Stand-in for UnityEngine's Mesh and MeshFilter (plain .NET; hold data, draw nothing).
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        public Mesh() { }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        [NonSerialized] private bool m_Instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Instanced) { m_Mesh = Object.Instantiate(m_Mesh); m_Instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
