/*
 * Represents one in-app purchase offer built from a config row, plus lookups over its reward list.
 * GenerateIAPProduct reads cells by header name, looks up the store product id and parses the
 * reward string, while IsFree and the display Price both pick the CNY or USD price by
 * GameConfig.Region. GetIAPRes falls back to IAPProductHelper's daily rewards when the product's
 * own list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.GameFramework;
using Dravinix.IAP;

namespace Dravinix
{
    public class IAPProduct
    {
        public static readonly int Non_Config = -1;

        private List<RewardContentItem> _res;
        public string ProductId { get; private set; }
        public float Scale { get; private set; }
        public string Price { get; set; }
        public float Price_CNY { get; private set; }
        public float Price_USD { get; private set; }
        public long MicroPrice { get; set; }
        public string Currency { get; set; }
        public bool IsFree => (GameConfig.Region == ServerRegion.China) ? Price_CNY <= 0 : Price_USD <= 0;
        public int Index { get; private set; }
        public int PrimaryKey { get; private set; }
        public int LimitCnt { get; private set; }
        public int CostDiamond { get; private set; }
        public bool IsPayByMoney { get; private set; }
        public int OfferDuringTime{ get; private set; }
        public int TargetLevel{ get; private set; }
        public List<RewardContentItem> Res => _res;
        public IAPType IAPType { get; private set; }

        public static IAPProduct GenerateIAPProduct(string[] arr, Dictionary<string, int> headDic, string primaryKey)
        {
            var iapProduct = new IAPProduct();
            // If the iapType cell is not a valid IAPType name or number, nothing else is read and
            // the product keeps default values, with Res left null.
            if (Enum.TryParse(arr[headDic["iapType"]], out IAPType iapType))
            {
                iapProduct.IAPType = iapType;
                iapProduct.Index = CfgDataUtils.TryGet<int>(arr, headDic["index"]);
                iapProduct.Scale = CfgDataUtils.TryGet<float>(arr, headDic["scale"]);
                iapProduct.Price_CNY = CfgDataUtils.TryGet<float>(arr, headDic["price_CNY"]);
                iapProduct.Price_USD = CfgDataUtils.TryGet<float>(arr, headDic["price_USD"]);
                iapProduct.LimitCnt = CfgDataUtils.TryGet<int>(arr, headDic["limitCnt"]);
                // Example: outside China with Price_USD 4.99 this gives "$4.99"; inside China it
                // uses ￥ and Price_CNY.
                iapProduct.Price = GameConfig.Region == ServerRegion.China ? "￥" + iapProduct.Price_CNY : "$" + iapProduct.Price_USD;
                // int.Parse throws on a non-numeric primaryKey, and each headDic lookup throws
                // KeyNotFoundException when a header is missing.
                iapProduct.PrimaryKey = int.Parse(primaryKey);
                iapProduct.ProductId = CfgDataCollection.GetProductIdCfgData().FindProductID(primaryKey);
                // A product counts as paid with money only when a store product id was found for
                // its key.
                iapProduct.IsPayByMoney = !string.IsNullOrEmpty(iapProduct.ProductId);
                iapProduct.CostDiamond = CfgDataUtils.TryGet<int>(arr, headDic["costDiamond"]);
                iapProduct.OfferDuringTime = CfgDataUtils.TryGet<int>(arr, headDic["offerDuringTime"]);
                iapProduct.TargetLevel = CfgDataUtils.TryGet<int>(arr, headDic["targetLevel"]);
                string resRaw = CfgDataUtils.TryGet<string>(arr, headDic["rwd"]);
                iapProduct._res = CfgDataUtils.ParseRewardList(resRaw);
            }
            return iapProduct;
        }
        
        public bool ContainsResType(string k1)
        {
            return Res.Any(x => x.k1 == k1);
        }

        public RewardContentItem GetIAPRes(string k1, string k2)
        {
            // An empty or null k2 matches on k1 alone; otherwise both keys must match, and the
            // first match or default is returned.
            var list = Res.Count <= 0 ? IAPProductHelper.GetDailyIAPResAsArray(this) : Res ;
            if (string.IsNullOrEmpty(k2))
                return list.FirstOrDefault(iapRes => iapRes.k1 == k1);
            return list.FirstOrDefault(iapRes => iapRes.k1 == k1 && iapRes.k2 == k2);
        }

        public List<RewardContentItem> GetIAPResAsList()
        {
            return Res;
        }
    }
}
