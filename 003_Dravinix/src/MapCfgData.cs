/*
 * Parses the map JSON. Each key other than "head" is a position id, and its value is a
 * slash-separated record holding cost, unlock order, unlock level, terrain and random-position id.
 * Each position becomes a MapPosConfig stored by its full id and also in groups keyed by the
 * letters before the id's first digit. The queries list and count positions and look up a
 * position's terrain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class MapPosConfig
    {
        /// <summary>
        /// Derived by GetMapBuildingType from the first letter of PosId.
        /// </summary>
        public MapBuildingType BuildingType;
        public string PosId { get; set; } 
        public int UnlockOrder { get; set; }
        public int UnlockLevel { get; set; }
        
		 /// <summary>
        /// 首次解锁后可随机出现
        /// </summary>
        public string RndPosId { get; set; }
        public TerrainName TerrainName { get; set; }

        public ResCost Price { get; set; }

        public MapPosConfig(string posId,  ResCost resCost, int unlockOrder, int unlockLevel, string rnd, string terrainName)
        {
            PosId = posId;
            UnlockOrder = unlockOrder;
            Price = resCost;
            UnlockLevel = unlockLevel;
            BuildingType = GetMapBuildingType();
            if (!string.IsNullOrEmpty(rnd))
            {
                // Stored with an "rd" prefix, so "3" becomes "rd3"; an empty or null value leaves
                // RndPosId null.
                RndPosId = "rd" + rnd;
            }
			// A numeric value is cast through byte to TerrainName, and non-numeric or empty text
			// gives NotDefined.
			if (int.TryParse(terrainName, out var terrain))
            {
                TerrainName = (TerrainName) (byte) terrain;
            }
            else
            {
                TerrainName = TerrainName.NotDefined;
            }
        }

        private MapBuildingType GetMapBuildingType()
        {
            // The prefix test is case-sensitive: k gives Airbase, p gives Normal, b gives Boss,
            // and anything else gives Empty.
            if (PosId.StartsWith('k'))
            {
                return MapBuildingType.Airbase;
            }
            if (PosId.StartsWith('p'))
            {
                return MapBuildingType.Normal;
            }
            if (PosId.StartsWith("b"))
            {
                return MapBuildingType.Boss;
            }
            return MapBuildingType.Empty;
        }
    }

    public class MapCfgData : TextCfgData
    {
        private Dictionary<string, List<MapPosConfig>> _posConfigDic = new Dictionary<string, List<MapPosConfig>>();

        /// <summary>
        /// Keyed by full position id; CloudConfigs, the count queries and GetScene all read from
        /// this dictionary.
        /// </summary>
        private readonly Dictionary<string, MapPosConfig> _cloudConfigs = new Dictionary<string, MapPosConfig>();
        private readonly Dictionary<int, List<MapPosConfig>> _cache = new Dictionary<int, List<MapPosConfig>>();

        public Dictionary<string, MapPosConfig> CloudConfigs => _cloudConfigs;
        public override string ConfigFileName { get { return "map"; } }

        protected override void Load(string json)
        {
            // Local helper that returns the index of the first digit, or -1 when the key has none.
            int GetFirstDigitIndex(string str)
            {
                for (int i = 0; i < str.Length; ++i)
                {
                    if (char.IsDigit(str[i]))
                    {
                        return i;
                    }
                }
                return -1;
            }

            // Only the grouped dictionary is cleared here; _cloudConfigs is updated by assigning
            // each key.
            _posConfigDic.Clear();
            var allData = Json.Deserialize<Dictionary<string, object>>(json);
            foreach (var data in allData)
            {
                if (data.Key == "head")
                {
                    continue;
                }
                // The record needs at least seven fields because index 6 is read; an empty order
                // or level field defaults to 0.
                var infoStrList = data.Value.ToString().Split('/');
                var unlockOrder = !string.IsNullOrEmpty(infoStrList[1]) ? int.Parse(infoStrList[1]) : 0;
                var unlockLv = !string.IsNullOrEmpty(infoStrList[2]) ? int.Parse(infoStrList[2]) : 0;
                var cfg = _cloudConfigs[data.Key] = new MapPosConfig(data.Key,
                    CfgDataUtils.ParseResCostList(infoStrList[0], ',')[0],
                    unlockOrder,
                    unlockLv,
                    infoStrList[6],
                    infoStrList[3]);

                // Example: key "p12" gives idx 1 and group "p"; a key with no digit makes idx -1,
                // and Substring throws.
                var idx = GetFirstDigitIndex(data.Key);
                var head = data.Key.Substring(0, idx);
                if (!_posConfigDic.TryGetValue(head, out var list))
                {
                    list = _posConfigDic[head] = new List<MapPosConfig>();
                }
                list.Add(cfg);
            }
        }

        public List<MapPosConfig> GetAllCloudConfigs(int level = 0)
        {
            return _cloudConfigs.Values.ToList();
        }

        //可见且未解锁的云朵数量
        public int GetCanSeeUnLockCloudCnt(int level)
        {
            // Example: level 5 gives 5, level 12 gives 6, and level 40 or higher gives the cap of
            // 10; any level below 5 gives 4.
            if (level >= 5)
            {
                var step = Mathf.FloorToInt((level - 5) / 7f);
                return 5 + Mathf.Clamp(step, 0, 5);
            }
            else
            {
                return 4;
            }
        }

        public int GetFreeCloudCnt()
        {
            // Counts positions whose single kept cost has a CostValue of 0.
            return _cloudConfigs.Values.Count(o => o.Price.CostValue == 0);
        }

        public int GetNormalFreeCloudCnt()
        {
            return _cloudConfigs.Values.Count(o => o.PosId.StartsWith("p") && o.Price.CostValue == 0);
        }

        /// <summary>
        /// An unknown id logs an error and returns NotDefined instead of throwing.
        /// </summary>
        public TerrainName GetScene(string posId)
        {
            if (!_cloudConfigs.TryGetValue(posId, out var cloudCfg))
            {
                Debug.LogError("位置为定义场景: " + posId);
                return TerrainName.NotDefined;
            }
            return cloudCfg.TerrainName;
        }
    }
}
