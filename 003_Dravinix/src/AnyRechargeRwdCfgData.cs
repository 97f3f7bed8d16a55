/*
 * Loads a JSON array of timed recharge-reward periods, each with tasks holding a target, CNY and
 * USD prices and reward strings. A period ends at its start plus "h" hours, and GetActivePeriod
 * returns the first period whose half-open window [start, end) contains the given time, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravinix
{
    public class AnyRechargeRwdTask
    {
        public string Target;
        public float CNYPrice;
        public float USDPrice;
        public List<string> RewardList;
    }

    /// <summary>
    /// The id, tag, startTime and endTime set here are members inherited from RewardTaskPeriod.
    /// </summary>
    public class AnyRechargeRwd : RewardTaskPeriod
    {
        public List<AnyRechargeRwdTask> TaskList;

        public AnyRechargeRwd(Dictionary<string, object> dict)
        {
            id = DataUtil.TryGetInt(dict, "id");
            tag = DataUtil.TryGetString(dict, "tag");
            startTime = DateTime.Parse(DataUtil.TryGetString(dict, "s"));
            // "h" is in hours and may be fractional; for example, 1.5 puts the end 5400 seconds
            // after the start.
            endTime = startTime.AddSeconds(DataUtil.TryGetFloat(dict, "h") * 3600);
            var taskList = DataUtil.TryGetList(dict, "task");
            TaskList = new List<AnyRechargeRwdTask>();
            foreach (var task in taskList)
            {
                var taskDict = task as Dictionary<string, object>;
                var anyRechargeRwdTask = new AnyRechargeRwdTask();
                anyRechargeRwdTask.Target = DataUtil.TryGetString(taskDict, "tgt");
                anyRechargeRwdTask.CNYPrice = DataUtil.TryGetFloat(taskDict, "CNY");
                anyRechargeRwdTask.USDPrice = DataUtil.TryGetFloat(taskDict, "USD");
                // Rewards are kept as raw comma-split strings and are not parsed here.
                anyRechargeRwdTask.RewardList = DataUtil.TryGetString(taskDict, "rwd").Split(',').ToList();
                TaskList.Add(anyRechargeRwdTask);
            }
        }
    }

    public class AnyRechargeRwdCfgData: TextCfgData
    {
        private List<AnyRechargeRwd> anyRechargeRwds = new List<AnyRechargeRwd>();

        public override string ConfigFileName
        {
            get
            {
                return "anyRechargeRwd";
            }
        }

        protected override void Load(string text)
        {
            var arr = MiniJSON.Json.Deserialize(text) as List<object>;
            // Clearing first makes a reload replace the periods instead of appending to them.
            anyRechargeRwds.Clear();
            foreach (var item in arr)
            {
                var dic = item as Dictionary<string, object>;
                anyRechargeRwds.Add(new AnyRechargeRwd(dic));
            }
        }

        public AnyRechargeRwd GetActivePeriod(DateTime now)
        {
            // When periods overlap, list order decides which one is returned.
            foreach (var item in anyRechargeRwds)
            {
                if (now >= item.startTime && now < item.endTime)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
