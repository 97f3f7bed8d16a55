// Stand-in for UnityEngine.CullingGroup and CullingGroupEvent (plain .NET; holds spheres, fires no events without a renderer).
using System;

namespace UnityEngine
{
    public struct CullingGroupEvent
    {
        internal int m_Index;
        internal byte m_PrevState, m_ThisState;
        private const byte kIsVisibleMask = 1 << 7;
        private const byte kDistanceMask = (1 << 7) - 1;
        public int index => m_Index;
        public bool isVisible => (m_ThisState & kIsVisibleMask) != 0;
        public bool wasVisible => (m_PrevState & kIsVisibleMask) != 0;
        public bool hasBecomeVisible => isVisible && !wasVisible;
        public bool hasBecomeInvisible => !isVisible && wasVisible;
        public int currentDistance => m_ThisState & kDistanceMask;
        public int previousDistance => m_PrevState & kDistanceMask;
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] m_Spheres = new BoundingSphere[0];
        private int m_Count;
        private float[] m_Distances = new float[0];
        private Vector3 m_RefPoint;
        private Transform m_RefTransform;

        public StateChanged onStateChanged { get; set; }
        public Camera targetCamera { get; set; }
        public bool enabled { get; set; } = true;

        public void Dispose() { onStateChanged = null; m_Spheres = new BoundingSphere[0]; m_Count = 0; }
        public void SetBoundingSpheres(BoundingSphere[] array) { m_Spheres = array ?? new BoundingSphere[0]; }
        public void SetBoundingSphereCount(int count) { m_Count = Math.Max(0, Math.Min(count, m_Spheres.Length)); }
        public void SetBoundingDistances(float[] distances) { m_Distances = distances ?? new float[0]; }
        public void SetDistanceReferencePoint(Vector3 point) { m_RefPoint = point; m_RefTransform = null; }
        public void SetDistanceReferencePoint(Transform transform) { m_RefTransform = transform; }
        /// <summary>
        /// IsVisible always gives false in this stub, unlike Unity, which reports whether the
        /// sphere was visible in the last cull.
        /// </summary>
        public bool IsVisible(int index) => false;
        public int GetDistance(int index)
        {
            if (index < 0 || index >= m_Count) return 0;
            Vector3 rp = m_RefTransform != null ? m_RefTransform.position : m_RefPoint;
            float d = Vector3.Distance(rp, m_Spheres[index].position) - m_Spheres[index].radius;
            for (int i = 0; i < m_Distances.Length; i++) if (d < m_Distances[i]) return i;
            return m_Distances.Length;
        }
    }
}
