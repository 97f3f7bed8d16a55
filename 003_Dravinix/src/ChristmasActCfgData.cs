/*
 * Parses the christmasAct JSON config into one activity period plus login rewards, contribution
 * tasks, ranks and team rewards, tree rewards grouped by layer, tree tasks grouped by type,
 * exchange entries and weighted loot. Load fills every public field in one pass, and the query
 * methods only read them afterwards, comparing the period against TimeManager's server time.
 * GetLoot picks a loot item deterministically from a seed and a player id, leaving out items whose
 * taken count has reached their limit. The small classes at the end hold the parsed rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ChristmasActCfgData : TextCfgData
    {
        /// <summary>
        /// Built from id, st and et in Load; GetLeftTime returns 0 while it is still null.
        /// </summary>
        private ChristmasActPeriod _period;

        public int LoginTaskId;
        public List<RewardContentItem> LoginRwds;

        public List<ChristmasActContributionTaskItemData> ContributionTasks;
        public List<ChristmasActContributionRankItemData> ContributionRanks;
        public List<ChristmasActContributionTeamRewardItemData> ContributionTeamRewards;

        /// <summary>
        /// Wish thresholds per tree layer in file order, parsed from the tree "score" list;
        /// ReachTreeLayer indexes it directly.
        /// </summary>
        public List<int> TreeRewardScore;
        /// <summary>
        /// Keyed by layer number; each item's Index is its position in the whole tree "rwd" list,
        /// not its position within the layer.
        /// </summary>
        public Dictionary<int, List<ChristmasActTreeRewardItemData>> TreeRewards;
        /// <summary>
        /// Keyed by task Type; Index is the position in the full tree "task" list.
        /// </summary>
        public Dictionary<int, List<ChristmasActTreeTaskItemData>> TreeTasks;
        
        public List<ChristmasActExchangeItemData> Exchanges;
        public List<ChristmasActLootItemData> Loots;
        /// <summary>
        /// Res of each Loots entry in the same order, rebuilt at the end of every Load.
        /// </summary>
        public List<string> LootItemIds;

        public override string ConfigFileName => "christmasAct";

        /// <summary>
        /// An index outside TreeRewardScore throws. Example: thresholds [100, 300], index 1, wish
        /// 300 gives true, wish 299 gives false.
        /// </summary>
        public bool ReachTreeLayer(int index, int wish)
        {
            return wish >= TreeRewardScore[index];
        }

        protected override void Load(string cfgDataContent)
        {
            var dic = cfgDataContent.Deserialize<Dictionary<string, object>>();
            
            // 活动时间
            _period = new ChristmasActPeriod();
            _period.id = dic.TryGetInt("id");
            // DateTime.Parse throws on a missing or unparseable st or et, which stops the rest of
            // Load.
            _period.startTime = DateTime.Parse(dic.TryGetString("st"));
            _period.endTime = DateTime.Parse(dic.TryGetString("et"));
            
            // 登录任务
            var login = dic.TryGetDictionary("login");
            LoginTaskId = login.TryGetInt("taskId");
            // Each element of the "rwd" list becomes its own RewardContentItem through ToString,
            // so numeric and string entries are both accepted.
            LoginRwds = login.TryGetList("rwd").Select((str) => new RewardContentItem(str.ToString())).ToList();
            
            // 累计活力任务
            var contribution = dic.TryGetDictionary("contribution");
            ContributionTasks = contribution.TryGetList("task").Select((d, index) =>
            {
                var map = d as Dictionary<string, object>;
                return new ChristmasActContributionTaskItemData
                {
                    Index = index,
                    Id = map.TryGetInt("id"),
                    Amount = map.TryGetInt("amt"),
                    Type = map.TryGetInt("type"),
                    Limit = map.TryGetInt("limit"),
                    Reward = new RewardContentItem(map.TryGetString("rwd")),
                };
            }).ToList();
            // Start and End come from "st" and "ed"; unlike the task rows, the reward string is
            // parsed as a list of rewards.
            ContributionRanks = contribution.TryGetList("rank").Select((d) =>
            {
                var map = d as Dictionary<string, object>;
                return new ChristmasActContributionRankItemData
                {
                    Start = map.TryGetInt("st"),
                    End = map.TryGetInt("ed"),
                    Rewards = CfgDataUtils.ParseRewardList(map.TryGetString("rwd")),
                };
            }).ToList();
            ContributionTeamRewards = contribution.TryGetList("team").Select((d, index) =>
            {
                var map = d as Dictionary<string, object>;
                return new ChristmasActContributionTeamRewardItemData
                {
                    Index = index,
                    Score = map.TryGetInt("score"),
                    Rewards = CfgDataUtils.ParseRewardList(map.TryGetString("rwd")),
                };
            }).ToList();
          
            // 圣诞树任务奖励
            var tree = dic.TryGetDictionary("tree");
            {
                // This block keeps the tree locals (rwd, score, task) out of the rest of Load.
                var rwd = tree.TryGetList("rwd");
                TreeRewards = new Dictionary<int, List<ChristmasActTreeRewardItemData>>();
                for (var i = 0; i < rwd.Count; i++)
                {
                    var map = rwd[i] as Dictionary<string, object>;
                    var layer = map.TryGetInt("layer");
                    var itemData = new ChristmasActTreeRewardItemData
                    {
                        Index = i,
                        Layer = layer,
                        Reward = new RewardContentItem(map.TryGetString("rwd"))
                    };
                    // The first item of a layer creates its list, and later items append to it, so
                    // order within a layer follows file order.
                    if (!TreeRewards.ContainsKey(layer))
                    {
                        TreeRewards.Add(layer, new List<ChristmasActTreeRewardItemData>());
                    }

                    TreeRewards[layer].Add(itemData);
                }
                var score = tree.TryGetList("score");
                TreeRewardScore = new List<int>();
                foreach (var n in score)
                {
                    // Parses the text form of each entry, so a score that is not an integer
                    // throws.
                    TreeRewardScore.Add(Int32.Parse(n.ToString()));
                }
                var task = tree.TryGetList("task");
                TreeTasks = new Dictionary<int, List<ChristmasActTreeTaskItemData>>();
                for (var i = 0; i < task.Count; i++)
                {
                    var map = task[i] as Dictionary<string, object>;
                    var itemData = new ChristmasActTreeTaskItemData
                    {
                        Index = i,
                        Id = map.TryGetInt("id"),
                        Amount = map.TryGetInt("amt"),
                        Type = map.TryGetInt("type"),
                        Reward = new RewardContentItem(map.TryGetString("rwd")),
                    };

                    if (!TreeTasks.ContainsKey(itemData.Type))
                    {
                        TreeTasks.Add(itemData.Type, new List<ChristmasActTreeTaskItemData>());
                    }
                    TreeTasks[itemData.Type].Add(itemData);
                }
            }
            
            // 积分商城兑换奖励
            var exchange = dic.TryGetDictionary("exchange");
            Exchanges = exchange.TryGetList("rwd").Select((d, index) =>
            {
                var map = d as Dictionary<string, object>;
                return new ChristmasActExchangeItemData
                {
                    Index = index,
                    Reward = new RewardContentItem(map.TryGetString("rwd")),
                    Cost = map.TryGetString("cost").Split(",").Select(s => new RewardContentItem(s)).ToList(),
                    Limit = map.TryGetInt("limit"),
                };
            }).ToList();
            
            Loots = exchange.TryGetList("loot").Select((d) =>
            {
                var map = d as Dictionary<string, object>;
                return new ChristmasActLootItemData
                {
                    Res = map.TryGetString("res"),
                    Weight = map.TryGetInt("weight"),
                    Limit = map.TryGetInt("limit"),
                };
            }).ToList();
            LootItemIds = new List<string>();
            foreach (var loot in Loots)
            {
                LootItemIds.Add(loot.Res);
            }
        }

        public ChristmasActPeriod GetActivePeriod()
        {
            var now = TimeManager.Inst.ServerNowTime;
            // Both bounds are strict, so null is returned at exactly startTime or endTime.
            return _period.startTime < now && _period.endTime > now ? _period : null;
        }

        public ChristmasActPeriod GetNearPeriod()
        {
            // Returns the configured period whatever the current time, unlike GetActivePeriod.
            return _period;
        }

        public bool IsActive() => GetActivePeriod() != null;

        public bool NeedShowOpenPage()
        {
            if (IsActive())
            {
                // TimeSpan.Days counts whole days, so this is true only during the first seven
                // full days of an active period (0 to 6 days elapsed).
                return (TimeManager.Inst.ServerNowTime - _period.startTime).Days < 7;
            }
            return false;
        }

        public double GetLeftTime()
        {
            if (_period == null)
            {
                return 0; 
            }
            // Becomes negative once server time passes endTime; the value is not clamped.
            return (_period.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
        }

        public ChristmasActContributionTaskItemData GetContributionTask(int idx)
        {
            // There is no bounds check, so an idx outside ContributionTasks throws.
            return ContributionTasks[idx];
        }

        public string GetTreeRewardString(int layer)
        {
            var arr = TreeRewards[layer];
            // A layer missing from TreeRewards throws KeyNotFoundException. Reward names are
            // joined with the ideographic comma for Simplified Chinese and with a plain comma
            // otherwise.
            return String.Join(LanguageManager.IsChineseSimplified() ? "、" : ",", arr.Select(r => LocalizeUtils.GetRewardResName(r.Reward.resId)));
        }

        /// <summary>
        /// lootList gives, by Loots index, how many times each entry has been taken, and entries
        /// past its end count as 0. Returns the chosen Res, or null when nothing is left.
        /// </summary>
        public string GetLoot(int seed, int playerId, List<int> lootList)
        {
            // 统计剩余物品权重
            var totalWeight = 0;
            var lootArr = new List<ChristmasActLootItemData>();
            for (var i = 0; i < Loots.Count; i++)
            {
                var item = Loots[i];
                var count = i < lootList.Count ? lootList[i] : 0;
                // A Limit of 0 means no cap; otherwise an item stays eligible only while its count
                // is below Limit.
                if (item.Limit == 0 || item.Limit > count)
                {
                    totalWeight += item.Weight;
                    lootArr.Add(item);
                }
            }
            // Null when every item is exhausted or all remaining weights are zero.
            if (totalWeight <= 0)
                return null;
            
            // 按权重计算概率
            var wlist = new List<float>();
            var currentW = 0f;
            for (var i = 0; i < lootArr.Count; i++)
            {
                // 1000 * weight / totalWeight is integer division, so each share is cut to
                // thousandths before scaling. Weights 3, 3, 4 (total 10) give cumulative bounds
                // 0.3, 0.6, 1.0.
                currentW += 1000 * lootArr[i].Weight / totalWeight * 0.001f;
                wlist.Add(currentW);
            }
            // Setting the last bound to exactly 1 gives any rounding leftover to the final item,
            // so a roll between 0 and 1 always matches an entry.
            wlist[wlist.Count - 1] = 1f;
            
            // 随机roll出物品
            var rd = ((seed + playerId) % 100) * 0.01f;
            for (var i = 0; i < wlist.Count; i++)
            {
                if (rd <= wlist[i])
                    return lootArr[i].Res;
            }
            return null;
        }
    }
    
    public class ChristmasActPeriod : BasicActivityCfgPeriod
    {
        public string GetTimeString()
        {
           // The yyyy-M-d format drops leading zeros on month and day; outside the China region
           // "(UTC+0)" is appended.
           return startTime.ToString("yyyy-M-d") + "~" + endTime.ToString("yyyy-M-d") + (GameConfigExtensions.IsChinaRegion() ? string.Empty : "(UTC+0)");
        }
    }

    /// <summary>
    /// One contribution task row; Index is its position in the contribution "task" list.
    /// </summary>
    public class ChristmasActContributionTaskItemData
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public int Type { get; set; }
        public int Limit { get; set; }
        public RewardContentItem Reward { get; set; }
        public int Index;
    }

    public class ChristmasActContributionRankItemData
    {
        public int Start;
        public int End;
        public List<RewardContentItem> Rewards;
    }
    
    public class ChristmasActContributionTeamRewardItemData
    {
        public int Index;
        public int Score;
        public List<RewardContentItem> Rewards;
    }

    public class ChristmasActTreeRewardItemData
    {
        public int Index;
        public int Layer;
        public RewardContentItem Reward;
    }
    
    public class ChristmasActTreeTaskItemData
    {
        public int Index;
        public int Id;
        public int Amount;
        public int Type;
        public RewardContentItem Reward;
    }
    
    public class ChristmasActExchangeItemData
    {
        public int Index;
        public RewardContentItem Reward;
        public List<RewardContentItem> Cost;
        public int Limit;
    }
    
    public class ChristmasActLootItemData
    {
        public string Res;
        public int Weight;
        public int Limit;
    }
}
