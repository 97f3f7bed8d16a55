/*
 * Tests whether a world point lies inside a box given in this object's local space by Center and
 * Size.
 */
using UnityEngine;

namespace Dravinix
{
    public class TakeOffAndLandBounds : MonoBehaviour
    {
        public Vector3 Center;

        public Vector3 Size;

        private Bounds localBounds;

        void Start()
        {
            // Built once, so IsInBounds does not see edits to Center or Size made after Start.
            localBounds = new Bounds(Center, Size);
        }

        public bool IsInBounds(Vector3 pos)
        {
            //将pos转换为该物体的局部位置（3D坐标）
            var localPos = transform.InverseTransformPoint(pos);
            return localBounds.Contains(localPos);
        }

        private Bounds GetBounds()
        {
            var center = transform.TransformPoint(Center);
            // The world-space box comes from the transformed center and the lossy-scaled size;
            // rotation is not applied to its extents.
            var size = Vector3.Scale(transform.lossyScale, Size);

            return new Bounds(center, size);
        }
    }
}
