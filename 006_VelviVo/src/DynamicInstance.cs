/*
 * Draws one InstanceObjs group through GPU instancing and sorts its visible matrices into as many
 * as three LOD buffers. Create sizes every buffer to the group's matrix count, capped at
 * MaxLenght. OnUpdate refills the buffers only when the caller reports a state change; otherwise
 * it draws again from the counts and matrices of the last fill. Each call draws every non-empty
 * buffer with Graphics.DrawMeshInstanced for the given camera. Unload drops the material and group
 * references.
 */
using System;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class DynamicInstance : IDynamicInstance
{
    public AbstractInstanceObjs Obj { get; private set; }
    /// <summary>
    /// This caps the length of each buffer, and CopyMatrix4x4 drops any matrices past it.
    /// </summary>
    public static int MaxLenght = 1022; //一次渲染最多1023个

    private Matrix4x4[] _matrix4X4sLOD0;
    private Matrix4x4[] _matrix4X4sLOD1;
    private Matrix4x4[] _matrix4X4sLOD2;

    private int _countLOD0;
    private int _countLOD1;
    private int _countLOD2;

    bool _inited;


    private InstanceObjs _instanceObjs;
    private Material _mat_LOD0;
    private Material _mat_LOD1;
    private Material _mat_LOD2;

    public void OnUpdate(bool stateChange, Camera camera, bool debugColor)
    {
        if (stateChange)
        {
            // Counts restart at zero, so the buffers fill from the start and stale entries past
            // the new counts are never drawn.
            _countLOD0 = _countLOD1 = _countLOD2 = 0;
            // ObjDatas entry i is tested against visibility and band slot i, so the entries have
            // to line up in order with the group's bounding spheres.
            for (int i = 0, l = _instanceObjs.ObjDatas.Length; i < l; i++)
            {
                if (_instanceObjs.IsVisible(i))
                {
                    switch (_instanceObjs.LevelOfDetail(i))
                    {
                        case 0:
                            _instanceObjs.ObjDatas[i].CopyMatrix4x4(_matrix4X4sLOD0, ref _countLOD0);
                            break;
                        case 1:
                            if (_matrix4X4sLOD1 != null)
                                _instanceObjs.ObjDatas[i].CopyMatrix4x4(_matrix4X4sLOD1, ref _countLOD1);
                            else
                                _instanceObjs.ObjDatas[i].CopyMatrix4x4(_matrix4X4sLOD0, ref _countLOD0);
                            break;
                        case 2:
                            if (_matrix4X4sLOD2 != null)
                                _instanceObjs.ObjDatas[i].CopyMatrix4x4(_matrix4X4sLOD2, ref _countLOD2);
                            else
                                _instanceObjs.ObjDatas[i].CopyMatrix4x4(_matrix4X4sLOD0, ref _countLOD0);
                            break;
                    }
                }
            }
        }

        if (_countLOD0 > 0)
        {
            if (_countLOD0 > MaxLenght)
            {
                Debug.LogError(_countLOD0.ToString() + " " + _matrix4X4sLOD0.Length.ToString());
            }

            // Draws submesh 0 with no property block, using the group's shadow and layer settings,
            // and only in the given camera.
            Graphics.DrawMeshInstanced(_instanceObjs.LOD0, 0, _mat_LOD0,
                _matrix4X4sLOD0, _countLOD0, null,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer, camera);
        }

        if (_countLOD1 > 0)
        {
            if (_countLOD1 > MaxLenght)
            {
                Debug.LogError(_countLOD1.ToString() + " " + _matrix4X4sLOD1.Length.ToString());
            }

            Graphics.DrawMeshInstanced(_instanceObjs.LOD1, 0, _mat_LOD1,
                _matrix4X4sLOD1, _countLOD1, null,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer,camera);
        }

        if (_countLOD2 > 0)
        {
            if (_countLOD2 > MaxLenght)
            {
                Debug.LogError(_countLOD2.ToString() + " " + _matrix4X4sLOD2.Length.ToString());
            }

            Graphics.DrawMeshInstanced(_instanceObjs.LOD2, 0, _mat_LOD2,
                _matrix4X4sLOD2, _countLOD2, null,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer,camera);
        }
    }

    //对象
    public void Create(InstanceObjs instanceObjs)
    {
        _instanceObjs = instanceObjs;
        Obj = instanceObjs;
        // For example, a group of 1500 matrices gets buffers of 1022, and a group of 300 gets
        // buffers of 300.
        int count = Mathf.Min(instanceObjs.Count, MaxLenght);
        _matrix4X4sLOD0 = new Matrix4x4[count];
        _mat_LOD0 = instanceObjs.Material_LOD0;

        // The LOD1 buffer exists only when an LOD1 mesh and an LOD0 band limit are both set;
        // LevelOfDetail can still return 1 otherwise, and such entries are drawn with LOD0.
        if (instanceObjs.LOD1 != null && instanceObjs.LOD0BandIndex >= 0)
        {
            _matrix4X4sLOD1 = new Matrix4x4[count];
            // If no LOD1 material is set, the LOD1 mesh is drawn with the LOD0 material; LOD2
            // works the same way below.
            _mat_LOD1 = instanceObjs.Material_LOD1 != null ? instanceObjs.Material_LOD1 : instanceObjs.Material_LOD0;
        }

        if (instanceObjs.LOD2 != null && instanceObjs.LOD1BandIndex >= 0)
        {
            _matrix4X4sLOD2 = new Matrix4x4[count];
            _mat_LOD2 = instanceObjs.Material_LOD2 != null ? instanceObjs.Material_LOD2 : instanceObjs.Material_LOD0;
        }

        _inited = true;
    }

    public void Unload()
    {
        // The matrix buffers stay allocated; only the references to materials and the group are
        // dropped.
        _mat_LOD0 = null;
        _mat_LOD1 = null;
        _mat_LOD2 = null;
        _instanceObjs = null;
    }
}
