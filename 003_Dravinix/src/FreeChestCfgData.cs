/*
 * Loads the free chest schedule: a repeat interval, a score, and a set of weekly time windows. It
 * also computes how long remains until the next window opens. Load reads each window's start and
 * duration as day, hour and minute parts, then sorts the windows by start. This lets
 * TimeToNextNearestPeriod take the first window still ahead, or wrap to next week's first window
 * when none is.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FreeChestCfgData : TextCfgData
    {
        private List<TimePeriod> allPeriod = new List<TimePeriod>();
        private int interval;

        public List<TimePeriod> GetAllPeriod()
        {
            return allPeriod;
        }
        public int Interval
        {
            get
            {
                return interval;
            }
        }

        public int Score { get; private set; }

        public override string ConfigFileName
        {
            get { return "freeChestCfgData"; }
        }

        protected override void Load(string txt)
        {
            allPeriod.Clear();

            var dataDic = Json.Deserialize(txt) as Dictionary<string, object>;
            if (dataDic != null)
            {
                // Falls back to 99999 when "interval" is absent.
                interval = DataUtil.TryGetInt(dataDic, "interval", 99999);
                Score = DataUtil.TryGetInt(dataDic, "score");
                // "period" is required whenever the root object exists; its entry keys are ignored
                // and only the values are read.
                Dictionary<string, object> nestedDic = dataDic["period"] as Dictionary<string, object>;
                foreach (var valuePair in nestedDic)
                {
                    Dictionary<string, object> nestedItemDic = valuePair.Value as Dictionary<string, object>;
                    TimePeriod oneItem = new TimePeriod();
                    oneItem.openOffset = ReadTime("from", nestedItemDic);
                    // closeOffset is the start plus the duration, in the same units ReadTime
                    // returns.
                    oneItem.closeOffset = oneItem.openOffset + ReadTime("sustain", nestedItemDic);
                    allPeriod.Add(oneItem);
                }
            }

            // Sorts ascending by openOffset; it also runs when the text was not a JSON object, on
            // an empty list.
            allPeriod.Sort((x,y) => x.openOffset - y.openOffset);
        }

        public double TimeToNextNearestPeriod(double totalSecFromMonday)
        {
            double result = -1;
            for (int i = 0; i < allPeriod.Count; i++)
            {
                var period = allPeriod[i];
                // Strictly after, so a window opening exactly now is not counted and the wait
                // falls to the next one.
                if (period.openOffset > totalSecFromMonday)
                {
                    result = period.openOffset - totalSecFromMonday;
                    break;
                }
            }

            if (result < 0)
            {
                // Wraps to next week. Example: with windows opening at 3600 and 90000 and
                // totalSecFromMonday at 100000, the result is 604800 - 100000 + 3600 = 508400
                // seconds. With no windows it is the time left in the week.
                int secPerWeek = 7*24*60*60;
                totalSecFromMonday = totalSecFromMonday%secPerWeek;
                result = secPerWeek - totalSecFromMonday + (allPeriod.Count > 0 ? allPeriod[0].openOffset : 0);
            }

            return result;
        }


        /// <summary>
        /// A missing key yields 0. Otherwise the "d", "h" and "m" parts must all exist and parse as
        /// integers, and TimeManager.CalcTotalSeconds combines them.
        /// </summary>
        public static int ReadTime(string key, Dictionary<string, object> rootDic)
        {
            int result = 0;
            if (rootDic.ContainsKey(key))
            {
                Dictionary<string, object> fromDic = (Dictionary<string, object>)rootDic[key];
                result = TimeManager.CalcTotalSeconds(
                    int.Parse(fromDic["d"].ToString()),
                    int.Parse(fromDic["h"].ToString()),
                    int.Parse(fromDic["m"].ToString()));
            }

            return result;
        }
    }
}
