/*
 * Holds part trade prices and parts-repository tables parsed from one JSON config: diamond buy
 * prices and gold sell prices per part type, plus storage volume and upgrade cost per repository
 * level. Lookups return ResHelper.EmptyRes for unpriced parts or levels, and the volume lookup
 * first clamps the level to the configured range.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    public class PartsCfgData : TextCfgData
    {
        private Dictionary<string, ResCost> buyPartsPriceDic = new Dictionary<string, ResCost>();
        private Dictionary<string, ResCost> sellPartsPriceDic = new Dictionary<string, ResCost>();
        private Dictionary<int, int> repositoryVolume = new Dictionary<int, int>();
        private Dictionary<int, ResCost> repositoryPrice = new Dictionary<int, ResCost>();

        private int maxRepositoryLevel = 0;

        public override string ConfigFileName => "partsEtc";
        public int MaxRepositoryLevel => maxRepositoryLevel;

        protected override void Load(string txt)
        {
            buyPartsPriceDic.Clear();
            sellPartsPriceDic.Clear();

            Dictionary<string, object> clientData = Json.Deserialize(txt) as Dictionary<string, object>;
            // Each "buy" entry maps a part type to an amount, always charged in "diamond".
            Dictionary<string, int> buyPriceDic = DictHelper.ReadType(clientData["buy"],
                                                                      typeof(Dictionary<string, int>)) as
                Dictionary<string, int>;
            foreach (var kv in buyPriceDic)
            {
                string part = kv.Key;
                ResCost buyCost = new ResCost("diamond", kv.Value);
                buyPartsPriceDic[part] = buyCost;
            }

            Dictionary<string, int> sellPriceDic = DictHelper.ReadType(clientData["sell"],
                typeof(Dictionary<string, int>)) as Dictionary<string, int>;
            foreach (var kv in sellPriceDic)
            {
                string part = kv.Key;
                // Sell proceeds are always in "gold", whatever the part.
                ResCost sellCost = new ResCost("gold", kv.Value);
                sellPartsPriceDic[part] = sellCost;
            }

            repositoryVolume.Clear();
            repositoryPrice.Clear();
            Dictionary<string, int> repositoryVolumeDic = DictHelper.ReadType(clientData["repVolume"], typeof(Dictionary<string, int>)) as
                Dictionary<string, int>;
            foreach (var kv in repositoryVolumeDic)
            {
                // Keys are level numbers written as strings; maxRepositoryLevel tracks the largest
                // one so GetRepositoryVolume can clamp to it.
                int level = int.Parse(kv.Key);
                int volume = kv.Value;
                repositoryVolume[level] = volume;
                if (level > maxRepositoryLevel)
                {
                    maxRepositoryLevel = level;
                }
            }

            Dictionary<string, string> repositoryResDic = DictHelper.ReadType(clientData["repPrice"], typeof(Dictionary<string, string>)) as
                Dictionary<string, string>;

            foreach (var kv in repositoryResDic)
            {
                int level = int.Parse(kv.Key);
                // Each price is "resourceType:amount", e.g. "gold:500" becomes ResCost("gold",
                // 500); the value must contain a colon for index 1 to exist.
                string[] resArray = kv.Value.Split(':');
                string resType = resArray[0];
                int resValue = int.Parse(resArray[1]);
                ResCost cost = new ResCost(resType, resValue);
                repositoryPrice[level] = cost;
            }
        }


        /// <summary>
        /// 购买零件的费用
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        public ResCost GetBuyPartPrice(string partType)
        {
            ResCost cost = null;
            buyPartsPriceDic.TryGetValue(partType, out cost);

            // A part type with no buy entry costs ResHelper.EmptyRes rather than null.
            if (cost is null)
            {
                cost = ResHelper.EmptyRes;
            }

            return cost;
        }

        /// <summary>
        /// 出售零件获得的收益
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        public ResCost GetSellPartPrice(string partType)
        {
            ResCost cost = null;
            sellPartsPriceDic.TryGetValue(partType, out cost);
            // Same fallback as buying: unknown part types earn ResHelper.EmptyRes.
            if (cost is null)
            {
                cost = ResHelper.EmptyRes;
            }

            return cost;
        }

        /// <summary>
        /// 零件库容量
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public int GetRepositoryVolume(int level)
        {
            // Levels outside 0..max are pinned to the nearest end; e.g. with max 5, level 8 reads
            // level 5 and level -1 reads level 0, and a level absent from the table gives volume
            // 0.
            level = Mathf.Clamp(level, 0, maxRepositoryLevel);
            int volume = 0;
            repositoryVolume.TryGetValue(level, out volume);

            return volume;
        }

        /// <summary>
        /// 升级费用
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public ResCost GetUpgradeRepositoryPrice(int level)
        {
            ResCost cost = null;
            // Unlike volume, the level is not clamped, so any level without a price entry,
            // including one past the max, yields ResHelper.EmptyRes.
            repositoryPrice.TryGetValue(level, out cost);
            if (cost is null)
            {
                cost = ResHelper.EmptyRes;
            }

            return cost;
        }
    }
}
