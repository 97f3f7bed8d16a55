/*
 * Builds one champions-league season schedule from a parsed config dictionary and answers timing
 * questions about it. The constructor parses the season and three stage windows into server-zone
 * times. It converts the finalization stage's daily slots from hour.minute values into second
 * offsets that include the zone offset, and precomputes group and finals match dates with
 * CalcBattleTime. Last, it fills the per-day finalization slots. Every query reads the current
 * time through NowTime. Several queries shift stage dates by a finalization slot start chosen by
 * battleTimeIndex, so that index must be valid for TimeOffsetsDaily.
 */
using System;
using System.Collections.Generic;
using Dravinix.GameFramework;

namespace Dravinix
{
    /// <summary>
    /// Holds one stage's window and schedule. The finalization stage fills TimeOffsetsDaily, and
    /// the group and finals stages fill CompetitionBattleTime plus herald times in seconds.
    /// </summary>
    public class ChampionsLeagueCfgTimeItem
    {
        /// <summary>
        /// 当期活动开始时间
        /// </summary>
        public System.DateTime StartTime;

        /// <summary>
        /// 当期活动结束时间
        /// </summary>
        public System.DateTime EndTime;

        /// <summary>
        /// 播报持续时间
        /// </summary>
        public int HeraldLastTime;
        /// <summary>
        /// 开始战斗前播报时间
        /// </summary>
        public int HeraldEarlyTime;

        /// <summary>
        /// 每周哪几天触发赛程
        /// </summary>
        public List<int> StartdaysWeekly;

        /// <summary>
        /// 相关赛程时间
        /// </summary>
        public List<Dictionary<string, object>> TimeOffsetsDaily;
       
        /// <summary>
        /// 计算的比赛时间
        /// </summary>
        public List<List<System.DateTime>> CompetitionBattleTime;
    }

    public class ChampionsLeagueCfgItem
    {
        /// <summary>
        /// 赛季id
        /// </summary>
        public int SeasonId;

        /// <summary>
        /// 决赛圈战机分类最大值
        /// </summary>
        public PlaneCategory MaxUsePlaneCategory;

        /// <summary>
        /// 当期活动开始时间
        /// </summary>
        public System.DateTime StartTime;

        /// <summary>
        /// 当期活动结束时间
        /// </summary>
        public System.DateTime EndTime;

        /// <summary>
        /// 决赛圈
        /// </summary>
        public ChampionsLeagueCfgTimeItem Finalization;

        /// <summary>
        /// 小组赛
        /// </summary>
        public ChampionsLeagueCfgTimeItem GroupCompetition;

        /// <summary>
        /// 4进2
        /// </summary>
        public ChampionsLeagueCfgTimeItem FinalsCompetition;

        /// <summary>
        /// Read afresh on every access, so methods that need one consistent instant copy it into a
        /// local first.
        /// </summary>
        public System.DateTime NowTime => MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;
        
        /// <summary>
        /// 所有决赛圈战斗时间
        /// </summary>
        private List<List<Dictionary<string, System.DateTime>>> allFinalizationBattleTime;

        /// <summary>
        /// The outer list has one entry per matching weekday in the finalization window. Each inner
        /// list has one dictionary per daily slot, holding an "s" start and an "e" end.
        /// </summary>
        public List<List<Dictionary<string, System.DateTime>>> AllFinalizationBattleTime => allFinalizationBattleTime;

