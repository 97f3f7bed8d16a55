/*
 * Serializable pair of a baked lightmap index and its scale-offset vector, stored once per scene
 * by LightmapObject.
 */
#region Directives

using System;
using UnityEngine;

#endregion

[Serializable]
public class LightmapData
{
    #region Fields and Properties
    
    public Vector4 LightmapOffset;

    /// <summary>
    /// 烘焙光照图序列
    /// </summary>
    public int LightmapIndex;

    #endregion
}
