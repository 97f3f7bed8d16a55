/*
 * Loads a table of character-development limits and answers level, quality and cost questions from
 * it. Load clears and refills four maps: the maximum level per plane category, the top level of
 * each character quality, and, per development level, a pair of bonus values and a protection
 * count. Quality bounds and the category-to-quality filter both compare quality top levels against
 * category maxima, and GetExclusiveCharID walks the category maxima in enumeration order. The
 * three cost methods read comma-separated cost strings from the misc config and multiply every
 * entry by the plane's scale factor.
 */
using Dravinix.MiniJSON;
using UnityEngine;
using Debugger = Dravinix.Debugger;
using System.Collections.Generic;
using System;
///描述：飞机属性开发表
namespace Dravinix
{
    public class PlaneCharacterMiscCfgData : TextCfgData
    {
        /// <summary>
        /// Category to the highest character level it can reach; it is read with the indexer, so a
        /// category with no entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<PlaneCategory, int> planeMaxLevel = new Dictionary<PlaneCategory, int>();
        /// <summary>
        /// Quality to the highest level in that quality's band; the lower bounds are derived from
        /// the previous quality's entry.
        /// </summary>
        private Dictionary<PlaneCharQuality, int> qualityArea = new Dictionary<PlaneCharQuality, int>();
        /// <summary>
        /// 开发范围-基础属性加成-巡航能量（强化+百分比）
        /// </summary>
        private Dictionary<int, List<float>> propDic = new Dictionary<int, List<float>>();
        /// <summary>
        /// 开发等级-重装保护机制(counts)
        /// </summary>
        private Dictionary<int, int> subProtectDic = new Dictionary<int, int>();

        public override string ConfigFileName
        {
            get
            {
                return "planeCharMisc";
            }
        }

        protected override void Load(string cfgDataContent)
        {
            // Clearing first lets Load run again without Add throwing on keys that are already
            // present.
            planeMaxLevel.Clear();
            qualityArea.Clear();
            propDic.Clear();
            subProtectDic.Clear();

            var cfgDict = (Dictionary<string, object>)Json.Deserialize(cfgDataContent);
            var planeMaxLevelUnkonw = cfgDict["planeMaxLevel"];
            var planeMaxLevelTable = (Dictionary<string, object>)planeMaxLevelUnkonw;
            foreach (var kv in planeMaxLevelTable)
            {
                var planeCategoryStr = kv.Key;
                // Keys must be enum member names or numbers; an unknown key makes Enum.Parse throw
                // and stops the load.
                PlaneCategory planeCategory = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), planeCategoryStr);
                planeMaxLevel.Add(planeCategory, Convert.ToInt32(kv.Value));
            }
            var resqualityAreaUnkonw = cfgDict["qualityArea"];
            var qualityAreaTable = (Dictionary<string, object>)resqualityAreaUnkonw;
            foreach (var kv in qualityAreaTable)
            {
                var qualityStr = kv.Key;
                PlaneCharQuality quality = (PlaneCharQuality)Enum.Parse(typeof(PlaneCharQuality), qualityStr);
                qualityArea.Add(quality, Convert.ToInt32(kv.Value));
            }