        /// <summary>
        /// 计算所有决赛圈战斗时间
        /// </summary>
        private void calcAllFinalizationBattleTime()
        {
            var offset = TimeUtil.GetServerLogicZoneOffset();
            allFinalizationBattleTime = new List<List<Dictionary<string, System.DateTime>>>();
            // Moves the start back to midnight of its day, so a start at 14:30:15 becomes 00:00:00
            // the same day and slot seconds can be added directly.
            System.DateTime st = this.Finalization.StartTime;
            st = st.AddHours(-st.Hour);
            st = st.AddMinutes(-st.Minute);
            st = st.AddSeconds(-st.Second);
            // The 100-day cap bounds the walk even when EndTime lies far ahead.
            int maxCalcDay = 100;
            for (; st < this.Finalization.EndTime && maxCalcDay > 0; st = st.AddDays(1), maxCalcDay--)
            {
                int dayOfWeek = (int)st.DayOfWeek;
                // DayOfWeek counts Sunday as 0, but the config uses 1 for Monday through 7 for
                // Sunday, so Sunday is remapped to 7.
                dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
                if (this.Finalization.StartdaysWeekly.Contains(dayOfWeek))
                {
                    List<Dictionary<string, System.DateTime>> battleTimes = new List<Dictionary<string, System.DateTime>>();
                    foreach (var txd in this.Finalization.TimeOffsetsDaily)
                    {
                        float sTime = txd.GetFloat("s");
                        float eTime = txd.GetFloat("e");
                        // "s" and "e" already hold seconds of the day plus the zone offset,
                        // converted in the constructor, so they are added to midnight without
                        // further conversion.
                        var sDatetime = st.AddSeconds(sTime);
                        var eDatetime = st.AddSeconds(eTime);
                        var timeDict = new Dictionary<string, System.DateTime> 
                        {
                            {"s", sDatetime } , {"e", eDatetime } 
                        };
                        battleTimes.Add(timeDict);
                    }
                    allFinalizationBattleTime.Add(battleTimes);
                }
            }
        }
        
        /// <summary>
        /// Order matters here. Finalization is built first because the group schedule is bounded by
        /// Finalization.EndTime, and the finals schedule is bounded by GroupCompetition.EndTime.
        /// calcAllFinalizationBattleTime runs last because it needs the converted slots. A missing
        /// stage key or an unparsable date throws out of the constructor.
        /// </summary>
        public ChampionsLeagueCfgItem(int id, Dictionary<string, object> dict, SeasonManualCfgSeason season)
        {
            this.SeasonId = id;
            var offset = TimeUtil.GetServerLogicZoneOffset();
            this.StartTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(dict.Get("startTime")), offset);
            this.EndTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(dict.Get("endTime")), offset);

