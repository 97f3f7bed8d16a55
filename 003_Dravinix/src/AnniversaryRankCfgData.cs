/*
 * Parses the anniversary rank event config: the event and exchange time windows, box price, score
 * and limit, IAP product ids, rank reward tiers, timed acts with their tasks, exchange offers and
 * weighted chest rewards. Load must run before the accessors, and it also looks up the IAP product
 * config to set FreeGift from the first IAP id. GetActiveActIndex finds the act whose window
 * contains server time, and that index feeds GetTaskList and GetTaskConfig.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dravinix
{
    public class AnniversaryRankCfgData : TextCfgData
    {
        public override string ConfigFileName => "anniversaryRank";
        #region 配置项定义
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public int Id { get; private set; }
        public DateTime ExchangeStartTime { get; private set; }
        public DateTime ExchangeEndTime { get; private set; }
        public List<AnniversaryRankActConfig> ActList { get; } = new List<AnniversaryRankActConfig>();
        public readonly List<int> IAP = new List<int>();
        public readonly List<(int rank, List<RewardContentItem> items)> RankRewards = new List<(int, List<RewardContentItem>)>();
        public readonly List<(RewardContentItem item, float p)> BoxRewards = new List<(RewardContentItem, float)>();
        public readonly List<AnniversaryRankExchangeConfig> ExchangeItems = new List<AnniversaryRankExchangeConfig>();

        public int BoxScore { get; private set; }
        public ResCost BoxPrice { get; private set; }
        public int BoxLimit { get; private set; }

        public List<RewardContentItem> FreeGift { get; set; }
        #endregion

        /// <summary>
        /// IAP, RankRewards, ExchangeItems, BoxRewards and ActList are all reset on each Load.
        /// </summary>
        protected override void Load(string data)
        {
            var dict = (Dictionary<string, object>)Dravinix.MiniJSON.Json.Deserialize(data);
            Id = DataUtil.TryGetInt(dict, "id");//资料片ID
            StartTime = DateTime.Parse(DataUtil.TryGetString(dict, "st"));
            EndTime = DateTime.Parse(DataUtil.TryGetString(dict, "et"));
            ExchangeStartTime = DateTime.Parse(DataUtil.TryGetString(dict, "est"));
            ExchangeEndTime = DateTime.Parse(DataUtil.TryGetString(dict, "eet")); 
            var price = DataUtil.TryGetInt(dict, "boxPrice");
            // The box is always priced in "diamond", with the configured amount.
            BoxPrice = new ResCost("diamond", price);
            BoxScore = DataUtil.TryGetInt(dict, "boxScore");
            BoxLimit = DataUtil.TryGetInt(dict, "boxLimit");

            IAP.Clear();
            RankRewards.Clear();
            ExchangeItems.Clear();
            BoxRewards.Clear();
            var iapStr = DataUtil.TryGetString(dict, "iap");
            var iapStrs = iapStr.Split(",");
            foreach (string s in iapStrs) { this.IAP.Add(int.Parse(s)); }
            // FreeGift comes from the first IAP id. An empty "iap" string fails before this line,
            // because splitting it yields one empty string that int.Parse rejects.
            FreeGift = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(this.IAP[0]).Res;

            var rwdRankStr = DataUtil.TryGetString(dict, "rwdRank");
            // "rwdRank" is a comma list of "rank|rewards"; for example "1|R" adds rank 1 with the
            // rewards parsed from "R".
            var rwdRankStrs = rwdRankStr.Split(",");
            foreach (string s in rwdRankStrs)
            {
                var res = s.Split("|");
                RankRewards.Add((int.Parse(res[0]), CfgDataUtils.ParseRewardList(res[1])));
            }
           
            var arr = DataUtil.TryGetList(dict, "act");
            // ActList is cleared here instead of with the other lists, but still before anything
            // is added.
            ActList.Clear();
            for (int i = 0; i < arr.Count; ++i)
            {
                var act = (Dictionary<string, object>)arr[i];
                var taskList = DataUtil.TryGetList(act, "task");
                List<AnniversaryRankTaskConfig> tasksCfg = new List<AnniversaryRankTaskConfig>();
                foreach (Dictionary<string, object> task in taskList)
                {
                    AnniversaryRankTaskConfig taskCfg = new AnniversaryRankTaskConfig()
                    {
                        Id = DataUtil.TryGetInt(task, "id"),
                        Amount = DataUtil.TryGetInt(task, "amount"),
                        RewardItem = new RewardContentItem(DataUtil.TryGetString(task, "rwd")),
                        UI = DataUtil.TryGetInt(task, "ui")
                    };
                    tasksCfg.Add(taskCfg);
                }
                ActList.Add(new AnniversaryRankActConfig()
                {
                    StartTime = DateTime.Parse(DataUtil.TryGetString(act, "st")),
                    EndTime = DateTime.Parse(DataUtil.TryGetString(act, "et")),
                    TaskList = tasksCfg
                });
            }
            // Each comma-separated exchange entry becomes one AnniversaryRankExchangeConfig, and
            // idx records its position in the list.
            var exiphoneData = DataUtil.TryGetString(dict, "exchange").Split(",");
            var idx = 0;
            foreach (var item in exiphoneData)
            {
                var res = new AnniversaryRankExchangeConfig(idx, item);
                ExchangeItems.Add(res);
                idx++;
            }
            var chestRwd = DataUtil.TryGetString(dict, "chest").Split(",");
            foreach (var item in chestRwd)
            {
                var rwds = item.Split("|");
                // Chest entries are "reward|p"; p is parsed with the invariant culture.
                var reward = (new RewardContentItem(rwds[0]), float.Parse(rwds[1], CultureInfo.InvariantCulture));
                BoxRewards.Add(reward);
            }
        }
        public bool IsActive()
        {
            // Both ends are inclusive, unlike the strict IsOpen checks in the other anniversary
            // configs.
            return StartTime <= TimeManager.Inst.ServerNowTime && TimeManager.Inst.ServerNowTime <= EndTime;
        }
        public int GetActiveActIndex()
        {
            var now = TimeManager.Inst.ServerNowTime;
            // Returns -1 when no act covers now, and the first match when windows overlap. Passing
            // -1 on to GetTaskList throws ArgumentOutOfRangeException.
            return ActList.FindIndex(data => data.StartTime <= now && data.EndTime >= now);
        }
        public List<AnniversaryRankTaskConfig> GetTaskList(int actIndex)
        {
            return ActList[actIndex].TaskList;
        }
        public AnniversaryRankTaskConfig GetTaskConfig(int tabIndex, int taskIndex)
        {
            // tabIndex is an act index into ActList, and taskIndex is a position in that act's
            // task list.
            return GetTaskList(tabIndex)[taskIndex];
        }
    }
}
