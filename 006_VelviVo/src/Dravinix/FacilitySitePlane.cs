/*
 * Marks a facility site on the ground. It sizes the marker mesh, tints it through the shader
 * property _TintColor, and tests overlap with another site using the BoxCollider found on the
 * renderer's object in Awake.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 设施站位的平面标识
    /// </summary>
    public class FacilitySitePlane : MonoBehaviour
    {
        public MeshRenderer meshRenderer;
        public BoxCollider BoxCollider { get; private set; }
        private static readonly int ColorPID = Shader.PropertyToID("_TintColor");

        private void Awake()
        {
            if (meshRenderer)
            {
                BoxCollider = meshRenderer.GetComponent<BoxCollider>();
            }
        }

        public void SetSize(Vector2 worldSize)
        {
            if (!meshRenderer) return;
            // The size goes into x and y, with z fixed at 1.
            meshRenderer.transform.localScale = new Vector3(worldSize.x, worldSize.y, 1);
        }

        [InspectorButton]
        public void SetColor(Color color)
        {
            if (!meshRenderer || !meshRenderer.material) return;
            // Renderer.material gives this renderer its own material instance, so the tint does
            // not change other planes.
            meshRenderer.material.SetColor(ColorPID, color);
        }

        public bool IsIntersect(FacilitySitePlane otherPlane)
        {
            if (otherPlane == this) return false;

            if (!BoxCollider || !otherPlane.BoxCollider) return false;

            // Bounds are world-space axis-aligned boxes, so rotated planes are compared by their
            // enclosing boxes. A plane tested against itself, or a missing collider on either
            // side, gives false.
            return BoxCollider.bounds.Intersects(otherPlane.BoxCollider.bounds);
        }
    }
}
