/*
 * Per-object instance data that adds a lightmap scale-offset array running parallel to the
 * inherited matrices, and appends both into the shared draw buffers.
 */
#region Directives

using System;
using UnityEngine;
using Unity.IL2CPP.CompilerServices;

#endregion

[Serializable]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class LightmapInstanceObjData : InstanceObjData
{
    #region Fields and Properties
    
    /// <summary>
    /// Must have at least as many entries as Matrix4X4s, because the copy below reads the same
    /// count from both arrays.
    /// </summary>
    [SerializeField] public Vector4[] LightmapOffsets;

    #endregion

    #region Methods
    
    public void SetLightmapOffsets(Vector4[] lightmapOffsets)
    {
        LightmapOffsets = lightmapOffsets;
    }

    /// <summary>
    /// Appends starting at index length and advances length by the number copied. When the
    /// destination is nearly full, the copy is cut short. For example, with a buffer of 10, length
    /// 8 and 5 source matrices, only 2 are copied and length becomes 10.
    /// </summary>
    public void CopyMatrix4x4(Matrix4x4[] matrix4X4s, Vector4[] lightmapOffsets, ref int length)
    {
        if (length + Matrix4X4s.Length <= matrix4X4s.Length)
        {
            var copyLength = Matrix4X4s.Length;
            Array.Copy(Matrix4X4s, 0, matrix4X4s, length, copyLength);
            Array.Copy(LightmapOffsets, 0, lightmapOffsets, length, copyLength);
            length += copyLength;
        }
        else
        {
            var lack = matrix4X4s.Length - length;
            // A full buffer gives a lack of 0, so the object is dropped and length is left
            // unchanged.
            if (lack > 0)
            {
                Array.Copy(Matrix4X4s, 0, matrix4X4s, length, lack);
                Array.Copy(LightmapOffsets, 0, lightmapOffsets, length, lack);
                length += lack;
            }
        }
    }

    #endregion
}