            var txt = "finalization";
            var txtdict = dict[txt] as Dictionary<string, object>;
            this.Finalization = new ChampionsLeagueCfgTimeItem();
            this.Finalization.StartTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(txtdict.Get("startTime")), offset);
            this.Finalization.EndTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(txtdict.Get("endTime")), offset);
            this.Finalization.StartdaysWeekly = (txtdict["startdaysInWeekly"] as List<object>).ConvertAll(s => Convert.ToInt32(s));
            // Finalization has no herald settings in config, so both values are fixed at 0.
            this.Finalization.HeraldEarlyTime = 0;
            this.Finalization.HeraldLastTime = 0;
            
            var isChina = GameConfig.Region == ServerRegion.China;
            var timeOffsetsDaily = txtdict["timeOffsetsDaily"] as Dictionary<string, object>;
            // The region selects either the China or the Global slot list; the other list is not
            // read.
            var timeoffset = (isChina ? timeOffsetsDaily["China"] : timeOffsetsDaily["Global"]) as List<object>;
            this.Finalization.TimeOffsetsDaily = new List<Dictionary<string, object>>();
            foreach (var row in timeoffset)
            {
                var dict1 = row as Dictionary<string, object>;
                // Rows are rewritten in place, switching "s" and "e" from hour.minute values to
                // seconds. For example, 20.5 means 20:50 and becomes 72000 + 3000 = 75000 before
                // the offset is added. Every later reader of these rows treats them as seconds.
                dict1["s"] = floatHour2Second(dict1.GetFloat("s")) + offset;
                dict1["e"] = floatHour2Second(dict1.GetFloat("e")) + offset;
                this.Finalization.TimeOffsetsDaily.Add(dict1);
            }

            //小组赛阶段
            var gcd = dict["groupCompetition"] as Dictionary<string, object>;
            this.GroupCompetition = new ChampionsLeagueCfgTimeItem();
            this.GroupCompetition.StartTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(gcd.Get("startTime")), offset);
            this.GroupCompetition.EndTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(gcd.Get("endTime")), offset);
            this.GroupCompetition.StartdaysWeekly = (gcd["startdaysInWeekly"] as List<object>).ConvertAll(s => Convert.ToInt32(s));
            this.GroupCompetition.CompetitionBattleTime = CalcBattleTime(this.GroupCompetition.StartTime, this.GroupCompetition.StartdaysWeekly, (gcd["battleTime"] as List<object>).ConvertAll(a=>Convert.ToSingle(a)), this.Finalization.EndTime);
            // Herald times are configured in minutes and stored in seconds, so 10 becomes 600.
            this.GroupCompetition.HeraldLastTime = gcd.GetInt("heraldLastTime") * 60;
            this.GroupCompetition.HeraldEarlyTime = gcd.GetInt("heraldEarlyTime") * 60;

            var fcd = dict["finalsCompetition"] as Dictionary<string, object>;
            this.FinalsCompetition = new ChampionsLeagueCfgTimeItem();
            this.FinalsCompetition.StartTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(fcd.Get("startTime")), offset);
            this.FinalsCompetition.EndTime = TimeUtil.GetDateTimeAtZone(System.DateTime.Parse(fcd.Get("endTime")), offset);
            this.FinalsCompetition.StartdaysWeekly = (fcd["startdaysInWeekly"] as List<object>).ConvertAll(s => Convert.ToInt32(s));
            this.FinalsCompetition.CompetitionBattleTime = CalcBattleTime(this.FinalsCompetition.StartTime, this.FinalsCompetition.StartdaysWeekly, (fcd["battleTime"] as List<object>).ConvertAll(a => Convert.ToSingle(a)), this.GroupCompetition.EndTime);
            this.FinalsCompetition.HeraldLastTime = fcd.GetInt("heraldLastTime") * 60;
            this.FinalsCompetition.HeraldEarlyTime = fcd.GetInt("heraldEarlyTime") * 60;

            // MaxUsePlaneCategory starts at the enum's default and only rises to the largest
            // category among the season's planes; an empty plane list keeps the default.
            foreach (var planeid in season.planeList)
            {
                var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeid);
                if (category > this.MaxUsePlaneCategory)
                    this.MaxUsePlaneCategory = category;
            }
            this.calcAllFinalizationBattleTime();
        }

        /// <summary>
        /// Returns signed seconds, which go negative once the stage end has passed.
        /// </summary>
        public int GetFinalizationLeftTime()
        {
            return (int)(this.Finalization.EndTime - this.NowTime).TotalSeconds;
        }

        public int GetGroupCompetitionLeftTime()
        {
            return (int)(this.GroupCompetition.EndTime - this.NowTime).TotalSeconds;
        }

        public int GetFinalsCompetitionLeftTime()
        {
            return (int)(this.FinalsCompetition.EndTime - this.NowTime).TotalSeconds;
        }

        private int floatHour2Second(float hour)
        {
            /*
             * 
             * [Excel float h.mm 转换 second]
              参数1.1表示1小时10分钟，1.01表示1小时一分钟
              h_trans = math.floor( val ) * 3600 ;
              m_trans = math.min( int (val % 1 * 100) , 60) * 60 ;
              second = h_trans + m_trans
             */
            int second = 0;
            int h_trans = UnityEngine.Mathf.FloorToInt(hour) * 3600;
            // The hour part is floored, and the fractional part times 100 is truncated to whole
            // minutes with the result capped at one hour. So 1.75 gives 3600 + min(4500, 3600) =
            // 7200 seconds.
            int m_trans = UnityEngine.Mathf.Min((int)(hour % 1 * 100) * 60, 3600);

            second = h_trans + m_trans;
            return second;
        }

        /// <summary>
        /// 判断当前是否在本轮决赛圈战斗时间内
        /// </summary>
        public bool IsInFinalization()
        {
            var curtime = this.NowTime;
            // Both ends are inclusive.
            return curtime >= Finalization.StartTime && curtime <= Finalization.EndTime;
        }

        /// <summary>
        /// 判断现在是否在决赛圈可战斗时间
        /// </summary>
        public bool IsInFinalizationBattleTime(out int leftTime, int curBattleIndex = 0, bool canJoin = false)
        {
            // Compares seconds since midnight with the slot bounds, which include the zone offset,
            // and the first matching slot decides the result. leftTime becomes the seconds to that
            // slot's end. curBattleIndex 0 accepts any slot; otherwise it is 1-based, so 2 accepts
            // only slot index 1. A match on another slot returns false but still sets leftTime.
            // Off days return false with leftTime 0.
            DateTime now = NowTime;
            int dayOfWeek = (int)now.DayOfWeek;
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            leftTime = 0;
            if (!Finalization.StartdaysWeekly.Contains(dayOfWeek))
                return false;

            var seconds = now.Hour * 3600 + now.Minute * 60 + now.Second;
            for (int i = 0; i < Finalization.TimeOffsetsDaily.Count; i++)
            {
                float s = Finalization.TimeOffsetsDaily[i].GetFloat("s");
                float e = Finalization.TimeOffsetsDaily[i].GetFloat("e");
                if (seconds >= s && seconds <= e)
                {
                    leftTime = (int)e - seconds;
                    return curBattleIndex - 1 == i || curBattleIndex == 0;
                }
            }

            return false;
        }

        /// <summary>
        /// 获得下一轮决赛圈战斗时间
        /// </summary>
        public int GetNextFinalizationBattleLeftTime(int curBattleIndex = 0)
        {
            // Returns 0 outside the finalization window or once IsAllFinalizationBattleTimeOver
            // reports the last configured weekday has passed. Days and slots are scanned in
            // schedule order.
            var now = NowTime;
            if (!this.IsInFinalization())
            {
                return 0;
            }

            if (this.IsAllFinalizationBattleTimeOver())
            {
                return 0;
            }
            //这次活动还有战斗时间

            foreach (var dayTimes in allFinalizationBattleTime)
            {
                for (int i = 0; i < dayTimes.Count; i++)
                {
                    var item = dayTimes[i];
                    if (curBattleIndex == 0)
                    {
                        // With curBattleIndex 0 the first slot start still ahead of now is used,
                        // whether it falls today or on a later day.
                        if (now < item["s"])
                        {
                            return (int)(item["s"] - now).TotalSeconds;
                        }
                        continue;
                    }
                    // With a battle index set, only slots on a different day of the month than now
                    // count, so the rest of today's slots are skipped in favour of the next
                    // scheduled day's first slot.
                    if (now < item["s"] && now.Day != item["s"].Day)
                    {
                        return (int)(item["s"] - now).TotalSeconds;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 判断决赛圈所有战斗时间是否已全部结束
        /// </summary>
        public bool IsAllFinalizationBattleTimeOver()
        {
            DateTime now = NowTime;
            int dayOfWeek = (int)now.DayOfWeek;
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            // True only in the same week as Finalization.EndTime and after the last entry of
            // StartdaysWeekly, which is taken as the latest weekday. With days [3,5], a Saturday
            // (6) in the final week gives true.
            if (TimeUtil.IsSameWeek(now, Finalization.EndTime) && Finalization.StartdaysWeekly[Finalization.StartdaysWeekly.Count - 1] < dayOfWeek  )
            {
                return true;
            }
            return false;
        }
        

        /// <summary>
        /// 判断当前是否小组赛开放时间内
        /// </summary>
        public bool IsInGroupCompetition()
        {
            var curtime = this.NowTime;
            // Both ends are inclusive.
            return curtime >= GroupCompetition.StartTime && curtime <= GroupCompetition.EndTime;
        }

        /// <summary>
        /// 小组赛是否已全部结束
        /// </summary>
        public bool IsGroupCompetitionAllBattleCompleted(int battleTimeIndex)
        {
            // Takes the last slot of the last day from the shifted schedule and adds a 5-minute
            // grace, so a last match at 21:00 counts as done from just after 21:05. An empty
            // schedule makes the indexing throw.
            var curtime = this.NowTime;
            var ct = GetCompetitionBattleArrangeTime(this.GroupCompetition.CompetitionBattleTime, battleTimeIndex);
            var r = ct.Count;
            var c =  ct[r - 1].Count;
            var dt = ct[r - 1][c - 1];
            dt = dt.AddSeconds(5 * 60);
            return curtime > dt;
        }

        /// <summary>
        /// 判断当前是否4强赛开放时间内
        /// </summary>
        public bool IsInFinalsCompetition()
        {
            var curtime = this.NowTime;
            return curtime >= FinalsCompetition.StartTime && curtime <= FinalsCompetition.EndTime;
        }

        /// <summary>
        /// 判断现在是否在小组赛战斗时间
        /// </summary>
        public bool IsInGroupCompetitionBattleTime(int battleTimeIndex, out int leftTime, out int leftTime2Battle)
        {
            // leftTime2Battle stays at int.MaxValue when today is not a configured weekday.
            leftTime = 0;
            leftTime2Battle = int.MaxValue;
            var now = this.NowTime;
            //判断是否是周几的时间
            int dayOfWeek = (int)now.DayOfWeek;
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            if (!GroupCompetition.StartdaysWeekly.Contains(dayOfWeek))
                return false;

            var seconds = now.Hour * 3600 + now.Minute * 60 + now.Second;

            ////获得第二个时间db表配置的秒数
            float offset = (float)Finalization.TimeOffsetsDaily[battleTimeIndex].GetFloat("s");

            // Only the first match of the first scheduled day, shifted by the chosen slot start,
            // is used. Only its time of day is compared with now, so the date part is ignored.
            var st = this.GroupCompetition.CompetitionBattleTime[0][0].AddSeconds(offset);

            var stSec = st.Hour * 3600 + st.Minute * 60 + st.Second;
            var endSec = stSec + GroupCompetition.HeraldLastTime;

            // The open window runs from that start for HeraldLastTime seconds, with both ends
            // inclusive. A start at 72000 with a herald of 600 covers seconds 72000 to 72600 of
            // the day.
            if (seconds >= stSec && seconds <= endSec)
            {
                leftTime = endSec - seconds;
                return true;
            }
            var tSec = st.Hour * 3600 + st.Minute * 60 + st.Second;
            // Negative when that start time of day has already passed today.
            leftTime2Battle = tSec - seconds;
            return false;
        }


        /// <summary>
        /// 判断现在是否在4强赛开放时间
        /// </summary>
        public bool IsInFinalsCompetitionBattleTime(int battleTimeIndex, out int leftTime, out int leftTime2Battle)
        {
            leftTime = 0;
            // leftTime2Battle stays at int.MaxValue when today is not one of the finals weekdays.
            leftTime2Battle = int.MaxValue;
            var now = this.NowTime;
            //判断是否是周几的时间
            int dayOfWeek = (int)now.DayOfWeek;
            dayOfWeek = dayOfWeek == 0 ? 7 : dayOfWeek;
            if (!FinalsCompetition.StartdaysWeekly.Contains(dayOfWeek))
                return false;

            var seconds = now.Hour * 3600 + now.Minute * 60 + now.Second;

            ////获得第二个时间db表配置的秒数
            float offset = (float)Finalization.TimeOffsetsDaily[battleTimeIndex].GetFloat("s");

            // Uses the finals schedule and herald length.
            var st = this.FinalsCompetition.CompetitionBattleTime[0][0].AddSeconds(offset);

            var stSec = st.Hour * 3600 + st.Minute * 60 + st.Second;
            var endSec = stSec + FinalsCompetition.HeraldLastTime;

            // Inclusive window from the shifted start through FinalsCompetition.HeraldLastTime
            // seconds; leftTime is the seconds until it closes.
            if (seconds >= stSec && seconds <= endSec)
            {
                leftTime = endSec - seconds;
                return true;
            }

            var tSec = st.Hour * 3600 + st.Minute * 60 + st.Second;
            // Negative once today's start time of day has passed.
            leftTime2Battle = tSec - seconds;
            return false;
        }

        /// <summary>
        /// 第一场比赛时间
        /// </summary>
        public System.DateTime GetGroupCompetitionFirstBattleTime(int battleTimeIndex)
        {
            // The first configured weekday's first battle time, shifted by the chosen slot start.
            return GetCompetitionBattleArrangeTime(this.GroupCompetition.CompetitionBattleTime, battleTimeIndex)[0][0];
        }

        /// <summary>
        /// 第一天的第三场比赛
        /// </summary>
        public System.DateTime GetGroupCompetitionFirstDayThirdBattleTime(int battleTimeIndex)
        {
            // Needs at least three battle times per day.
            return GetCompetitionBattleArrangeTime(this.GroupCompetition.CompetitionBattleTime, battleTimeIndex)[0][2];
        }

        public System.DateTime GetGroupCompetitionFour2TwoBattleTime(int battleTimeIndex)
        {
            // Needs at least two configured weekdays; returns the second weekday's first battle
            // time.
            return GetCompetitionBattleArrangeTime(this.GroupCompetition.CompetitionBattleTime, battleTimeIndex)[1][0];
        }

        /// <summary>
        /// 第四强第一场比赛时间
        /// </summary>
        public System.DateTime GetFinalsCompetitionFirstBattleTime(int battleTimeIndex)
        {
            return GetCompetitionBattleArrangeTime(this.FinalsCompetition.CompetitionBattleTime, battleTimeIndex)[0][0];
        }

        public System.DateTime GetFinalsCompetitionFour2TwoBattleTime(int battleTimeIndex)
        {
            // The second finals weekday's first battle time, so at least two weekdays must be
            // configured.
            return GetCompetitionBattleArrangeTime(this.FinalsCompetition.CompetitionBattleTime, battleTimeIndex)[1][0];
        }

        /// <summary>
        /// 总决赛时间
        /// </summary>
        public System.DateTime GetFinalsCompetitionEndBattleTime(int battleTimeIndex)
        {
            var ct = GetCompetitionBattleArrangeTime(this.FinalsCompetition.CompetitionBattleTime, battleTimeIndex);
            // The last configured weekday's first battle time.
            return ct[ct.Count - 1][0];
        }

        /// <summary>
        /// 计算决赛圈的对战时间
        /// </summary>
        public List<List<System.DateTime>> GetCompetitionBattleArrangeTime(List<List<System.DateTime>> battleTimes, int battleTimeIndex)
        {
            //获得第二个时间db表配置的秒数
            float offset = (float)Finalization.TimeOffsetsDaily[battleTimeIndex].GetFloat("s");

            // Returns a new list with the same shape as battleTimes, with every time shifted by
            // the chosen slot start in seconds; the input lists are not modified.
            var battle = new List<List<System.DateTime>>();
            int lent = battleTimes.Count;
            for (int i = 0; i < lent; i++)
            {
                int dataLen = battleTimes[i].Count;
                System.DateTime time;
                var dayOfWeekTimes = new List<System.DateTime>();
                for (int j = 0; j < dataLen; j++)
                {
                    time = battleTimes[i][j];
                    dayOfWeekTimes.Add(time.AddSeconds(offset));
                }
                battle.Add(dayOfWeekTimes);
            }

            return battle;
        }

        /// <summary>
        /// 计算比赛时间
        /// </summary>
        private List<List<System.DateTime>> CalcBattleTime(System.DateTime startTime, List<int> startDaysWeekly, List<float> battleTimes, DateTime calcTime)
        {
            // Builds one list per configured weekday, each holding one DateTime per battle time.
            // Battle times use the hour.minute format of floatHour2Second, so 19.5 means 19:50.
            List<List<System.DateTime>> battle = new List<List<System.DateTime>>();
            //赛事开始时间，比赛开始

            var startSeconds = TimeManager.ServerTimezoneOffsetSeconds;
            
            //计算第一个战斗周期内比赛时间，所以取周一过去这周的0点,再加上周三或者周日的时间。  
            var monday00 = TimeUtil.GetMonday00(startTime); //是周几的0点
            // If the first configured weekday of startTime's week falls before calcTime, the whole
            // schedule moves one week later. For example, with days [3,7] and a Monday on the 1st,
            // Wednesday the 3rd becomes Wednesday the 10th.
            if (monday00.AddSeconds((startDaysWeekly[0] - 1) * 24 * 3600) < calcTime)
            {
                monday00 = monday00.AddSeconds(7 * 24 * 3600);
            }
            foreach (var week in startDaysWeekly)
            {
                var dayWeekSeconds = (week - 1) * 24 * 3600;
                // Weekday 1 is Monday itself, so weekday 3 lands two days after monday00.
                var weekTime = monday00.AddSeconds(dayWeekSeconds);
                var weekBattleTime = new List<System.DateTime>();
                foreach (var second in battleTimes)
                {
                    weekBattleTime.Add(weekTime.AddSeconds(floatHour2Second(second)));
                }
                battle.Add(weekBattleTime);
            }
            return battle;
        }


    }

}
