/*
 * Loads per-terrain spawn positions for fleet strike battles and keeps plane spawns and ship
 * spawns in two dictionaries keyed by terrain name. Load clears both dictionaries and refills them
 * from the JSON, so a reload replaces earlier data. The two getters map a camp and a slot to an
 * index into the terrain's list. When the terrain or the index is missing, they return a fallback
 * coordinate.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJson = Dravinix.MiniJSON.Json;
using Object = System.Object;

// ReSharper disable once CheckNamespace
namespace Dravinix
{
    /// <summary>
    /// 舰队突袭战斗出生点配置
    /// </summary>
    public class InfiniteBattleFleetStrikeBirthPointCfgData : TextCfgData
    {
        public override string ConfigFileName => "infiniteBattleFleetStrikeBirthPoint";

        /// <summary>
        /// Keys are the raw JSON keys and are later matched against TerrainName.ToString(), so they
        /// must equal the enum member names to be found.
        /// </summary>
        private readonly Dictionary<string, List<Coord>> planeBirthPoints = new Dictionary<string, List<Coord>>();
        private readonly Dictionary<string, List<Coord>> shipBirthPoints = new Dictionary<string, List<Coord>>();
        /// <summary>
        /// Fallback plane spawn at height 2000 above the origin.
        /// </summary>
        private readonly Coord DefaultCoord = new Coord(new Vector3(0, 2000, 0));

        protected override void Load(string cfgDataContent)
        {
            var jsonData = SimpleJson.Deserialize(cfgDataContent) as Dictionary<string, object>;
            planeBirthPoints.Clear();
            shipBirthPoints.Clear();
            
            foreach (var pair in jsonData)
            {
                var birthPointArr = pair.Value as Dictionary<string, object>;
                if (birthPointArr != null)
                {
                    // A terrain may have only planes, only ships or neither. A missing or
                    // non-array entry leaves that terrain out of the matching dictionary.
                    if (birthPointArr.TryGetValue("plane", out var planes))
                    {
                        var planeBirthPoint = planes as List<Object>;
                        if (planeBirthPoint != null)
                        {
                            var coords = new List<Coord>();
                            foreach (var coord in planeBirthPoint)
                            {
                                coords.Add(new Coord(coord.ToString()));
                            }
                            // Uses indexer assignment, so a repeated key overwrites the earlier
                            // list instead of throwing.
                            planeBirthPoints[pair.Key] = coords;
                        }
                    }
                    
                    if (birthPointArr.TryGetValue("ship", out var ships))
                    {
                        var shipBirthPoint = ships as List<Object>;
                        if (shipBirthPoint != null)
                        {
                            var coords = new List<Coord>();
                            foreach (var coord in shipBirthPoint)
                            {
                                coords.Add(new Coord(coord.ToString()));
                            }
                            shipBirthPoints[pair.Key] = coords;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 玩家飞机出生点
        /// </summary>
        /// <param name="terrainName"></param>
        /// <param name="infiniteCamp"></param>
        /// <param name="posId"></param>
        /// <returns></returns>
        public Coord GetPlaneBirthPoint(TerrainName terrainName, int infiniteCamp, int posId)
        {
            if (planeBirthPoints.TryGetValue(terrainName.ToString(), out var coords))
            {
                // Camp 2 uses entries 6 to 11 and any other camp uses entries 0 to 5, with posId
                // clamped to 0..5. For example, camp 2 slot 3 gives index 9, and slot 8 clamps to
                // 5, giving index 11.
                var planeIndex = (infiniteCamp == 2 ? 6 : 0) + Mathf.Clamp(posId, 0, 5);
                if (planeIndex >= 0 && planeIndex < coords.Count)
                {
                    return coords[planeIndex];
                }
            }
            
            return DefaultCoord;
        }

        /// <summary>
        /// 玩家舰船出生点
        /// </summary>
        /// <param name="terrainName"></param>
        /// <param name="infiniteCamp"></param>
        /// <param name="posId"></param>
        /// <returns></returns>
        public Coord GetShipBirthPoint(TerrainName terrainName, int infiniteCamp, int posId)
        {
            if (shipBirthPoints.TryGetValue(terrainName.ToString(), out var coords))
            {
                // Ships use blocks of five: camp 2 maps to indexes 5..9 and other camps to 0..4.
                // For example, camp 2 slot 1 gives index 6.
                var shipIndex = (infiniteCamp == 2 ? 5 : 0) + Mathf.Clamp(posId, 0, 4);
                if (shipIndex >= 0 && shipIndex < coords.Count)
                {
                    return coords[shipIndex];
                }
            }
            // The ship fallback is a default-constructed Coord rather than DefaultCoord.
            return new Coord();
        }
    }
}
