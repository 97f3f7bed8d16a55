/*
 * Loads a list of timed activity periods per game mode from JSON and answers where a given moment
 * falls among them. Each period stores a start, an end derived from a duration in hours, and a
 * notice time derived from a lead time in hours. CalcPeriodStatus finds the active or next
 * upcoming period, and GetPeriod and IsGameModeActive look up one period by id. GetLatelyDayList
 * gathers the ALL-mode periods that touch each day of a range.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix 
{
    public class ActModePeriodItem
    {
        /// <summary>
        /// Period id that GetPeriod and IsGameModeActive match, and that CalcPeriodStatus reports
        /// through periodId.
        /// </summary>
        public int id;
        public DateTime noticeTime;
        public DateTime startTime;
        public DateTime endTime;
        public override string ToString()
        {
            return string.Format("[ActModePeriodItem: id={0}, noticeTime={1}, startTime={2}, endTime={3}]", id, noticeTime, startTime, endTime);
        }
    }

    public class LimitedTimeActivityCfgData : TextCfgData
    {
        public override string ConfigFileName { get { return "limitedTimeActPeriod"; } }

        /// <summary>
        /// Holds one list per mode in JSON order; Load clears the dictionary and rebuilds it.
        /// </summary>
        private Dictionary<GameMode, List<ActModePeriodItem>> 
            _periodDataDic = new Dictionary<GameMode, List<ActModePeriodItem>>();

        protected override void Load(string txt)
        {
            _periodDataDic.Clear();
            var periodsByMode = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (var item in periodsByMode)
            {
                // Each top-level key must parse as a GameMode name, or Enum.Parse throws.
                var mode = (GameMode)Enum.Parse(typeof(GameMode), item.Key);
                var periodJsonList = item.Value as List<object>;
                var periodDataList = new List<ActModePeriodItem>();
                foreach (var o in periodJsonList)
                {
                    var periodJson = o as Dictionary<string, object>;
                    var periodItem = new ActModePeriodItem();
                    periodItem.id = Convert.ToInt32(periodJson["id"]);
                    // "s" goes through DateTime.Parse under the current culture, and "h" and "p"
                    // are hours that may be fractional. Example: start 10:00 with h 2 and p 24
                    // gives end 12:00 and notice 10:00 on the previous day.
                    periodItem.startTime = DateTime.Parse((string)periodJson["s"]);
                    var sustainInHour = Convert.ToSingle(periodJson["h"]);
                    periodItem.endTime = periodItem.startTime.AddHours(sustainInHour);
                    var advanceNoticeHourCnt = Convert.ToSingle(periodJson["p"]);
                    periodItem.noticeTime = periodItem.startTime.AddHours(-advanceNoticeHourCnt);
                    periodDataList.Add(periodItem);
                }
                _periodDataDic[mode] = periodDataList;
            }
        }

        /// <summary>
        /// 计算出游戏模式当前的周期状态
        /// </summary>
        /// <param name="dateTime">当前时间</param>
        /// <param name="periodId">irrelevant if the retval is empty</param>
        /// <param name="timeTo">irrelevant if the retval is empty</param>
        public PeriodStatus CalcPeriodStatus(DateTime dateTime, GameMode mode, 
            out int periodId, out double timeTo)
        {
            // The out values stay -1 when the mode has no list or when no period is current or
            // upcoming.
            PeriodStatus retVal = PeriodStatus.Empty;
            periodId = -1;
            timeTo = -1;
            _periodDataDic.TryGetValue(mode, out var periodDataList);
            if (periodDataList != null)
            {
                // Scans from the last period backwards. A period containing dateTime (start
                // inclusive, end exclusive) wins at once; otherwise the soonest future start is
                // tracked.
                for (int idx = periodDataList.Count - 1; idx >= 0; --idx)
                {
                    var item = periodDataList[idx];
                    if (dateTime >= item.startTime && dateTime < item.endTime)
                    {
                        periodId = item.id;
                        timeTo = (item.endTime - dateTime).TotalSeconds;
                        retVal = PeriodStatus.Active;
                        break;
                    }
                    else
                    {
                        var dt = (item.startTime - dateTime).TotalSeconds;
                        if (dt > 0)
                        {
                            // Keeps the earliest future start, and AdvanceNotice is set when a
                            // kept candidate's notice time has already passed. Example: at 09:00,
                            // a period starting at 10:00 with notice at 08:00 gives AdvanceNotice
                            // and timeTo 3600.
                            if (timeTo < 0 || dt < timeTo)
                            {
                                periodId = item.id;
                                timeTo = dt;
                                if ((item.noticeTime - dateTime).TotalSeconds < 0)
                                {
                                    retVal = PeriodStatus.AdvanceNotice;
                                }
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Searches the mode's list linearly by id and returns null when the mode or the id is
        /// absent.
        /// </summary>
        public ActModePeriodItem GetPeriod(GameMode mode, int periodId)
        {
            ActModePeriodItem retVal = null;
            _periodDataDic.TryGetValue(mode, out var periodDataList);
            if (periodDataList != null)
            {
                for (int idx = 0; idx < periodDataList.Count; ++idx)
                {
                    if (periodDataList[idx].id == periodId)
                    {
                        retVal = periodDataList[idx];
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// 模式是否在指定的周期当中
        /// </summary>
        public bool IsGameModeActive(GameMode mode, int periodId, DateTime now)
        {
            var period = GetPeriod(mode, periodId);
            if (period == null)
            {
                return false;
            }
            else
            {
                // Both bounds are exclusive, so now equal to startTime returns false.
                if (now > period.startTime && now < period.endTime)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取最近几天的周期列表（结果里会有与指定日期起止时间重叠的周期）
        /// </summary>
        public List<ActModePeriodItem> GetLatelyDayList(DateTime startTime, DateTime endTime)
        {
            var retVal = new List<ActModePeriodItem>();
            // Only the GameMode.ALL list is read here.
            _periodDataDic.TryGetValue(GameMode.ALL, out var periodDataList);
            const int ONE_SEC = 1;
            const int ONE_DAY_SECONDS = 86400;
            if (periodDataList != null)
            {
                // Moves back to midnight of startTime's day by removing hours, minutes and
                // seconds; milliseconds are kept.
                var dayStart = startTime.AddHours(-startTime.Hour).AddMinutes(-startTime.Minute).AddSeconds(-startTime.Second);
                while (dayStart <= endTime)
                {
                    foreach (var item in periodDataList)
                    {
                        // A period counts for a day if it covers that day's midnight, or if it
                        // lies strictly inside that day and overlaps the requested range. A period
                        // spanning several midnights is added once for each of them.
                        if ((dayStart >= item.startTime && dayStart <= item.endTime) ||
                            (item.startTime > dayStart && item.endTime < dayStart.AddSeconds(ONE_SEC * ONE_DAY_SECONDS) &&
                             item.endTime >= startTime && item.startTime <= endTime))
                        {
                            retVal.Add(new ActModePeriodItem
                            {
                                id = item.id,
                                startTime = item.startTime < startTime ? startTime : item.startTime,
                                noticeTime = item.noticeTime,
                                endTime = item.endTime
                            });
                        }
                    }
                    dayStart = dayStart.AddSeconds(ONE_SEC * ONE_DAY_SECONDS);
                }
            }
            return retVal;
        }
    }
}
