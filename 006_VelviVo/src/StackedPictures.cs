/*
 * UI mesh effect that draws a graphic hierarchy+1 times as stacked copies. The vertex stream is
 * duplicated into hierarchy+1 segments in a pooled list. Each segment is shifted by a multiple of
 * offset and made more transparent by the same multiple of ahpla. The segment built first gets the
 * largest shift, and the last one stays unshifted, so it is added last.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Pool;

using UnityEngine.UI;

public class StackedPictures : BaseMeshEffect
{

    public int hierarchy = 3;
    /// <summary>
    /// Alpha subtracted per stack step, multiplied by the step index.
    /// </summary>
    public int ahpla;
    public Vector2 offset = new Vector2(15f, 15f);

    private List<UIVertex> origin = new List<UIVertex>(6);
    /// <summary>
    /// Scratch fields reused by ApplyStackedZeroAlloc for each vertex.
    /// </summary>
    private UIVertex vt;
    private Color32 c;
    private Vector3 v;

    public override void ModifyMesh(VertexHelper vh)
    {

        if (!IsActive())
        {
            return;
        }
        var verts = UnityEngine.Pool.CollectionPool<List<UIVertex>, UIVertex>.Get();

        vh.GetUIVertexStream(verts);

        int neededCpacity = verts.Count * (hierarchy + 1);
        // Capacity is grown once for all copies, so AddRange does not reallocate as segments are
        // appended.
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        int start = 0;
        int vertCount = verts.Count;
        int end = verts.Count;
        origin = verts.GetRange(start, vertCount);

        for (int i = 0; i < hierarchy; i++)
        {
            verts.AddRange(origin.GetRange(start, vertCount));
        }

        // Segments are walked front to back with falling step values. With hierarchy 3 and offset
        // (15,15), the four segments shift by 45, 30, 15 and 0.
        for (int i = hierarchy; i >= 0; i--)
        {
            ApplyStackedZeroAlloc(verts, start, end, i * offset.x, i * offset.y, i * ahpla);
            start = end;
            end = start + vertCount;
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
        // The list goes back to the pool after its vertices have been copied into the helper.
        CollectionPool<List<UIVertex>, UIVertex>.Release(verts);
    }

    protected void ApplyStackedZeroAlloc(List<UIVertex> verts, int start, int end, float x, float y, int alphaValue)
    {
        // Grows capacity when the list holds fewer slots than its count plus one segment.
        int neededCpacity = verts.Count + end - start;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (int i = start; i < end; ++i)
        {
            vt = verts[i];
            c = vt.color;
            v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            // The alpha step is reduced modulo 255 and then subtracted, clamped at 0. A step of
            // 120 turns alpha 255 into 135.
            c.a = (byte)Mathf.Max(0, c.a - alphaValue % 255);
            vt.color = c;
            verts[i] = vt;
        }
    }
}
