/*
 * Draws a set of lightmapped instances with GPU instancing, sorting them into up to three LOD
 * buckets. Create sizes every bucket's buffers to the set's total instance count and binds the
 * shared lightmap texture to each bucket's property block. When stateChange is true, OnUpdate
 * empties the buckets and refills them by appending the matrices and lightmap scale-offsets of
 * each visible object to the bucket for its LOD; buckets that were never created fall back to
 * LOD0. It then draws each non-empty bucket. Counts persist between calls, so frames without a
 * state change redraw the previous result without copying again. Create must run before OnUpdate,
 * and OnUpdate must not follow Unload.
 */
#region Directives

using UnityEngine;
using Unity.IL2CPP.CompilerServices;

#endregion

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class LightmapDynamicInstance : IDynamicInstance
{
    #region Fields, Properties and Indexers

    /// <summary>
    /// Shader array that receives one lightmap scale-offset per instance, in the same order as the
    /// matrix buffer.
    /// </summary>
    private static readonly int LightmapSTID = Shader.PropertyToID("_LightmapST");

    private static readonly int UnityLightmapID = Shader.PropertyToID("unity_Lightmap");

    /// <summary>
    /// Each buffer holds instance.Count entries, so even if every object lands in one bucket it
    /// fits. The LOD1 and LOD2 buffers stay null when Create skips that level.
    /// </summary>
    private Matrix4x4[] _matrix4X4sLOD0;
    private Matrix4x4[] _matrix4X4sLOD1;
    private Matrix4x4[] _matrix4X4sLOD2;

    /// <summary>
    /// Number of valid leading entries in the matching buffers. It is reset only when stateChange
    /// is true and reused on the other frames.
    /// </summary>
    private int _countLOD0;
    private int _countLOD1;
    private int _countLOD2;

    private MaterialPropertyBlock _blockLOD0;
    private MaterialPropertyBlock _blockLOD1;
    private MaterialPropertyBlock _blockLOD2;

    private Vector4[] _lightmapOffsetsLOD0;
    private Vector4[] _lightmapOffsetsLOD1;
    private Vector4[] _lightmapOffsetsLOD2;

    private bool _inited;

    private LightmapInstanceObjs _instanceObjs;

    private Material _mat_LOD0;
    private Material _mat_LOD1;
    private Material _mat_LOD2;

    #endregion

    #region Methods

    public void OnUpdate(bool stateChange, Camera camera, bool debugColor)
    {
        #region 判断计数和赋值

        if (stateChange)
        {
            _countLOD0 = 0;
            _countLOD1 = 0;
            _countLOD2 = 0;

            // The index j addresses both ObjDatas and the visibility and LOD queries, so all three
            // must stay aligned.
            for (var j = 0; j < _instanceObjs.ObjDatas.Length; j++)
            {
                if (!_instanceObjs.IsVisible(j))
                    continue;

                switch (_instanceObjs.LevelOfDetail(j))
                {
                    case 0:
                        _instanceObjs.ObjDatas[j].CopyMatrix4x4(_matrix4X4sLOD0, _lightmapOffsetsLOD0, ref _countLOD0);
                        break;
                    case 1:
                        // A null LOD1 buffer means Create found no LOD1 mesh or band, so the
                        // object is drawn with LOD0 instead.
                        if (_matrix4X4sLOD1 != null)
                            _instanceObjs.ObjDatas[j].CopyMatrix4x4(_matrix4X4sLOD1, _lightmapOffsetsLOD1, ref _countLOD1);
                        else
                            _instanceObjs.ObjDatas[j].CopyMatrix4x4(_matrix4X4sLOD0, _lightmapOffsetsLOD0, ref _countLOD0);
                        break;
                    case 2:
                        if (_matrix4X4sLOD2 != null)
                            _instanceObjs.ObjDatas[j].CopyMatrix4x4(_matrix4X4sLOD2, _lightmapOffsetsLOD2, ref _countLOD2);
                        else
                            _instanceObjs.ObjDatas[j].CopyMatrix4x4(_matrix4X4sLOD0, _lightmapOffsetsLOD0, ref _countLOD0);
                        break;
                }
            }

            // The whole array is uploaded, including stale entries past the count.
            // DrawMeshInstanced reads only the first count instances. A bucket that was never
            // created keeps a count of 0, so its null block is never touched here.
            if (_countLOD0 > 0)
                _blockLOD0.SetVectorArray(LightmapSTID, _lightmapOffsetsLOD0);
            if (_countLOD1 > 0)
                _blockLOD1.SetVectorArray(LightmapSTID, _lightmapOffsetsLOD1);
            if (_countLOD2 > 0)
                _blockLOD2.SetVectorArray(LightmapSTID, _lightmapOffsetsLOD2);
        }

        #endregion

        #region 绘画

        // Each bucket uses its own mesh, material and block, and all three share the set's shadow,
        // layer and camera settings.
        if (_countLOD0 > 0)
        {
            Graphics.DrawMeshInstanced(_instanceObjs.LOD0, 0, _mat_LOD0, _matrix4X4sLOD0, _countLOD0, _blockLOD0,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer, camera);
        }

        if (_countLOD1 > 0)
        {
            Graphics.DrawMeshInstanced(_instanceObjs.LOD1, 0, _mat_LOD1, _matrix4X4sLOD1, _countLOD1, _blockLOD1,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer, camera);
        }

        if (_countLOD2 > 0)
        {
            Graphics.DrawMeshInstanced(_instanceObjs.LOD2, 0, _mat_LOD2, _matrix4X4sLOD2, _countLOD2, _blockLOD2,
                _instanceObjs.CastShadows, _instanceObjs.ReceiveShadows, _instanceObjs.Layer, camera);
        }

        #endregion
    }

    #endregion

    #region Fields, Properties and Indexers

    public AbstractInstanceObjs Obj { get; private set; }

    #endregion

    #region Methods

    public void Create(LightmapInstanceObjs instanceObjs)
    {
        _instanceObjs = instanceObjs;
        Obj = instanceObjs;
        _blockLOD0 = new MaterialPropertyBlock();
        _blockLOD0.SetTexture(UnityLightmapID, instanceObjs.LightmapTex);
        // Sum of TotalLength over all ObjDatas. For example, three objects with 4, 6 and 2
        // instances give 12 slots per bucket.
        var totalCount = instanceObjs.Count;

        _matrix4X4sLOD0 = new Matrix4x4[totalCount];
        _lightmapOffsetsLOD0 = new Vector4[totalCount];

        _mat_LOD0 = instanceObjs.Material_LOD0;

        // LOD1 buffers exist only when a LOD1 mesh and a valid band index exist. Otherwise a LOD1
        // result is drawn with LOD0.
        if (instanceObjs.LOD1 != null && instanceObjs.LOD0BandIndex >= 0)
        {
            _blockLOD1 = new MaterialPropertyBlock();
            _blockLOD1.SetTexture(UnityLightmapID, instanceObjs.LightmapTex);
            _matrix4X4sLOD1 = new Matrix4x4[totalCount];
            _lightmapOffsetsLOD1 = new Vector4[totalCount];

            // If no LOD1 material is set, the LOD0 material is reused with the LOD1 mesh.
            _mat_LOD1 = instanceObjs.Material_LOD1 != null ? instanceObjs.Material_LOD1 : instanceObjs.Material_LOD0;
        }

        // LOD2 buffers depend on LOD1BandIndex, while LOD1 buffers depend on LOD0BandIndex.
        if (instanceObjs.LOD2 != null && instanceObjs.LOD1BandIndex >= 0)
        {
            _matrix4X4sLOD2 = new Matrix4x4[totalCount];
            _lightmapOffsetsLOD2 = new Vector4[totalCount];
            _blockLOD2 = new MaterialPropertyBlock();
            _blockLOD2.SetTexture(UnityLightmapID, instanceObjs.LightmapTex);
            _mat_LOD2 = instanceObjs.Material_LOD2 != null ? instanceObjs.Material_LOD2 : instanceObjs.Material_LOD0;
        }

        _inited = true;

    }


    /// <summary>
    /// Only references are released. The matrix and offset arrays remain until the instance itself
    /// is collected.
    /// </summary>
    public void Unload()
    {
        _mat_LOD0 = null;
        _mat_LOD1 = null;
        _mat_LOD2 = null;
        _blockLOD0 = null;
        _blockLOD1 = null;
        _blockLOD2 = null;
        _instanceObjs = null;
    }

    #endregion
}
