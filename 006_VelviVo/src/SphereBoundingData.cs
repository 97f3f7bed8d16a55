/*
 * Asset holding bounding spheres and the instance sets linked to them. ContainIndex answers
 * membership through an index range that is not serialized.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.IL2CPP.CompilerServices;
using Dravinix;

#endregion

[CreateAssetMenu(fileName = "SphereBoundingData.asset", menuName = "SphereBoundingData", order = 5100)]
[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class SphereBoundingData : ScriptableObject
{
    #region Fields and Properties

    public Sphere[] Spheres;
    /// <summary>
    /// Not saved with the asset, so it must be assigned at runtime before ContainIndex is called.
    /// </summary>
    [NonSerialized] public IndexRange IndexRange;

    #endregion

    #region Methods

    public bool ContainIndex(int index)
    {
        return IndexRange.Contain(index);
    }

    #endregion

    public List<AbstractInstanceObjs> LinkedObjs = new List<AbstractInstanceObjs>();
}
