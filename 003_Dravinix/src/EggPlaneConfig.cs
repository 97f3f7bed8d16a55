using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dravinix
{
    public class EggPlaneTaskConfig : AnniversaryRankTaskConfig
    {
        public EggPlaneTaskConfig(Dictionary<string, object> dataDic)
        {
            Id = DataUtil.TryGetInt(dataDic, "taskId");
            Amount = DataUtil.TryGetInt(dataDic, "amount");
            // Only the first reward in the string is kept.
            RewardItem = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dataDic, "reward"))[0];
            UI = DataUtil.TryGetInt(dataDic, "ui");
        }
    }
    
    public class EggPlaneBattleExchangeConfig : IMarketRecConfig
    {
        public RewardContentItem Reward { get; set; }
        public ResCost Price { get; set; }
        public int Limit { get; set; }

        /// <summary>
        /// The price is an amount of the event coin, whose resource id comes from the event's res
        /// list.
        /// </summary>
        public EggPlaneBattleExchangeConfig(Dictionary<string, object> dataDic, string coinResId)
        {
            Reward = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dataDic, "reward"))[0];
            var amt = DataUtil.TryGetInt(dataDic, "price");
            Price = new ResCost(coinResId, amt);
            Limit = DataUtil.TryGetInt(dataDic, "count");
        }
    }
    
    public class EggPlaneExchangeCfgItem
    {
        public RewardContentItem Reward;
        public List<RewardContentItem> Price;
        public int Count;

        /// <summary>
        /// A non-dictionary entry leaves all fields at their defaults.
        /// </summary>
        public EggPlaneExchangeCfgItem(object obj)
        {
            var dataDic = obj as Dictionary<string, object>;
            if (dataDic == null)
            {
                return;
            }
            var rewardStr = DataUtil.TryGetString(dataDic, "reward");
            Reward = CfgDataUtils.ParseRewardList(rewardStr)[0];
            
            var priceStr = DataUtil.TryGetString(dataDic, "price");
            Price = CfgDataUtils.ParseRewardList(priceStr);

            Count = DataUtil.TryGetInt(dataDic, "count");
        }
    }
    
    public class EggPlaneLootCfgItem
    {
        public string Id;
        public int Weight;
        public int Count;

        public EggPlaneLootCfgItem(object obj)
        {
            var dataDic = obj as Dictionary<string, object>;
            if (dataDic == null)
            {
                return;
            }
            Id = DataUtil.TryGetString(dataDic, "id");
            Weight = DataUtil.TryGetInt(dataDic, "weight");
            Count = DataUtil.TryGetInt(dataDic, "count");
        }
    }
    
    public class EggPlaneConfig
    {
        public int Id { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int OnePrice { get; set; }
        public int TenPrice { get; set; }
        public string ImgPrefix { get; set; }

        /// <summary>
        /// Drops the last two characters of the egg plane code. For example, "AB12" gives "AB".
        /// </summary>
        public string PlaneCode
        {
            get
            {
                var str = EggPlaneCode;
                return str.Substring(0, str.Length - 2);
            }
        }

        public string EggPlaneCode { get; set; }
        public List<RewardContentItem> LoginRewards { get; set; } = new();
        public int LoginTaskId { get; set; }
        public List<int> ResIds { get; set; } = new();
        /// <summary>
        /// "res" must list at least two ids, the blueprint first and then the coin. Missing ids
        /// throw when these properties are read.
        /// </summary>
        public int BlueprintResId => ResIds[0];
        public int CoinId => ResIds[1];
        public string CoinResId => $"_R-{CoinId}";
        public int BoxPrice { get; set; }
        public int BoxScore { get; set; }
        public int BoxLimit { get; set; }
        public int BlueprintExchange { get; set; }
        public List<int> GiftList { get; set; }
        public readonly List<(RewardContentItem, float)> BoxRewards = new();
        public List<RewardContentItem> DrawRewards { get; set; } = new();
        public List<float> DrawProb { get; set; } = new();
        public List<EggPlaneTaskConfig> TaskList { get; set; } = new();
        public List<EggPlaneBattleExchangeConfig> BattleExchangeList { get; set; } = new();
        public List<EggPlaneExchangeCfgItem> ExchangeList { get; set; } = new();
        public readonly List<((int s, int e) range, RewardContentItem reward)> RankRewards = new();
        public List<EggPlaneLootCfgItem> LootList { get; set; } = new();

        public EggPlaneConfig()
        {
        }
        
        public EggPlaneConfig(Dictionary<string, object> dataDic)
        {
            {
                Id = DataUtil.TryGetInt(dataDic, "id");
                StartTime = DateTime.Parse(DataUtil.TryGetString(dataDic, "st"));
                EndTime = DateTime.Parse(DataUtil.TryGetString(dataDic, "et"));
                OnePrice = DataUtil.TryGetInt(dataDic, "onePrice");
                TenPrice = DataUtil.TryGetInt(dataDic, "tenPrice");
                ImgPrefix = DataUtil.TryGetString(dataDic, "imgPrefix");
                EggPlaneCode = DataUtil.TryGetString(dataDic, "eggPlaneCode");
                LoginTaskId = DataUtil.TryGetInt(dataDic, "loginTaskId");

                LoginRewards = (dataDic["login"] as List<object>)
                    .Select(obj => CfgDataUtils.ParseRewardList((string)obj)[0])
                    .ToList();
                ResIds = DataUtil.TryGetString(dataDic, "res").Split(',')
                    .Select(int.Parse)
                    .ToList();
                BoxPrice = DataUtil.TryGetInt(dataDic, "boxPrice");
                BoxScore = DataUtil.TryGetInt(dataDic, "boxScore");
                BoxLimit = DataUtil.TryGetInt(dataDic, "boxLimit");
                BlueprintExchange = DataUtil.TryGetInt(dataDic, "blueprintExchange");
                GiftList = DataUtil.TryGetString(dataDic, "gift").Split(',')
                    .Select(int.Parse)
                    .ToList();
                
                var boxDataDic = DataUtil.TryGetDictionary(dataDic, "box");
                // Rewards and weights are matched by position, so "weights" needs at least as many
                // entries as "rewards". The weights are stored as given, not normalised.
                var rewardStrings = DataUtil.TryGetString(boxDataDic, "rewards").Split(',');
                var probStrings = DataUtil.TryGetString(boxDataDic, "weights").Split(',');
                for (int i = 0; i < rewardStrings.Length; i++)
                {
                    var rewardItem = new RewardContentItem(rewardStrings[i]);
                    var prob = float.Parse(probStrings[i], System.Globalization.CultureInfo.InvariantCulture);
                    BoxRewards.Add((rewardItem, prob));
                }
                
                var drawDataDic = DataUtil.TryGetDictionary(dataDic, "draw");
                var rewardStr = DataUtil.TryGetString(drawDataDic, "rewards");
                var weights = DataUtil.TryGetString(drawDataDic, "weights")
                    .Split(',')
                    .Select(int.Parse)
                    .ToList();
                var totalWeight = weights.Sum();
                DrawRewards = CfgDataUtils.ParseRewardList(rewardStr);
                // Each weight is turned into a share of the total, rounded to 4 places. For
                // example, weights 1 and 2 give 0.3333 and 0.6667, so the shares may not add up to
                // exactly 1.
                DrawProb = weights
                     .Select(weight => (float)Math.Round(weight / (float)totalWeight, 4))
                     .ToList();
                
                TaskList = DataUtil.TryGetList(dataDic, "task")
                    .Select(obj => new EggPlaneTaskConfig(obj as Dictionary<string, object>))
                    .ToList();
                BattleExchangeList = DataUtil.TryGetList(dataDic, "battleExchange")
                    .Select(obj => new EggPlaneBattleExchangeConfig(obj as Dictionary<string, object>, CoinResId))
                    .ToList();
                ExchangeList = DataUtil.TryGetList(dataDic, "exchange")
                    .Select(obj => new EggPlaneExchangeCfgItem(obj))
                    .ToList();
                
                LootList = DataUtil.TryGetList(dataDic, "loot")
                    .Select(obj => new EggPlaneLootCfgItem(obj))
                    .ToList();
            }
            
            var rankDataDic = DataUtil.TryGetDictionary(dataDic, "rank");
            foreach (var pair in rankDataDic)
            {
                // A key is either one rank, such as "3", or a range, such as "4-10". A single rank
                // means min equals max.
                var keys = pair.Key.Split('-');
                var minRank = int.Parse(keys[0]);
                var maxRank = keys.Length > 1 ? int.Parse(keys[1]) : minRank;
                var rewardStr = pair.Value.ToString();
                RankRewards.Add(((minRank, maxRank), CfgDataUtils.ParseRewardList(rewardStr)[0]));
            }
        }

        public bool IsOpen()
        {
            var now = MonoSingleton<TimeManager>.Inst.ServerNowTime;
            // The start is inclusive and the end is exclusive, measured against server time.
            return now >= StartTime && now < EndTime;
        }

        /// <summary>
        /// Gives a repeatable pick: the same seed, player and loot counts always give the same id.
        /// Items that have reached their cap are left out. A count of 0 means no cap. Returns null
        /// when nothing with a positive weight is left.
        /// </summary>
        public string GetLoot(int seed, int playerId, Dictionary<string, object> lootData)
        {
            var totalWeight = 0;
            List<EggPlaneLootCfgItem> items = new();
            for (var index = 0; index < LootList.Count; index++)
            {
                var lootCfgItem = LootList[index];
                
                var lootCount = lootData == null ? 0 : DataUtil.TryGetInt(lootData, lootCfgItem.Id);
                if (lootCfgItem.Count != 0 && lootCfgItem.Count <= lootCount)
                {
                    continue;
                }
                totalWeight += lootCfgItem.Weight;
                items.Add(lootCfgItem);
            }

            if (totalWeight <= 0)
            {
                return null;
            }
            
            var probs = new List<float>();
            float p = 0;
            for (var i = 0; i < items.Count; i++)
            {
                // Integer division truncates each share to whole thousandths. For example, weights
                // 1, 1 and 1 give 0.333 each.
                var realProb = (1000 * items[i].Weight / totalWeight) * 0.001f;
                p += realProb;
                probs.Add(p);
            }
            // The last cumulative value is forced to 1, so truncation never leaves a gap at the
            // top.
            probs[^1] = 1f;
            
            // The roll takes the hundredths from (seed + playerId) % 100. For example, a sum of
            // 1234 gives 0.34. A negative sum gives a negative roll, which picks the first item.
            var random = (seed + playerId) % 100 * 0.01f;
            for (var i = 0; i < probs.Count; i++)
            {
                if (random <= probs[i])
                {
                    return items[i].Id;
                }
            }

            return null;
        }
    }
}
