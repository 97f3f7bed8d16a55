/*
 * UI graphic that fills its rect with a colored mask, leaving a rectangular hole over targetRect,
 * and lets pointer events through only inside that target. UpdateHotArea marks the graphic dirty,
 * so OnPopulateMesh rebuilds the mesh from the target's current position and size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
	public class TutorialAreaMask : MaskableGraphic, ICanvasRaycastFilter
    {
        public RectTransform targetRect;
        [InspectorReadOnly] public Vector2 centerPos = Vector2.zero;
        [InspectorReadOnly] public Vector2 size = new Vector2(100, 100);

        /// <summary>
        /// 更新热感应区域
        /// </summary>
        public void UpdateHotArea()
        {
            SetAllDirty();
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            // With no target, every point blocks. Points inside the target return false, so
            // raycasts ignore the mask there and reach the UI below.
            if (targetRect == null) return true;
            return !RectTransformUtility.RectangleContainsScreenPoint(targetRect, sp, eventCamera);
        }
        
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Mask bounds in local space as (left, bottom, right, top), taken from pivot and size;
            // a 200x100 rect with pivot (0.5,0.5) gives (-100,-50,100,50).
            var maskRect = new Vector4(-rectTransform.pivot.x * rectTransform.rect.width,
                                       -rectTransform.pivot.y * rectTransform.rect.height,
                                       (1 - rectTransform.pivot.x) * rectTransform.rect.width,
                                       (1 - rectTransform.pivot.y) * rectTransform.rect.height);

            if (targetRect != null)
            {
                centerPos = PageHepler.GetUIAnchorPositionByWorldPosition(targetRect.position, rectTransform);
                size = targetRect.rect.size;
            }
            else
            {
                // A zero size puts a zero-area hole at the centre, so the side strips meet and the
                // whole rect is filled.
                centerPos = Vector2.zero;
                size = Vector2.zero;
            }

            // Hole as (left, bottom, right, top); centre (10,0) and size 40x20 give
            // (-10,-10,30,10).
            var hole = new Vector4(centerPos.x - (size.x / 2),
                                   centerPos.y - (size.y / 2),
                                   centerPos.x + (size.x * .5f),
                                   centerPos.y + (size.y * .5f));

            vh.Clear();
            var v = UIVertex.simpleVert;

            // Four quads of four vertices each surround the hole: 0-3 are the left strip over the
            // full height, 4-7 sit above the hole, 8-11 are the right strip over the full height,
            // and 12-15 sit below the hole.
            v.position = new Vector2(maskRect.x, maskRect.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(maskRect.x, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, maskRect.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, hole.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, hole.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, maskRect.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(maskRect.z, maskRect.w);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(maskRect.z, maskRect.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, maskRect.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.x, hole.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, hole.y);
            v.color = color;
            vh.AddVert(v);
            v.position = new Vector2(hole.z, maskRect.y);
            v.color = color;
            vh.AddVert(v);

            // Two triangles per quad over the vertex groups above; no geometry covers the hole.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(0, 2, 3);
            vh.AddTriangle(4, 5, 6);
            vh.AddTriangle(4, 6, 7);
            vh.AddTriangle(8, 9, 10);
            vh.AddTriangle(8, 10, 11);
            vh.AddTriangle(12, 13, 14);
            vh.AddTriangle(12, 14, 15);
        }
    }
}
