/*
 * Asset data for one group of instanced meshes: up to three LOD meshes and materials, render
 * settings, bounding spheres, and the runtime visibility and distance band of each sphere.
 * CullingGroupData writes visibility and band through SetVisible and SetDistanceBandIndex with
 * global sphere indices, which are turned into local slots by subtracting the range start.
 * DynamicInstance reads them back by local slot through IsVisible and LevelOfDetail. InstanceObjs
 * is the concrete group, holding the matrix data for each slot.
 */
using System.Collections;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

[PreferBinarySerialization]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public abstract class AbstractInstanceObjs : ScriptableObject
{
    [InspectorReadOnly]
    public string Name;

    //第一个LOD
    public Mesh LOD0;

    //第二个LOD
    public Mesh LOD1;

    //第三个LOD
    public Mesh LOD2;

    public Material Material_LOD0;
    public Material Material_LOD1;
    public Material Material_LOD2;
    [Layer] public int Layer = 0;
    public bool ReceiveShadows = false;
    public ShadowCastingMode CastShadows;

    public SphereBoundingData SphereBoundingData;
    //只用于runtime赋值记录是否可见，不需要序列化
    private BitArray _visibles;
    //只用于runtime赋值记录是否可见，不需要序列化
    private int[] _bandIndexs;

    public abstract int Count { get; }

    /// <summary>
    /// A negative value turns off hiding by distance band; otherwise slots in a band above this
    /// value are hidden.
    /// </summary>
    public int MinBandIndex = -1;
    /// <summary>
    /// Highest band still drawn with LOD0; LOD1BandIndex plays the same role for LOD1.
    /// </summary>
    public int LOD0BandIndex = -1;
    public int LOD1BandIndex = -1;

    public bool AlwaysVisible = false;
    public bool AlwaysInvisible = false;
    [Header("最多只用到LOD0")] public bool MaxUseLOD0 = false;
    [Header("最多只用到LOD1")] public bool MaxUseLOD1 = false;


    public abstract void Init();

    private void OnEnable()
    {
        if (this.SphereBoundingData != null && this.SphereBoundingData.Spheres != null)
        {
            // Runtime state is sized to the sphere count. Every slot starts invisible, because
            // BitArray defaults to false, with band -1 until its first event.
            _visibles = new BitArray(this.SphereBoundingData.Spheres.Length);
            _bandIndexs = new int[this.SphereBoundingData.Spheres.Length];
            for (int i = 0; i < _bandIndexs.Length; i++)
            {
                _bandIndexs[i] = -1;
            }
        }
    }

    public void SetVisible(int index, bool visible)
    {
        // For example, with a range From of 5, event index 7 maps to slot 2.
        var offset = index - this.SphereBoundingData.IndexRange.From;
        _visibles.Set(offset, visible);
    }

    public void SetDistanceBandIndex(int index, int bandIndex)
    {
        var offset = index - this.SphereBoundingData.IndexRange.From;
        _bandIndexs[offset] = bandIndex;
    }

    public bool IsVisible(int i)
    {
        if (MinBandIndex < 0)
        {
            return _visibles[i];
        }

        // For example, with MinBandIndex 1, a visible slot in band 0 or 1 is drawn, one in band 2
        // is hidden, and one still at -1 is drawn.
        return _visibles[i] && (_bandIndexs[i] < 0 || _bandIndexs[i] <= MinBandIndex);
    }

    /// <summary>
    /// For example, with LOD0BandIndex 0 and LOD1BandIndex 1, band 0 gives 0, band 1 gives 1 and
    /// band 2 gives 2. MaxUseLOD1 caps the result at 1, and MaxUseLOD0 at 0.
    /// </summary>
    public int LevelOfDetail(int i)
    {
        if (_bandIndexs[i] < 0)
        {
            return 0;
        }

        if (MaxUseLOD0)
        {
            return 0;
        }

        //0
        if (LOD0BandIndex < 0)
        {
            return 0;
        }

        if (_bandIndexs[i] <= LOD0BandIndex)
        {
            return 0;
        }

        if (MaxUseLOD1)
        {
            return 1;
        }

        //1
        if (LOD1BandIndex < 0)
        {
            return 1;
        }

        if (_bandIndexs[i] <= LOD1BandIndex)
        {
            return 1;
        }

        //2
        return 2;
    }

    public bool ContainIndex(int index)
    {
        return this.SphereBoundingData.ContainIndex(index);
    }
}


/// 一个对象组的数据
[PreferBinarySerialization]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class InstanceObjs : AbstractInstanceObjs
{
    public InstanceObjData[] ObjDatas;

    [ShowInInspector]
    public override int Count
    {
        get
        {
            if (ObjDatas == null)
            {
                return 0;
            }

            int length = 0;
            for (int i = 0, l = ObjDatas.Length; i < l; i++)
            {
                length += ObjDatas[i].TotalLength;
            }

            return length;
        }
    }

    public override void Init()
    {
        // Unlike Count, this needs ObjDatas to be non-null.
        for (int i = 0, l = ObjDatas.Length; i < l; i++)
        {
            ObjDatas[i].Init();
        }
    }
}
