/*
 * Maps scene ids 0 to 6 to TerrainName values and hands out random terrains, one variant avoiding
 * the previous pick through the shared _lastRandomTerrainIndex. Unknown ids and an empty table
 * fall back to TerrainName.HY.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TerrainNameHelper
{
    #region TerrainFragment.SceneId定义
    private static readonly Dictionary<int, TerrainName> AllTerrain = new Dictionary<int, TerrainName>()
    {
        // 对战系统, SCENE_ID
        {0, TerrainName.HY},
        {1, TerrainName.CZ},
        {2, TerrainName.FM},
        {3, TerrainName.DFHL},
        {4, TerrainName.TC},
        {5, TerrainName.FS},
        {6, TerrainName.KS},
    };

    // 上一次随机选择的地形序号
    private static int _lastRandomTerrainIndex = -1;

    /// <summary>
    /// 随机获取一个当前已定义的地形
    /// </summary>
    /// <returns></returns>
    public static TerrainName GenerateRandomTerrain()
    {
        // 拿到所有已定义的地形
        List<TerrainName> availableTerrains = new List<TerrainName>();
        foreach (KeyValuePair<int, TerrainName> kv in AllTerrain)
        {
            availableTerrains.Add(kv.Value);
        }

        if (availableTerrains.Count < 1)
        {
            return TerrainName.HY;
        }

        // 随机
        int index = UnityEngine.Random.Range(0, availableTerrains.Count);
        _lastRandomTerrainIndex = index;
        return availableTerrains[index];
    }

    // 获取排除了上一次个的随机地形
    public static TerrainName GenerateRandomTerrainExcludLast()
    {
        // 拿到所有已定义的地形
        List<TerrainName> availableTerrains = new List<TerrainName>();
        List<int> availableKeys = new List<int>();
        foreach (KeyValuePair<int, TerrainName> kv in AllTerrain)
        {
            // The starting -1 matches no key, so the first call draws from all seven terrains.
            if (kv.Key != _lastRandomTerrainIndex)
            {
                availableTerrains.Add(kv.Value);
                availableKeys.Add(kv.Key);
            }
        }

        if (availableTerrains.Count < 1)
        {
            return TerrainName.HY;
        }

        // 随机
        int index = UnityEngine.Random.Range(0, availableTerrains.Count);
        // Stores the key, not the list position: with last key 3 the list holds keys 0,1,2,4,5,6,
        // so index 3 saves key 4 and the next call skips that terrain.
        _lastRandomTerrainIndex = availableKeys[index];
        return availableTerrains[index];
    }

    public static TerrainName GetTerrain(int terrainIdx)
    {
        TerrainName terrain = TerrainName.HY;
        if (!AllTerrain.TryGetValue(terrainIdx, out terrain))
        {
            // 前面没找到，做容错处理
            terrain = TerrainName.HY;
        }
        return terrain;
    }

    /// <summary>
    /// GetTerrain returns HY both for id 0 and for unknown ids; this check tells them apart.
    /// </summary>
    public static bool IsDefinedTerrain(int terrainIdx)
    {
        return AllTerrain.ContainsKey(terrainIdx);
    }
    #endregion
}
