/*
 * Serialized collection of instanced objects that share one lightmap texture. Count totals their
 * instances, and Init initialises each object in order.
 */
#region Directives

using UnityEngine;
using Unity.IL2CPP.CompilerServices;


#endregion

[PreferBinarySerialization]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class LightmapInstanceObjs : AbstractInstanceObjs
{
    #region Fields and Properties

    public Texture2D LightmapTex;
    public int LightmapIndex;
    public LightmapInstanceObjData[] ObjDatas;

    [ShowInInspector("",AttributeColor.Pink, false)]
    public override int Count
    {
        get
        {
            // A missing array counts as zero instances, so buffers sized from Count are empty.
            if (ObjDatas == null)
                return 0;
            var count = 0;
            for (int i = 0, iMax = ObjDatas.Length; i < iMax; i++)
            {
                count += ObjDatas[i].TotalLength;
            }
            return count;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Unlike Count, Init does not check for null, so ObjDatas must be assigned before it runs.
    /// </summary>
    public override void Init()
    {
        for (int i = 0, iMax = ObjDatas.Length; i < iMax; i++)
        {
            ObjDatas[i].Init();
        }
    }
    #endregion
}
