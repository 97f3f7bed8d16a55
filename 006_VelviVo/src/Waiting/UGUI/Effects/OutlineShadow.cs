// Shadow (one copy) or outline (four copies) of a UI graphic's mesh, drawn offset by EffectDistance in EffectColor under the original.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Waiting.UGUI.Effects
{
    public class OutlineShadow : UIBaseEffect
    {
        public Color EffectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 EffectDistance = new Vector2(1f, -1f);
        public bool UseOutline;
        public bool UseGraphicAlpha = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!enabled) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            // An empty mesh is left untouched.
            if (verts.Count == 0) return;
            // The outline draws four diagonal copies. With EffectDistance (1, -1) they are offset
            // by (1,-1), (1,1), (-1,-1) and (-1,1).
            var offsets = UseOutline
                ? new[] { EffectDistance, new Vector2(EffectDistance.x, -EffectDistance.y), new Vector2(-EffectDistance.x, EffectDistance.y), -EffectDistance }
                : new[] { EffectDistance };
            // Room for every copy plus the original.
            var output = new List<UIVertex>(verts.Count * (offsets.Length + 1));
            foreach (var offset in offsets)
            {
                foreach (var v in verts)
                {
                    var copy = v;
                    copy.position = v.position + new Vector3(offset.x, offset.y, 0f);
                    Color c = EffectColor;
                    // Scales by each vertex's alpha, so a faded graphic fades its shadow too.
                    if (UseGraphicAlpha) c.a *= ((Color)v.color).a;
                    copy.color = c;
                    output.Add(copy);
                }
            }
            // Added last so the original is drawn over its copies.
            output.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
        }
    }
}
