/*
 * Parses the "act" array into WeeklyBountyPeriod records and the "task" array into task lists
 * grouped by activity id "aid". Each task gets an Index equal to its position within its group.
 * Whether a period is active is checked against TimeManager's ClientTrustyNowTime with exclusive
 * bounds. GetLeftTime, IsActive and GetTask build on GetActivePeriod and GetTasks.
 */
using System;
using System.Collections.Generic;
using Dravinix;

namespace Dravinix
{
    public class WeeklyBountyPeriod : BasicActivityCfgPeriod
    {
        public int rewardType;

        /// <summary>
        /// Exclusive on both ends: a time exactly at startTime or endTime is not active.
        /// </summary>
        public bool IsActive()
        {
            var now = Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ClientTrustyNowTime;
            if(now > this.startTime && now < this.endTime)
            {
                return true;
            }

            return false;
        }

        public string RewardType
        {
            get
            {
                // Values 1 to 4 map to language keys; any other value looks up the empty key.
                switch (rewardType)
                {
                    case 1:
                        return LanguageManager.GetValue("Gold");
                    case 2:
                        return LanguageManager.GetValue("CostName_XP");
                    case 3:
                        return LanguageManager.GetValue("Blueprint");
                    case 4:
                        return LanguageManager.GetValue("WeaponTitle");
                    default:
                        return LanguageManager.GetValue("");
                }
            }
        }
    }

    public class WeeklyBountyTaskItemData
    {
        /// <summary>
        /// Zero-based position of the task within its activity's list, in the order the tasks
        /// appear in the "task" array.
        /// </summary>
        public int Index;
        public int ActId;
        public int Id;
        public int Amount;
        public List<RewardContentItem> Rewards;
    }

    public class WeeklyBountyCfgData : TextCfgData
    {

        private List<WeeklyBountyPeriod> _actPeriodList;

        private Dictionary<int, List<WeeklyBountyTaskItemData>> _taskDict;

        public override string ConfigFileName
        {
            get
            {
                return "weeklyBounty";
            }
        }

        protected override void Load(string cfgDataContent)
        {
            var dict = MiniJSON.Json.Deserialize<Dictionary<string, object>>(cfgDataContent);
            var actList = DataUtil.TryGetList(dict, "act");
            _actPeriodList = new List<WeeklyBountyPeriod>();
            for (int i = 0; i < actList.Count; ++i)
            {
                var actDict = actList[i] as Dictionary<string, object>;
                var period = new WeeklyBountyPeriod()
                {
                    id = DataUtil.TryGetInt(actDict, "id"),
                    startTime = DateTime.Parse(DataUtil.TryGetString(actDict, "st")),
                    endTime = DateTime.Parse(DataUtil.TryGetString(actDict, "et")),
                    rewardType = DataUtil.TryGetInt(actDict, "rwd"),
                };
                _actPeriodList.Add(period);
            }
            _taskDict = new Dictionary<int, List<WeeklyBountyTaskItemData>>();
            var taskList = DataUtil.TryGetList(dict, "task");
            for (int i = 0; i < taskList.Count; ++i)
            {
                var taskDict = taskList[i] as Dictionary<string, object>;
                var actId = DataUtil.TryGetInt(taskDict, "aid");
                // The first task seen for an activity id creates that id's list.
                if (!_taskDict.ContainsKey(actId))
                {
                    _taskDict.Add(actId, new List<WeeklyBountyTaskItemData>());
                }
                _taskDict[actId].Add(new WeeklyBountyTaskItemData()
                {
                    Index = _taskDict[actId].Count,
                    ActId = actId,
                    Id = DataUtil.TryGetInt(taskDict, "id"),
                    Amount = DataUtil.TryGetInt(taskDict, "amt"),
                    Rewards = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(taskDict, "rwd")),
                });
            }
        }

        /// <summary>
        /// Returns the first active period in list order, or null when none is active.
        /// </summary>
        public WeeklyBountyPeriod GetActivePeriod()
        {
            for (int i = 0; i < _actPeriodList.Count; ++i)
            {
                var period = _actPeriodList[i];
                if (period.IsActive())
                {
                    return period;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the seconds left until the active period ends, e.g. an end of 12:00 at a current
        /// time of 11:30 gives 1800. Returns 0 when no period is active.
        /// </summary>
        public double GetLeftTime()
        {
            var period = this.GetActivePeriod();
            if (period == null) return 0;

            var endTime = period.endTime;
            return (endTime - Dravinix.MonoSingleton<Dravinix.TimeManager>.Inst.ClientTrustyNowTime).TotalSeconds;
        }

        public bool IsActive()
        {
            return this.GetActivePeriod() != null;
        }

        public List<WeeklyBountyTaskItemData> GetTasks(int actId)
        {
            // An unknown actId yields the given default, null.
            return _taskDict.GetValueOrDefault(actId, null);
        }

        public WeeklyBountyTaskItemData GetTask(int actId, int idx)
        {
            var list = this.GetTasks(actId);
            // A null list counts as size 0, so every idx returns null. For a list of 3 tasks, idx
            // 3 or -1 returns null.
            if(idx < 0 || idx >= (list?.Count ?? 0))
            {
                return null;
            }
            return list?[idx];
        }
    }

}
