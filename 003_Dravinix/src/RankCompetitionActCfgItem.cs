/*
 * Turns one activity's JSON block into three things: its overall period, a list of daily battle
 * windows in seconds of the server day, and four tiers (C, B, A, S). Each tier has its own period,
 * stage targets and optional rank rewards. The constructor does all the parsing. The query methods
 * compare the server clock from TimeManager with those periods and windows to decide whether the
 * activity is open, whether battles are allowed now, and how long until the next window.
 * ActivityPeriod is the start/end check shared by the activity and by every tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.GameFramework;
namespace Dravinix
{
    public class RankCompetitionActCfgItem
    {
        /// <summary>
        /// Fixed tier order: allItems is filled in this order, so index 0 is always C.
        /// </summary>
        private static readonly List<string> SubRankList = new List<string> { "C", "B", "A", "S" };
        public int Id;
        private readonly List<RankCompetitionSubRankCfgItem> allItems = new List<RankCompetitionSubRankCfgItem>();
        public ActivityPeriod TotalPeriod;
        /// <summary>
        /// Each entry is the parsed JSON dictionary itself, with "s" and "e" rewritten in place
        /// from encoded hours to seconds of the day plus the server logic-zone offset.
        /// </summary>
        private List<Dictionary<string, object>> timeOffsetsDaily = new List<Dictionary<string, object>>();

        public float ScoreToFameRate { get; private set; }

        public RankCompetitionActCfgItem(int actId, Dictionary<string, object> actDict,
            Dictionary<string, object> subRankRwdDict, Dictionary<string, object> tmpRankDict)
        {
            Id = actId;
            allItems.Clear();
            TotalPeriod = new ActivityPeriod(actDict["st"].ToString(), actDict["et"].ToString());
            var timeOffsetsDailyData = actDict["timeOffsetsDaily"] as Dictionary<string, object>;
            // Only one of the two window lists is used, chosen by the build's server region.
            var timeRangeDaily = (GameConfig.Region == ServerRegion.China ? timeOffsetsDailyData["China"] : timeOffsetsDailyData["Global"]) as List<object>;
            var logicOffset = TimeUtil.GetServerLogicZoneOffset();
            timeOffsetsDaily = new List<Dictionary<string, object>>();
            foreach (object obj in timeRangeDaily)
            {
                var tmpTimeOffsetDict = obj as Dictionary<string, object>;
                // Worked value: an "s" of 9.5 becomes 35400 seconds before the offset is added,
                // because the fraction is read as minutes (9:50), not as half an hour.
                tmpTimeOffsetDict["s"] = floatHour2Second(tmpTimeOffsetDict.GetFloat("s")) + logicOffset;
                tmpTimeOffsetDict["e"] = floatHour2Second(tmpTimeOffsetDict.GetFloat("e")) + logicOffset;
                timeOffsetsDaily.Add(tmpTimeOffsetDict);
            }

            ScoreToFameRate = Convert.ToSingle(actDict["rate"]);
            foreach (var subRank in SubRankList)
            {
                var subRankData = actDict[subRank] as Dictionary<string, object>;
                var tmpCfgItem = new RankCompetitionSubRankCfgItem();
                tmpCfgItem.Cat = subRank;
                tmpCfgItem.Period = new ActivityPeriod(subRankData["st"].ToString(), subRankData["et"].ToString());
                var stageRwdDict = subRankRwdDict[subRank] as Dictionary<string, object>;
                var stageRwd = new Dictionary<string, SimpleTaskTarget>();
                // Each stage entry is "target/reward"; e.g. "30/x" gives target 30 and reward "x".
                // An entry without a slash, or with a non-numeric target, throws here.
                var kStage = stageRwdDict["K"].ToString().Split('/');
                stageRwd.Add("K", new SimpleTaskTarget { target = int.Parse(kStage[0]), reward = kStage[1] });
                var vStage = stageRwdDict["V"].ToString().Split('/');
                stageRwd.Add("V", new SimpleTaskTarget { target = int.Parse(vStage[0]), reward = vStage[1] });
                var dStage = stageRwdDict["D"].ToString().Split('/');
                stageRwd.Add("D", new SimpleTaskTarget { target = int.Parse(dStage[0]), reward = dStage[1] });
                tmpCfgItem.StageTarget = stageRwd;

                //本子段是否有提供排名任务
                if (tmpRankDict.ContainsKey(subRank) && tmpRankDict[subRank] is Dictionary<string, object> subRankDict)
                {
                    tmpCfgItem.RankRewards = new Dictionary<string, string>();
                    foreach (var rankReward in subRankDict)
                        tmpCfgItem.RankRewards[rankReward.Key] = rankReward.Value.ToString();
                }

                allItems.Add(tmpCfgItem);
            }
        }

        /// <summary>
        /// 将半小时制的数值转换成对应的换算时间
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        private int floatHour2Second(float hour)
        {
            var baseHour = Mathf.FloorToInt(hour) * 3600;//小时数绕整转换成秒数
            var baseMinutes = Mathf.Min((int)(hour % 1 * 100) * 60, 3600);//取小数部分，但最大不超过60分钟的秒数
            // With 9.75 the fraction gives 75 minutes, which is 4500 seconds and is capped to
            // 3600, so the result is 36000; any fraction of .60 or more lands on the next full
            // hour.
            return baseHour + baseMinutes;
        }

        /// <summary>
        /// 当前活动是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsOpen()
        {
            // Half-open check: true from the TotalPeriod start up to, but not including, its end.
            return TotalPeriod.IsOpen(out _);
        }

        /// <summary>
        /// 当前时间是否可以参与战斗
        /// </summary>
        /// <param name="leftTime"></param>
        /// <returns></returns>
        public bool CheckCurTimeInBattleTime(out int curIndex, out int leftTime)
        {
            var serverNow = TimeManager.Inst.ServerDateTimeAtServerTimeZoom;
            // Seconds since midnight of the server time, compared with window bounds that already
            // include the logic-zone offset.
            var secondOfDay = serverNow.Hour * 3600 + serverNow.Minute * 60 + serverNow.Second;
            for (var idx = 0; idx < timeOffsetsDaily.Count; idx++)
            {
                var startOffset = timeOffsetsDaily[idx].GetFloat("s");
                var endOffset = timeOffsetsDaily[idx].GetFloat("e");
                // Both bounds are inclusive, so at exactly the end second the window still counts
                // as open with leftTime 0. The first matching window in list order wins.
                if (secondOfDay >= startOffset && secondOfDay <= endOffset)
                {
                    leftTime = (int)endOffset - secondOfDay;
                    curIndex = idx;
                    return true;
                }
            }

            curIndex = -1;
            leftTime = 0;
            return false;
        }

        /// <summary>
        /// 当前可战斗时间片和建议子段
        /// </summary>
        /// <param name="leftTime"></param>
        /// <returns></returns>
        public RankCompetitionSubRankCfgItem GetInBattleStageCfgItem(out int leftTime, out int curIndex)
        {
            var vaild = CheckCurTimeInBattleTime(out curIndex, out leftTime);
            var cfgItem = GetActiveCfgItem();//理论上目前时间如果可以战斗，那对应的应该是同一个时间段，但为安全起见还是分开校验
            // Battle is allowed only when a daily window and the active tier's own period are both
            // open. The out values come from the window check even when null is returned.
            if (vaild && cfgItem != null && cfgItem.Period.IsOpen(out _)) return cfgItem;
            return null;
        }

        public int GetNextBattleLeftTime(ActivityPeriod subPeriod)
        {
            var serverNow = TimeManager.Inst.ServerDateTimeAtServerTimeZoom;
            bool subPeriodIsOpen, subPeriodWaitOpen;
            subPeriodIsOpen = subPeriod.IsOpen(out subPeriodWaitOpen);
            // -1 means the tier period has already ended.
            if (!subPeriodIsOpen && !subPeriodWaitOpen) return -1;

            if (subPeriodIsOpen)
            {
                var secondOfDay = serverNow.Hour * 3600 + serverNow.Minute * 60 + serverNow.Second;
                // Returns the first listed window whose start is later than now, so the windows
                // must be listed in ascending order for this to be the nearest one.
                for (var idx = 0; idx < timeOffsetsDaily.Count; idx++)
                {
                    var startOffset = timeOffsetsDaily[idx].GetFloat("s");
                    if (secondOfDay < startOffset)
                    {
                        return (int)startOffset - secondOfDay;
                    }
                }
            }

            var logicOffset = TimeUtil.GetServerLogicZoneOffset();
            var startOfserverNow = serverNow;
            // Reached when no window remains today or the tier has not started yet. Builds
            // midnight of the next server day by adding 24 hours and removing the current hour,
            // minute and second.
            var tmpDt = startOfserverNow.AddHours(-startOfserverNow.Hour + 24);
            tmpDt = tmpDt.AddMinutes(-startOfserverNow.Minute);
            var startOfDay = tmpDt.AddSeconds(-startOfserverNow.Second);
            // If the tier starts after tomorrow, midnight of the tier's start day is used instead.
            if (startOfDay < subPeriod.startTime)
            {
                tmpDt = subPeriod.startTime.AddHours(-subPeriod.startTime.Hour);
                tmpDt = tmpDt.AddMinutes(-subPeriod.startTime.Minute);
                startOfDay = tmpDt.AddSeconds(-subPeriod.startTime.Second);
            }
            // Only that day's first window is used. E.g. a first start of 36000 seconds gives
            // 10:00 (offset included) on that day; the result is its distance from now in seconds,
            // or -1 if it falls after the tier end.
            var startOfBattle = startOfDay.AddSeconds(timeOffsetsDaily[0].GetFloat("s"));
            if (startOfBattle > subPeriod.endTime) return -1;
            return (int)(startOfBattle - serverNow).TotalSeconds;
        }

        public RankCompetitionSubRankCfgItem GetFirstCfgItem()
        {
            return allItems[0];
        }

        public RankCompetitionSubRankCfgItem GetActiveCfgItem()
        {
            foreach (var rankCfgItem in allItems)
            {
                // First tier in C, B, A, S order whose period is open; null between tiers or
                // outside all of them.
                if (rankCfgItem.Period.IsOpen(out _)) return rankCfgItem;
            }

            return null;
        }

        public RankCompetitionSubRankCfgItem GetSubRankCfgItem(string cat)
        {
            foreach (var rankCfgItem in allItems)
            {
                if (rankCfgItem.Cat == cat) return rankCfgItem;
            }
            return null;
        }

        public string GetRankReward(string rankCat, int rank)
        {
            var subRankRewards = GetSubRankCfgItem(rankCat);
            if (subRankRewards != null && subRankRewards.RankRewards != null)
            {
                // E.g. rank 7 maps to "4-10". The tier's RankRewards must use the same range keys,
                // otherwise an empty string is returned.
                var rankKey = GetRankRewardKey(rank);
                if (subRankRewards.RankRewards.TryGetValue(rankKey, out var reward)) return reward;
            }
            return string.Empty;
        }

        public string GetRankRewardKey(int rank)
        {
            // Ranks 1 to 3 have their own keys, then bands run up to 100. Zero, negative ranks and
            // ranks above 100 give an empty key, which finds no reward.
            if (rank <= 0) return string.Empty;
            if (rank <= 3) return rank.ToString();
            if (rank <= 10) return "4-10";
            if (rank <= 20) return "11-20";
            if (rank <= 50) return "21-50";
            if (rank <= 100) return "51-100";
            return string.Empty;
        }

    }

    public struct ActivityPeriod
    {
        public DateTime startTime;
        public DateTime endTime;
        public double endTimestamp;
        public ActivityPeriod(string start, string end)
        {
            // Both times are parsed from the config strings and converted with the server
            // logic-zone offset, so they compare directly with TimeManager's server time.
            var serverLogOffset = TimeUtil.GetServerLogicZoneOffset();
            //原始配置看来是默认日志时区的时间，要替换成运行时所在时区
            startTime = TimeUtil.GetDateTimeAtZone(DateTime.Parse(start), serverLogOffset);
            endTime = TimeUtil.GetDateTimeAtZone(DateTime.Parse(end), serverLogOffset);
            endTimestamp = (endTime - TimeUtil.UNIX_START).TotalSeconds;
        }

        public bool IsOpen(out bool waitOpen)
        {
            var curTime = TimeManager.Inst.ServerDateTimeAtServerTimeZoom;
            // waitOpen is true only before the start. After the end both outputs are false, which
            // is how GetNextBattleLeftTime tells an ended period from a pending one.
            waitOpen = curTime < startTime;
            return curTime >= startTime && curTime < endTime;
        }
    }

    public class RankCompetitionSubRankCfgItem
    {
        public string Cat;
        public ActivityPeriod Period;
        public Dictionary<string, string> RankRewards;
        /// <summary>
        /// target就是主要任务的进度条档位
        /// </summary>
        public Dictionary<string, SimpleTaskTarget> StageTarget;

        /// <summary>
        /// 得到目标任务描述，若传入的key无效，则返回默认值
        /// </summary>
        /// <param name="rankKey"></param>
        /// <returns></returns>
        public SimpleTaskTarget GetSubRankTarget(string rankKey)
        {
            // An unknown key or an unset StageTarget returns default(SimpleTaskTarget) instead of
            // throwing.
            if (StageTarget != null && StageTarget.TryGetValue(rankKey, out var subTarget))
            {
                return subTarget;
            }

            return default;
        }
    }
}