            var devRangeTable = (Dictionary<string, object>)cfgDict["devRange"];
            foreach (var kv in devRangeTable)
            {
                // Level keys arrive as JSON strings and are parsed as integers; a non-numeric key
                // throws FormatException.
                int key = int.Parse(kv.Key);
                var value = kv.Value as Dictionary<string, object>;
                // Index 0 holds baseProp and index 1 holds sumProp, with 0 passed as the fallback
                // for a missing field.
                propDic[key] = new List<float> {
                    DataUtil.TryGetFloat(value, "baseProp", 0f),
                    DataUtil.TryGetFloat(value, "sumProp", 0f)
                };
                subProtectDic.Add(key, DataUtil.TryGetInt(value, "subProtectCnt", 0));
            }


        }

        public int GetPlaneCanGetCharMaxLevel(PlaneCategory planeCategory)
        {
            return planeMaxLevel[planeCategory];
        }

        /// <summary>
        /// Quality ranges are contiguous. For example, if C maps to 10 and the next quality to
        /// 20, that quality spans 11..20. This relies on quality enum values being consecutive,
        /// with every quality present.
        /// </summary>
        public void GetPlaneCharQualityMinMaxLevel(PlaneCharQuality quality, out int min, out int max)
        {
            // For C the band starts at 1. For every other quality the lower bound is one past the
            // previous quality's top, so the previous quality needs an entry, or the indexer
            // throws KeyNotFoundException.
            if (quality == PlaneCharQuality.C)
            {
                min = 1;
                max = qualityArea[quality];
            }
            else
            {
                min = qualityArea[quality - 1] + 1;
                max = qualityArea[quality];
            }
        }

        public List<PlaneCharQuality> GetPlaneCharQualities(PlaneCategory planeCategory)
        {
            int planeCategoryMaxLevel = planeMaxLevel[planeCategory];
            List<PlaneCharQuality> retPCQList = new List<PlaneCharQuality>();
            foreach (KeyValuePair<PlaneCharQuality, int> item in qualityArea)
            {
                // A quality is kept only if its top level fits under the category cap: with a cap
                // of 20 and tops of 10, 20 and 30, the first two qualities are returned.
                if (item.Value <= planeCategoryMaxLevel)
                {
                    retPCQList.Add(item.Key);
                }
            }
            return retPCQList;
        }

        public string GetExclusiveCharID(string id, int level)
        {
            foreach (KeyValuePair<PlaneCategory, int> item in planeMaxLevel)
            {
                // Picks the first category, in enumeration order, whose cap covers the level, and
                // replaces the id's last character with that category's enum value plus one. With
                // caps of 10 then 20 (enum values 0 and 1), level 15 turns "AB1" into "AB2". If no
                // cap covers the level, the id comes back unchanged.
                if (level <= item.Value)
                {
                    return id.Substring(0, id.Length - 1) + ((int)item.Key + 1);
                }
            }
            return id;
        }

        public int GetQualityMaxLevel(PlaneCharQuality quality)
        {
            return qualityArea[quality];
        }

        /// <summary>
        /// 根据开发度读取可出现保护次数
        /// </summary>
        public int GetSubProtectCnt(int lev)
        {
            // Levels of zero or below have no protection; a positive level with no entry throws
            // KeyNotFoundException.
            if (lev <= 0) { return 0; }
            return subProtectDic[lev];
        }

        /// <summary>
        /// 读取增强值_开发表
        /// </summary>
        public List<float> GetStrengthenProp(int lev)
        {
            List<float> result;
            // An unknown level returns null rather than throwing; a known level returns the
            // two-element list built in Load.
            propDic.TryGetValue(lev, out result);
            return result;
        }

        /// <summary>
        /// 解锁槽位所需资源 基础数据必须要有飞机接口
        /// </summary>
        public List<ResCost> GetUnlockCharRequireResList(string planeCode, int sloat)
        {
            List<ResCost> resCost = new List<ResCost>();
            string tempStr = "";
            // Slots 1 to 4 each pick their own cost string; any other slot leaves tempStr empty.
            if (sloat == 1)
            {
                tempStr = CfgDataCollection.GetMiscCfgData().UnlockCharRequireSloat1;
            }
            else if (sloat == 2)
            {
                tempStr = CfgDataCollection.GetMiscCfgData().UnlockCharRequireSloat2;
            }
            else if (sloat == 3)
            {
                tempStr = CfgDataCollection.GetMiscCfgData().UnlockCharRequireSloat3;
            }
            else if(sloat == 4)
            {
                tempStr = CfgDataCollection.GetMiscCfgData().UnlockCharRequireSloat4;
            }
            // Each comma-separated entry becomes a ResCost whose CostValue is multiplied by the
            // plane's scale, so a cost of 100 with a scale of 3 becomes 300.
            int scale = CfgDataCollection.GetPlaneEtcInfoCfgData().GetDevPlaneCharScale(planeCode);
            string[] sloatRequires = tempStr.Split(',');
            foreach (string s in sloatRequires)
            {
                ResCost res = new ResCost(s);
                res.CostValue *= scale;
                resCost.Add(res);
            }
            return resCost;
        }


        /// <summary>
        /// 改造特性所需资源
        /// </summary>
        /// <returns>The dev plane char require res list.</returns>
        public List<ResCost> GetDevPlaneCharRequireResList(string planeCode)
        {
            List<ResCost> resCost = new List<ResCost>();
            // Uses the same parse-and-scale steps as the slot unlock costs, applied to the upgrade
            // cost string.
            string tempStr = CfgDataCollection.GetMiscCfgData().UpdateCharRequire;
            int scale = CfgDataCollection.GetPlaneEtcInfoCfgData().GetDevPlaneCharScale(planeCode);
            string[] sloatRequires = tempStr.Split(',');
            foreach (string s in sloatRequires)
            {
                ResCost res = new ResCost(s);
                res.CostValue *= scale;
                resCost.Add(res);
            }
            return resCost;
        }

        public List<ResCost> GetLockPlaneCharRequireResList(string planeCode)
        {
            List<ResCost> resCost = new List<ResCost>();
            // Uses the same pattern again, applied to the lock cost string.
            string tempStr = CfgDataCollection.GetMiscCfgData().LockCharRequire;
            int scale = CfgDataCollection.GetPlaneEtcInfoCfgData().GetDevPlaneCharScale(planeCode);
            string[] sloatRequires = tempStr.Split(',');
            foreach (string s in sloatRequires)
            {
                ResCost res = new ResCost(s);
                res.CostValue *= scale;
                resCost.Add(res);
            }
            return resCost;
        }
    }
}
