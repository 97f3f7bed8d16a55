/*
 * Loads the airbase exchange list from a JSON array. Each entry becomes an AirbaseExchangeItemData
 * with its reward, cost, limit and quality. Each load replaces ExchangeList.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AirbaseExchangeCfgData : TextCfgData
    {
        #region Override Properties

        public override string ConfigFileName
            => "airbaseExchange";

        #endregion


        protected override void Load(string cfgDataContent)
        {
            var json = Json.Deserialize<List<object>>(cfgDataContent);
            // The Select overload supplies each entry's position in the array, which becomes its
            // Index.
            ExchangeList = json
                .Select((data, index) =>
                {
                    var dict = (Dictionary<string, object>)data;
                    var item = new AirbaseExchangeItemData
                    {
                        Index = index,
                        Reward = new RewardContentItem(dict.TryGetString("rwd")),
                        Cost = dict.TryGetInt("cost"),
                        Limit = dict.TryGetInt("limit"),
                        Quality = dict.TryGetInt("qa"),
                    };

                    return item;
                })
                .ToList();
        }

        public List<AirbaseExchangeItemData> ExchangeList;
    }

    /// <summary>
    /// One exchange entry, with Index equal to its position in the source array.
    /// </summary>
    public class AirbaseExchangeItemData
    {
        public int Index;
        public RewardContentItem Reward;
        public int Cost;
        public int Limit;
        public int Quality;
    }
}
