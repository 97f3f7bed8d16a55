/*
 * Loads manual reward tables, one file per season listed in the season manual config. Each row
 * holds a level, its score threshold, a rare reward and a common reward. From these rows the class
 * answers which level a score reaches, how much score each level costs and totals per reward key.
 * It also works out day-based unlocks: each weekday opens a fixed number of levels, and the start
 * day opens one more.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 指挥部手册
    /// </summary>
    public class StarManualRewardCfgData : TextCfgData
    {
        /// <summary>
        /// 每周每天开放的奖励数量
        /// </summary>
        private Dictionary<int, int> openRwdCountInDayOfWeekDic = new Dictionary<int, int>()
        {
            {1, 1},
            {2, 1},
            {3, 1},
            {4, 1},
            {5, 1},
            {6, 2},
            {7, 2},
        };

        /// <summary>
        /// 开服第一天自动解锁一级
        /// </summary>
        private static int FirstDayAddLv = 1;

        /// <summary>
        /// Maps season id to that season's rows, sorted ascending by level.
        /// </summary>
        private Dictionary<int, List<StarManualRewardItem>> dataDic;

        public StarManualRewardCfgData()
        {
            dataDic = new Dictionary<int, List<StarManualRewardItem>>();
        }

        /// <summary>
        /// ConfigFileName is empty, so files are matched by this name prefix instead.
        /// </summary>
        public override bool IsRelativeToFile(string fileName)
        {
            return fileName.StartsWith("seasonManualReward");
        }

        public override string ConfigFileName
        {
            get { return ""; }
        }

        protected override void Load(string cfgDataContent)
        {
            // The passed content is ignored. Every season is read from its own file, so the season
            // manual config must already be loaded.
            RealLoad();
        }

        private void RealLoad()
        {
            dataDic.Clear();
            List<SeasonManualCfgSeason> seasonlist = CfgDataCollection.GetSeasonManualCfgData().SeasonList;
            foreach (SeasonManualCfgSeason item in seasonlist)
            {
                int seasonId = item.id;
                // Empty or missing content skips the season, so GetRewardItemList returns null for
                // it.
                string cfgDataContent = ConfigDataHelper.ReadFileContent("seasonManualReward_" + seasonId, false);
                if (!string.IsNullOrEmpty(cfgDataContent))
                {
                    LoadSeasonData(seasonId, cfgDataContent);
                }
            }
        }

        private void LoadSeasonData(int seasonId, string cfgDataContent)
        {
            var dic = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            if (dic == null)
            {
                return;
            }

            var dataList = new List<StarManualRewardItem>();

            var rowTitleStr = "lv";
            // The "lv" row holds the column titles, split on '/'. Example: "sc/r1/r2" maps sc to
            // 0, r1 to 1 and r2 to 2, so a row "100/kt:5/gold:20" gives score 100, rare reward
            // kt:5 and common reward gold:20.
            var rowTitleList = DataUtil.ParseStringList(dic[rowTitleStr].ToString(), '/');
            var titleDic = new Dictionary<string, int>(); //表头位置
            for (var i = 0; i < rowTitleList.Count; i++)
            {
                titleDic[rowTitleList[i]] = i;
            }

            foreach (var item in dic)
            {
                if (item.Key != rowTitleStr)
                {
                    var rLv = int.Parse(item.Key);
                    var rowData = DataUtil.ParseStringList(item.Value.ToString(), '/');

                    var manualItem = new StarManualRewardItem();
                    manualItem.level = rLv;
                    manualItem.score = int.Parse(rowData[titleDic["sc"]]);
                    manualItem.commonReward = rowData[titleDic["r2"]];
                    manualItem.rareReward = rowData[titleDic["r1"]];
                    dataList.Add(manualItem);
                }
            }

            // GetMaxLevel reads the last row and GetLevel stops early, so both depend on this
            // ascending order.
            dataList.Sort((x, y) => x.level - y.level);

            // Reloading a season replaces its earlier rows.
            dataDic[seasonId] = dataList;
        }

        public List<StarManualRewardItem> GetRewardItemList(int seasonId)
        {
            List<StarManualRewardItem> rList = null;
            dataDic.TryGetValue(seasonId, out rList);
            // Returns null when the season has no loaded rows.
            return rList;
        }

        /// <summary>
        /// 获得指定赛季指定等级奖励配置数据
        /// </summary>
        public StarManualRewardItem GetRewardItem(int seasonId, int level)
        {
            var list = GetRewardItemList(seasonId);
            if (list == null)
            {
                return null;
            }

            foreach (var item in list)
            {
                if (item.level == level)
                {
                    return item;
                }
            }

            return null;
        }

        public int GetMaxLevel(int seasonId)
        {
            var dataList = GetRewardItemList(seasonId);
            if (dataList != null && dataList.Count > 0)
            {
                // After the sort, the last row holds the highest level.
                return dataList[dataList.Count - 1].level;
            }

            return 0;
        }

        /// <summary>
        /// 根据积分获得对应当前的等级
        /// </summary>
        /// <returns>等级</returns>
        public int GetLevel(int seasonId, int score)
        {
            var dataList = GetRewardItemList(seasonId);
            if (dataList == null)
            {
                return 0;
            }

            // The result starts at 1, so a score below the first threshold still reports level 1.
            // Example: with thresholds 0, 100 and 250 for levels 1 to 3, a score of 120 gives
            // level 2 and 300 gives level 3.
            var result = 1;
            foreach (var info in dataList)
            {
                if (score < info.score)
                    break;
                result = info.level;
            }

            return result;
        }

        /// <summary>
        /// 根据等级 获得升级到该等级所需的最低分
        /// </summary>
        /// <param name="level">等级</param>
        public int GetLevelMinScore(int seasonId, int level)
        {
            var item = GetRewardItem(seasonId, level);
            if (item != null)
            {
                return item.score;
            }

            // int.MaxValue marks a level with no row.
            return int.MaxValue;
        }

        /// <summary>
        /// 根据当前等级 获得升级到下一等级所需的积分
        /// </summary>
        public int GetLevelUpNeedScore(int seasonId, int level)
        {
            var maxLv = GetMaxLevel(seasonId);
            // At or past the highest level, no further score can raise the level, so int.MaxValue
            // is returned.
            if (level >= maxLv)
            {
                return int.MaxValue;
            }

            // Example: level 2 at 100 and level 3 at 250 means level 2 needs 150 more.
            return GetLevelMinScore(seasonId, level + 1) - GetLevelMinScore(seasonId, level);
        }

        /// <summary>
        /// 获得解锁等级上限
        /// </summary>
        public int GetUnlockMaxLevel(int seasonId, int days, double timezone)
        {
            var list = GetRewardItemList(seasonId);
            if (list == null || list.Count < 1)
            {
                return 0;
            }

            var seasonManualCfgData = CfgDataCollection.GetSeasonManualCfgData();
            var seasonInfo = seasonManualCfgData.GetSeasonById(seasonId);
            if (seasonInfo == null)
            {
                return 0;
            }

            var dateTime = TimeUtil.GetDateTimeAtZone(seasonInfo.startTimestamp, timezone);

            var startDayOfWeek = dateTime.DayOfWeek;
            // Sunday becomes 7, so the weekday matches the table keys 1 (Monday) through 7.
            var startDayOfWeekInt = (startDayOfWeek == DayOfWeek.Sunday) ? 7 : (int) startDayOfWeek;
            var sumLvCount = 0;
            // Example: a Friday start with days 3 gives 1 + 1 (Fri) + 2 (Sat) + 2 (Sun) = 6,
            // capped at the highest level. With days 0, only the start-day level is unlocked.
            sumLvCount += FirstDayAddLv;
            for (var i = 1; i <= days; i++)
            {
                sumLvCount += openRwdCountInDayOfWeekDic[startDayOfWeekInt];
                startDayOfWeekInt++;
                if (startDayOfWeekInt > 7)
                {
                    startDayOfWeekInt = 1;
                }
            }

            var maxLv = list[list.Count - 1].level;

            if (sumLvCount <= maxLv)
            {
                return sumLvCount;
            }
            else
            {
                return maxLv;
            }
        }

        /// <summary>
        /// 获得对应奖励等级在第几天开启可见
        /// </summary>
        public int GetRewardLevelOpenDay(int seasonId, int level, double timezone)
        {
            var seasonManualCfgData = CfgDataCollection.GetSeasonManualCfgData();
            var seasonInfo = seasonManualCfgData.GetSeasonById(seasonId);
            if (seasonInfo == null)
            {
                return int.MaxValue;
            }

            // Day 1 is the season's start day in the given timezone.
            var dateTime = TimeUtil.GetOclock00(TimeUtil.GetDateTimeAtZone(seasonInfo.startTimestamp, timezone));
            var dayOfWeek = dateTime.DayOfWeek;
            var dayOfWeekInt = (dayOfWeek == DayOfWeek.Sunday) ? 7 : (int) dayOfWeek;
            var dayOpenMakerInt = 1;

            var curDayOfWeekInt = dayOfWeekInt;
            var curDayOfWeekMaxRwdCount = openRwdCountInDayOfWeekDic[curDayOfWeekInt];

            // The start day's budget includes the extra start-day level.
            curDayOfWeekMaxRwdCount += FirstDayAddLv;

            // Each level spends one slot of the current day's budget, moving to the next weekday
            // when it runs out. Example: a Friday start gives a budget of 2, so levels 1–2 open on
            // day 1, levels 3–4 on day 2 and level 5 on day 3.
            for (var i = 1; i <= level; i++)
            {
                if (curDayOfWeekMaxRwdCount <= 0)
                {
                    dayOpenMakerInt++;
                    curDayOfWeekInt++;
                    if (curDayOfWeekInt > 7)
                    {
                        curDayOfWeekInt = 1;
                    }

                    curDayOfWeekMaxRwdCount = openRwdCountInDayOfWeekDic[curDayOfWeekInt];
                }

                curDayOfWeekMaxRwdCount--;
            }

            return dayOpenMakerInt;
        }

        /// <summary>
        /// 获得指定奖励项(类似代币)的全赛季总量
        /// </summary>
        /// <param name="rewardKey">kt表示代币</param>
        /// <param name="containCommon">是否包含普通奖励r2</param>
        public int GetTotalAmount(int seasonId, string rewardKey, bool containCommon = false)
        {
            // Rare rewards are always counted; common rewards only when containCommon is set.
            // Example: three rows with rare reward "kt:5" give 15 for "kt".
            var totalKtCount = 0;
            var itemList = GetRewardItemList(seasonId);
            if (itemList != null)
            {
                foreach (var item in itemList)
                {
                    if (containCommon)
                    {
                        // Each reward string is expected in "key:count" form.
                        var r2 = item.commonReward.Split(':');
                        if (rewardKey == r2[0])
                        {
                            totalKtCount += int.Parse(r2[1]);
                        }
                    }

                    var r1 = item.rareReward.Split(':');
                    if (rewardKey == r1[0])
                    {
                        totalKtCount += int.Parse(r1[1]);
                    }
                }
            }

            return totalKtCount;
        }
    }

    /// <summary>
    /// One reward row: the level, the score needed to reach it, and the rare and common reward
    /// strings.
    /// </summary>
    public class StarManualRewardItem
    {
        public int level;
        public int score;
        public string rareReward;
        public string commonReward;
    }
}
