// Colours a UI graphic's vertices with a two-colour gradient along a direction (mesh effect); the binding swaps its ColorData.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIEffect
{
    public enum GradientDirection
    {
        Horizontal,
        Vertical,
    }

    [Serializable]
    public class DirectionGradientColorData
    {
        public GradientDirection Direction = GradientDirection.Vertical;
        public Color StartColor = Color.white;
        public Color EndColor = Color.white;
    }

    public class DirectionGradientColor : BaseMeshEffect
    {
        public DirectionGradientColorData ColorData = new DirectionGradientColorData();

        public void SetDirty()
        {
            if (graphic != null) graphic.SetVerticesDirty();
        }

        /// <summary>Blends each vertex colour with StartColor at the low edge and EndColor at the high edge (left to right, or bottom to top).</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!enabled || ColorData == null) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            if (verts.Count == 0) return;
            bool horizontal = ColorData.Direction == GradientDirection.Horizontal;
            float min = float.MaxValue, max = float.MinValue;
            foreach (var v in verts)
            {
                float p = horizontal ? v.position.x : v.position.y;
                min = Mathf.Min(min, p);
                max = Mathf.Max(max, p);
            }
            float size = max - min;
            for (int i = 0; i < verts.Count; i++)
            {
                var v = verts[i];
                float t = size > 0f ? ((horizontal ? v.position.x : v.position.y) - min) / size : 0f;
                v.color = (Color)v.color * Color.Lerp(ColorData.StartColor, ColorData.EndColor, t);
                verts[i] = v;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
