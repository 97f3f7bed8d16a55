/*
 * Serializable set of instance transform matrices, with a copy method that appends them to a
 * shared draw buffer and clips at the buffer's end.
 */
using System;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Serializable]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[PreferBinarySerialization]
public class InstanceObjData
{
    [SerializeField] public Matrix4x4[] Matrix4X4s;

    public void SetMatrix(Matrix4x4[] matrix4X4s)
    {
        Matrix4X4s = matrix4X4s;
    }

    public int TotalLength
    {
        get
        {
            // Null matrices count as zero, so group totals can include data that has not been
            // filled.
            if (Matrix4X4s != null)
            {
                return Matrix4X4s.Length;
            }

            return 0;
        }
    }

    public void Init()
    {
    }

    public void CopyMatrix4x4(Matrix4x4[] matrix4X4s, ref int length)
    {
        // The whole array is appended when it fits; otherwise only the part that fits is copied.
        // For example, a buffer of 1022 with length 1000 and 50 matrices takes 22 of them, and
        // length becomes 1022.
        if (length + Matrix4X4s.Length <= matrix4X4s.Length)
        {
            Array.Copy(Matrix4X4s, 0, matrix4X4s, length, Matrix4X4s.Length);
            length = length + Matrix4X4s.Length;
        }
        else
        {
            var remain = matrix4X4s.Length - length;
            if (remain > 0)
            {
                Array.Copy(Matrix4X4s, 0, matrix4X4s, length, remain);
                length = length + remain;
            }
        }
    }
}
