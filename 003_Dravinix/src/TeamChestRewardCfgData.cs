/*
 * Turns a kill count into a team chest bonus level and reports the rewards and progress for that
 * level. Load reads one TeamChestRewardCfgItem per numeric key, where the key is the bonus level,
 * and records the highest key in maxLevel. GetBonusLevel, GetMinKills and GetLevelUpNeedKills
 * build on one another, and CalcBonusLevelProgress combines them into a fraction toward the next
 * level.
 */
using System.Collections.Generic;

namespace Dravinix
{
    using UnityEngine;

    public class TeamChestRewardCfgData
        : TextCfgData
    {
        #region overrides
        public override string ConfigFileName
        {
            get { return "teamChestRewardData"; }
        }

        protected override void Load(string txt)
        {
            cfgData.Clear();
            var rootDic = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            maxLevel = 0;
            foreach (var kvp in rootDic)
            {
                var bonusLevel = int.Parse(kvp.Key);
                var itemDic = kvp.Value as Dictionary<string, object>;
                var cfgItem = new TeamChestRewardCfgItem();
                cfgItem.minKill = DataUtil.TryGetInt(itemDic, "rk");
                cfgItem.goldAmt = DataUtil.TryGetInt(itemDic, "JB_Num");
                cfgItem.chipAmt = DataUtil.TryGetInt(itemDic, "XP_Num");
                cfgItem.bpAmt = DataUtil.TryGetInt(itemDic, "LT_Num");
                cfgItem.partVal = DataUtil.TryGetInt(itemDic, "DJ_Val");
                cfgData[bonusLevel] = cfgItem;
                // Keeps the largest key seen, so maxLevel is correct whatever order the keys
                // arrive in.
                maxLevel = bonusLevel > maxLevel ? bonusLevel : maxLevel;
            }

        }
        #endregion
        #region helpers

        #endregion
        #region interface
        /// <summary>
        /// Returns null for kill counts below every threshold, unless a level 0 is configured.
        /// </summary>
        public TeamChestRewardCfgItem GetRewardCfgItemByKillAmount(int killAmount)
        {
            var bonusLevel = GetBonusLevel(killAmount);
            if(cfgData.ContainsKey(bonusLevel))
            {
                return cfgData[bonusLevel];
            }
            return null;
        }

        /// <summary>
        /// 根据杀怪数量获取bonusLevel
        /// </summary>
        /// <returns>The bonus level.</returns>
        public int GetBonusLevel(int killAmount)
        {
            int bonusLevel = 0;
            // Checks every level rather than stopping early, so the highest level whose minKill is
            // met wins even when levels are stored out of order. With minKill 10, 25 and 50 for
            // levels 1 to 3, 30 kills gives level 2 and 5 kills gives 0.
            foreach (var kvp in cfgData)
            {
                var minKill = kvp.Value.minKill;
				if (killAmount >= minKill) {
					bonusLevel = kvp.Key > bonusLevel ? kvp.Key : bonusLevel;
				}
            }
            return bonusLevel;
        }

        public TeamChestRewardCfgItem GetRewardCfgItemByBonusLevel(int bonusLevel)
        {
            if(cfgData.ContainsKey(bonusLevel))
            {
                return cfgData[bonusLevel];
            }
            return null;
        }

        public Dictionary<int, TeamChestRewardCfgItem> GetCfgList()
        {
            // Returns the live table, so changes made by a caller affect all later lookups.
            return cfgData;
        }

        /// <summary>
        /// 获取最高等级
        /// </summary>
        /// <returns>The bonus level.</returns>
        public int GetMaxBonusLevel()
        {
            return maxLevel;
        }

        /// <summary>
        /// 获取指定等级时所需的杀怪数量
        /// </summary>
        /// <returns>The min kills.</returns>
        /// <param name="bonusLevel">Bonus level.</param>
		public int GetMinKills(int bonusLevel)
        {
            // Level 0 and below need no kills, and any level above the top, or one missing from
            // the table, needs int.MaxValue kills.
            if (bonusLevel < 1)
            {
                return 0;
            }
            if (bonusLevel > maxLevel)
            {
                return int.MaxValue;
            }
            {
                var cfgItem = GetRewardCfgItemByBonusLevel(bonusLevel);
                if (cfgItem != null)
                {
                    return cfgItem.minKill;
                }
            }

            return int.MaxValue;
        }

        /// <summary>
        /// 获取指定等级升级到下一级，所需的杀怪数量
        /// </summary>
		public int GetLevelUpNeedKills(int _level)
        {
			int level = Mathf.Clamp(_level, 0, maxLevel);
            int ret = 0;
            
            if (level >= maxLevel)
            {
                ret = int.MaxValue;
            }
            else
            {
                // With the levels from the example above, level 1 needs 25 - 10 = 15 more kills
                // and level 0 needs 10.
                ret = GetMinKills(level + 1) - GetMinKills(level);
            }
            return ret;
        }

        /// <summary>
        /// 根据杀怪数目，计算当前等级进度
        /// float (0~1.0f)
        /// </summary>
        /// <returns>The bonus level progress.</returns>
        /// <param name="kills">Kills.</param>
        public float CalcBonusLevelProgress(int kills)
        {
            if (kills < 0)
            {
                kills = 0;
            }
            var bonusLevel = GetBonusLevel(kills);
            // At max level there is no next level, so progress reads as full.
            if (maxLevel > 0 && bonusLevel >= maxLevel)
            {
                return 1.0f;
            }
            // Divides the kills past the current level's threshold by the kills needed for the
            // next level: 30 kills is level 2, so (30 - 25) / 25 = 0.2, and 4 kills at level 0
            // gives 4 / 10 = 0.4.
            return (float)(kills - GetMinKills(bonusLevel))/(float)GetLevelUpNeedKills(bonusLevel);
        }

        public int GetNextLevelGold(int level)
        {
            // Because of the clamp, a level at or above the top reports the top level's gold, and
            // a negative level reports level 1's gold.
            var next = Mathf.Clamp(level + 1, 1, maxLevel);
            var cfgItem = GetRewardCfgItemByBonusLevel(next);
            if(cfgItem != null)
            {
                return cfgItem.goldAmt;
            }
            return 0;
        }

        public int GetNextLevelChip(int level)
        {
            // Uses the same clamping as GetNextLevelGold, applied to the chip amount.
            int next = Mathf.Clamp(level + 1, 1, maxLevel);
            var cfgItem = GetRewardCfgItemByBonusLevel(next);
            if(cfgItem != null)
            {
                return cfgItem.chipAmt;
            }
            return 0;
        }

        #endregion
        #region fields

        /// <summary>
        /// Keyed by bonus level, taken from the config keys; maxLevel below is the largest of these
        /// keys, or 0 when the config is empty.
        /// </summary>
        private Dictionary<int, TeamChestRewardCfgItem> cfgData = new Dictionary<int, TeamChestRewardCfgItem>();

        /// <summary>
		/// 最高可达到的等级
		/// </summary>
		private int maxLevel;

        #endregion
    }
}
