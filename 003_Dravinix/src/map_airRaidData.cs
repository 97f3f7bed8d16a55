/*
 * Parses the air-raid level table. The JSON object's values, skipping the "id" key, are
 * '|'-separated strings of nine fields that become Map_AirRaidData entries in an array. While
 * loading, it tracks the highest level seen. Each entry's target types and amounts come from two
 * comma lists, paired into a dictionary. Any parse exception is caught and logged, which ends the
 * load with only part of the array filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    // 大地图-空袭-等级表
    public class Map_AirRaidData : Map_BasicLevelData // 等级、时长、奖励依然使用父类定义即可
    {
        public int aiPlaneLev;                              // 飞机等级
        public int aiPlaneMaxAmt;                           // 飞机数量最大值
        public int aiPlaneInitAmt;                          // 飞机初始数量
        /// <summary>
        /// Maps each target type from field 4 to the amount at the same position in field 5.
        /// </summary>
        public Dictionary<SpecificType, int> tagetAmt = new Dictionary<SpecificType, int>();    // 目标可掉落数量

        public override string ToString()
        {
            // The base ToString output is joined in front of the format string, and tagetAmt is
            // written out as JSON.
            return string.Format(base.ToString() + "[Map_AirRaidData: aiPlaneLev={0}, aiPlaneMaxAmt={1}, aiPlaneInitAmt={2}, tagetAmt={3}]",
                                aiPlaneLev, aiPlaneMaxAmt, aiPlaneInitAmt, MiniJSON.Json.Serialize(tagetAmt));
        }
    }

    public class MapAirRaidDataMgr : TextCfgData
    {
        private Map_AirRaidData[] _dataList;

        /// <summary>
        /// Starts at 0 and only grows as Load sees higher levels.
        /// </summary>
        private int maxLevel; // 当前数据中等级的最大值

        public override string ConfigFileName
        {
            get
            {
                return "map_airRaid";
            }
        }

        protected override void Load(string txt)
        {
            try
            {
                var dic = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
                var index = 0;

                // One slot fewer than the key count, because the "id" key is skipped. For example,
                // the keys "id", "1", "2" give a length of 2.
                _dataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_dataList, dic.Count - 1);
                foreach (var pair in dic)
                {
                    if (pair.Key == "id") continue;
                    var pairValue = pair.Value.ToString();

                    // 0-level|1-aiPlaneLev|2-aiPlaneMaxAmt|3-aiPlaneInitAmt|4-TagetTypeArr|5-TagetAmtArr|6-rewardScale|7-time|8-rewardArr
                    var arr = pairValue.Split('|');
                    Map_AirRaidData newData = new Map_AirRaidData();
                    newData.level = CfgDataUtils.TryParseInt(arr[0]);
                    newData.aiPlaneLev = CfgDataUtils.TryParseInt(arr[1]);
                    newData.aiPlaneMaxAmt = CfgDataUtils.TryParseInt(arr[2]);
                    newData.aiPlaneInitAmt = CfgDataUtils.TryParseInt(arr[3]);
                    // Each comma-separated name must be a SpecificType member, or Enum.Parse
                    // throws and the catch below ends the load.
                    var targetType = arr[4].Split(',').Select((s) => { return (SpecificType)Enum.Parse(typeof(SpecificType), s); }).ToList(); // 单个目标类型
                    var targetAmt = arr[5].Split(',').Select((s) => { return CfgDataUtils.TryParseInt(s); }).ToList();                        // 单个目标数量
                    // Fields 4 and 5 such as "X,Y" and "3,5" give X→3 and Y→5.
                    newData.tagetAmt = CombineListToDic(targetType, targetAmt);
                    newData.rewardScale = CfgDataUtils.TryParseInt(arr[6]);
                    newData.time = CfgDataUtils.TryParseInt(arr[7]);
                    newData.reward = CfgDataUtils.ParseResCostList(arr[8]);

                    _dataList[index++] = newData;

                    if(newData.level > maxLevel)
                    {
                        maxLevel = newData.level;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("大地图-空袭 数据解析错误");
                Debug.LogError(e);
            }
        }

        //根据以键列表，值列表生成字典
        private static Dictionary<SpecificType, int> CombineListToDic(List<SpecificType> keys, List<int> values)
        {
            if (keys.Count != values.Count)
            {
                Debug.LogError("ArgumentException: KeyList's count is not equal to ValueList's count");
                return new Dictionary<SpecificType, int>();
            }
            Dictionary<SpecificType, int> dic = new Dictionary<SpecificType, int>();
            int count = keys.Count;
            for (int index = 0; index < count; ++index)
            {
                if (dic.ContainsKey(keys[index]))
                {
                    Debug.LogErrorFormat("包含重复键 : {0}", keys[index]);
                    continue;
                }
                dic.Add(keys[index], values[index]);
            }
            return dic;
        }

        /// <summary>
        /// Returns the first entry with a matching level, or null when none matches.
        /// </summary>
        public Map_AirRaidData GetAirRaidData(int level)
        {
            foreach(var data in _dataList)
            {
                if(data.level == level)
                {
                    return data;
                }
            }
            return null;
        }
    }

}
