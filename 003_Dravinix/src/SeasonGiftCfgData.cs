/*
 * Parses the season gift config into dated activity periods, medal tasks grouped by activity id,
 * and two exchange lists sorted by order, then answers queries against server time. Each Load
 * builds new collections. Task lookups fall back to the activity 0 list. The exchange list is
 * chosen by comparing an activity id with oldActId. SeasonGiftPeriod checks whether it is active
 * using the server date time in the server time zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.Common;
using Dravinix.MiniJSON;
using Dravinix;

namespace Dravinix{
    public class SeasonGiftCfgData : TextCfgData
    {
        private List<SeasonGiftPeriod> _actPeriodList;
        private Dictionary<int, List<SeasonGiftTaskItemData>> _taskDict;
        private List<SeasonGiftExchangeItemData> _exchangeList;
        private List<SeasonGiftExchangeItemData> _newExchangeList;
        public RewardContentItem MedalRes;
        private int _oldActId;

        public override string ConfigFileName => "seasonGift";
        public string MedalResId { get; private set; }
        protected override void Load(string cfgDataContent)
        {
            var dict = Json.Deserialize<Dictionary<string, object>>(cfgDataContent);
            var periodList = DataUtil.TryGetList(dict,"act");
            _actPeriodList = new List<SeasonGiftPeriod>();
            for (int i = 0; i < periodList.Count; i++)
            {
                var periodDict = (Dictionary<string, object>)periodList[i];
                _actPeriodList.Add(new SeasonGiftPeriod
                {
                    id = DataUtil.TryGetInt(periodDict,"id"),
                    startTime = DateTime.Parse(DataUtil.TryGetString(periodDict,"st")),
                    endTime = DateTime.Parse(DataUtil.TryGetString(periodDict,"et")),
                });
            }

            MedalResId = DataUtil.TryGetString(dict, "medal");
            // One unit of the medal resource, formatted as "medalId:1".
            MedalRes = new RewardContentItem($"{MedalResId}:1");

            _taskDict = new Dictionary<int, List<SeasonGiftTaskItemData>>();
            var taskList = DataUtil.TryGetList(dict,"task");
            for (int i = 0; i < taskList.Count; i++)
            {
                var taskDict = (Dictionary<string, object>)taskList[i];
                int actId = DataUtil.TryGetInt(taskDict,"aid");
                if (!_taskDict.ContainsKey(actId))
                {
                    _taskDict.Add(actId,new List<SeasonGiftTaskItemData>());
                }

                SeasonGiftTaskItemData item = new SeasonGiftTaskItemData();
                // Index is the position within this activity's list, so the first task of each
                // activity gets 0.
                item.Index = _taskDict[actId].Count;
                item.ActId = actId;
                item.Id = DataUtil.TryGetInt(taskDict,"id");
                item.Amount = DataUtil.TryGetInt(taskDict,"amt");
                item.Medal = DataUtil.TryGetInt(taskDict,"medal");
                // A task with medal 5 rewards "{MedalResId}:5".
                item.Reward = new RewardContentItem($"{MedalResId}:{item.Medal}");
                _taskDict[actId].Add(item);
            }

            // Index records the position in the config array before sorting, so after the sort
            // Index can differ from list position.
            _exchangeList = DataUtil.TryGetList(dict, "exchange").Select((d,index)=>{
                var dictItem = (Dictionary<string, object>) d;
                return new SeasonGiftExchangeItemData{
                    Index = index,
                    Order = DataUtil.TryGetInt(dictItem, "ord"),
                    Medal = DataUtil.TryGetInt(dictItem, "medal"),
                    Limit = DataUtil.TryGetInt(dictItem, "limit"),
                    Reward = new RewardContentItem(DataUtil.TryGetString(dictItem, "rwd")),
                };
            }).ToList();
            // Sorts ascending by Order. List.Sort is not stable, so entries with equal Order may
            // come out in any order.
            _exchangeList.Sort((a, b) => a.Order - b.Order);

            _newExchangeList = DataUtil.TryGetList(dict, "newExchange").Select((d,index)=>{
                var dictItem = (Dictionary<string, object>) d;
                return new SeasonGiftExchangeItemData{
                    Index = index,
                    Order = DataUtil.TryGetInt(dictItem, "ord"),
                    Medal = DataUtil.TryGetInt(dictItem, "medal"),
                    Limit = DataUtil.TryGetInt(dictItem, "limit"),
                    Reward = new RewardContentItem(DataUtil.TryGetString(dictItem, "rwd")),
                };
            }).ToList();
            _newExchangeList.Sort((a, b) => a.Order - b.Order);

            _oldActId = DataUtil.TryGetInt(dict,"oldActId");
        }

        public SeasonGiftPeriod GetActivePeriod()
        {
            // Returns the first active period in config order, or null if none is active.
            foreach (var period in _actPeriodList)
            {
                if (period.IsActive())
                {
                    return period;
                }
            }

            return null;
        }

        public bool IsActive()
        {
            return GetActivePeriod() != null;
        }

        public double GetLeftTime()
        {
            var period = GetActivePeriod();
            if (period == null)
            {
                return 0;
            }

            // Returns 0 when no period is active.
            return period.GetLeftTime();
        }

        public List<SeasonGiftTaskItemData> GetTasks(int actId)
        {
            var tasks = _taskDict.GetValueOrDefault(actId);
            if (tasks == null)
            {
                // Falls back to activity 0's tasks, and returns null if neither list exists.
                tasks = _taskDict.GetValueOrDefault(0);
            }

            return tasks;
        }

        public SeasonGiftTaskItemData GetTask(int actId, int idx)
        {
            var tasks = GetTasks(actId);
            // Returns null for a missing list as well as for an index out of range.
            if (idx < 0 || idx >= (tasks?.Count ?? 0))
            {
                return null;
            }

            return tasks?[idx];
        }

        public List<SeasonGiftExchangeItemData> GetExchangeItems(int actId)
        {
            // Only ids strictly greater than oldActId use the new list; an id equal to oldActId
            // gets the old one.
            if (actId > _oldActId)
            {
                return _newExchangeList;
            }
            return _exchangeList;
        }

        public SeasonGiftExchangeItemData GetShowRewardData(int actId, int idx)
        {
            // No range check, so an idx outside the chosen list throws.
            return GetExchangeItems(actId)[idx];
        }
    }

    public class SeasonGiftPeriod : BasicActivityCfgPeriod
    {
        public bool IsActive()
        {
            DateTime nowTime = MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;
            // Both comparisons are strict, so the exact start or end instant counts as inactive.
            if(this.startTime < nowTime && this.endTime > nowTime)
            {
                return true;
            }
            return false;
        }

        public double GetLeftTime()
        {
            var time = endTime - MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;
            // Becomes negative after endTime.
            return time.TotalSeconds;
        }
    }
    public class SeasonGiftTaskItemData
    {
        public int Index;
        public int ActId;
        public int Id;
        public int Amount;
        public int Medal;
        public RewardContentItem Reward;
    }    
    public class SeasonGiftExchangeItemData
    {
        public int Index;
        public int Order;
        public int Limit;
        public int Medal;
        public RewardContentItem Reward;
    }
}
