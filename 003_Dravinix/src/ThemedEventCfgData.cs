/*
 * Parses one themed-event period from the "themedEvent" JSON into a ThemedEventPeriod. The period
 * holds dates, egg price, score and limit, the login task, tasks, rank and egg rewards, gift ids,
 * medal purchases, exchange-shop entries and loot-wheel entries. Comma-separated strings become
 * lists of ints or RewardContentItems, and JSON lists become typed data objects. Only one period
 * is kept. GetActivePeriod returns it only while server time lies strictly inside its dates, and
 * GetNearPeriod returns it regardless. GetLoot picks a wheel entry from a seed and a player id,
 * leaving out entries whose drop count has reached their limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ThemedEventTaskData : AnniversaryRankTaskConfig
    {
    }
    
    public class ThemedEventRankData
    {
        public int L;
        public int R;
        public RewardContentItem Reward;
    }
    
    public class ThemedEventEggData
    {
        public int Weight;
        public RewardContentItem Reward;
    }
    
    /// <summary>
    /// Meets IMarketRecConfig through the Price, Reward and Limit properties; each is filled from
    /// "need", "rwd" and "limit".
    /// </summary>
    public class ThemedEventMedalData : IMarketRecConfig
    {
        public ResCost Price { get; set; }
        public RewardContentItem Reward { get; set; }
        public int Limit { get; set; }
    }

    /// <summary>
    /// 兑换商店
    /// </summary>
    public class ThemedEventExchangeData
    {
        /// <summary>
        /// 兑换的
        /// </summary>
        public RewardContentItem Reward;
        /// <summary>
        /// 消耗的
        /// </summary>
        public List<RewardContentItem> NeedItems;
        /// <summary>
        /// 限购次数 0不限购
        /// </summary>
        public int Limit;
    }
    
    /// <summary>
    /// 主题活动掉落配置
    /// </summary>
    public class ThemedEventLootData
    {
        /// <summary>
        /// 掉落品
        /// </summary>
        public string Res;
        /// <summary>
        /// 权重
        /// </summary>
        public int Weight;
        /// <summary>
        /// 总掉落上限 达到这个数掉落概率就是0
        /// </summary>
        public int Limit;
    }

    public class ThemedEventPeriod : BasicActivityCfgPeriod
    {
        /// <summary>
        /// 购买福按钮价格 但是可使用货币中的任意一个
        /// </summary>
        public int EggPrice;
        /// <summary>
        /// 每次使用福得到的积分
        /// </summary>
        public int EggScore;
        /// <summary>
        /// 使用福上限
        /// </summary>
        public int EggLimit;
        /// <summary>
        /// 登录任务的ID
        /// </summary>
        public int LoginTaskId;
        /// <summary>
        /// 登录任务的奖励
        /// </summary>
        public List<RewardContentItem> LoginRwds;
        public List<ThemedEventTaskData> Tasks;
        public List<ThemedEventRankData> RankRwds;
        /// <summary>
        /// 每次获得福时有数量概率获得的内容
        /// </summary>
        public List<ThemedEventEggData> Eggs;
        /// <summary>
        /// 礼包内容id列表
        /// </summary>
        public List<int> Gifts;
        /// <summary>
        /// 使用什么兑换
        /// </summary>
        public List<ThemedEventMedalData> Medals;
        /// <summary>
        /// 兑换商店
        /// </summary>
        public List<ThemedEventExchangeData> Exchanges;
        /// <summary>
        /// 抽奖轮盘配置
        /// </summary>
        public List<ThemedEventLootData> Loots;
        /// <summary>
        /// 可以显示的道具ID
        /// </summary>
        public List<int> PropList;

        /// <summary>
        /// Uses the cost type of the first medal's price, so at least one medal entry is needed.
        /// </summary>
        public string MedalResId => Medals[0].Price.CostType;

        /// <summary>
        /// 获得轮盘掉落
        /// </summary>
        /// <param name="seed">随机种子通过网络下发 防止客户端修改概率</param>
        /// <param name="lootList">一共掉落了多少次</param>
        public string GetLoot(int seed, int playerId, List<int> lootList)
        {
            // Index i of lootList is the number of times Loots[i] has dropped, and 0 is used when
            // the list is shorter. Entries with a nonzero Limit that has been reached are dropped
            // before the weights are summed.
            int weights = 0;
            List<ThemedEventLootData> weightsList = new List<ThemedEventLootData>();
            for (int i = 0; i < Loots.Count; i++)
            {
                var item = Loots[i];
                int lootCnt = i >= lootList.Count ? 0 : lootList[i];
                if (item.Limit != 0 && item.Limit <= lootCnt) continue;
                weights += item.Weight;
                weightsList.Add(item);
            }

            var rates = new List<float>();
            float rate = 0;
            for (int i = 0; i < weightsList.Count; i++)
            {
                // Integer division truncates each share to per-mille before it is scaled to a
                // fraction, and the shares are summed into cumulative rates. Example: three
                // weights of 1 give 1000/3 = 333, so the rates are 0.333, 0.666 and 0.999.
                rate += 1000 * weightsList[i].Weight / weights * 0.001f;
                rates.Add(rate);
            }

            // Setting the last rate to 1 closes the gap left by truncation, so the final entry
            // catches every roll.
            rates[rates.Count - 1] = 1f;

            // For a non-negative seed + playerId the roll is 0.00 to 0.99 in steps of 0.01, and
            // the first cumulative rate at or above it wins. Example: 250 gives 50, so 0.5 selects
            // the second entry of the three-way split above. A negative sum gives a negative roll,
            // which selects the first entry.
            float lootRate = (((seed + playerId) % 100) *0.01f);
            for (int i = 0; i < rates.Count; i++)
            {
                if (lootRate <= rates[i])
                {
                    return weightsList[i].Res;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取活动时间的展示文本
        /// </summary>
        /// <returns></returns>
        public string GetActiveTimeString()
        {
            // Dates are shown as year-month-day without zero padding, and "(UTC+0)" is added
            // outside the China region.
            return $"{startTime.ToString(@"yyyy-M-d")}~{endTime.ToString(@"yyyy-M-d")}{((GameConfigExtensions.IsChinaRegion() ? string.Empty : "(UTC+0)"))}";
        }
    }
    
    public class ThemedEventCfgData : TextCfgData
    {
        public override string ConfigFileName => "themedEvent";

        private ThemedEventPeriod _period;

        /// <summary>
        /// Returns an empty string while no period has been loaded.
        /// </summary>
        public string MedalResId => _period?.Medals[0].Price.CostType ?? "";

        /// <summary>
        /// Each call replaces _period entirely. Any malformed number or date throws, because
        /// int.Parse and DateTime.Parse are used.
        /// </summary>
        protected override void Load(string cfgDataContent)
        {
            var data = Json.Deserialize<Dictionary<string,object>>(cfgDataContent);
            _period = new ThemedEventPeriod();
            _period.id = DataUtil.TryGetInt(data, "id");
            // DateTime.Parse uses the current culture to read "st" and "et".
            _period.startTime = DateTime.Parse(DataUtil.TryGetString(data, "st"));
            _period.endTime = DateTime.Parse(DataUtil.TryGetString(data, "et"));
            // "prop" must be comma-separated integer ids. An empty piece makes int.Parse throw.
            _period.PropList = DataUtil.TryGetString(data, "prop").Split(",").Select(int.Parse).ToList();
            _period.EggPrice = DataUtil.TryGetInt(data, "eggPrice");
            _period.EggScore = DataUtil.TryGetInt(data, "eggScore");
            _period.EggLimit = DataUtil.TryGetInt(data, "eggLimit");
            var login = DataUtil.TryGetDictionary(data, "login");
            _period.LoginTaskId = DataUtil.TryGetInt(login, "taskId");
            _period.LoginRwds = DataUtil.TryGetList(login, "rwd")
                .Select(str => new RewardContentItem(str.ToString()))
                .ToList();
            // Task JSON keys map onto the inherited task fields: "jump" to UI, "tt" to Id, "amt"
            // to Amount and "rwd" to RewardItem.
            _period.Tasks = DataUtil.TryGetList(data, "task").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventTaskData()
                {
                    UI = DataUtil.TryGetInt(wd, "jump"),
                    Id = DataUtil.TryGetInt(wd, "tt"),
                    Amount = DataUtil.TryGetInt(wd, "amt"),
                    RewardItem = new RewardContentItem(DataUtil.TryGetString(wd, "rwd"))
                };
            }).ToList();
            _period.RankRwds = DataUtil.TryGetList(data, "rank").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventRankData()
                {
                    L = DataUtil.TryGetInt(wd, "l"),
                    R = DataUtil.TryGetInt(wd, "r"),
                    Reward = new RewardContentItem(DataUtil.TryGetString(wd, "rwd")),
                };
            }).ToList();
            _period.Eggs = DataUtil.TryGetList(data, "egg").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventEggData()
                {
                    Weight = DataUtil.TryGetInt(wd, "weight"),
                    Reward = new RewardContentItem(DataUtil.TryGetString(wd, "rwd")),
                };
            }).ToList();
            // "iap" holds gift ids separated by commas, and they are parsed the same way as
            // "prop".
            _period.Gifts = DataUtil.TryGetString(data, "iap").Split(',').Select(int.Parse).ToList();
            _period.Medals = DataUtil.TryGetList(data, "medal").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventMedalData()
                {
                    Reward = new RewardContentItem(DataUtil.TryGetString(wd, "rwd")),
                    Price = new ResCost(DataUtil.TryGetString(wd, "need")),
                    Limit = DataUtil.TryGetInt(wd, "limit")
                };
            }).ToList();
            _period.Exchanges = DataUtil.TryGetList(data, "exchange").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventExchangeData()
                {
                    Reward = new RewardContentItem(DataUtil.TryGetString(wd, "rwd")),
                    NeedItems = DataUtil.TryGetString(wd, "need").Split(",").Select(s =>
                    {
                        return new RewardContentItem(s);
                    }).ToList(),
                    Limit = DataUtil.TryGetInt(wd, "limit")
                };
            }).ToList();
            _period.Loots = DataUtil.TryGetList(data, "loot").Select(d =>
            {
                var wd = (Dictionary<string, object>) d;
                return new ThemedEventLootData()
                {
                    Res = DataUtil.TryGetString(wd, "res"),
                    Weight = DataUtil.TryGetInt(wd, "weight"),
                    Limit = DataUtil.TryGetInt(wd, "limit")
                };
            }).ToList();
        }

        /// <summary>
        /// 获取当前活动期 没有就返回null
        /// </summary>
        /// <returns></returns>
        public ThemedEventPeriod GetActivePeriod()
        {
            // Both comparisons are strict, so the exact start or end instant counts as inactive.
            // _period must have been loaded first.
            DateTime now = TimeManager.Inst.ServerNowTime;
            if (_period.startTime < now && _period.endTime > now)
            {
                return _period;
            }

            return null;
        }

        /// <summary>
        /// Returns the loaded period even outside its dates, or null before any Load.
        /// </summary>
        public ThemedEventPeriod GetNearPeriod()
        {
            return _period;
        }

        public bool IsActive()
        {
            return GetActivePeriod() != null;
        }
    }
}
