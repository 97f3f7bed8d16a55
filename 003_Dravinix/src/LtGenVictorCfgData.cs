/*
 * Loads weekly-style periods, each stored as an offset that TimeManager.CalcTotalSeconds computes
 * from days, hours and minutes, plus a duration in seconds. CalcOpenStatus hands the list to
 * CfgDataHelper. GetLatelyDayList repeats that check at midnights to list the days in a range on
 * which this mode is open.
 */
using AOT;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class LtGenVictorCfgData : TextCfgData
    {
        public int MaxStage { get; private set; }
        private List<WeeklyPeriodCfgInfo> periodList = new List<WeeklyPeriodCfgInfo>();
        public override string ConfigFileName { get { return "ltGenVictorPeriod"; } }

        protected override void Load(string txt)
        {
            var dict = Json.Deserialize(txt) as Dictionary<string, object>;

            // Cleared first so that a repeated Load does not duplicate periods.
            periodList.Clear();

            MaxStage = DataUtil.TryGetInt(dict, "maxStage");

            var periodDictList = dict["period"] as List<object>;
            foreach (var o in periodDictList)
            {
                var pd = o as Dictionary<string, object>;
                var item = new WeeklyPeriodCfgInfo();
                item.id = DataUtil.TryGetInt(pd, "id");
                var pt = pd["from"] as Dictionary<string, object>;
                item.offset = TimeManager.CalcTotalSeconds(
                    int.Parse(pt["days"].ToString())
                    , int.Parse(pt["hours"].ToString())
                    , int.Parse(pt["minutes"].ToString()));
                // "sustain" is in hours and is rounded up to whole seconds, so 1.5 becomes 5400.
                item.sustain = Mathf.CeilToInt(DataUtil.TryGetFloat(pd, "sustain") * 60 * 60);
                periodList.Add(item);
            }
        }

        /// <summary>
        /// Delegates to CfgDataHelper; GetLatelyDayList treats a positive result as an open period.
        /// </summary>
        public int CalcOpenStatus(DateTime now, out int restTime)
        {
            return CfgDataHelper.CalcOpenStatus(periodList, now, out restTime);
        }

        public WeeklyPeriodCfgInfo GetPeriod(int periodId)
        {
            foreach (var item in periodList)
            {
                if (item.id == periodId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取最近几天的周期列表（结果里会有与指定日期起止时间重叠的周期）
        /// </summary>
        public List<(GameMode, DateTime)> GetLatelyDayList(DateTime startTime, DateTime endTime)
        {
            var result = new List<(GameMode, DateTime)>();
            var t = startTime.AddHours(-startTime.Hour).AddMinutes(-startTime.Minute).AddSeconds(-startTime.Second);
            var ct = t;
            // Probes each midnight; after an open period it resumes at the first midnight at or
            // after that period ends.
            while (ct <= endTime)
            {
                // Example: an open period with 100000 seconds left gives ceil(100000/86400) = 2,
                // so the next probe is 172800 seconds later; with no open period the probe moves
                // one day.
                var gap = 86400;
                var cfgId = CalcOpenStatus(ct, out var restTime);
                if (cfgId > 0)
                {
                    // On the first day t is the midnight before startTime, so the recorded time is
                    // clamped to startTime.
                    result.Add((GameMode.LtGenVictor, ct < startTime ? startTime : ct));
                    gap = Math.Max(1, (int)Math.Ceiling(restTime / 86400.0)) * 86400;
                }
                ct = ct.AddSeconds(gap);
            }
            return result;
        }
    }
}
