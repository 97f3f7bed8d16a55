/*
 * Parses a JSON config for an anniversary manual event into its time window, per-level experience
 * and cost, a level-to-reward map, summed reward totals, a list of special rewards and a task map.
 * Load clears the collections before refilling them, and the query methods then read those
 * collections and compare server time against StartTime and EndTime. A reward whose string starts
 * with "FJ" or "BQ" goes to SpecielRewardList instead of the totals, and an "FJ" reward also sets
 * PlaneId, which the purchase tip and CheckPushPlane use.
 */
using System;
using System.Collections.Generic;
namespace Dravinix
{
    public class AnniversaryManualCfgData : TextCfgData
    {
        public System.DateTime StartTime;
        public System.DateTime EndTime;
        public int ExpPerLv;
        public int CostPerLv;
        public int ActId;
        public string PlaneId;
        protected override void Load(string cfgDataContent)
        {
            // The root must be a JSON object with "st", "et", "rwd" and "tsk" keys; "exp", "cost"
            // and "index" are read with 0 passed as the fallback.
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            StartTime = DateTime.Parse(data["st"].ToString());
            EndTime = DateTime.Parse(data["et"].ToString());
            ExpPerLv = DataUtil.TryGetInt(data, "exp", 0);
            CostPerLv = DataUtil.TryGetInt(data, "cost", 0);
            ActId = DataUtil.TryGetInt(data, "index", 0);
            
            // The private dictionaries, RewardSumDict and SpecielRewardList are cleared so a
            // second load starts from empty collections.
            _rewardDict.Clear();
            RewardSumDict.Clear();
            SpecielRewardList.Clear();
            var rewardList = data["rwd"] as List<object>;
            foreach (var item in rewardList)
            {
                var itemDic = item as Dictionary<string, object>;
                int level = int.Parse(itemDic["lv"].ToString());
                var rwd = itemDic["r"].ToString();
                int type = int.Parse(itemDic["t"].ToString());

                AnniversaryManualRewardItemData i = new AnniversaryManualRewardItemData();
                // Only the first reward parsed from the string is kept for the level.
                i.Res = CfgDataUtils.ParseRewardList(rwd)[0];
                i.ResType = type;
                // Dictionary.Add throws on a repeated level, so each "lv" must be unique.
                _rewardDict.Add(level, i);

                // Ordinary rewards are totalled by the segment before the first ':'. When two
                // entries share that segment, the second entry's amount is added onto the item
                // stored for the first.
                if (!rwd.StartsWith("FJ") && !rwd.StartsWith("BQ"))
                {
                    string k1 = rwd.Split(":")[0];
                    if (!RewardSumDict.ContainsKey(k1))
                    {
                        RewardSumDict.Add(k1, CfgDataUtils.ParseRewardList(rwd)[0]);
                    }
                    else
                    {
                        int amount = i.Res.amount;
                        RewardSumDict[k1].amount += amount;
                    }
                }
                else
                {
                    SpecielRewardList.Add(i.Res);
                    // If several "FJ" rewards appear, the last one read decides PlaneId.
                    if (i.Res.k1.Equals("FJ"))
                    {
                        PlaneId = i.Res.k2;
                    }
                }
            }

            _taskDict.Clear();
            // "tsk" is an object whose keys are task ids as strings; they are parsed to int for
            // the map key.
            var taskList = data["tsk"] as Dictionary<string, object>;
            foreach (var item in taskList)
            {
                var itemDic =  item.Value as Dictionary<string, object>;
                AnniversaryManualTaskItemData task = new AnniversaryManualTaskItemData();
                task.TaskId = int.Parse(itemDic["tt"].ToString());
                task.Condition = int.Parse(itemDic["ta"].ToString());
                task.Exp = int.Parse(itemDic["e"].ToString());
                task.Res = CfgDataUtils.ParseRewardList(itemDic["r"].ToString())[0];
                task.Group = int.Parse(itemDic["g"].ToString());
                _taskDict.Add(int.Parse(item.Key), task);
            }
        }
        
        private Dictionary<int, AnniversaryManualRewardItemData> _rewardDict = new Dictionary<int, AnniversaryManualRewardItemData>();
        private Dictionary<int, AnniversaryManualTaskItemData> _taskDict = new Dictionary<int, AnniversaryManualTaskItemData>();
        public List<RewardContentItem> SpecielRewardList = new List<RewardContentItem>();
        public Dictionary<string, RewardContentItem> RewardSumDict = new Dictionary<string, RewardContentItem>();

        public override string ConfigFileName => "anniversarymanual";
        /// <summary>
        /// Both bounds are strict, so the event counts as closed at exactly StartTime and at
        /// exactly EndTime.
        /// </summary>
        public bool IsOpen()
        {
            DateTime now = TimeManager.Inst.ServerNowTime;
            return now < EndTime && now > StartTime; //活动进行中
        }

        public bool IsShowPopPage()
        {
            DateTime now = TimeManager.Inst.ServerNowTime;
            // 604800 seconds is 7 days, so the pop page shows only during the first week after the
            // start.
            return now > StartTime && now < StartTime.AddSeconds(604800d);
        }

        public double GetLeftTime()
        {
            DateTime now = TimeManager.Inst.ServerNowTime;
            // Becomes negative once EndTime has passed.
            return (EndTime - now).TotalSeconds;
        }

        public string GetActiveTimeString()
        {
            // Dates have no zero padding on month or day; outside the China region "(UTC+0)" is
            // appended.
            return $"{StartTime:yyyy-M-d}~{EndTime:yyyy-M-d}{(GameConfigExtensions.IsChinaRegion() ? string.Empty : "(UTC+0)")}";
        }

        public AnniversaryManualRewardItemData GetRewardData(int level)
        {
            // Only levels 1 to 50 are accepted and anything else returns null; a level in range
            // with no entry makes the indexer throw KeyNotFoundException.
            if(level <= 0 || level > 50)
            {
                return null;
            }
            return _rewardDict[level];
        }

        public AnniversaryManualTaskItemData GetTaskData(int id)
        {
            // Throws KeyNotFoundException for an id that was not in "tsk".
            return _taskDict[id];
        }

        public string GetBuyManualTip()
        {
            return global::LanguageManager.GetValue("PurchaseAnniversaryManualConfirmMsg", LocalizeUtils.GetPlaneName(PlaneId, ""));
        }

        public bool CheckPushPlane(string planeCode)
        {
            // Any other plane always passes; the manual's own plane passes only once server time
            // reaches StartTime.
            return planeCode != PlaneId || TimeManager.Inst.ServerNowTime >= StartTime;
        }
    }

    /// <summary>
    /// One level's reward, with ResType taken from the entry's "t" value.
    /// </summary>
    public class AnniversaryManualRewardItemData
    {
        public int ResType;
        public RewardContentItem Res;
    }

    public class AnniversaryManualTaskItemData
    {
        public int TaskId; //任务id
        public int Condition;//任务参数
        public int Exp;
        public int Group;
        public RewardContentItem Res;
    }

}
