/*
 * Builds the player level table, per-mode experience rewards and per-level reward lists from three
 * JSON files, then answers level, progress and reward queries from them. Load ignores its text
 * argument and reads "expData", "expSource" and "expRewardData" directly, the same names
 * IsRelativeToFile accepts. Every level query goes through GetMinExp, so all of them depend on
 * maxLevel, which LoadExpData sets. GetRewardExp chains two lookups: game mode to a type key in
 * expSourceCfg, then that key to a threshold table loaded from "expSource".
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ExpCfgData : TextCfgData
    {
        /// <summary>
        /// Level to the minimum total experience needed to be at that level.
        /// </summary>
        private Dictionary<int, int> expDataDic; 
        /// <summary>
        /// Type key to a table mapping a threshold argument to an experience reward.
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> expSourceDataDic;
        private Dictionary<int, List<RewardContentItem>> expRewardDic;

        /// <summary>
        /// Highest level key seen while loading; LoadExpData only raises it, never lowers it.
        /// </summary>
        private int maxLevel;

        public int MaxLevel
        {
            get { return maxLevel; }
        }

        public ExpCfgData()
        {
            expDataDic = new Dictionary<int, int>();
            expSourceDataDic = new Dictionary<string, Dictionary<int, int>>();
            expRewardDic = new Dictionary<int, List<RewardContentItem>>();

            // Only these game modes grant experience; any other mode makes GetRewardExp return 0
            // without logging.
            expSourceCfg = new Dictionary<GameMode, string>
            {
                {GameMode.MotoShootMultiPvpDefence, "type2"},
                {GameMode.MotoShootMultiPvpAggressive,  "type1"},
                {GameMode.MotoShootMultiPvePractise,  "type1"},
                {GameMode.MotoShootMultiPveQuick,  "type1"},
                {GameMode.MotoShootMultiPveNormal,   "type1"},
                {GameMode.MotoShootMultiPvePVPAssist,  "type1"},
                {GameMode.MotoShootMultiPveChallenge,  "type1"},
                {GameMode.MotoShootMultiPvpRank,  "type1"},
                {GameMode.MotoShootMultiCrew,  "type1"}
            };
        }

        public override string ConfigFileName
        {
            get { return ""; }
        }

        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "expData" || fileName == "expSource" || fileName == "expRewardData";
        }

        /// <summary>
        /// The txt argument is unused; the three loads can run in any order because each fills its
        /// own dictionary.
        /// </summary>
        protected override void Load(string txt)
        {
            LoadExpData();
            LoadExpSourceData();
            LoadExpRewardData();
        }

        private void LoadExpData()
        {
            expDataDic.Clear();

            var dic =
                Json.Deserialize(ConfigDataHelper.ReadFileContent("expData", true)) as Dictionary<string, object>;

            // Keys must parse as integers; a non-numeric key throws and stops the load, and a
            // repeated level would throw from Add.
            foreach (KeyValuePair<string, object> keyValuePair in dic)
            {
                var level = int.Parse(keyValuePair.Key);
                var exp = Convert.ToInt32(keyValuePair.Value);

                expDataDic.Add(level, exp);
                if (level > maxLevel)
                {
                    maxLevel = level;
                }
            }
        }

        public int GetMinExp(int _level)
        {
            // Levels outside 1..maxLevel are clamped, so GetMinExp(0) returns level 1's value and
            // a level above the cap returns the top level's value. A level missing from the table
            // yields int.MaxValue, which no experience total can reach.
            _level = Mathf.Clamp(_level, 1, maxLevel);
            int _minExp = 0;
            if (!expDataDic.TryGetValue(_level, out _minExp))
            {
                _minExp = int.MaxValue;
            }

            return _minExp;
        }

        public int GetLevelUpNeedExp(int _level)
        {
            int _exp = 0;
            // At or above the top level the requirement is int.MaxValue, which keeps progress near
            // zero instead of subtracting against a level that does not exist.
            if (_level >= MaxLevel)
            {
                _exp = int.MaxValue;
            }
            else
            {
                // Example with table {1:0, 2:100, 3:250}: level 2 needs 250 - 100 = 150 more
                // experience.
                _exp = GetMinExp(_level + 1) - GetMinExp(_level);
            }

            return _exp;
        }

        public int GetLevel(int _exp)
        {
            int _level = 1;
            // Scans every level without stopping early, so the result is the highest level whose
            // minimum is at or below _exp. With the table above, 180 experience gives level 2. A
            // total below level 1's minimum still returns 1.
            for (int i = 1; i <= maxLevel; i++)
            {
                if (_exp >= GetMinExp(i))
                {
                    _level = i;
                }
            }

            return _level;
        }

        public float CalcLevelProgress(int _exp)
        {
            if (_exp < 0)
            {
                _exp = 0;
            }

            int curLv = GetLevel(_exp);
            // With the same table, 180 experience gives (180 - 100) / 150 = 0.53; the float cast
            // keeps the division from truncating to 0.
            return (_exp - GetMinExp(curLv)) / (float) GetLevelUpNeedExp(curLv);
        }

        #region 经验获取数据

        /// <summary>
        /// Game mode to the type key looked up in expSourceDataDic; filled in the constructor, not
        /// from a file.
        /// </summary>
        private Dictionary<GameMode, string> expSourceCfg;

        private void LoadExpSourceData()
        {
            expSourceDataDic.Clear();
            // Any parse failure is logged and stops the load at that point, leaving the types read
            // so far in place.
            try
            {
                var dic =
                    Json.Deserialize(ConfigDataHelper.ReadFileContent("expSource", true)) as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> keyValuePair in dic)
                {
                    var key = keyValuePair.Key;
                    var nestedDic = keyValuePair.Value as Dictionary<string, object>;
                    // Top-level values that are not JSON objects are skipped silently.
                    if (nestedDic != null)
                    {
                        var nestedDataDic = new Dictionary<int, int>();
                        foreach (KeyValuePair<string, object> valuePair in nestedDic)
                        {
                            var nestedKey = int.Parse(valuePair.Key);
                            var nestedValue = int.Parse(valuePair.Value.ToString());
                            // Indexer assignment, so a repeated key overwrites the earlier value
                            // instead of throwing.
                            nestedDataDic[nestedKey] = nestedValue;
                        }

                        expSourceDataDic[key] = nestedDataDic;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public int GetRewardExp(GameMode gameMode, int arg)
        {
            var reward = 0;
            var type = string.Empty;
            if (!expSourceCfg.TryGetValue(gameMode, out type))
            {
                return reward;
            }

            Dictionary<int, int> detailsDic = null;
            if (!expSourceDataDic.TryGetValue(type, out detailsDic))
            {
                Debug.LogError(type + " 没有定义经验奖励");
                return reward;
            }

            var assignKey = -1;
            // Picks the entry with the largest threshold not above arg, whatever order the
            // dictionary enumerates in. Example: thresholds {0:10, 5:20, 10:30} with arg 7 give
            // 20. An arg below every threshold, or thresholds below -1, leave the reward at 0.
            foreach (KeyValuePair<int, int> keyValuePair in detailsDic)
            {
                if (arg >= keyValuePair.Key && keyValuePair.Key >= assignKey)
                {
                    assignKey = keyValuePair.Key;
                    reward = keyValuePair.Value;
                }
            }

            return reward;
        }

        #endregion

        private void LoadExpRewardData()
        {
            expRewardDic.Clear();

            var dic =
                Json.Deserialize(ConfigDataHelper.ReadFileContent("expRewardData", true)) as
                    Dictionary<string, object>;

            foreach (KeyValuePair<string, object> keyValuePair in dic)
            {
                var key = int.Parse(keyValuePair.Key);
                var rewardStr = keyValuePair.Value.ToString();
                var rewardList = new List<RewardContentItem>();
                // Each comma-separated piece becomes one RewardContentItem, in file order.
                var splits = rewardStr.Split(',');
                for (int index = 0; index < splits.Length; index++)
                {
                    rewardList.Add(new RewardContentItem(splits[index]));
                }


                expRewardDic.Add(key, rewardList);
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by callers persist until the next load.
        /// </summary>
        public Dictionary<int, List<RewardContentItem>> GetExpReward()
        {
            return expRewardDic;
        }
    }
}
