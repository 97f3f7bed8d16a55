/*
 * Attaches extra per-product settings to IAPProduct through extension methods and keeps them in
 * private static dictionaries. Each feature has a setter and one or more getters. Both first check
 * the product's IAPType through TypeValidate, and do nothing or return a default for any other
 * type. Setters keep the first value stored under a key and ignore later ones. Getters fall back
 * to IAPProduct.Non_Config, DateTime.MinValue or an empty list when the type is wrong or nothing
 * was set, so callers must compare results against these defaults.
 */
using System;
using System.Collections.Generic;
using Dravinix;

namespace Dravinix.IAP
{
    public static class IAPProductHelper
    {
        #region Weekly Gift Efffect

        /// <summary>
        /// Keyed by product.Index, so products sharing an Index share one effect. Calling with "a"
        /// and then "b" for the same WeeklyGift product leaves "a" stored.
        /// </summary>
        public static void SetWeeklyGiftEffect(this IAPProduct product, string effect)
        {
            if (!TypeValidate(product, IAPType.WeeklyGift))
            {
                return;
            }
            if (!_weeklyEffect.ContainsKey(product.Index))
            {
                _weeklyEffect.Add(product.Index, effect);
            }
        }

        /// <summary>
        /// The fallback is the string form of the integer Non_Config, so it cannot be told apart
        /// from a stored effect that holds the same text.
        /// </summary>
        public static string GetWeeklyGiftEffect(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.WeeklyGift))
            {
                return IAPProduct.Non_Config.ToString();
            }
            if (!_weeklyEffect.ContainsKey(product.Index))
            {
                return IAPProduct.Non_Config.ToString();
            }
            return _weeklyEffect[product.Index];
        }

        #endregion Weekly Gift Efffect

        #region Upgrade Offer Mutex

        /// <summary>
        /// Only UpgradeOffer products are accepted. For a product with Index 7,
        /// SetUpgradeOfferMutex(3) followed by SetUpgradeOfferMutex(5) keeps 3, and
        /// GetUpgradeOfferMutex then returns 3.
        /// </summary>
        public static void SetUpgradeOfferMutex(this IAPProduct product, int mutexId)
        {
            if (!TypeValidate(product, IAPType.UpgradeOffer))
            {
                return;
            }
            if (!_upgradeOfferMutex.ContainsKey(product.Index))
            {
                _upgradeOfferMutex.Add(product.Index, mutexId);
            }
        }

        /// <summary>
        /// Non_Config comes back both for a product of another type and for one never set, so a
        /// stored mutexId equal to Non_Config looks the same as "not configured".
        /// </summary>
        public static int GetUpgradeOfferMutex(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.UpgradeOffer))
            {
                return IAPProduct.Non_Config;
            }
            if (!_upgradeOfferMutex.ContainsKey(product.Index))
            {
                return IAPProduct.Non_Config;
            }
            return _upgradeOfferMutex[product.Index];
        }

        #endregion Upgrade Offer Mutex

        #region First Purchase Reward

        /// <summary>
        /// Groups the diamond amount with its two timestamps, so one setter call fills all three
        /// and the three getters read from the same record.
        /// </summary>
        private class FirstPurchaseInfo
        {
            public int Diamond { get; set;}
            public DateTime RefreshTime { get; set; }
            public DateTime LastTime { get; set; }
            public FirstPurchaseInfo(int diamond, DateTime refreshTime, DateTime lastTime)
            {
                Diamond = diamond;
                RefreshTime = refreshTime;
                LastTime = lastTime;
            }
        }

        /// <summary>
        /// The first call for an Index fixes the diamond amount and both times together. A later
        /// call cannot update the times on their own.
        /// </summary>
        public static void SetFirstPurchaseRwd(this IAPProduct product, int diamond, DateTime refreshTime, DateTime lastTime)
        {
            if (!TypeValidate(product, IAPType.FirstPrchse))
            {
                return;
            }
            if (!_firstPurchaseRwd.ContainsKey(product.Index))
            {
                var info = new FirstPurchaseInfo(diamond, refreshTime, lastTime);
                _firstPurchaseRwd.Add(product.Index, info);
            }
        }

        public static int GetFirstPurchaseRwd(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.FirstPrchse))
            {
                return IAPProduct.Non_Config;
            }
            if (!_firstPurchaseRwd.ContainsKey(product.Index))
            {
                return IAPProduct.Non_Config;
            }
            return _firstPurchaseRwd[product.Index].Diamond;
        }

        /// <summary>
        /// DateTime.MinValue marks a wrong type or a missing entry, here and in the last-reset
        /// getter below.
        /// </summary>
        public static DateTime GetFirstPurchaseRefreshTime(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.FirstPrchse))
            {
                return DateTime.MinValue;
            }
            if (!_firstPurchaseRwd.ContainsKey(product.Index))
            {
                return DateTime.MinValue;
            }
            return _firstPurchaseRwd[product.Index].RefreshTime;
        }

        public static DateTime GetFirstPurchaseLastResetTime(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.FirstPrchse))
            {
                return DateTime.MinValue;
            }
            if (!_firstPurchaseRwd.ContainsKey(product.Index))
            {
                return DateTime.MinValue;
            }
            return _firstPurchaseRwd[product.Index].LastTime;
        }
        #endregion First Purchase Reward

        #region Team Gift Red Packet
        /// <summary>
        /// Holds the packet count and the diamonds per packet stored by AddRedPacketInfo for
        /// TeamGift products.
        /// </summary>
        private class TeamGiftInfo
        {
            public int RedPacketCount { get; set; }
            public int DiamondsInRedPacket { get; set; }
            public TeamGiftInfo(int rpCount, int diamondInRp)
            {
                RedPacketCount = rpCount;
                DiamondsInRedPacket = diamondInRp;
            }
        }

        /// <summary>
        /// Despite the Add name, repeated calls for the same Index do not accumulate; only the
        /// first pair is kept.
        /// </summary>
        public static void AddRedPacketInfo(this IAPProduct product, int rpCount, int diamondInRp)
        {
            if (!TypeValidate(product, IAPType.TeamGift))
            {
                return;
            }
            if (!_teamRedPacketInfos.ContainsKey(product.Index))
            {
                _teamRedPacketInfos.Add(product.Index, new TeamGiftInfo(rpCount, diamondInRp));
            }
        }

        public static int GetRedPacketCount(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.TeamGift))
            {
                return IAPProduct.Non_Config;
            }
            if (!_teamRedPacketInfos.ContainsKey(product.Index))
            {
                return IAPProduct.Non_Config;
            }
            return _teamRedPacketInfos[product.Index].RedPacketCount;
        }

        public static int GetDiamondsInRedPacket(this IAPProduct product)
        {
            if (!TypeValidate(product, IAPType.TeamGift))
            {
                return IAPProduct.Non_Config;
            }
            if (!_teamRedPacketInfos.ContainsKey(product.Index))
            {
                return IAPProduct.Non_Config;
            }
            return _teamRedPacketInfos[product.Index].DiamondsInRedPacket;
        }
        #endregion

        #region Daily Purchase Res or Monthly Card

        /// <summary>
        /// Accepts both DailyGift and WeeklyGift products. It parses resJson through
        /// CfgDataUtils.ParseRewardList only on the first call for a product; later calls do not
        /// parse at all.
        /// </summary>
        public static void SetDailyRwd(this IAPProduct product, string resJson)
        {
            if (!TypeValidate(product, IAPType.DailyGift, IAPType.WeeklyGift))
            {
                return;
            }
            if (!_dailyRes.ContainsKey(product))
            {
                _dailyRes.Add(product, CfgDataUtils.ParseRewardList(resJson));
            }
        }

        /// <summary>
        /// Returns a new empty list when the type is wrong or no entry exists. Otherwise it returns
        /// the stored list itself, so changes the caller makes alter what later calls return.
        /// </summary>
        public static List<RewardContentItem> GetDailyIAPResAsArray(this IAPProduct product)
        {
            var ret = new List<RewardContentItem>();
            if (!TypeValidate(product, IAPType.DailyGift, IAPType.WeeklyGift))
            {
                return ret;
            }
            if (!_dailyRes.ContainsKey(product))
            {
                return ret;
            }
            return _dailyRes[product];
        }

        #endregion Daily Purchase Res & Monthly Card

        private static readonly string UnConfiguredLogFormat = "{0} 未被添加到 {1} 中, 请检查逻辑";

        #region Upgrade Offer
        private static readonly Dictionary<int, int> _upgradeOfferMutex = new Dictionary<int, int>();
        #endregion Upgrade Offer

        #region Weekly Gift
        private static readonly Dictionary<int, string> _weeklyEffect = new Dictionary<int, string>();
        #endregion Weekly Gift

        #region first purchase

        private static readonly Dictionary<int, FirstPurchaseInfo> _firstPurchaseRwd = new Dictionary<int, FirstPurchaseInfo>();
        #endregion first purchase

        #region team gift
        private static readonly Dictionary<int, TeamGiftInfo> _teamRedPacketInfos = new Dictionary<int, TeamGiftInfo>();
        #endregion team gift

        #region daily and month gift
        /// <summary>
        /// Unlike the other tables, this one is keyed by the IAPProduct object rather than its
        /// Index, so lookups depend on how IAPProduct compares for equality.
        /// </summary>
        private static readonly Dictionary<IAPProduct, List<RewardContentItem>> _dailyRes = new Dictionary<IAPProduct, List<RewardContentItem>>();
        #endregion

        /// <summary>
        /// Scans the allowed types in order and stops at the first match. A call with no types
        /// never passes, and reading IAPType from a null product throws.
        /// </summary>
        private static bool TypeValidate(IAPProduct product, params IAPType[] types)
        {
            var ret = false;
            foreach (var type in types)
            {
                if (product.IAPType == type)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
    }
}
