/*
 * Works out whether weekly time windows are open and how long until they open or close, and builds
 * a date range for map logs. CalcOpenStatus walks a set of periods and asks CalcWeeklyPeriodStatus
 * about each one. That method measures every window in seconds from the week's first day, as given
 * by TimeManager.GetWeekFirstDay. GetMapLogTime stands apart and reads the trusted client clock
 * from the TimeManager singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 配置数据辅助类
    /// </summary>
    public static class CfgDataHelper
    {
        /// <summary>
        /// 计算开启状态和下次开启的剩余时间
        /// </summary>
        /// <param name="periodList">时间段结合</param>
        /// <param name="now">当前时间</param>
        /// <param name="restTime">返回下次开启时间，如果都关闭了，则意味着本周不开启了</param>
        public static int CalcOpenStatus(IEnumerable<WeeklyPeriodCfgInfo> periodList, DateTime now,out int restTime)
        {
            // -1 means no period is open. It is returned unchanged when no period matches or the
            // list is empty.
            int opendPeriod = -1;
            // Starting at int.MaxValue lets the first closed period's wait always replace it. An
            // empty list therefore reports restTime as int.MaxValue.
            int nextOpenTime = int.MaxValue;
            var iterator = periodList.GetEnumerator();
            while (iterator.MoveNext())
            {
                var periodInfo = iterator.Current;
                //判断时间段是否是开启状态,如果返回开启，则不再判断，直接返回就可以了。
                int opentime = 0;
                // For an open period opentime is the seconds until it closes; for a closed one it
                // is the seconds until it next opens. The first open period in enumeration order
                // wins, and its closing wait is what restTime reports.
                if (CalcWeeklyPeriodStatus(now, periodInfo.offset, periodInfo.sustain, out opentime))
                {
                    opendPeriod = periodInfo.id;
                    nextOpenTime = opentime;
                    break;
                }
                else
                {
                    //未开启状态.已开启的话，已经跳出循环了
                    if (opentime < nextOpenTime)
                    {
                        // Keeps the shortest wait among closed periods, so waits of 3600 and 600
                        // leave 600.
                        nextOpenTime = opentime;
                    }
                }

            }
            restTime = nextOpenTime;
            return opendPeriod;
        }

        /// <summary>
        /// 计算星期相关的时间段
        /// </summary>
        /// <param name="now">当前时间</param>
        /// <param name="openOffsetSeconds">开启的时间段偏移,从本周第1天，00点开始计件</param>
        /// <param name="sustainSeconds">开启持续时长</param>
        /// <param name="restTime">距离开启或结束时间</param>
        /// <returns>当前时间是否在区间范围</returns>
        public static bool CalcWeeklyPeriodStatus(DateTime now, int openOffsetSeconds, int sustainSeconds, out int restTime)
        {
            var open = false;
            var weekFirstDay = TimeManager.GetWeekFirstDay(now);
            var begin = weekFirstDay.AddSeconds(openOffsetSeconds);
            var end = weekFirstDay.AddSeconds(openOffsetSeconds + sustainSeconds);
            // Both ends are inclusive, so at exactly end the period still counts as open with
            // restTime 0.
            if (now >= begin && now <= end)
            {
                restTime = (int)(end - now).TotalSeconds;//当前时间到关闭时间的间隔
               open = true;
            }
            else
            {
                open = false;
                if (now < begin)
                {
                    restTime = (int)(begin - now).TotalSeconds; //当前时间到开启时间的间隔，目标当前同一天。
                }
                else
                {
                    // The window already passed this week, so the wait runs to the same begin next
                    // week. A begin 2 hours ago gives 604800 - 7200 = 597600 seconds.
                    restTime = (int)(7 * 24 * 3600 - (now - begin).TotalSeconds);//超过了本周开启时间，所以是到下周了
                }
            }
            return open;
        }
        /// <summary>
        /// The range ends at midnight of the trusted client day and starts 14 days earlier. The
        /// start moves later to createAt when createAt parses and falls after that point;
        /// unparsable text keeps the 14-day start.
        /// </summary>
        public static void GetMapLogTime(string createAt,out DateTime startTime, out DateTime endTime)
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime.Date;
            now = now.AddHours(-now.Hour);
            now = now.AddMinutes(-now.Minute);
            now = now.AddSeconds(-now.Second);
            // For a day that is the 20th, this gives a start on the 6th and an end on the 20th,
            // both at 00:00.
            startTime = now.AddDays(-14);
            DateTime createAtTime;
            if(DateTime.TryParse(createAt, out createAtTime) && startTime < createAtTime)
            {
                startTime = createAtTime;
            }
            endTime = now;
        }
    }
}
