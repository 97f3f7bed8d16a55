/*
 * Builds the infinite-battle schedule from one JSON config in which each top-level key is a season
 * id. InfiniteBattleCfgData.Load creates one InfiniteBattleSeasonCfgItem per key. Each season
 * constructor walks day by day from the battle start to the battle end, and on each listed weekday
 * it takes the next plane-category entry and combines it with every group's time slots, creating
 * one InfiniteBattleCfgItem per slot. Seasons and match lists are then queried against the
 * server's current time to find active, next and previous matches or seasons. Rank-based reward
 * lookups are forwarded to the per-mode config objects, and each match item copies its plane
 * selection limits from those objects when it is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.Base.EF5;
using UnityEngine;
using SimpleJson = Dravinix.MiniJSON.Json;
using Object = System.Object;

// ReSharper disable once CheckNamespace
namespace Dravinix
{
    /// <summary>
    /// 一天的开始时间被 TimeUtil.GetServerLogicZoneOffset() 处理
    /// </summary>
    public class InfiniteBattleSeasonCfgItem
    {
        /// <summary>
        /// Server time in the server time zone, read fresh on every access. The queries below
        /// compare it with the schedule times that the constructor built.
        /// </summary>
        public DateTime NowTime => MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;

        public int SeasonId; //赛季Id
        public int MaxDailyCnt; //每日最大的比赛场次
        public int MaxDailyGroupCnt; //每日最大的比赛组数
        /// <summary>
        /// The largest EndRank among the season rewards, that is, the deepest rank that can still
        /// receive a season reward.
        /// </summary>
        public int MaxSeasonRwdRank; //赛季奖励最大区间
        public DateTime SeasonStartTime; //赛季开始时间
        public DateTime SeasonEndTime; //赛季结束时间
        public DateTime BattleStartTime; //比赛开始时间
        public DateTime BattleEndTime; //比赛结束时间
        public List<InfiniteBattleCfgItem> SeasonInfiniteBattleCfgItemList; //本赛季的比赛
        
        
        /// <summary>
        /// Maps each plane category to gold costs indexed by rent count; read only by
        /// CheckPlaneRentResCost.
        /// </summary>
        private Dictionary<PlaneCategory, List<int>> PlaneRentResCostListDict; //飞机租赁花费
        public List<InfiniteReward> SeasonRewardList; //赛季奖励


        /// <summary>
        /// 通过配置文件得到当前赛季的信息
        /// </summary>
        /// <param name="seasonId"></param>
        /// <param name="dict"></param>
        public InfiniteBattleSeasonCfgItem(int seasonId, Dictionary<string, object> dict)
        {
            // All four config time strings are parsed and shifted by the same server logic zone
            // offset, so they compare directly with NowTime.
            var timeZoneOffset = TimeUtil.GetServerLogicZoneOffset();
            this.SeasonId = seasonId;
            this.SeasonStartTime =
                TimeUtil.GetDateTimeAtZone(DateTime.Parse(dict.Get<string>("startTime")), timeZoneOffset);
            this.SeasonEndTime = TimeUtil.GetDateTimeAtZone(DateTime.Parse(dict.Get<string>("endTime")), timeZoneOffset);
            this.BattleStartTime =
                TimeUtil.GetDateTimeAtZone(DateTime.Parse(dict.Get<string>("battleStartTime")), timeZoneOffset);
            this.BattleEndTime =
                TimeUtil.GetDateTimeAtZone(DateTime.Parse(dict.Get<string>("battleEndTime")), timeZoneOffset);
            SeasonInfiniteBattleCfgItemList = new List<InfiniteBattleCfgItem>();

            // Weekday numbers are compared with DateTime.DayOfWeek cast to int, where 0 is Sunday
            // and 6 is Saturday.
            var weekStartDayList = (dict["weeklyStartDay"] as List<Object>).ConvertAll(o => int.Parse(o.ToString()));
            // Entries have the form "Category-TypeNumber" and are consumed one per matching day,
            // in order.
            var battlePlaneCategoryStrList = dict["battlePlaneCats"] as List<Object>;
            // Time slots are picked per region build. Each entry is a group, and each group is a
            // list of match slots.
            var battleTimesList = (GameConfigExtensions.IsChinaVersion()
                ? dict["battleTimes_China"]
                : dict["battleTimes_Global"]) as List<Object>;


            // Strips the time of day so currDay starts at midnight of the battle start day; for
            // example, 14:30:00 becomes 00:00:00 on the same date.
            var currDay = BattleStartTime;
            currDay = currDay.AddSeconds(-(currDay.Hour * 3600 + currDay.Minute * 60 + currDay.Second));
            // Counts loop passes so that an overly long date range stops the walk.
            var minC = 0;

            // Advances only on days whose weekday is listed, so the Nth matching day uses the Nth
            // "battlePlaneCats" entry.
            int battleCategoryIdx = 0;
            while (currDay < BattleEndTime)
            {
                var weeklyDay = (int) currDay.DayOfWeek;
                if (weekStartDayList.Contains(weeklyDay))
                {
                    // When the category entries run out, scheduling stops for the rest of the
                    // season instead of reading past the list.
                    if (battlePlaneCategoryStrList.Count <= battleCategoryIdx)
                    {
                        Debugger.LogError("配置文件错误,BattlePlaneCats 不足 -> " + battleCategoryIdx);
                        break;
                    }

                    var battlePlaneCategoryStrSplit = battlePlaneCategoryStrList[battleCategoryIdx].ToString().Split('-');
                    var battleGroupIndex = 1;
                    // Every group adds its slots to each matching day. For example, 2 groups of 3
                    // slots yield 6 items with group indexes 1,1,1,2,2,2 and daily indexes
                    // 1,2,3,1,2,3.
                    foreach (var battleTimesObject in battleTimesList)
                    {
                        var battleDayIdx = 1;
                        foreach (var battleTimeObj in battleTimesObject as List<Object>)
                        {
                            InfiniteBattleCfgItem infiniteBattleCfgItem = new InfiniteBattleCfgItem();
                            infiniteBattleCfgItem.WeeklyDay = weeklyDay;

                            //读取单场的配置
                            var battleTimeDict = battleTimeObj as Dictionary<string, object>;
                            // Slot times are hours after midnight, converted to seconds and added
                            // to currDay. A missing key defaults to 0, which is midnight.
                            var matchStartTime = TimeUtil.Hour2Seconds(
                                DataUtil.TryGetFloat(battleTimeDict, "matchStartTime", 0.0f));
                            var matchEndTime = TimeUtil.Hour2Seconds(
                                DataUtil.TryGetFloat(battleTimeDict, "matchEndTime", 0.0f));

                            //统计当前赛季每天可以打多少场
                            MaxDailyCnt = Mathf.Max(MaxDailyCnt, battleDayIdx);

                            // The part before "-" must be a PlaneCategory name and the part after
                            // it an integer of InfiniteBattleTypeEnum; a malformed entry throws.
                            infiniteBattleCfgItem.BattlePlaneCategory =
                                (PlaneCategory) Enum.Parse(typeof(PlaneCategory), battlePlaneCategoryStrSplit[0]);
                            infiniteBattleCfgItem.BattleTypeEnum =
                                (InfiniteBattleTypeEnum) int.Parse(battlePlaneCategoryStrSplit[1]);
                            infiniteBattleCfgItem.DayTimeStart = currDay;
                            // DayTimeEnd is the last second of the same calendar day.
                            infiniteBattleCfgItem.DayTimeEnd = currDay.AddHours(23).AddMinutes(59).AddSeconds(59);
                            infiniteBattleCfgItem.MatchStartTime = currDay.AddSeconds(matchStartTime);
                            infiniteBattleCfgItem.MatchEndTime = currDay.AddSeconds(matchEndTime);
                            infiniteBattleCfgItem.BattleDailyIndex = battleDayIdx++;
                            infiniteBattleCfgItem.BattleGroupIndex = battleGroupIndex;
                            // Must come after BattleTypeEnum is set, because the selection limits
                            // are chosen by battle type.
                            infiniteBattleCfgItem.InitBattleTypeInfo();

                            SeasonInfiniteBattleCfgItemList.Add(infiniteBattleCfgItem);
                        }

                        // Group indexes start at 1, so this maximum equals the number of groups.
                        MaxDailyGroupCnt = Mathf.Max(MaxDailyGroupCnt, battleGroupIndex);
                        battleGroupIndex++;
                    }

                    battleCategoryIdx++;
                }


                currDay = currDay.AddDays(1);
                // Caps the walk at 210 days. A longer battle window stops here with an error log,
                // and the remaining days get no items.
                if (++minC >= 210)
                {
                    Debug.LogError(SeasonId + " 配置错误,进入死循环 " + SeasonStartTime + " , " + SeasonEndTime + " , " +
                                   currDay);
                    break;
                }
            }


            SeasonRewardList = new List<InfiniteReward>();
            var rewards = dict["seasonRewards"] as List<Object>;
            foreach (var obj in rewards)
            {
                var objRecord = obj as Dictionary<string, object>;
                var infiniteReward = new InfiniteReward();
                // Season rewards use inclusive ranges from "s" to "e". RewardScore is not read
                // here, so it stays 0.
                infiniteReward.StartRank = objRecord.GetInt("s");
                infiniteReward.EndRank = objRecord.GetInt("e");
                infiniteReward.RewardContentItems = new List<RewardContentItem>();
                foreach (string itemStr in objRecord["rwd"].ToString().Split(','))
                {
                    var rewardContentItem = new RewardContentItem(itemStr);
                    infiniteReward.RewardContentItems.Add(rewardContentItem);
                }

                MaxSeasonRwdRank = Mathf.Max(MaxSeasonRwdRank, infiniteReward.EndRank);
                SeasonRewardList.Add(infiniteReward);
            }

            // "planeRent" maps a PlaneCategory name to a list of integer costs; a key that is not
            // a member name makes Enum.Parse throw.
            PlaneRentResCostListDict = new Dictionary<PlaneCategory, List<int>>();
            var planeRent = dict["planeRent"] as Dictionary<string, object>;
            foreach (var pair in planeRent)
            {
                PlaneRentResCostListDict.Add((PlaneCategory) Enum.Parse(typeof(PlaneCategory), pair.Key),
                    (pair.Value as List<Object>).ConvertAll(o => int.Parse(o.ToString())));
            }
        }

        /// <summary>
        /// 找到正在发生的游戏 , 如果多个就返回第一个
        /// </summary>
        /// <param name="todayJoinedGroupIndex"></param>
        /// <returns></returns>
        public InfiniteBattleCfgItem CheckActiveItem(int todayJoinedGroupIndex = 0)
        {
            // Considers only items on today's weekday whose inclusive match window contains now. A
            // group index of 0 or below accepts any group.
            var now = NowTime;
            foreach (var cfgItem in SeasonInfiniteBattleCfgItemList)
            {
                // The weekday alone matches items from every week of the season. The following
                // check against full dates narrows this to today's item.
                if (cfgItem.WeeklyDay == (int) NowTime.DayOfWeek)
                {
                    if (cfgItem.BattleGroupIndex == todayJoinedGroupIndex || todayJoinedGroupIndex <= 0)
                    {
                        if (now >= cfgItem.MatchStartTime && now <= cfgItem.MatchEndTime)
                        {
                            return cfgItem;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// 找到下一场比赛的内容
        /// </summary>
        /// <param name="todayJoinedGroupIndex"></param>
        /// <returns></returns>
        public InfiniteBattleCfgItem CheckNextBattleCfgItem(int todayJoinedGroupIndex = 0)
        {
            // Items are stored day by day, so this returns the first listed item that starts later
            // than now. A group index of 0 or below accepts any group.
            var now = NowTime;
            foreach (var cfgItem in SeasonInfiniteBattleCfgItemList)
            {
                if (cfgItem.BattleGroupIndex == todayJoinedGroupIndex || todayJoinedGroupIndex <= 0)
                {
                    if (cfgItem.MatchStartTime > now)
                    {
                        return cfgItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 找到上一场比赛
        /// </summary>
        /// <returns></returns>
        public InfiniteBattleCfgItem CheckPrevBattleCfgItem(int todayJoinedGroupIndex = 0)
        {
            var now = NowTime;
            // Scans backward and returns the last listed item that ended before now. Here only a
            // group index of exactly 0 matches every group.
            for (var i = SeasonInfiniteBattleCfgItemList.Count - 1; i >= 0; i--)
            {
                var cfgItem = SeasonInfiniteBattleCfgItemList[i];
                if (cfgItem.BattleGroupIndex == todayJoinedGroupIndex || todayJoinedGroupIndex == 0)
                {
                    if (cfgItem.MatchEndTime < now)
                    {
                        return cfgItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 检查机翼租赁消耗
        /// </summary>
        /// <returns></returns>
        public ResCost CheckPlaneRentResCost(PlaneCategory category, int rentIdx)
        {
            // Returns null for an unknown category or for a rentIdx beyond the cost list;
            // otherwise it returns that gold cost.
            if (!PlaneRentResCostListDict.ContainsKey(category))
            {
                return null;
            }

            if (PlaneRentResCostListDict[category].Count <= rentIdx)
            {
                return null;
            }
            return new ResCost("gold", PlaneRentResCostListDict[category][rentIdx]);
        }

        /// <summary>
        /// 检查赛季奖励
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public InfiniteReward CheckSeasonReward(int rank)
        {
            // The first inclusive range that covers the rank wins. Null means the rank lies
            // outside every range, for example above MaxSeasonRwdRank.
            foreach (var seasonReward in SeasonRewardList)
            {
                if (seasonReward.StartRank <= rank && rank <= seasonReward.EndRank)
                {
                    return seasonReward;
                }
            }

            return null;
        }
    }
    

    public class InfiniteBattleCfgItem
    {
        public int WeeklyDay; //周几执行
        public PlaneCategory BattlePlaneCategory;
        public DateTime MatchStartTime;
        public DateTime MatchEndTime;

        public DateTime DayTimeStart;
        public DateTime DayTimeEnd;
        public InfiniteBattleTypeEnum BattleTypeEnum;
        public int BattleGroupIndex; //在指定天数中  , 第几场比赛 , 用来判断派系加入时候是否有效
        public int BattleDailyIndex; //在当前天中 , 所属于的场次

        /// <summary>
        /// These defaults hold until InitBattleTypeInfo copies the limits from the mode config.
        /// MaxRentPlaneCnt is their difference, for example 6 - 2 = 4.
        /// </summary>
        public int MinSelectPlaneCnt = 2;
        public int MaxSelectPlaneCnt = 6;
        public int MaxRentPlaneCnt => MaxSelectPlaneCnt - MinSelectPlaneCnt;
        /// <summary>
        /// 获取对应战斗对象
        /// </summary>
        /// <returns></returns>
        public GameMode GetGameMode()
        {
            // Camp flag and fleet strike each map to their own mode. Every other type, including
            // single scuffle, falls through to the single scuffle mode.
            if (BattleTypeEnum == InfiniteBattleTypeEnum.CampFlagInfiniteBattle)
                return GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG;
            
            if (BattleTypeEnum == InfiniteBattleTypeEnum.FleetStrikeInfiniteBattle)
                return GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE;
            
            return GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE;
        }

        /// <summary>
        /// 获取到开赛到开始需要的剩余时间
        /// </summary>
        /// <returns></returns>
        public int GetTime2StartMathLeftTime(DateTime now)
        {
            // Whole seconds until the match start, truncated toward zero; the result is negative
            // once the start has passed.
            return (int) (MatchStartTime - now).TotalSeconds;
        }

        /// <summary>
        /// 获取到开赛到结束需要的剩余时间
        /// </summary>
        /// <returns></returns>
        public int GetTime2EndMathLeftTime(DateTime now)
        {
            // Whole seconds until the match end, truncated toward zero; the result is negative
            // once the end has passed.
            return (int) (MatchEndTime - now).TotalSeconds;
        }

        /// <summary>
        /// 得到存储飞机的key
        /// </summary>
        /// <returns></returns>
        public string GetLocalProfileSavePlaneKey()
        {
            // The category name serves as the local save key, so items that share a category share
            // stored planes.
            return BattlePlaneCategory.ToString();
        }

        /// <summary>
        /// 初始化战场参与规则
        /// </summary>
        public void InitBattleTypeInfo()
        {
            // Single scuffle also reads its limits from the camp flag config. Any type not listed
            // here keeps the field defaults.
            if (BattleTypeEnum == InfiniteBattleTypeEnum.CampFlagInfiniteBattle)
            {   
                var campFlagCfgData = CfgDataCollection.GetInfiniteBattleCampFlagCfgData();
                MinSelectPlaneCnt = campFlagCfgData.MinSelectPlaneCnt;
                MaxSelectPlaneCnt = campFlagCfgData.MaxSelectPlaneCnt;
                return;
            }

            if (BattleTypeEnum == InfiniteBattleTypeEnum.SingleScuffleInfiniteBattle)
            {
                var campFlagCfgData = CfgDataCollection.GetInfiniteBattleCampFlagCfgData();
                MinSelectPlaneCnt = campFlagCfgData.MinSelectPlaneCnt;
                MaxSelectPlaneCnt = campFlagCfgData.MaxSelectPlaneCnt;
                return;
            }
            
            if (BattleTypeEnum == InfiniteBattleTypeEnum.FleetStrikeInfiniteBattle)
            {
                var fleetStrikeCfgData = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData();
                MinSelectPlaneCnt = fleetStrikeCfgData.MinSelectPlaneCnt;
                MaxSelectPlaneCnt = fleetStrikeCfgData.MaxSelectPlaneCnt;
                return;
            }
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return
                $"WeeklyDay:{WeeklyDay} , BattleGroupIndex:{BattleGroupIndex} , BattleDailyIndex{BattleDailyIndex} , BattlePlaneCategory:{BattlePlaneCategory} , MatchStartTime:{MatchStartTime} , MatchEndTime:{MatchEndTime}";
        }
    }
    
    /// <summary>
    /// 无限战斗,赛事配置
    /// </summary>
    public class InfiniteBattleCfgData : TextCfgData
    {
        /// <summary>
        /// Seasons in the order the JSON enumerates its keys. Every lookup returns the first match
        /// in this order.
        /// </summary>
        private List<InfiniteBattleSeasonCfgItem> dataArr;
        public override string ConfigFileName => "infiniteBattle";

        public DateTime NowTime => MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;

        protected override void Load(string txt)
        {
            dataArr = new List<InfiniteBattleSeasonCfgItem>();
            var jsonData = SimpleJson.Deserialize(txt) as Dictionary<string, object>;
            foreach (var obj in jsonData)
            {
                // Each key must parse as an int season id. Its value goes to the season
                // constructor, which builds that season's full match schedule.
                var item = new InfiniteBattleSeasonCfgItem(int.Parse(obj.Key), obj.Value as Dictionary<string, object>);
                dataArr.Add(item);
            }
        }

        /// <summary>
        /// 检查当前激活的赛季
        /// </summary>
        /// <returns></returns>
        public InfiniteBattleSeasonCfgItem CheckActiveSeason()
        {
            // Returns null before Load has run. A season covers both its start and end times
            // inclusively.
            if (dataArr == null) return null;
            var now = NowTime;
            foreach (var cfgItem in dataArr)
            {
                if (now >= cfgItem.SeasonStartTime && now <= cfgItem.SeasonEndTime)
                {
                    return cfgItem;
                }
            }

            return null;
        }

        /// <summary>
        /// 得到指定赛季的配置
        /// </summary>
        /// <param name="seasonId"></param>
        /// <returns></returns>
        public InfiniteBattleSeasonCfgItem CheckSeason(int seasonId)
        {
            foreach (var cfgItem in dataArr)
            {
                if (cfgItem.SeasonId == seasonId)
                {
                    return cfgItem;
                }
            }

            return null;
        }

        /// <summary>
        /// 下个赛季的时间
        /// </summary>
        public InfiniteBattleSeasonCfgItem CheckNextSeason()
        {
            if (dataArr == null) return null;
            var now = NowTime;
            foreach (var cfgItem in dataArr)
            {
                // Returns the first listed season that starts at or after now. This relies on list
                // order rather than searching for the earliest start.
                if (cfgItem.SeasonStartTime >= now) return cfgItem;
            }

            return null;
        }

        /// <summary>
        /// 检查战团奖励
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="battleTypeEnum"></param>
        /// <returns></returns>
        public InfiniteReward CheckBattleCampReward(int rank, InfiniteBattleTypeEnum battleTypeEnum)
        {
            // Only the camp flag mode has a camp reward table, so every other mode returns null.
            if (battleTypeEnum == InfiniteBattleTypeEnum.CampFlagInfiniteBattle)
            {
                var infiniteBattleCampFlagCfgData = CfgDataCollection.GetInfiniteBattleCampFlagCfgData();
                return infiniteBattleCampFlagCfgData.CheckBattleCampReward(rank);
            }
            return null;
        }

        /// <summary>
        /// 检查玩家排名
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="battleTypeEnum"></param>
        /// <returns></returns>
        public InfiniteReward CheckBattlePlayerReward(int rank, InfiniteBattleTypeEnum battleTypeEnum)
        {
            if (battleTypeEnum == InfiniteBattleTypeEnum.CampFlagInfiniteBattle)
            {
                var infiniteBattleCampFlagCfgData = CfgDataCollection.GetInfiniteBattleCampFlagCfgData();
                return infiniteBattleCampFlagCfgData.CheckBattlePlayerReward(rank);
            }
            else if (battleTypeEnum == InfiniteBattleTypeEnum.SingleScuffleInfiniteBattle)
            {
                var infiniteBattleSingleScuffleCfgData = CfgDataCollection.GetInfiniteBattleSingleScuffleCfgData();
                return infiniteBattleSingleScuffleCfgData.CheckBattlePlayerReward(rank);
            }
            else if (battleTypeEnum == InfiniteBattleTypeEnum.FleetStrikeInfiniteBattle)
            {
                var infiniteBattleFleetStrikeCfgData = CfgDataCollection.GetInfiniteBattleFleetStrikeCfgData();
                return infiniteBattleFleetStrikeCfgData.CheckBattlePlayerReward(rank);
            }
            return null;
        }
        
        /// <summary>
        /// 获取每日活动的开始和结束 , 到刷新天活动截止时间
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public List<(InfiniteBattleTypeEnum type, DateTime time)> GetLatelyDayList(DateTime startTime, DateTime endTime)
        {
            List<(InfiniteBattleTypeEnum , DateTime)> retList = new List<(InfiniteBattleTypeEnum , DateTime)>();
            // Truncates to midnight of the start day, then steps one day at a time up to endTime.
            var curTime = startTime.AddHours(-startTime.Hour).AddMinutes(-startTime.Minute).AddSeconds(-startTime.Second);
            var offsetTime = 1 * 24 * 3600;
            while (curTime <= endTime)
            {
                //寻找当天所在赛季的比赛
                bool isFind = false;
                foreach (var seasonItem in dataArr)
                {
                    if (curTime >= seasonItem.SeasonStartTime && curTime <= seasonItem.SeasonEndTime)
                    {
                        foreach (var item in seasonItem.SeasonInfiniteBattleCfgItemList)
                        {
                            // Once curTime reaches endTime, the remaining items of this season are
                            // skipped.
                            if (curTime >= endTime)
                            {
                                break;
                            }

                            if (curTime >= item.DayTimeStart && curTime <= item.DayTimeEnd)
                            {
                                // Adds an entry only when the battle type differs from the last
                                // entry, so consecutive days of one type collapse into one. The
                                // first entry is clamped to startTime; for example, a 15:00 start
                                // yields 15:00 rather than midnight.
                                if (retList.Count == 0 || retList.Last().Item1 != item.BattleTypeEnum)
                                {
                                    retList.Add((item.BattleTypeEnum, curTime < startTime ? startTime : curTime));
                                }

                                // Advancing inside the item loop lets a single pass consume
                                // several items whose days follow one another in list order.
                                curTime = curTime.AddSeconds(offsetTime);
                                isFind = true;
                            }
                        }
                    }
                }

                // Days with no scheduled item still advance by one day, so the outer loop always
                // moves toward endTime.
                if (!isFind)
                {
                    curTime = curTime.AddSeconds(offsetTime);                    
                }
            }

            return retList;
        }
    }
}
