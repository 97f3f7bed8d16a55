/*
 * Holds the per-season reward levels of the season manual, each with the score needed to reach it
 * and a rare and a common reward string. One file is read per season listed by
 * SeasonManualCfgData, so that class must already be loaded or no reward files are read. Level
 * lookups rely on each season's list being sorted by ascending level. The unlock helpers combine a
 * fixed table of levels opened per weekday with one extra level on the first day. From these they
 * work out how far a player can go after some days, or on which day a level opens.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SeasonManualRewardCfgData : TextCfgData
    {
        // 赛季开始的第一天增加额外一级
        private static int FirstDayAddLv = 1;
        
        // 根据星期几决定当天开放的奖励级数
        private Dictionary<int, int> openRwdCountInDayOfWeekDic = new Dictionary<int, int>()
        {
            {1,1},
            {2,1},
            {3,1},
            {4,1},
            {5,1},
            {6,2},
            {7,2},
        };
        
        // 赛季id对应的各级奖励
        private Dictionary<int, List<SeasonManualRewardItem>> dataDic = new Dictionary<int, List<SeasonManualRewardItem>>();
        
        /// <summary>
        /// Matches every per-season file name, since those files are named by season id and cannot
        /// be given through ConfigFileName.
        /// </summary>
        public override bool IsRelativeToFile(string fileName)
        {
            return fileName.StartsWith("seasonManualReward");
        }

        public override string ConfigFileName => "";

        protected override void Load(string cfgDataContent)
        {
            // The content passed in is ignored; RealLoad reads every season file itself.
            RealLoad();
        }

        private void RealLoad()
        {
            dataDic.Clear();
            foreach (var seasonItem in CfgDataCollection.GetSeasonManualCfgData().SeasonList)
            {
                var seasonId = seasonItem.id;
                // Files are named seasonManualReward_ followed by the season id; a missing or
                // empty file leaves that season without a list.
                var content = ConfigDataHelper.ReadFileContent($"seasonManualReward_{seasonId}", false);
                if (!string.IsNullOrEmpty(content))
                {
                    LoadSeasonData(seasonId, content);
                }
            }
        }
        
        private void LoadSeasonData(int seasonId, string cfgDataContent)
        {
            var dict = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            if (dict == null)
            {
                return;
            }

            var retList = new List<SeasonManualRewardItem>();
            
            // lv是level，最大级数，不属于缩写
            string attName = "lv";
            // The lv entry is the header: its slash-separated names give each column's position,
            // e.g. "sc/r1/r2" puts the score at index 0.
            IList<string> title = DataUtil.ParseStringList(dict[attName].ToString(), '/');
            Dictionary<string, int> attDic = new Dictionary<string, int>();
            for (int i = 0; i < title.Count; i++)
            {
                attDic[title[i]] = i;
            }

            foreach (var rowKvp in dict)
            {
                if (rowKvp.Key == attName)
                {
                    continue;
                }
                // Every other key is a level number, so a non-numeric key makes Int32.Parse throw
                // and stops the load.
                var level = Int32.Parse(rowKvp.Key);
                IList<string> content = DataUtil.ParseStringList(rowKvp.Value.ToString(), '/');

                var itemCfg = new SeasonManualRewardItem();
                itemCfg.level = level;
                // Columns are found by name through the header, so their order in the file may
                // change; a header without sc, r1 or r2 throws KeyNotFoundException.
                itemCfg.score = Int32.Parse(content[attDic["sc"]]);
                itemCfg.commonReward = content[attDic["r2"]];
                // With header "sc/r1/r2", row "3": "100/x:1/y:2" gives level 3, score 100, rare
                // x:1 and common y:2.
                itemCfg.rareReward = content[attDic["r1"]];
                retList.Add(itemCfg);
            }

            // Sorting here, not JSON key order, is what GetMaxLevel and GetLevel depend on.
            retList.Sort((x, y) => x.level - y.level);
            dataDic[seasonId] = retList;
        }

        public List<SeasonManualRewardItem> GetRewardItemList(int seasonId)
        {
            // Null for a season with no loaded file.
            dataDic.TryGetValue(seasonId, out var list);
            return list;
        }
        
        public SeasonManualRewardItem GetRewardItem(int seasonId, int level)
        {
            var list = GetRewardItemList(seasonId);
            if (list == null)
            {
                return null;
            }

            foreach (var oneLevel in list)
            {
                if (oneLevel.level == level)
                {
                    return oneLevel;
                }
            }

            return null;
        }

        public int GetMaxLevel(int seasonId)
        {
            var list = GetRewardItemList(seasonId);
            if (list != null)
            {
                // The last entry after the sort, so the highest level.
                return list[list.Count - 1].level;
            }
            return 0;
        }
        
        // 根据积分获取当前级数
        public int GetLevel(int seasonId, int score)
        {
            var list = GetRewardItemList(seasonId);
            if (list == null)
            {
                return 0;
            }

            // Starts at 1, so a score below the first threshold still counts as level 1.
            int retLevel = 1;
            foreach (var oneLevel in list)
            {
                if (score < oneLevel.score)
                {
                    break;
                }
                // Keeps the last level whose score is reached: thresholds 0, 100 and 250 with
                // score 180 give level 2.
                retLevel = oneLevel.level;
            }
            return retLevel;
        }
        
        // 获取某级的最小积分
        public int GetLevelMinScore(int seasonId, int level)
        {
            var item = GetRewardItem(seasonId, level);
            // int.MaxValue for an unknown level, so no real score reaches it.
            return item?.score ?? int.MaxValue;
        }
        
        // 获取升级需要的积分
        public int GetLevelUpNeedScore(int seasonId, int level)
        {
            int maxLevel = GetMaxLevel(seasonId);
            if (level >= maxLevel)
            {
                return int.MaxValue;
            }
            
            // E.g. level 2 at 100 and level 3 at 250 need 150 more points.
            return GetLevelMinScore(seasonId, level + 1) - GetLevelMinScore(seasonId, level);
        }

        public int GetUnlockMaxLevel(int seasonId, int days, double timezone)
        {
            var list = GetRewardItemList(seasonId);
            if (list == null || list.Count < 1)
            {
                return 0;
            }
            
            var seasonCfg = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(seasonId);
            if (seasonCfg == null)
            {
                return 0;
            }

            // Only the weekday of the start in the given timezone matters; Sunday is remapped to 7
            // to match the table keys 1 to 7.
            var startTime = TimeUtil.GetDateTimeAtZone(seasonCfg.startTimestamp, timezone);
            var curDayOfWeek = startTime.DayOfWeek;
            var dayOfWeek = curDayOfWeek == DayOfWeek.Sunday ? 7 : (int)curDayOfWeek;
            
            int retLevel = 0;
            retLevel += FirstDayAddLv;
            // Adds each day's weekday quota, wrapping after 7: a Friday start with days 3 gives 1
            // + 1 + 2 + 2 = 6, and days 0 gives 1.
            for (int i = 1; i <= days; i++)
            {
                // 星期几
                retLevel += openRwdCountInDayOfWeekDic[dayOfWeek];
                dayOfWeek++;
                if (dayOfWeek > 7)
                {
                    dayOfWeek = 1;
                }
            }

            var maxLevel = list[list.Count - 1].level;
            // Capped at the season's highest level.
            if (retLevel <= maxLevel)
            {
                return retLevel;
            }
            return maxLevel;
        }
        
        // 某一级是 第几天 开启
        public int GetRewardLevelOpenDay(int seasonId, int level, double timezone)
        {
            var seasonCfg = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(seasonId);
            if (seasonCfg == null)
            {
                return int.MaxValue;
            }
            
            var startTime = TimeUtil.GetDateTimeAtZone(seasonCfg.startTimestamp, timezone);
            // Cut to local midnight before the weekday is read.
            startTime = TimeUtil.GetOclock00(startTime);
            var curDayOfWeek = startTime.DayOfWeek;
            var dayOfWeek = curDayOfWeek == DayOfWeek.Sunday ? 7 : (int)curDayOfWeek;

            int retDay = 1;
            var todayCanAddRewardCount = openRwdCountInDayOfWeekDic[dayOfWeek];
            // The first day's budget includes the extra level.
            todayCanAddRewardCount += FirstDayAddLv;

            // Each level uses one slot of the current day's budget; once it is spent, the next
            // weekday's quota starts a new day. A Friday start puts levels 1 and 2 on day 1,
            // levels 3 and 4 on day 2, and level 5 on day 3.
            for (int i = 1; i <= level; i++)
            {
                if (todayCanAddRewardCount <= 0)
                {
                    retDay++;
                    // 星期几
                    dayOfWeek++;
                    if (dayOfWeek > 7)
                    {
                        dayOfWeek = 1;
                    }
                    todayCanAddRewardCount = openRwdCountInDayOfWeekDic[dayOfWeek];
                }
                todayCanAddRewardCount--;
            }
            return retDay;
        }
        
        // 获取指定的奖励，所有等级中的总量
        public int GetTotalAmount(int seasonId, string rewardKey, bool containCommon = false)
        {
            var retAmount = 0;
            var list = GetRewardItemList(seasonId);
            if (list != null)
            {
                foreach (var oneLevel in list)
                {
                    if (containCommon)
                    {
                        // Reward strings are key:amount. Rare rewards always count and common ones
                        // only when containCommon is set, e.g. rare x:5 on two levels gives 10 for
                        // key x.
                        var commonRewards = oneLevel.commonReward.Split(':');
                        if (rewardKey == commonRewards[0])
                        {
                            retAmount += int.Parse(commonRewards[1]);
                        }
                    }
                    var rareRewards = oneLevel.rareReward.Split(':');
                    if (rewardKey == rareRewards[0])
                    {
                        retAmount += int.Parse(rareRewards[1]);
                    }
                }
            }
            return retAmount;
        }
    }

    /// <summary>
    /// One level row: its level, the score needed to reach it, and its rare and common reward
    /// strings in key:amount form.
    /// </summary>
    public class SeasonManualRewardItem
    {
        public int level;
        public int score;
        public string rareReward;
        public string commonReward;
    }
}
