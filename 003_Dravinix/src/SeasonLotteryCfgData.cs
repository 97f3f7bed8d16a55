/*
 * Loads the season lottery config from one JSON object into season windows, a transform table,
 * weighted lottery goods and exchange entries, then answers lookups against them. Load fills each
 * section on its own, and each loader returns before clearing when its section is missing, so that
 * collection keeps its previous contents. Season lookups compare TimeManager's server time with
 * the parsed windows. Goods probabilities depend on TotalWeight, which only LoadLotteryReward
 * sets, so they have values only after a goods section has been loaded.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SeasonLotteryCfgData : TextCfgData
    {
        /// <summary>
        /// Maps a resource id to a transform amount; read through GetTransformAmount, which yields
        /// 0 for ids not listed.
        /// </summary>
        private readonly Dictionary<string, int> _transformDict = new Dictionary<string, int>(3);
        private readonly List<SeasonLotteryGoodsCfgItem> _lotteryRewardList = new List<SeasonLotteryGoodsCfgItem>();

        private readonly List<SeasonLotteryExchangeCfgItem> _lotteryExchangeList =
            new List<SeasonLotteryExchangeCfgItem>();

        private readonly List<SeasonLotterySeasonCfgItem> _seasonList = new List<SeasonLotterySeasonCfgItem>();

        public override string ConfigFileName => "seasonLottery";

        public Dictionary<string, int> TransformDict => _transformDict;

        public List<SeasonLotteryGoodsCfgItem> LotteryRewardList => _lotteryRewardList;

        public List<SeasonLotteryExchangeCfgItem> LotteryExchangeList => _lotteryExchangeList;

        protected override  void Load(string txt)
        {
            // Anything other than a JSON object at the top level leaves every collection
            // unchanged.
            var dict = Json.Deserialize(txt) as Dictionary<string, object>;
            if (dict == null) return;

            LoadLotterySeasonList(DataUtil.TryGetList(dict, "seasons"));
            LoadTransform(DataUtil.TryGetDictionary(dict, "transform"));
            LoadLotteryReward(DataUtil.TryGetList(dict, "goods"));
            LoadLotteryExchange(DataUtil.TryGetList(dict, "exchange"));
        }

        private void LoadLotterySeasonList(List<object> tmpList)
        {
            if (tmpList == null) return;

            _seasonList.Clear();
            foreach (var obj in tmpList)
            {
                var data = obj as Dictionary<string, object>;

                var item = new SeasonLotterySeasonCfgItem
                {
                    Id = DataUtil.TryGetInt(data, "id"),
                    StartTime = DateTime.Parse(DataUtil.TryGetString(data, "st")),
                    EndTime = DateTime.Parse(DataUtil.TryGetString(data, "et")),
                    CloseTime = DateTime.Parse(DataUtil.TryGetString(data, "let")),
                };
                _seasonList.Add(item);
            }
        }

        private void LoadTransform(Dictionary<string, object> tmpDic)
        {
            if (tmpDic == null) return;

            _transformDict.Clear();
            foreach (var kvp in tmpDic)
            {
                // Each value goes through Convert.ToInt32, so a value that cannot be converted
                // throws during load.
                _transformDict[kvp.Key] = Convert.ToInt32(kvp.Value);
            }
        }

        /// <summary>
        /// Sum of all goods weights, kept so GetGoodsProbList can normalise against it.
        /// </summary>
        private int TotalWeight { get; set; }

        private void LoadLotteryReward(List<object> tmpList)
        {
            if (tmpList == null) return;

            _lotteryRewardList.Clear();
            var totalWeight = 0;
            foreach (var obj in tmpList)
            {
                var data = obj as Dictionary<string, object>;

                var resId = DataUtil.TryGetString(data, "rwd");
                var item = new SeasonLotteryGoodsCfgItem
                {
                    identifier = resId,
                    rewardItem = new RewardContentItem(resId),
                    weight = DataUtil.TryGetInt(data, "weight"),
                };

                totalWeight += item.weight;
                _lotteryRewardList.Add(item);
            }

            // Assigned only after the loop, so each goods load replaces the old total; e.g.
            // weights 2, 3 and 5 give 10.
            TotalWeight = totalWeight;
        }

        private void LoadLotteryExchange(List<object> tmpList)
        {
            if (tmpList == null) return;

            _lotteryExchangeList.Clear();
            foreach (var obj in tmpList)
            {
                var data = obj as Dictionary<string, object>;

                var resId = DataUtil.TryGetString(data, "rwd");
                var exchangeItem = new SeasonLotteryExchangeCfgItem
                {
                    identifier = resId,
                    rewardItem = new RewardContentItem(resId),
                    costFragment = DataUtil.TryGetInt(data, "cost"),
                    limit = DataUtil.TryGetInt(data, "limit"),
                };
                _lotteryExchangeList.Add(exchangeItem);
            }
        }

        public SeasonLotterySeasonCfgItem GetActiveSeason()
        {
            var now = TimeManager.Inst.ServerNowTime;
            foreach (var seasonItem in _seasonList)
            {
                // Half-open window: a season is active from StartTime up to but not including
                // CloseTime, and EndTime plays no part here. The first matching season in config
                // order wins.
                if (now >= seasonItem.StartTime && now < seasonItem.CloseTime)
                    return seasonItem;
            }
            // Returns an empty item rather than null, so callers can call IsOpen on the result
            // without a null check.
            return new SeasonLotterySeasonCfgItem();
        }

        public bool IsOpen(bool forLottery,out SeasonLotterySeasonCfgItem activeSeason)
        {
            activeSeason = GetActiveSeason();
            return activeSeason.IsOpen(forLottery);
        }

        /// <summary>
        /// Shorthand that checks with forLottery false and discards the season.
        /// </summary>
        public bool IsOpen() => IsOpen(false, out _);

        public int GetTransformAmount(string resId)
        {
            return _transformDict.GetValueOrDefault(resId, 0);
        }

        public SeasonLotteryExchangeCfgItem GetExchangeItem(string resId)
        {
            foreach (var exchangeItem in _lotteryExchangeList)
            {
                // Linear search by identifier; the first match wins, and a miss yields a fresh
                // empty item, never null.
                if (exchangeItem.identifier == resId)
                    return exchangeItem;
            }
            return new SeasonLotteryExchangeCfgItem();
        }

        public List<(RewardContentItem, float prob)> GetGoodsProbList()
        {
            var list = new List<(RewardContentItem, float prob)>();
            // Avoids dividing by zero when there are no goods or all weights are zero; the list is
            // then empty.
            if (TotalWeight > 0)
            {
                foreach (var item in _lotteryRewardList)
                {
                    // Multiplying by 1f forces float division: weights 1 and 3 give probabilities
                    // 0.25 and 0.75.
                    list.Add((item.rewardItem, item.weight * 1f / TotalWeight));
                }
            }
            return list;
        }
    }
}
