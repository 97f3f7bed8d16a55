/*
 * Maps terrain names to cloud layouts in a ScriptableObject, where each CloudData holds parallel
 * position and scale arrays and one color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct TerrainNameComparer : IEqualityComparer<TerrainName>
{
    public bool Equals(TerrainName x, TerrainName y)
    {
        return x == y;
    }

    /// <summary>
    /// Uses the name's integer value as its hash, so distinct values get distinct hashes.
    /// </summary>
    public int GetHashCode(TerrainName x)
    {
        return (int)x;
    }
}

[Serializable]
public class CloudData
{
    public Vector3[] Positions;
    public Vector3[] Scales;
    public Color Color;
}

[Serializable]
public class TerrainNameCloudDataDictionary : SerializableDictionary<TerrainName, CloudData>
{
    /// <summary>
    /// Hands the comparer to the base constructor, so a dictionary of this type is always built
    /// with a TerrainNameComparer.
    /// </summary>
    public TerrainNameCloudDataDictionary(TerrainNameComparer comparer) : base(comparer) { }
}

[CreateAssetMenu(fileName = "TerrainCloudData.asset", menuName = "TerrainCloudData", order = 2100)]
public class TerrainCloudData : ScriptableObject
{
    public TerrainNameCloudDataDictionary Data = new TerrainNameCloudDataDictionary(new TerrainNameComparer());
}
