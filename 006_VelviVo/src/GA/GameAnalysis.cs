/*
 * Reports gameplay, economy and payment analytics to the TalkingDataSDK. Register, login and
 * purchase events also go to OceanEnginePlugin when IsDouyinChannel holds. Init must run first: it
 * configures the SDK and sets _init, and every TalkingData call below is skipped while _init is
 * false. Most public methods build a small Dictionary of labels and hand it to OnEvent, which can
 * append the player's level, diamond, gold and medal brackets and then rewrites every key and
 * value through HandleMsg. Payments take two steps: ChargeRequest stores an OrderWrapper in
 * RequestOrders, and ChargeSuccess later reports that order as paid after a minimum wait.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Dravinix;
using Dravinix.Base;

using Conditional = System.Diagnostics.ConditionalAttribute;


namespace GA
{
    /// <summary>
    /// All state lives in the static fields below, so every caller in the process shares one _init
    /// flag, one channel id, one pending-order table and one cached level.
    /// </summary>
    public static class GameAnalysis
    {
        /// <summary>
        /// Becomes true only after Init finishes every SDK call without an exception. OnEvent,
        /// Login, SetLevel, OnRegister, the place-order call in ChargeRequest, the pay-success call
        /// in _ChargeSuccess and the guide call in GA_TutorialStep all check it before touching
        /// TalkingDataSDK.
        /// </summary>
        private static bool _init = false;
        public static Color LogColor = Color.magenta;

        /// <summary>
        /// The channel passed to Init. It is sent to OceanEnginePlugin, and on IsDouyinChannel
        /// builds it also supplies the payment-type name that ChargeRequest stores with each order.
        /// </summary>
        private static string _channelId;
        /// <summary>
        /// Holds what ChargeRequest knows about a placed order until _ChargeSuccess reports it:
        /// when it was placed, the channel name used as the payment type, and the SDK order object.
        /// </summary>
        private class OrderWrapper
        {
            /// <summary>
            /// Whole seconds since startup, rounded up from Time.realtimeSinceStartup.
            /// _ChargeSuccess measures its minimum wait from this value.
            /// </summary>
            public int OrderTime { get; set; }
            /// <summary>
            /// Filled with the channel name from ChargeRequest and passed as the payment type to
            /// OnOrderPaySucc.
            /// </summary>
            public string PaymentType { get; set; }
            public TalkingDataOrder Order { get; set; }

            public OrderWrapper(int orderTime, string payType, TalkingDataOrder order)
            {
                this.OrderTime = orderTime;
                this.PaymentType = payType;
                this.Order = order;
            }
        }

        /// <summary>
        /// The channel is stored before the _init check, so a second call updates _channelId
        /// without initializing the SDK again. When USE_TALKINGDATA is undefined, calls to this
        /// method are removed at compile time. _init then stays false, so OnEvent sends nothing
        /// even from the methods below that carry no Conditional attribute.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Init(string channelId)
        {
            _channelId = channelId;

            if (_init)
            {
                return;
            }
            try
            {
                TalkingDataSDKConfig config = TalkingDataSDKConfig.CreateConfig();
                // When CreateConfig returns null, SetConfig is skipped and initialization goes on
                // without these settings.
                if (config != null)
                {
                    // Turns off IMEI/MEID, MAC, app list, location and Wi-Fi collection. SetConfig
                    // runs before InitSDK, so the settings are in place when the SDK starts.
                    config.SetIMEIAndMEIDEnabled(false)
                        .SetMACEnabled(false)
                        .SetAppListEnabled(false)
                        .SetLocationEnabled(false)
                        .SetWifiEnabled(false);
                    TalkingDataSDK.SetConfig(config);
                }
                // Verbose SDK logging stays on only in development builds.
                if (!Debug.isDebugBuild)
                {
                    TalkingDataSDK.SetVerboseLogDisable();
                }
                TalkingDataSDK.BackgroundSessionEnabled();
                TalkingDataSDK.InitSDK(GAHelper.AppId, channelId, null);
                TalkingDataSDK.StartA();
                // Forwards later UserProfile level changes to SetLevel, so the SDK profile follows
                // the player's level without callers calling SetLevel themselves.
                UserProfile.OnLevelSet = (int level) => SetLevel(level);

                // Set last. If any SDK call above throws, _init stays false and every later
                // TalkingData call is skipped, and a later Init call tries the whole sequence
                // again.
                _init = true;
            }
            catch (Exception e)
            {
                // The failure is only logged; the caller gets no exception.
                Debug.LogError("TD SDK初始化失败: " + e.Message);
            }
        }

        /// <summary>
        /// The TalkingData login only happens while _init is set. The OceanEnginePlugin login does
        /// not depend on _init and runs on IsDouyinChannel builds.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Login()
        {
            if (_init)
            {
                TalkingDataProfile profile = TalkingDataProfile.CreateProfile();
                if (profile != null)
                {
                    profile.SetName(UserProfile.Inst.UserAlias);
                    profile.SetType(TalkingDataProfileType.REGISTERED);
                    // Property1 holds the level here, in SetLevel and in OnRegister, so those
                    // three must keep using the same profile slot for it.
                    profile.SetProperty1(UserProfile.Inst.Level);
                    profile.SetProperty2(GAHelper.GetRegion());
                    TalkingDataSDK.OnLogin(Dravinix.Realtime.RealtimeMgr.Inst.ClientId, profile);
                }
            }

            if (Dravinix.GameConfigExtensions.IsDouyinChannel())
            {
                OceanEnginePlugin.Login(Dravinix.Identifys.UserId, _channelId);
            }
        }

        /// <summary>
        /// Every event goes through this method. A null eventName is dropped before anything else,
        /// and nothing at all is sent while _init is false. A null parameters dictionary is
        /// replaced by an empty one, so the event still goes out.
        /// </summary>
        private static void OnEvent(string eventName, Dictionary<string, object> parameters, bool needAppendExtraParams = false)
        {
            if (eventName == null) { return; }

            if (_init)
            {
                eventName = HandleMsg(eventName);
                if (parameters == null)
                {
                    parameters = new Dictionary<string, object>();
                }

                // AppendExtraParams writes into the caller's dictionary before the copy below is
                // made, so a dictionary passed in here keeps the four bracket entries afterwards.
                if (needAppendExtraParams)
                {
                    AppendExtraParams(parameters);
                }

                // Builds a new dictionary with sanitized keys and every value converted to a
                // string, so numbers reach the SDK as text: 1 becomes "1", and a bracket "11-15"
                // becomes "11_15". Null values stay null. If two keys become equal after
                // HandleMsg, ToDictionary throws ArgumentException.
                parameters = parameters.ToDictionary(kv => HandleMsg(kv.Key), kv => (object)HandleMsg(kv.Value?.ToString()));
                TalkingDataSDK.OnEvent(eventName, parameters);
            }
        }
        /// <summary>
        /// Trims surrounding whitespace first. Null and empty input come back unchanged, and
        /// whitespace-only input comes back empty. For example "勋章[500-1000]" becomes
        /// "勋章_500_1000_", so the brackets built by PointInterval and CalcInterval reach the SDK
        /// without their hyphen or square brackets.
        /// </summary>
        private static string HandleMsg(string msg)
        {
            msg = msg?.Trim();
            if (!string.IsNullOrEmpty(msg))
            {
                return Regex.Replace(msg, "[\\,\\[\\]\\{\\}\\-\\\"]", "_"); // 将',' '[',']', '{', '}', '-', '"'用'_'替换
            }
            return msg;
        }

        /// <summary>
        /// The three OnCustomEvent overloads send one value under the fixed key 参数 and always
        /// append the player brackets. Only the int overload is public.
        /// </summary>
        private static void OnCustomEvent(string eventName, string arg)
        {
            OnCustomEventWithKey(eventName, "参数", arg, true);
        }

        public static void OnCustomEvent(string eventName, int arg)
        {
            OnCustomEventWithKey(eventName, "参数", arg, true);
        }

        private static void OnCustomEvent(string eventName, float arg)
        {
            OnCustomEventWithKey(eventName, "参数", arg, true);
        }

        /// <summary>
        /// Sends a single key/value pair. Callers that pass false for needAppendExtraParams, such
        /// as the battle and participation statistics, get an event without the four bracket
        /// entries.
        /// </summary>
        private static void OnCustomEventWithKey(string eventName, string key, object arg, bool needAppendExtraParams)
        {
            var dict = new Dictionary<string, object>
            {
                {key, arg}
            };
            OnEvent(eventName, dict, needAppendExtraParams);
        }
        
        /// <summary>
        /// Passes a caller-built dictionary with several entries straight to OnEvent.
        /// </summary>
        private static void OnCustomEventWithParam(string eventName, Dictionary<string, object> parameters, bool needAppendExtraParams)
        {
            OnEvent(eventName, parameters, needAppendExtraParams);
        }

        /// <summary>
        /// Adds four bracket labels from the current UserProfile: level in steps of 5, diamond and
        /// gold in steps of 1000, and medals through the uneven pointList table. Keys that already
        /// exist with these names are overwritten. Example: level 12 and diamond 2500 give "11-15"
        /// and "2001-3000".
        /// </summary>
        private static void AppendExtraParams(Dictionary<string, object> parameters)
        {
            parameters["等级区间"] = CalcInterval(UserProfile.Inst.Level, 5);
            parameters["钻石区间"] = CalcInterval(UserProfile.Inst.Diamond, 1000);
            parameters["金币区间"] = CalcInterval(UserProfile.Inst.Gold, 1000);
            parameters["勋章区间"] = PointInterval(UserProfile.Inst.Medal);
        }

        /// <summary>
        /// Integer division floors value to the start of its step block. The lower bound is then
        /// raised by one, except in the first block, so with step 100 the blocks read 0-100,
        /// 101-200, 201-300. Example: value 250 and step 100 give min 200, raised to 201, and max
        /// 300, so "201-300". Value 40 gives "0-100".
        /// </summary>
        private static string CalcInterval(int value, int step = 100)
        {
            int min = value / step * step;
            if (min > 0)
            {
                min++;
            }
            int max = (value / step + 1) * step;
            return min + "-" + max;
        }

        /// <summary>
        /// Walks pointList from index 1 to the first entry at or above userPoint and pairs it with
        /// the entry before it. Example: 750 stops at 1000 and gives "500-1000", and 500 gives
        /// "0-500". Zero and negative values give "0-500". The last entry is int.MaxValue, so every
        /// int finds a pair and the "0-0" starting values are never returned.
        /// </summary>
        private static string PointInterval(int userPoint)
        {
            int min = 0, max = 0;
            for (int i = 1; i < pointList.Count; i++)
            {
                if (userPoint <= pointList[i])
                {
                    max = pointList[i];
                    min = pointList[i - 1];
                    break;
                }
            }
            return min + "-" + max;
        }

        /// <summary>
        /// Upper bounds of the medal brackets in ascending order. PointInterval depends on this
        /// order and on the int.MaxValue entry at the end.
        /// </summary>
        private static List<int> pointList = new List<int> { 0, 500, 1000, 2000, 3000, 5000, 8000, int.MaxValue };

        /// <summary>
        /// The last level SetLevel sent. It starts at 1, so a first call of SetLevel(1) sends
        /// nothing.
        /// </summary>
        private static int _preLevel = 1;
        /// <summary>
        /// A call with the same level as the cached one is dropped. Otherwise the cache is updated,
        /// Property1 of the SDK profile is set to the new level, and a 等级 event with the level is
        /// sent as well.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void SetLevel(int level)
        {
            if (_init)
            {
                if (_preLevel == level)
                {
                    return;
                }
                _preLevel = level;

                TalkingDataProfile profile = TalkingDataProfile.CreateProfile();
                if (profile != null)
                {
                    profile.SetProperty1(level);
                    TalkingDataSDK.OnProfileUpdate(profile);
                    var dict = new Dictionary<string, object>() { { "等级", level } };
                    OnEvent("等级", dict);
                }
            }
        }

        /// <summary>
        /// Looks the product up by store id; an unknown id sends nothing. When test is true, the
        /// purchase event and the per-product events are skipped, but GA_RewardPurchaseIAP still
        /// records the diamonds the product grants.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void PurchaseIAP(string productId, bool test)
        {
            IAPProduct product = CfgDataCollection.GetIAPProductCfgData().GetProductWithProductId(productId);
            if (product != null)
            {
                // The label is the IAP name followed by the CNY price in parentheses; a price of 6
                // gives "…(6元)". HandleMsg does not touch parentheses, so they reach the SDK
                // unchanged.
                var owningProductName = string.Format("{0}({1}元)",
                    GA.GAHelper.GetIAPName(product.PrimaryKey), product.Price_CNY);
                if (!test)
                {
                    OnCustomEvent("IAP购买", owningProductName);

                    // Only the primary keys listed here add an extra event, through the method
                    // named in their case. Every other key adds none.
                    switch (product.PrimaryKey)
                    {
                        case 802:
                            GA_RechargeSign_IAP();
                            break;
                        case 803:
                            GA_TreasureSign_IAP();
                            break;
                        case 808:
                            GA_SpringFest_UnlockFirework();
                            break;
                        case 813:
                            GA_StarLevelHandbook_LevelPurchased();
                            break;
                    }
                }
                GA_RewardPurchaseIAP(product);
            }
        }

        /// <summary>
        /// Records an order before payment. It builds a TalkingData order priced in hundredths of a
        /// yuan, reports it as placed while _init is set, and stores it in RequestOrders for
        /// ChargeSuccess. Unknown products and products priced at 0 or less are not recorded.
        /// </summary>
        public static void ChargeRequest(string orderId, string iapProductId)
        {
            IAPProduct product = CfgDataCollection.GetIAPProductCfgData().GetProductWithProductId(iapProductId);
            if (product != null)
            {
                var owningProductName = string.Format("{0}({1})元",
                    GA.GAHelper.GetIAPName(product.PrimaryKey), product.Price_CNY);

                float price = product.Price_CNY;
                string currency = "CNY";
                int diamond = 0;
                var priceValueList = product.GetIAPResAsList();
                if (priceValueList != null)
                {
                    foreach (var rewardItem in priceValueList)
                    {
                        if (rewardItem == null) { continue; }
                        if (rewardItem.k2 == "diamond")
                        {
                            diamond += rewardItem.amount;
                        }
                    }
                }

                if (price > 0)
                {
                    // The payment type is the name of the configured game channel. On
                    // IsDouyinChannel builds it is the name of the channel passed to Init instead.
                    string channelName = GAHelper.ChannelId2Name(Dravinix.GameFramework.GameConfig.ChannelId);
                    if (Dravinix.GameConfigExtensions.IsDouyinChannel())
                    {
                        channelName = GAHelper.ChannelId2Name(_channelId);
                    }

                    // The total and the item price are in hundredths of a yuan: a price of 6
                    // becomes 600 and 30 becomes 3000 after RoundToInt.
                    TalkingDataOrder order = TalkingDataOrder.CreateOrder(orderId, Mathf.RoundToInt(price * 100), currency);
                    // When CreateOrder returns null, only AddItem is skipped; the wrapper below
                    // still stores the null order.
                    if (order != null)
                    {
                        order.AddItem(product.ProductId, product.IAPType.ToString(), owningProductName, Mathf.RoundToInt(product.Price_CNY * 100), 1);
                    }
                    if (_init)
                    {
                        TalkingDataSDK.OnPlaceOrder(order, Dravinix.Realtime.RealtimeMgr.Inst.ClientId);
                    }

                    // The order time is rounded up to whole seconds, while _ChargeSuccess floors
                    // the current time before comparing. A second request with the same orderId
                    // replaces the earlier entry.
                    OrderWrapper orderWrapper = new OrderWrapper(Mathf.CeilToInt(Time.realtimeSinceStartup), channelName, order);
                    RequestOrders[orderId] = orderWrapper;
                }
            }
        }

        /// <summary>
        /// Pending orders keyed by orderId, written by ChargeRequest. An entry stays until a
        /// ChargeSuccess for the same id has been processed by _ChargeSuccess.
        /// </summary>
        private static readonly Dictionary<string, OrderWrapper> RequestOrders = new Dictionary<string, OrderWrapper>();
        /// <summary>
        /// Null or empty order ids are ignored. The report runs as a coroutine on Invoker.Inst,
        /// because a static class cannot start one itself, so Invoker.Inst must exist when this is
        /// called.
        /// </summary>
        public static void ChargeSuccess(string orderId, string productId)
        {
            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }
            Invoker.Inst.StartCoroutine(_ChargeSuccess(orderId, productId));
        }

        /// <summary>
        /// Waits one frame first. If ChargeRequest recorded this order, the pay-success report is
        /// held until GAHelper.ChargeSuccessWaitingTime seconds have passed since the order time.
        /// Example: a waiting time of 10, an order time of 101 (100.2 rounded up) and a success at
        /// 104.7 (floored to 104) mean 3 seconds have passed, so it waits 7 more seconds.
        /// </summary>
        private static IEnumerator _ChargeSuccess(string orderId, string productId)
        {
            yield return null;
            if (RequestOrders.ContainsKey(orderId))
            {
                var wrapper = RequestOrders[orderId];
                int time = GAHelper.ChargeSuccessWaitingTime;
                int secondsPast = Mathf.FloorToInt(Time.realtimeSinceStartup) - wrapper.OrderTime;
                if (secondsPast < time)
                {
                    float remaining = time - secondsPast;
                    yield return Yielders.GetWaitForSecondsRealtime(remaining);
                }
                // The entry is removed before reporting, so a second ChargeSuccess for the same id
                // finds nothing and sends no second TalkingData report.
                RequestOrders.Remove(orderId);
                if (_init)
                {
                    TalkingDataSDK.OnOrderPaySucc(wrapper.Order, wrapper.PaymentType, Dravinix.Realtime.RealtimeMgr.Inst.ClientId);
                }
            }

            // 抖音SDK上报
            if (Dravinix.GameConfigExtensions.IsDouyinChannel())
            {
                // The OceanEnginePlugin purchase report runs whether or not the order was found in
                // RequestOrders. The price is sent rounded to whole yuan, so 6 stays 6.
                var product = CfgDataCollection.GetIAPProductCfgData().GetProductWithProductId(productId);
                OceanEnginePlugin.Purchase(string.Format("{0}({1}元)", GA.GAHelper.GetIAPName(product.PrimaryKey), product.Price_CNY),
                    productId, _channelId, Mathf.RoundToInt(product.Price_CNY));
            }
        }

        #region 各种消费
        /// <summary>
        /// 消耗
        /// </summary>
        /// <param name="cost">消费资源</param>
        /// <param name="detail">什么地方</param>
        private static void Consume(ResCost cost, string detail)
        {
            // Unpacks a ResCost into its resource id and amount.
            Consume(cost.CostType, cost.CostValue, detail);
        }

        /// <summary>
        /// Maps the resource's cost category to a spend event and sends the amount and the place of
        /// spending, with the player brackets added. Amounts of 0 or less send nothing.
        /// GA_AirbaseUpgradeNode, for example, passes its default diamond amount of 0 and sends no
        /// spend.
        /// </summary>
        private static void Consume(string resId, int amount, string detail)
        {
            if (amount <= 0) { return; }

            var dic = new Dictionary<string, object>();
            var costCategory = ResHelper.GetCostCategory(resId);
            string eventName = string.Empty;
            switch (costCategory)
            {
                case CostCategory.Diamond:
                    eventName = "消耗虚拟币钻石";
                    break;
                case CostCategory.Gold:
                    eventName = "消耗金币";
                    break;
                case CostCategory.Chip:
                    eventName = "消耗芯片";
                    break;
                case CostCategory.Parts:
                    eventName = "消耗零件";
                    break;
                case CostCategory.RareMats:
                    eventName = "消耗神秘材料";
                    break;
                case CostCategory.RawMat:
                    eventName = "消耗原型模块";
                    break;
            }
            dic["细节"] = detail;
            dic["数量"] = amount;
            OnEvent(eventName, dic, true);
        }

        /// <summary>
        /// 使用钻石购买当前资源, 而替代资源不足时触发
        /// </summary>
        /// <param name="missingCostList"></param>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_TryUseDiamond(IList<ResCost> missingCostList)
        {
            // For each missing resource, CalDiamondForMissing gives its price in diamonds, and
            // that price is logged as diamond spend with a detail naming what was bought. Only
            // gold, chip and parts shortfalls are logged. A diamond price of 0 or less, or any
            // other category, sends nothing for that entry.
            if (missingCostList.Count <= 0) { return; }
            foreach (ResCost currentValueCost in missingCostList)
            {
                var resType = currentValueCost.CostType;
                var resAmount = currentValueCost.CostValue;
                int diamondCost = Dravinix.ResHelper.CalDiamondForMissing(resType, resAmount);
                var costCategory = Dravinix.ResHelper.GetCostCategory(resType);
                if (diamondCost > 0)
                {
                    switch (costCategory)
                    {
                        case CostCategory.Gold:
                            Consume("diamond", diamondCost, "兑换金币");
                            break;
                        case CostCategory.Chip:
                            Consume("diamond", diamondCost, "兑换芯片");
                            break;
                        case CostCategory.Parts:
                            Consume("diamond", diamondCost, "兑换零件");
                            break;
                    }
                }
            }
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ChangeName(ResCost cost)
        {
            // Logs the cost as spend, then a separate counter event with the value 1.
            Consume(cost, "付费改名");
            OnCustomEvent("付费改名", 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseAvatar(ResCost cost, string avatarId)
        {
            Consume(cost, "购买头像");
            OnCustomEvent("购买头像", "头像_" + avatarId);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseStoreChest(ResCost cost, int chestId)
        {
            string chestName = GAHelper.GetChestName(chestId);
            Consume(cost, chestName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseRawMat(ResCost cost, string rawMatType)
        {
            Consume(cost, "购买原型模块_" + GAHelper.GetPartsName(rawMatType));
        }

        /// <summary>
        /// equipmentCode must have the form type_index. The part before the first underscore picks
        /// the equipment type through EquipmentUtils, and the part after it must parse as an int,
        /// or int.Parse throws.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseEquipment(ResCost cost, string equipmentCode)
        {
            var codes = equipmentCode.Split('_');
            var equipType = EquipmentUtils.GetEquipmentType(codes[0]);
            var idx = int.Parse(codes[1]);
            var equipName = GAHelper.GetEquipmentName(equipType, idx);

            OnCustomEvent("购买装备", equipName);
            Consume(cost, "购买装备_" + equipName);
        }

        /// <summary>
        /// flag 1 logs the cost as a normal purchase, and flag 2 logs it as an early purchase. Any
        /// other flag logs no spend but still sends the purchase event and calls
        /// GA_SeasonManualPlane.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchasePlane(ResCost cost, string planeCode, int flag)
        {
            var isPushPlane = CfgDataCollection.GetPlaneEtcInfoCfgData().IsPushPlane(planeCode);
            var planeName = GAHelper.GetPlaneName(planeCode);
            switch (flag)
            {
                case 1:
                    Consume(cost, "购买飞机_" + planeName);
                    break;
                case 2:
                    Consume(cost, "提前购买飞机_" + planeName);
                    break;
            }

            // Push planes and regular planes are counted under separate event names, both holding
            // the plane name.
            OnCustomEvent(isPushPlane ? "购买飞机-推送飞机" : "购买飞机-常规飞机", planeName);
            // Also records the purchase in the season-themed plane event when the plane is in the
            // current season's list.
            GA_SeasonManualPlane(planeCode, true);
        }

        /// <summary>
        /// This method has no Conditional attribute, so the call and its config lookups run in
        /// every build. The event itself is dropped in OnEvent while _init is false.
        /// </summary>
        public static void GA_SellPlane(string planeCode)
        {
            var isPushPlane = CfgDataCollection.GetPlaneEtcInfoCfgData().IsPushPlane(planeCode);
            var planeName = GAHelper.GetPlaneName(planeCode);
            OnCustomEvent(isPushPlane ? "出售飞机-推送飞机" : "出售飞机-常规飞机", planeName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_OwnerPlane(string planeCode)
        {
            // Counts one owner for the named plane. GA_ReceiveFirstPurchaseIAPReward calls this
            // too.
            string planeName = GAHelper.GetPlaneName(planeCode);
            OnCustomEvent("各飞机拥有人数", planeName);
        }

        /// <summary>
        /// The detail joins plane nature, plane name and tech name with underscores. Each cost in
        /// priceList is logged as a separate spend with that detail, followed by one upgrade event.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_UpgradeTech(List<ResCost> priceList, string planeCode, int techPos)
        {
            string techDetail = string.Empty;
            PlaneEtcInfo info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            TechEtc etc = CfgDataCollection.GetTechCfgData().GetTechEtc(info.Nature, techPos);
            string natureName = GAHelper.GetPlaneNature(info.Nature);
            string planeName = GAHelper.GetPlaneName(planeCode);
            string techName = GAHelper.GetTechName(etc.TechName);
            techDetail = natureName + "_" + planeName + "_" + techName;

            int diamondPrice = 0;
            foreach (var price in priceList)
            {
                if (price.CostType == "diamond")
                {
                    diamondPrice += price.CostValue;
                }
                Consume(price, techDetail);
            }

            OnCustomEvent("升级科技", techDetail);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseWeapon(ResCost cost, string weaponCode)
        {
            // The weapon name is both the spend detail and the value of the 购买武器 event. That event
            // is sent without the player brackets.
            string weaponName = GAHelper.GetWeaponName(weaponCode);
            Consume(cost, weaponName);

            var eventName = "购买武器";
            var parameters = new Dictionary<string, object>() { { "参数", weaponName } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The entry fee is logged on every call. Participation is counted at most once per
        /// activity period and game mode: the period number is stored in local prefs under a key
        /// for each mode, and the counter goes out only when the stored value differs. Example:
        /// joining twice in period 3 counts once, and the first join in period 4 counts again.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_JoinLimitedTimeActivity(ResCost cost, BattleId.GameMode gameMode)
        {
            var detail = GAHelper.GetGameModeName(gameMode);
            Consume(cost, "限时付费活动报名_" + detail);

            // periodNum is the current period number; _ receives a value this method does not use.
            int periodNum;
            double _;
            var now = TimeManager.Inst.ClientTrustyNowTime;
            if (CfgDataCollection.GetLimitedTimeActivityCfgData().CalcPeriodStatus(now, gameMode, out periodNum, out _) == PeriodStatus.Effective)
            {
                // Period numbers of 0 or less are never counted.
                if (periodNum > 0)
                {
                    var prefKey = "GA_JoinLTA_" + gameMode.ToString();
                    var savedDate = ProfileMgr.LocalUserProfile.Prefs.GetString(prefKey);
                    var date = periodNum.ToString();
                    if (savedDate != date)
                    {
                        ProfileMgr.LocalUserProfile.Prefs.SetString(prefKey, date);
                        OnCustomEventWithKey("游戏参与人数统计", detail, 1, false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same count-once rule as GA_JoinLimitedTimeActivity, but keyed on the first day
        /// of the current week in yyyy-MM-dd form, so each activity mode counts once per week.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_JoinCommonPayActivity(ResCost cost, BattleId.ActMode actMode)
        {
            var detail = GAHelper.GetActModeName(actMode);
            Consume(cost, "常规付费活动报名_" + detail);

            var prefKey = "GA_JoinCPA_" + actMode.ToString();
            var savedDate = ProfileMgr.LocalUserProfile.Prefs.GetString(prefKey);
            var date = TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd");
            if (savedDate != date)
            {
                ProfileMgr.LocalUserProfile.Prefs.SetString(prefKey, date);
                OnCustomEventWithKey("游戏参与人数统计", detail, 1, false);
            }
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_UpgradeTeam(ResCost cost)
        {
            Consume(cost, "扩充战队");
            OnCustomEvent("扩充战队", 1);
        }

        /// <summary>
        /// Logs both sides of the exchange: the price as spend and the gold received as a reward.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_GoldExchange(ResCost price, int goldAmount, string id)
        {
            string goldExchangeName = GAHelper.GetExchangeGoldName(id);
            Consume(price, goldExchangeName);
            Reward("gold", goldAmount, "金币包购买_" + goldExchangeName);
        }

        /// <summary>
        /// sustain is divided by 86400, the number of seconds in a day, to give days: 2592000 gives
        /// "购买Vip_30天". The division is done in double, so 43200 gives 0.5.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseVip(ResCost cost, int vipId)
        {
            VipCfgInfo vipCfgInfo = CfgDataCollection.GetVipCfgData().GetVipCfgInfo(vipId);
            string vipName = "购买Vip_" + (vipCfgInfo.sustain / (24 * 60 * 60d)) + "天";
            OnCustomEvent("购买高级账号", vipName);
            Consume(cost, vipName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_CreateTeam(ResCost cost)
        {
            Consume(cost, "创建战队");
            OnCustomEvent("创建战队", 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_CreateEquipment(ResCost cost, EquipmentType equipType, int equipLevel)
        {
            // The same name from GAHelper.GetEquipmentName is both the spend detail and the craft
            // event value.
            string detail = GAHelper.GetEquipmentName(equipType, equipLevel);
            Consume(cost, "制造装备_" + detail);
            OnCustomEvent("制造装备", detail);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_StrengthenEquipment(ResCost cost, EquipmentType equipType, int equipLevel, string planeCode)
        {
            string detail = GAHelper.GetEquipmentName(equipType, equipLevel);
            Consume(cost, "强化装备_" + detail);
            // The install and strengthen events put the plane name in front of the equipment name.
            // The spend detail holds only the equipment.
            OnCustomEvent("强化装备", GAHelper.GetPlaneName(planeCode) + "_" + detail);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_UninstallEquipment(ResCost cost, EquipmentType equipType, int equipLevel)
        {
            string detail = GAHelper.GetEquipmentName(equipType, equipLevel);
            Consume(cost, "拆卸装备_" + detail);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_InstallEquipment(ResCost cost, EquipmentType equipType, int equipLevel, string planeCode)
        {
            string detail = GAHelper.GetEquipmentName(equipType, equipLevel);
            Consume(cost, "安装装备_" + detail);
            OnCustomEvent("安装装备", GAHelper.GetPlaneName(planeCode) + "_" + detail);
        }

        /// <summary>
        /// Each cost in priceList is logged as a separate spend with the same detail, then one
        /// event carries the premium type name.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchasePremium(IList<ResCost> priceList, int premiumID)
        {
            string premiumTypeName = GAHelper.GetPremiumName(CfgDataCollection.GetPremiumCfgData().GetPremiumType(premiumID));
            string detail = "购买_" + premiumTypeName;
            foreach (ResCost price in priceList)
            {
                Consume(price, detail);
            }
            OnCustomEvent("购买原型装备", premiumTypeName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_PurchaseBlueprint(ResCost cost, string planeCode)
        {
            string detail = "购买蓝图_" + GAHelper.GetPlaneName(planeCode);
            Consume(cost, detail);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_UpgradePlane(ResCost cost, string planeCode, int level)
        {
            // The detail holds the plane name and the new level, e.g. level 5 ends in "_5级". It
            // serves as both the spend detail and the upgrade event value.
            string detail = "升级飞机_" + GAHelper.GetPlaneName(planeCode) + "_" + level + "级";
            Consume(cost, detail);
            OnCustomEvent("升级飞机", detail);
        }
        #endregion

        #region 各种奖励
        /// <summary>
        /// Unpacks a ResCost into its resource id and amount.
        /// </summary>
        private static void Reward(ResCost cost, string detail)
        {
            Reward(cost.CostType, cost.CostValue, detail);
        }
        /// <summary>
        /// The reward side of Consume. Amounts of 0 or less are dropped, and categories without a
        /// case here, such as RawMat, leave the name empty, so nothing is sent. Parts rewards put
        /// the part's name into the event name, so each part type gets its own event.
        /// </summary>
        private static void Reward(string resId, int costAmount, string detail)
        {
            if (costAmount <= 0) { return; }
            var dic = new Dictionary<string, object>();
            string eventName = string.Empty;
            switch (ResHelper.GetCostCategory(resId))
            {
                case CostCategory.Diamond:
                    eventName = "奖励钻石";
                    break;
                case CostCategory.Gold:
                    eventName = "奖励金币";
                    break;
                case CostCategory.Chip:
                    eventName = "奖励芯片";
                    break;
                case CostCategory.Parts:
                    eventName = "奖励" + GAHelper.GetPartsName(resId);
                    break;
                case CostCategory.RareMats:
                    eventName = "奖励神秘材料";
                    break;
            }

            if (!string.IsNullOrEmpty(eventName))
            {
                dic["细节"] = detail;
                dic["数量"] = costAmount;
                OnEvent(eventName, dic, true);
            }
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_FirstSharePlane(int rewardDiamond)
        {
            Reward("diamond", rewardDiamond, "首次分享游戏");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_PlayerUpgrade(ResCost reward)
        {
            Reward(reward, "玩家升级奖励");
        }

        /// <summary>
        /// Registers the account with TalkingData under the realtime ClientId and starts Property1,
        /// the level slot, at 1. The OceanEnginePlugin registration does not depend on _init.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void OnRegister()
        {
            if (_init)
            {
                TalkingDataProfile profile = TalkingDataProfile.CreateProfile();
                if (profile != null)
                {
                    profile.SetType(TalkingDataProfileType.REGISTERED);
                    profile.SetName(UserProfile.Inst.UserAlias);
                    profile.SetProperty1(1);
                    profile.SetProperty2(GAHelper.GetRegion());
                    TalkingDataSDK.OnRegister(Dravinix.Realtime.RealtimeMgr.Inst.ClientId, profile);
                }
            }

            // 抖音注册SDK上报
            if (Dravinix.GameConfigExtensions.IsDouyinChannel())
            {
                OceanEnginePlugin.Register(Dravinix.Identifys.UserId, _channelId);
            }
        }

        /// <summary>
        /// Reports the profile's current diamond and gold balances as the registration reward, so
        /// the values sent are whatever UserProfile holds at the moment of the call. A zero balance
        /// sends nothing for that resource.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Reward_NewPlayerRegister()
        {
            Reward("diamond", UserProfile.Inst.Diamond, "新玩家注册");
            Reward("gold", UserProfile.Inst.Gold, "新玩家注册");
        }

        /// <summary>
        /// The star count comes from the achievement config. When the id has no star entry,
        /// TryGetValue leaves achievementStar at 0 and the value ends in "_0".
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_RecieveAchievement(ResCost reward, int achievementId)
        {
            var achievementName = GAHelper.GetAchievementName(CfgDataCollection.GetAchievementCfgData().GetAchievement(achievementId).tag);
            string detail = "完成成就_" + achievementName;
            Reward(reward, detail);

            var achievementStar = 0;
            CfgDataCollection.GetAchievementCfgData().Star.TryGetValue(achievementId, out achievementStar);
            var eventName = "完成成就";
            var parameters = new Dictionary<string, object>() { { "参数", achievementName + "_" + achievementStar } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Only gold, diamond and CKey gifts are reported. CKey goes to the chest-key event, and
        /// any other objectID sends nothing.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Reward_RecieveStoreFreeGift(int amount, string mainClass, string objectID)
        {
            if (objectID == "gold" || objectID == "diamond")
            {
                Reward(objectID, amount, "商店免费礼物");
            }
            else if (objectID == "CKey")
            {
                RewardChestKey(amount, "商店免费礼物");
            }
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_RecieveRndBonusOnMap(ResCost reward)
        {
            Reward(reward, "地图小宝箱");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_RecieveDailyGift(string rewardType, int rewardAmount)
        {
            Reward(rewardType, rewardAmount, "日常任务-每日礼物");
        }

        /// <summary>
        /// Items whose k1 is LT get a fixed blueprint label; the others are named by
        /// GAHelper.GetRewardName. A suffix marks the gold as converted from that item.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Reward_BlueprintExchangeToGold(int goldAmount, RewardContentItem item)
        {
            string detail = item.k1 == "LT" ? "蓝图" : GAHelper.GetRewardName(item);
            Reward("gold", goldAmount, detail + "折算");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_RecieveDailyCommonTask(string rewardType, int rewardAmount, int taskId)
        {
            // The task name comes from the common task config entry for taskId. It is used in the
            // reward detail and as the value of a separate completion event.
            string taskName = GAHelper.GetDailyCommonTaskName(CfgDataCollection.GetCommonTaskCfgData().GetCommonTaskCfgDetail(taskId).name);
            Reward(rewardType, rewardAmount, "完成日常任务_" + taskName);
            var eventName = "完成日常任务";
            var parameters = new Dictionary<string, object>() { { "参数", taskName } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Ranks 1 to 3 are shown as themselves. Every rank from 4 on shares one bucket whose upper
        /// bound depends on the board: 4至50 for the rookie board and 4至100 otherwise. Example: rank
        /// 17 on the rookie board gives 领取第4至50名奖励.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveTeamSeasonReward(int diamond, bool isRookie)
        {
            var rank = ProfileMgr.TeamProfile.SeasonRank;
            var rankStr = rank.ToString();
            if (rank >= 4)
            {
                rankStr = isRookie ? "4至50" : "4至100";
            }
            var eventName = "顶级战队排行榜奖励领取";
            var parameters = new Dictionary<string, object>() { { (isRookie ? "新势力榜" : "精英榜") + "奖励领取", "领取第" + rankStr + "名奖励" } };
            OnEvent(eventName, parameters);

            Reward("diamond", diamond, "战队赛季奖励");
        }

        /// <summary>
        /// Reports only the R/diamond entry of the product's contents; a product without one sends
        /// nothing. PurchaseIAP calls this for test purchases too.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        private static void GA_RewardPurchaseIAP(IAPProduct iapProduct)
        {
            if (iapProduct != null)
            {
                RewardContentItem rewardItem = iapProduct.GetIAPRes("R", "diamond");
                if (rewardItem != null)
                {
                    Reward("diamond", rewardItem.amount, "IAP购买");
                }
            }
        }

        /// <summary>
        /// Spectators and battles without gold send nothing. The game mode selects the detail.
        /// GT_SINGLE_SPACE returns at once, and any mode not listed leaves the detail empty, so its
        /// gold is not reported.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Reward_BattleFinish(int rewardGold, BattleId.GameMode gameMode, int missionID)
        {
            if (BattleContext.IsSpectator)
            {
                return;
            }

            if (rewardGold <= 0) { return; }
            ResCost gold = new ResCost("gold", rewardGold);
            string detail = string.Empty;
            switch (gameMode)
            {
                case BattleId.GameMode.GT_BOSS_BATTLE:
                    detail = "BOSS_" + GAHelper.GetBossName(missionID);
                    break;
                case BattleId.GameMode.GT_SINGLE_FORTRESS:
                    detail = "地图小关卡_防卫";
                    break;
                case BattleId.GameMode.GT_SINGLE_DEATHMATCH:
                    detail = "地图小关卡_对决";
                    break;
                case BattleId.GameMode.GT_SINGLE_SURVIVAL:
                    detail = "地图小关卡_生存";
                    break;
                case BattleId.GameMode.GT_SINGLE_SWEEPING:
                    detail = "地图小关卡_清扫";
                    break;
                case BattleId.GameMode.GT_SINGLE_UAV:
                    detail = "地图小关卡_无人机";
                    break;
                case BattleId.GameMode.GT_SINGLE_BLITZ:
                    detail = "地图小关卡_闪击";
                    break;
                case BattleId.GameMode.GT_SINGLE_BOMING:
                    detail = "地图小关卡_空袭";
                    break;
                case BattleId.GameMode.GT_FFA_1V1:
                    detail = "联机对战_1V1";
                    break;
                case BattleId.GameMode.GT_FFA_2V2:
                    detail = "联机对战_2V2";
                    break;
                case BattleId.GameMode.GT_FFA_4V4:
                    detail = "联机对战_4V4";
                    break;
                case BattleId.GameMode.GT_SINGLE_SPACE:
                    return;
            }

            if (!string.IsNullOrEmpty(detail))
            {
                Reward(gold, detail);
            }
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_CollectResource(ResCost reward)
        {
            Reward(reward, "资源基地收集");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void Reward_Contents(List<RewardContentItem> chestContents, string rewardFrom)
        {
            // Reports each item in list order through Reward_Content, all under the same source
            // label.
            foreach (var cont in chestContents)
            {
                Reward_Content(cont, rewardFrom);
            }
        }

        /// <summary>
        /// k1 selects the route. R is a plain resource, except CKey, which goes to the chest-key
        /// event. LT is a blueprint whose k2 is the plane code. LJ goes through Reward with k2 as
        /// the resource id. Any other k1 is ignored.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void Reward_Content(RewardContentItem chestContent, string rewardSource)
        {
            var rewardType = chestContent.k1;

            if (rewardType == "R")
            {
                if (chestContent.k2 == "CKey")
                {
                    RewardChestKey(chestContent.amount, rewardSource);
                }
                else
                {
                    Reward(chestContent.k2, chestContent.amount, rewardSource);
                }
            }
            else if (rewardType == "LT")
            {
                RewardBluePrint(chestContent.k2, chestContent.amount, rewardSource);
            }
            else if (rewardType == "LJ")
            {
                Reward(chestContent.k2, chestContent.amount, rewardSource);
            }
        }

        /// <summary>
        /// Each event carries three entries: the source under a fixed key, the count under the
        /// source name itself, and the count again under the plane name. One particular source
        /// string also sends a blueprint-pack purchase event that holds the plane name and count.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void RewardBluePrint(string planeCode, int num, string rewardSource)
        {
            var planeName = GAHelper.GetPlaneName(planeCode);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["来源"] = rewardSource;
            dic[rewardSource] = num;
            dic[planeName + "_数量"] = num;

            var eventName = "奖励蓝图";
            OnEvent(eventName, dic, true);

            if ("商店蓝图特惠礼包" == rewardSource)
            {
                OnCustomEvent("购买蓝图礼包", planeName + "蓝图礼包" + num + "张");
            }
        }

        /// <summary>
        /// Carries two entries: the source under a fixed key, and the key count under the source
        /// name.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void RewardChestKey(int amount, string rewardSource)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["来源"] = rewardSource;
            dic[rewardSource] = amount;
            var eventName = "奖励宝箱钥匙";
            OnEvent(eventName, dic, true);
        }

        /// <summary>
        /// When DissectToDetail cannot read the index it returns null and nothing is sent.
        /// Otherwise the reclaim value for that equipment type and level is reported as a reward.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void ReclaimEquipment(string equipFullIdx)
        {
            var detail = EquipmentRecordIndexDetail.DissectToDetail(equipFullIdx);
            if (detail != null)
            {
                Reward(CfgDataCollection.GetEquipmentSynthesizeCfgData().GetReclaim(detail.equipType, detail.level), "回收装备");
            }
        }

        /// <summary>
        /// The active day is appended to the label, so day 3 gives 新手签到_3. GA_DailySignIn uses the
        /// same event name with a different prefix.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_NewbieSignIn(int activeDay)
        {
            OnCustomEvent("签到", "新手签到_" + activeDay);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_DailySignIn(int activeDay)
        {
            OnCustomEvent("签到", "日常签到_" + activeDay);
        }

        /// <summary>
        /// Also counts the chosen plane in the plane ownership event.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveFirstPurchaseIAPReward(string planeCode)
        {
            var parameter = new Dictionary<string, object>();
            parameter.Add("首充战机二选一", "领取" + GAHelper.GetPlaneName(planeCode));
            OnEvent("领取首充礼包", parameter);
            GA_OwnerPlane(planeCode);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_SharePlane()
        {
            OnCustomEvent("点击分享", 1);
        }

        /// <summary>
        /// Turns the result dictionary of one finished battle into the per-mode statistics.
        /// paramDic must hold isFriendlyBattle and hasAnyOtherRealPlayer as bools, because they are
        /// read with the indexer and cast directly; the other fields are read through the DataUtil
        /// helpers. Spectators send nothing.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_BattleFinish(Dictionary<string, System.Object> paramDic)
        {
            if (BattleContext.IsSpectator)
            {
                return;
            }

            string gameMode = DataUtil.TryGetString(paramDic, "gameMode");
            string actMode = DataUtil.TryGetString(paramDic, "actMode");
            int missionId = DataUtil.TryGetInt(paramDic, "missionID");
            bool isFriendlyBattle = (bool)(paramDic["isFriendlyBattle"]);
            int gameResult = DataUtil.TryGetInt(paramDic, "gameResult");
            string planeCode = DataUtil.TryGetString(paramDic, "planeCode");
            string gameTime = DataUtil.TryGetString(paramDic, "gameTime");
            bool hasAnyOtherRealPlayer = (bool)(paramDic["hasAnyOtherRealPlayer"]);
            var gameResultInfo = DataUtil.TryGetDictionary(paramDic, "gameResultInfo");
            var rawMiscData = DataUtil.TryGetDictionary(paramDic, "rawMiscData");
            var curPlayerInfo = DataUtil.TryGetDictionary(paramDic, "curPlayerInfo");

            var miscBattleData = DataUtil.TryGetDictionary(rawMiscData, "Battle");
            var curPlayerIsEn = DataUtil.TryGetInt(curPlayerInfo, "en", 0) == 1;

            string planeName = GAHelper.GetPlaneName(planeCode);
            // Put in front of each result, so win rates can be split between real and AI
            // opponents.
            string userNameStr = hasAnyOtherRealPlayer ? "真人-" : "AI-";
            BattleId.GameMode enumGameMode = BattleId.GameMode.Undefined;
            BattleId.ActMode enumActMode = BattleId.ActMode.UNDEF;
            // Mode strings that are not names in the enum keep the Undefined and UNDEF defaults.
            // An undefined game mode falls to the default branch, and an undefined activity mode
            // takes the plain 2v2 path.
            if (Enum.IsDefined(typeof(BattleId.GameMode), gameMode))
            {
                enumGameMode = (BattleId.GameMode)Enum.Parse(typeof(BattleId.GameMode), gameMode);
            }
            if (Enum.IsDefined(typeof(BattleId.ActMode), actMode))
            {
                enumActMode = (BattleId.ActMode)Enum.Parse(typeof(BattleId.ActMode), actMode);
            }

            switch (enumGameMode)
            {
                case BattleId.GameMode.GT_FFA_1V1:
                    // A medal bracket label such as 勋章[500-1000], which OnEvent later rewrites to
                    // 勋章_500_1000_.
                    string localmedalInt = "勋章[" + PointInterval(UserProfile.Inst.Medal) + "]";
                    if (isFriendlyBattle)
                    {
                        // Only the Photon master client sends the battle count, so each room
                        // counts once. The plane-usage and win-rate events below are sent by every
                        // client for its own player.
                        if (Photon.Pun.PhotonNetwork.IsMasterClient)
                        {
                            OnCustomEvent("组队-友谊战-1V1次数", "总次数");
                        }
                        // Friendly battles send their own set of plane usage, plane win rate and
                        // medal bracket win rate, and also fall through to the general set below.
                        OnCustomEventWithKey("组队-友谊战-1V1飞机使用频次", localmedalInt, planeName, false);
                        OnCustomEventWithKey("组队-友谊战-1V1飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                        OnCustomEventWithKey("组队-友谊战-1V1各勋章区间胜率", localmedalInt, userNameStr + LocalGameResult(gameResult), false);
                    }

                    if (Photon.Pun.PhotonNetwork.IsMasterClient)
                    {
                        OnCustomEvent("联机对战-1V1次数", 1);

                    }
                    OnCustomEventWithKey("联机对战-1V1飞机使用频次", localmedalInt, planeName, false);
                    OnCustomEventWithKey("联机对战-1V1飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                    OnCustomEventWithKey("联机对战-1V1各勋章区间胜率", localmedalInt, userNameStr + LocalGameResult(gameResult), false);
                    break;
                case BattleId.GameMode.GT_FFA_2V2:
                    string localmedalInt2 = "勋章[" + PointInterval(UserProfile.Inst.Medal) + "]";
                    if (isFriendlyBattle)
                    {
                        if (Photon.Pun.PhotonNetwork.IsMasterClient)
                        {
                            OnCustomEvent("组队-友谊战-2V2次数", "总次数");
                        }
                        OnCustomEventWithKey("组队-友谊战-2V2飞机使用频次", localmedalInt2, planeName, false);
                        OnCustomEventWithKey("组队-友谊战-2V2飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                        OnCustomEventWithKey("组队-友谊战-2V2各勋章区间胜率", localmedalInt2, userNameStr + LocalGameResult(gameResult), false);
                    }
                    // Without an activity mode, the battle counts as a plain 2v2. With one, it is
                    // reported as that activity's mission, keyed by mission id, with the result
                    // and the game time.
                    if (enumActMode == BattleId.ActMode.UNDEF)
                    {
                        if (Photon.Pun.PhotonNetwork.IsMasterClient)
                        {
                            OnCustomEvent("联机对战-2V2次数", 1);
                            // The team count is also sent when curPlayerInfo marks the master
                            // client's own player with en == 1.
                            if (curPlayerIsEn)
                            {
                                OnCustomEvent("组队-联机对战-2V2次数", 1);
                            }
                        }
                    }
                    else
                    {
                        var actModeName = GAHelper.GetActModeName(enumActMode);
                        var paramDicMissionType = new Dictionary<string, object>();
                        paramDicMissionType[missionId.ToString() + "胜场,胜率"] = userNameStr + LocalGameResult(gameResult);
                        paramDicMissionType[missionId.ToString() + "胜场,耗时"] = gameTime;
                        OnCustomEventWithParam("任务关卡-" + actModeName + "胜率", paramDicMissionType, false);
                        OnCustomEvent("任务关卡-级别挑战赛战斗次数", actModeName + "-" + missionId.ToString() + "胜场");
                    }
                    OnCustomEventWithKey("联机对战-2V2飞机使用频次", localmedalInt2, planeName, false);
                    OnCustomEventWithKey("联机对战-2V2飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                    OnCustomEventWithKey("联机对战-2V2各勋章区间胜率", localmedalInt2, userNameStr + LocalGameResult(gameResult), false);
                    // Players marked with en == 1 send team copies of the usage and win-rate
                    // events as well.
                    if (curPlayerIsEn)
                    {
                        OnCustomEventWithKey("组队-联机对战-2V2飞机使用频次", localmedalInt2, planeName, false);
                        OnCustomEventWithKey("组队-联机对战-2V2飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                        OnCustomEventWithKey("组队-联机对战-2V2各勋章区间胜率", localmedalInt2, userNameStr + LocalGameResult(gameResult), false);
                    }
                    break;
                case BattleId.GameMode.GT_FFA_4V4:
                    // The 4v4 branch follows the 1v1 layout, plus the team copies for players
                    // marked with en.
                    string local4gmedalInt = "勋章[" + PointInterval(UserProfile.Inst.Medal) + "]";
                    if (isFriendlyBattle)
                    {
                        if (Photon.Pun.PhotonNetwork.IsMasterClient)
                        {
                            OnCustomEvent("组队-友谊战-4V4次数", "总次数");
                        }
                        OnCustomEventWithKey("组队-友谊战-4V4飞机使用频次", local4gmedalInt, planeName, false);
                        OnCustomEventWithKey("组队-友谊战-4V4飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                        OnCustomEventWithKey("组队-友谊战-4V4各勋章区间胜率", local4gmedalInt, userNameStr + LocalGameResult(gameResult), false);
                    }
                    if (Photon.Pun.PhotonNetwork.IsMasterClient)
                    {
                        OnCustomEvent("联机对战-4V4次数", 1);
                    }
                    OnCustomEventWithKey("联机对战-4V4飞机使用频次", local4gmedalInt, planeName, false);
                    OnCustomEventWithKey("联机对战-4V4飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                    OnCustomEventWithKey("联机对战-4V4各勋章区间胜率", local4gmedalInt, userNameStr + LocalGameResult(gameResult), false);
                    if (curPlayerIsEn)
                    {
                        OnCustomEventWithKey("组队-联机对战-4V4飞机使用频次", local4gmedalInt, planeName, false);
                        OnCustomEventWithKey("组队-联机对战-4V4飞机的胜率", planeName, userNameStr + LocalGameResult(gameResult), false);
                        OnCustomEventWithKey("组队-联机对战-4V4各勋章区间胜率", local4gmedalInt, userNameStr + LocalGameResult(gameResult), false);
                    }
                    break;
                // Every wave before the last one reached is reported as a win. The last wave gets
                // the real result only when it equals the config's MaxWave; otherwise it counts as
                // a loss. Example: MaxWave 10 and 3 waves reached give 01波 win, 02波 win, 03波 loss.
                // PadLeft makes each wave number two digits.
                case BattleId.GameMode.GT_DRGHOST_BATTLE:
                    int waveNum = FightStatusDataMgr.MaxWave;
                    OnCustomEvent("任务关卡-幽灵博士战斗次数", waveNum.ToString().PadLeft(2, '0') + "波");

                    var paramDicMision = new Dictionary<string, object>();
                    for (int i = 1; i <= waveNum; i++)
                    {
                        var iStr = i.ToString().PadLeft(2, '0') + "波,胜率";
                        if (i == waveNum)
                        {
                            if (i == CfgDataCollection.GetDrGhostMissionCfgData().MaxWave)
                            {
                                paramDicMision[iStr] = LocalGameResult(gameResult);
                            }
                            else
                            {
                                paramDicMision[iStr] = "失败";
                            }
                        }
                        else
                        {
                            paramDicMision[iStr] = "胜利";
                        }
                    }
                    OnCustomEventWithParam("任务关卡-幽灵博士胜率", paramDicMision, false);
                    break;
                case BattleId.GameMode.GT_COLSATO_BATTLE:
                    // Both commander modes use the mission id directly as the stage label, with
                    // the result and the game time.
                    OnCustomEvent("任务关卡-萨托上校战斗次数", missionId.ToString() + "阶段");
                    var paramDicColSato = new Dictionary<string, object>();
                    paramDicColSato[missionId.ToString() + "阶段,胜率"] = LocalGameResult(gameResult);
                    paramDicColSato[missionId.ToString() + "阶段,耗时"] = gameTime;
                    OnCustomEventWithParam("任务关卡-萨托上校胜率", paramDicColSato, false);
                    break;
                case BattleId.GameMode.GT_LTGENVICTOR_BATTLE:
                    OnCustomEvent("任务关卡-维克多中将战斗次数", missionId.ToString() + "阶段");
                    var paramDicVictor = new Dictionary<string, object>();
                    paramDicVictor[missionId.ToString() + "阶段,胜率"] = LocalGameResult(gameResult);
                    paramDicVictor[missionId.ToString() + "阶段,耗时"] = gameTime;
                    OnCustomEventWithParam("任务关卡-维克多中将胜率", paramDicVictor, false);
                    break;
                case BattleId.GameMode.GT_ALIENATTACK_BATTLE:
                case BattleId.GameMode.GT_MONSTER_BATTLE:
                case BattleId.GameMode.GT_WORLDBOSS_BATTLE:
                    var stageModeName = GAHelper.GetGameModeName(enumGameMode);
                    var paramDicStage = new Dictionary<string, object>();
                    // missionId is shifted by one for the label, so mission 0 is reported as stage
                    // 1.
                    paramDicStage[(missionId + 1).ToString() + "阶段,胜率"] = LocalGameResult(gameResult);
                    paramDicStage[(missionId + 1).ToString() + "阶段,耗时"] = gameTime;
                    OnCustomEventWithParam("任务关卡-" + stageModeName + "胜率", paramDicStage, false);
                    break;
                // Counts the non-AI players in the Players section of rawMiscData and notes
                // whether any AI took part.
                case BattleId.GameMode.GT_TFH_BATTLE:
                    var userNum = 0;
                    var hasAI = false;
                    var playerInfoPacked = DataUtil.TryGetDictionary(rawMiscData, "Players");

                    foreach (var kv in playerInfoPacked.Values)
                    {
                        var isAI = DataUtil.TryGetInt(kv as Dictionary<string, object>, "ai", 0) == 1;
                        if (!hasAI && isAI) { hasAI = true; }
                        if (!isAI) { userNum++; }
                    }
                    var battleData = DataUtil.TryGetDictionary(rawMiscData, "Battle");
                    var isQf = DataUtil.TryGetInt(battleData, "QF", 0) == 1;
                    var territoryName = GAHelper.GetTerritoryName(DataUtil.TryGetInt(battleData, "Territory", 0), needZone: false);

                    // Here the prefix is AI- when any AI is in the battle, which is based on
                    // different data than userNameStr.
                    string hasAIStr = hasAI ? "AI-" : "真人-";
                    string gmedalInt = "勋章[" + PointInterval(UserProfile.Inst.Medal) + "]";
                    OnCustomEventWithKey("世界争霸赛-飞机使用频次", territoryName, planeName, false);
                    OnCustomEventWithKey("世界争霸赛-飞机的胜率", planeName, hasAIStr + LocalGameResult(gameResult), false);
                    OnCustomEventWithKey("世界争霸赛-各勋章区间胜率", gmedalInt, hasAIStr + LocalGameResult(gameResult), false);
                    // Nothing is sent when no real player is found, which also keeps the division
                    // below from dividing by zero.
                    if (userNum != 0)
                    {
                        var dic = new Dictionary<string, object>() { { "领土名", territoryName } };
                        var camp = (Camp)(byte)DataUtil.TryGetInt(curPlayerInfo, "c", 0);
                        // Success means camp Red with gameResult 1, or camp Blue with gameResult
                        // -1.
                        bool isSuccess = (camp == Camp.Red && gameResult == 1) || (camp == Camp.Blue && gameResult == -1);
                        // Each real player's client adds 1/userNum. With 2 real players each sends
                        // a half, so the values sent for one battle add up to 1 when every real
                        // player reports. Like every value, it reaches the SDK as a string.
                        dic.Add("进攻" + (isSuccess ? "成功" : "失败") + "-" + (isQf ? "无人应战" : "有人应战"), 1 / (double)userNum);
                        OnEvent("世界争霸赛-战斗次数", dic);
                    }
                    break;

                // Only planes whose category value is 3 or more are reported, one event per trait
                // slot. Slot 0 is labeled as the exclusive trait and later slots as numbered
                // secondary traits. A CharFullTypeId of "0" is labeled as none.
                case BattleId.GameMode.GT_COLLEGE_BATTLE:
                    PlaneCategory catogery = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode).Category;
                    int level = Dravinix.ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
                    var catoStr = string.Format("{0}级飞机-{1}-{2}级", catogery, planeName, level);

                    var charList = Dravinix.ProfileMgr.PlaneCharacterProfile.GetPlaneChar(planeCode);
                    // A plane without trait data gives a count of 0, so the loop sends nothing.
                    int iCount = (charList == null) ? 0 : charList.Count;

                    for (int i = 0; i < iCount; i++)
                    {
                        var charInfo = charList[i];
                        var charType = (charInfo.CharFullTypeId == "0") ? "无" : Dravinix.UIDataUtils.GetPlaneCharName(charInfo.CharFullTypeId);
                        var charIdx = (i == 0) ? "专属特性" : string.Format("附属特性{0}", i);

                        if ((int)catogery >= 3)
                        {
                            var eventNmae = "冠军杯总决赛飞机使用情况";
                            var parameters = new Dictionary<string, object>() { { catoStr, string.Format("{0}-{1}-{2}", charIdx, charType, charInfo.CharLevel) } };
                            OnEvent(eventNmae, parameters);
                        }
                    }
                    break;
                // Passes the gameResultInfo object to GA_AirbaseGameOver, which expects a
                // BattleResultDataAirbase there. The destroyed facility ids from the Battle
                // section are passed on as well, each parsed from its string form.
                case BattleId.GameMode.GT_AIRBASE_BATTLE:
                    if (paramDic.TryGetValue("gameResultInfo", out var gameResultData))
                    {
                        GA_AirbaseGameOver((Dravinix.BattleResultCalc.BattleResultDataAirbase)gameResultData);
                    }
                    var destroyListRaw = DataUtil.TryGetList(miscBattleData, "destroyFacilityIds");
                    var destroyList = destroyListRaw?.Select(rawId => int.Parse(rawId.ToString())).ToList();
                    GA_AirbaseAttackFacilities(destroyList);
                    break;
                default:
                    // Only mode strings that start with Map_ are reported. Boss battles use the
                    // boss config's displayLev when it exists, otherwise the mission id. Other map
                    // modes use the mission id as the level.
                    if (gameMode.StartsWith("Map_"))
                    {
                        if (enumGameMode == BattleId.GameMode.GT_BOSS_BATTLE)
                        {
                            string bossName = GAHelper.GetBossName(missionId);

                            var paramDic_boss = new Dictionary<string, object>();
                            var _bossLevel = missionId;
                            Map_BossData bossData = CfgDataCollection.GetMapBossDataMgr().GetBossData(missionId);
                            if (bossData != null)
                            {
                                _bossLevel = bossData.displayLev;
                            }
                            OnCustomEvent("任务关卡-" + bossName + "战斗次数", _bossLevel.ToString() + "级");
                            paramDic_boss[_bossLevel.ToString() + "级,胜率"] = LocalGameResult(gameResult);
                            paramDic_boss[_bossLevel.ToString() + "级,耗时"] = gameTime;
                            OnCustomEventWithParam("任务关卡-" + bossName + "胜率", paramDic_boss, false);
                        }
                        else
                        {
                            var gameModeName = GAHelper.GetGameModeName(enumGameMode);
                            OnCustomEvent("任务关卡-" + gameModeName + "战斗次数", missionId.ToString() + "级");
                            // Plane usage is grouped by level in steps of 10: mission 23 gives
                            // 关卡级别[21-30].
                            OnCustomEventWithKey("任务关卡-各级别飞机使用频次", "关卡级别[" + CalcInterval(missionId, 10) + "]", planeName, false);
                            var paramDicMission = new Dictionary<string, object>();
                            paramDicMission[missionId.ToString() + "级,胜率"] = LocalGameResult(gameResult);
                            paramDicMission[missionId.ToString() + "级,耗时"] = gameTime;
                            OnCustomEventWithParam("任务关卡-" + gameModeName + "胜率", paramDicMission, false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 1 is a win, -1 is a loss, and any other value, including 0, is a draw.
        /// </summary>
        private static string LocalGameResult(int gameResult)
        {
            if (gameResult == 1) { return "胜利"; }
            if (gameResult == -1) { return "失败"; }
            return "平局";
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveLimitedTimeActivityCompleteBox(BattleId.GameMode gameMode)
        {
            var detail = GAHelper.GetGameModeName(gameMode);
            // The event name is 完成 followed by the mode's display name, with the value 1.
            OnCustomEvent("完成" + detail, 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_TapTutorial()
        {
            OnCustomEvent("点击教程", 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_TapVideoAd()
        {
            OnCustomEvent("点击免费视频广告", 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_TapPointWallAd()
        {
            OnCustomEvent("点击积分墙广告", 1);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ImmediatelyOpenChestByKey()
        {
            OnCustomEvent("提前开启战斗宝箱", "用钥匙");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ImmediatelyOpenChestByDiamond()
        {
            OnCustomEvent("提前开启战斗宝箱", "用钻石");
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_DonationRequest(string planeCode)
        {
            string planeName = GAHelper.GetPlaneName(planeCode);
            OnCustomEvent("请求蓝图", planeName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_UpdateLeague(int league)
        {
            var leagueName = GAHelper.GetMilitaryRank(league);
            OnCustomEvent("进入联赛", leagueName);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_OpenChest(List<RewardContentItem> chestContent, string chestType)
        {
            // Sends the chest-opening event first, then each chest item as a reward with the chest
            // type as its source.
            OnCustomEvent("打开宝箱", chestType);
            Reward_Contents(chestContent, chestType);
        }

        /// <summary>
        /// When IsRegisterAfter270 is false, only one event with the task id is sent. Otherwise idx
        /// picks the tier label: 0 gives 0, 1 gives 60, 2 gives 128, and any other idx keeps 0. The
        /// reward string is looked up with the same registration flag.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveFundation(int taskId, int idx)
        {
            if (!ProfileMgr.FundationProfile.IsRegisterAfter270())
            {
                OnCustomEvent("成长基金", taskId + "阶");
                return;
            }

            int remainTime = 0;

            switch (idx)
            {
                case 0:
                    remainTime = 0;
                    break;
                case 1:
                    remainTime = 60;
                    break;
                case 2:
                    remainTime = 128;
                    break;
            }
            RewardTaskCfgItem tmpTaskData = CfgDataCollection.GetFundationCfgData().GetTaskList(ProfileMgr.FundationProfile.IsRegisterAfter270())[taskId];//传入的taskId就是taskIdx
            string tmpRwdStr = CfgDataCollection.GetFundationCfgData().GetRewardStr(taskId, idx, ProfileMgr.FundationProfile.IsRegisterAfter270());

            var eventName = "成长基金（新）";
            var parameters = new Dictionary<string, object>() { { remainTime + "元成长基金", tmpTaskData.targetAmount + "级奖励" + GA.GAHelper.GetRewardsDes(tmpRwdStr) } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The festival tag with Login removed is the key for the display name. An unknown
        /// festivalId sends nothing.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveFestivalLoginRwd(int festivalId, int dayIdx)
        {
            var periodDetail = CfgDataCollection.GetFestivalLoginRwdCfgData().GetFestival(festivalId);
            if (periodDetail != null)
            {
                var tag = periodDetail.tag.Replace("Login", string.Empty);
                OnCustomEvent(CfgDataCollection.GetOAFestivalNamesCfgData().GetOAFestivalName(tag) + "登陆", "第" + dayIdx.ToString() + "天");
            }
        }

        /// <summary>
        /// Each output resource becomes k1-k2:amount, joined with commas, with the trailing comma
        /// trimmed. HandleMsg then turns commas and hyphens into underscores, so
        /// R-gold:100,R-diamond:5 arrives as R_gold:100_R_diamond:5.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_FestivalExchange(int periodId, int voucherId)
        {
            var periodDetail = CfgDataCollection.GetFestivalExchangeCfgData().GetPeriod(periodId);
            if (periodDetail != null)
            {
                var voucherWrapper = periodDetail.GetFestivalExchangeVoucher(voucherId);
                if (voucherWrapper != null)
                {
                    var outputString = string.Empty;
                    foreach (var voucher in voucherWrapper.toRes)
                    {
                        outputString += $"{voucher.k1}-{voucher.k2}:{voucher.amount},";
                    }
                    OnCustomEvent(GAHelper.GetFestivalEventName(periodDetail.tag), outputString.TrimEnd(','));
                }
            }
        }

        /// <summary>
        /// Shared by the periodic reward methods below. A null period, or a taskIdx at or past the
        /// end of taskList, sends nothing. The value is the task target name and amount, and the
        /// event name comes from the period tag.
        /// </summary>
        private static void GA_ReceiveOATaskReward(RewardTaskPeriod period, int taskIdx)
        {
            if (period == null)
            {
                return;
            }
            if (taskIdx < period.taskList.Count)
            {
                var task = period.taskList[taskIdx];
                var desc = GAHelper.GetOATaskName(task.targetType) + ":" + task.targetAmount;
                OnCustomEvent(GAHelper.GetFestivalEventName(period.tag), desc);
            }
        }

        /// <summary>
        /// Each of these wrappers differs from the others only in the config collection it reads
        /// the period from.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveBigFightRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetBigFightRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveSumFFRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetSumFestivalFightRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveDailyFFRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveSumRechargeRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetSumRechargeRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveDailyRechargeRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetDailyRechargeRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveSumConsumeRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetSumConsumeRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        [Conditional("USE_TALKINGDATA")]
        public static void GA_ReceiveDailyConsumeRwd(int periodId, int taskIdx)
        {
            GA_ReceiveOATaskReward(CfgDataCollection.GetDailyConsumeRwdCfgData().GetPeriod(periodId), taskIdx);
        }

        //萨托上校
        [Conditional("USE_TALKINGDATA")]
        public static void GA_JoinColSato()
        {
            // Counts participation once per week and daily id. The stored value joins the first
            // day of the week with the id from CalcOpenStatus, so a new id in the same week counts
            // again. An id of 0 or less sends nothing.
            var prefKey = "GA_JoinColSato";
            var savedDate = ProfileMgr.LocalUserProfile.Prefs.GetString(prefKey);
            var now = TimeManager.Inst.ClientTrustyNowTime;
            var colSatoCfgData = CfgDataCollection.GetColSatoCfgData();
            int restTime;
            var dailyId = colSatoCfgData.CalcOpenStatus(now, out restTime);
            if (dailyId > 0)
            {
                var date = TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd") + "_" + dailyId.ToString();
                if (savedDate != date)
                {
                    ProfileMgr.LocalUserProfile.Prefs.SetString(prefKey, date);
                    OnCustomEventWithKey("游戏参与人数统计", "萨托上校参与人数", 1, false);
                }
            }
        }

        //维克多中将
        [Conditional("USE_TALKINGDATA")]
        public static void GA_JoinLtGenVictor()
        {
            // Same week-plus-daily-id rule as GA_JoinColSato, with its own prefs key.
            var prefKey = "GA_JoinLtGenVictor";
            var savedDate = ProfileMgr.LocalUserProfile.Prefs.GetString(prefKey);
            var now = TimeManager.Inst.ClientTrustyNowTime;
            var victorCfgData = CfgDataCollection.GetLtGenVictorCfgData();
            int restTime;
            var dailyId = victorCfgData.CalcOpenStatus(now, out restTime);
            if (dailyId > 0)
            {
                var date = TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd") + "_" + dailyId.ToString();
                if (savedDate != date)
                {
                    ProfileMgr.LocalUserProfile.Prefs.SetString(prefKey, date);
                    OnCustomEventWithKey("游戏参与人数统计", "维克多中将参与人数", 1, false);
                }
            }
        }

        /// <summary>
        /// 幽灵博士参与人数
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_AttackDrGhost()
        {
            // Participants are counted once per calendar day of ClientTrustyNowTime. Attempts are
            // counted on every call.
            var prefKey = "GA_AttackDrGhost";
            var today = TimeManager.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
            var savedDate = ProfileMgr.LocalUserProfile.Prefs.GetString(prefKey);
            if (savedDate != today)
            {
                ProfileMgr.LocalUserProfile.Prefs.SetString(prefKey, today);
                OnCustomEventWithKey("游戏参与人数统计", "幽灵博士参与人数", 1, false);
            }
            OnCustomEventWithKey("游戏参与人数统计", "幽灵博士参与次数", 1, false);
        }

        /// <summary>
        /// Display names of the tutorial stages. GA_TutorialStep(stage, name) indexes this table
        /// directly, so a stage missing here makes it throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<TutorialStage, string> StageNameDic = new Dictionary<TutorialStage, string>
        {
            {TutorialStage.Fight, "引导战场内操作"},
            {TutorialStage.ChangeName, "修改名字"},
            {TutorialStage.NewbieReward, "获得新手奖励"},
            {TutorialStage.FightButton, "引导如何进入战场"},
            {TutorialStage.OpenChest, "打开宝箱"},
            {TutorialStage.LevelUp, "蓝图升级"},
            {TutorialStage.UpgradeTech, "升级科技"},
            {TutorialStage.ChangeAirPlane, "切换飞机"},
            {TutorialStage.PilotCollege, "飞行员学院"},
            {TutorialStage.Weapon, "切换武器"},
            {TutorialStage.PilotCollegeTips, "飞行员学院提示"},
            {TutorialStage.Character, "特性"},
            {TutorialStage.MapRefresh, "地图刷新"},
            {TutorialStage.KeyOpenChest, "钥匙开箱"},
            {TutorialStage.Level1V1, "等级挑战赛"},
            {TutorialStage.PlaneStrengthen, "原型装备"},
            {TutorialStage.SquadUnlock, "战队解锁"},
            {TutorialStage.FriendsUnlock, "好友解锁"},
            {TutorialStage.Lab, "实验室"},
            {TutorialStage.PlatoonUnlock, "组队解锁"},
            {TutorialStage.TerritoryWarsUnlock, "争霸赛解锁"},
            {TutorialStage.BlueprintTransform, "蓝图道具"},
            {TutorialStage.SeasonManualUnlock, "赛季手册解锁"},
        };

        /// <summary>
        /// Display names of the tutorial steps. Steps not listed here are not reported. The leading
        /// number is the step's position inside its stage, and two steps may share the same label.
        /// </summary>
        private static readonly Dictionary<TutorialStep, string> StateNameDic = new Dictionary<TutorialStep, string>
        {
            {TutorialStep.Jessicaask, "1.杰西卡欢迎点继续"},
            {TutorialStep.NameCardask, "2.取名提示点继续"},
            {TutorialStep.NameChangeask, "3.输入名字点确定"},
            {TutorialStep.TeamAProfileask, "1.飞机和奖励提示点确定"},
            {TutorialStep.MaxAddition, "2.获得新手奖励"},
            {TutorialStep.TeamAask, "1.进入战斗对话"},
            {TutorialStep.TeamA1ask, "2.点击地图按钮"},
            {TutorialStep.TeamA2ask, "3.点击防卫关卡按钮"},
            {TutorialStep.TeamA3ask, "4.点击攻击按钮"},
            {TutorialStep.TeamA5 , "1.完成后返回地图"},
            {TutorialStep.TeamA6 , "2.点击箱子"},
            {TutorialStep.TeamA6IAP , "3.点击“立即打开”按钮"},
            {TutorialStep.TransferJessicaask, "1.大地图点击“返回”按钮"},
            {TutorialStep.TransferJessicaask1, "2.主界面点击“改造”按钮"},
            {TutorialStep.BlueprintAsk2, "3.进入蓝图分页点击飞机蓝图"},
            {TutorialStep.TransferJessica1, "4.蓝图升级弹框中点击“金币”按钮"},
            {TutorialStep.TransferJessicaask3, "1.点击“研究所”按钮"},
            {TutorialStep.TransferJessicaask4, "1.点击“研究所”按钮"},
            {TutorialStep.TransferJessica4, "2.点击第一个科技图标"},
            {TutorialStep.TransferJessicaask5, "3.升级科技框中点击“升级”按钮"},
            {TutorialStep.TransferJessica6, "4.升级成功点击“X”按钮"},
            {TutorialStep.TransferJessicaask6, "5.返回科技界面点击返回图标"},
            {TutorialStep.TransferJessicaask7, "1.机库中点击右箭头切换飞机"},
            {TutorialStep.TransferJessica7, "2.点击左箭头切回飞机"},
            {TutorialStep.PilotCollege_1, "1.点击飞行员学院按钮"},
            {TutorialStep.PilotCollege_2, "2.点击领取按钮"},
            {TutorialStep.PilotCollege_3, "3.点击关闭按钮"},
            {TutorialStep.Weapon_1, "1.点击导弹按钮"},
            {TutorialStep.Weapon_2, "2.点击机炮按钮"},
            {TutorialStep.Weapon_3, "3.点击导弹的激活按钮"},
            {TutorialStep.Weapon_4, "4.点击机炮分页按钮"},
            {TutorialStep.Weapon_5, "5.点击机炮的激活按钮"},
            {TutorialStep.Weapon_6, "6.点击返回按钮"},
            {TutorialStep.PilotCollegePop, "1.飞行员学院引导对话"},
            {TutorialStep.PilotCollege, "2.点击飞行员学院按钮"},
            {TutorialStep.Character_click, "1.研究所点特性1图标"},
            {TutorialStep.FriendsUnlock, "1.好友解锁"},
            {TutorialStep.PlatoonUnlock, "1.组队解锁"},
            {TutorialStep.TerritoryWarsUnlock, "1.争霸赛解锁"},
            {TutorialStep.MapRefresh0, "1.地图刷新指引"},
            {TutorialStep.TransferJessica8, "1.首次获得非木质宝箱点击箱子"},
            {TutorialStep.TransferJessica9, "2. 战斗宝箱界面点击箱子"},
            {TutorialStep.TransferJessica13, "3.点击“立即打开”按钮"},
            {TutorialStep.Level1v1Ask1, "1.级别挑战赛解锁"},
            {TutorialStep.SquadUnlock, "1.战队解锁"},
            {TutorialStep.TransferJessicaask18, "1.8级点击“改造”按钮"},
            {TutorialStep.TransferJessica17, "2.点击普通引擎图标"},
            {TutorialStep.TransferJessica18, "3.制造装备框中点击普通齿轮按钮"},
            {TutorialStep.TransferJessica19, "4.点击“好的”按钮"},
            {TutorialStep.TransferJessica20, "5.点击“安装”按钮"},
            {TutorialStep.PlaneStrengthen, "1.原型装备解锁"},
            {TutorialStep.PlaneStrengthenAsk, "1.蓝图解锁对话"},
            {TutorialStep.PlaneStrengthenAsk2, "2.点击改造按钮"},
            {TutorialStep.PlaneStrengthenAsk3, "3.蓝图解锁对话"},
            {TutorialStep.PlaneStrengthenAsk4, "5.点击蓝图转换卡卡片"},
            {TutorialStep.SeasonManualUnlockAsk, "1.赛季手册解锁"}
        };

        /// <summary>
        /// Finds the step's stage through TutorialUtils.GetStage and reports the step under that
        /// stage.
        /// </summary>
        [Conditional("USE_TALKINGDATA")]
        public static void GA_TutorialStep(TutorialStep state)
        {
            if (!StateNameDic.TryGetValue(state, out var stateName))
            {
                return;
            }
            GA_TutorialStep(TutorialUtils.GetStage(state), stateName);
        }

        /// <summary>
        /// The stage label is the enum value plus one, then the stage name; an enum value of 4
        /// gives a label starting with 5_. While _init is set, the step is also sent to
        /// TalkingData's guide tracking.
        /// </summary>
        public static void GA_TutorialStep(TutorialStage stage, string stateName)
        {
            var stageName = $"{(int)stage + 1}_{StageNameDic[stage]}";
            var eventName = "新手教程";
            var parameters = new Dictionary<string, object>() { { stageName, stateName } };
            OnEvent(eventName, parameters);
            if (_init)
            {
                TalkingDataSDK.OnGuideFinished(Dravinix.Realtime.RealtimeMgr.Inst.ClientId, stateName);
            }
        }

        public static void GA_CustomOperation(bool isControlPad)
        {
            // Records the control choice without the player brackets. GA_AirbaseCustomOperation
            // records the same choice under the airbase event.
            OnCustomEventWithKey("自定义操控统计", "操控选择", isControlPad ? "虚拟摇杆" : "重力感应", false);
        }

        public static void GA_AirbaseCustomOperation(bool isControlPad)
        {
            OnCustomEventWithKey("空军基地自定义操控统计", "操控选择", isControlPad ? "虚拟摇杆" : "重力感应", false);
        }

        /// <summary>
        /// The key is the territory's zone and the value its name.
        /// </summary>
        public static void GA_Bid(int territoryId)
        {
            var territory = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
            var name = GAHelper.GetTerritoryName(territoryId);
            var zone = GAHelper.GetTerritoryZone(territory);
            var parameters = new Dictionary<string, object> { { zone, name } };
            OnEvent("世界争霸赛_领土宣战次数", parameters);
        }

        /// <summary>
        /// The task group is taskType / 100, so 106 gives group 1. For task type 106, targetAmount
        /// is set to 10 on the returned info before the labels are built. Groups without a case
        /// leave des empty, and nothing is sent.
        /// </summary>
        public static void GA_PilotAcademy_Receive(int combineId, int typeIdx, int day)
        {
            var info = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademy(combineId, typeIdx);
            string des = string.Empty;
            string finish = string.Empty;

            if (info.taskType == 106)
            {
                info.targetAmount = 10;
            }

            PilotAcademyGroup group = (PilotAcademyGroup)(info.taskType / 100);
            switch (group)
            {
                case PilotAcademyGroup.DailyGift:
                    des = GAHelper.GetValue("DailyBonus", default);
                    finish = GAHelper.GetValue($"NT_{info.taskType}_Des", info.targetAmount);
                    break;
                case PilotAcademyGroup.NewbieTask:
                case PilotAcademyGroup.BonusReward:
                    des = GAHelper.GetValue($"NT_{info.taskType}", default);
                    finish = GAHelper.GetValue($"NT_{info.taskType}_Des", info.targetAmount);
                    break;
            }

            if (!string.IsNullOrEmpty(des))
            {
                OnCustomEventWithKey("飞行员学院任务统计", des, finish + $"_第{day}天", false);
            }
        }

        /// <summary>
        /// Ids 1 to 4 map to box names. Any other id sends the event with an empty value.
        /// </summary>
        public static void GA_PilotAcademy_ReceiveBox(int id)
        {
            var name = string.Empty;
            switch (id)
            {
                case 1:
                    name = "初学者宝箱";
                    break;
                case 2:
                    name = "试飞员宝箱";
                    break;
                case 3:
                    name = "引航员宝箱";
                    break;
                case 4:
                    name = "飞行家宝箱";
                    break;
            }
            var parameters = new Dictionary<string, object> { { "领取飞行员学院宝箱", name } };
            OnEvent("飞行员学院宝箱统计", parameters);
        }

        public static void GA_PilotAcademy_Exchange(int dayIdx)
        {
            // The label combines the diamond price with a description of the parsed reward list.
            var info = CfgDataCollection.GetPilotAcademyCfgData().GetConsumptionInfo(dayIdx);
            var rewardRes = CfgDataUtils.ParseRewardList(info.reward);
            var des = $"超值兑换-使用{info.needDiamond}钻石兑换{GAHelper.GetRewardsDes(rewardRes)}";
            OnCustomEventWithKey("飞行员学院任务统计", "超值兑换", des, false);
        }

        /// <summary>
        /// flag 0 is the free track; any other value is the paid track.
        /// </summary>
        public static void GA_SeasonManualReceive(int level, int flag)
        {
            var eventName = "领取赛季手册奖励";
            var parameters = new Dictionary<string, object>() { { flag == 0 ? "领取免费手册奖励" : "领取王牌手册奖励", level + "级奖励" } };
            OnEvent(eventName, parameters);
        }

        public static void GA_SeasonManualReceiveMail()
        {
            var eventName = "领取赛季手册奖励";
            var parameters = new Dictionary<string, object>() { { "领取王牌宝藏奖励", "邮件领取王牌宝藏" } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Finds the season active at the current server time and falls back to the profile's
        /// season when none is found. The event is sent only when the plane is in that season's
        /// list, numbered from 1. The label always uses the profile's season id.
        /// </summary>
        public static void GA_SeasonManualPlane(string planeCode, bool isBuy)
        {
            var nowTime = TimeManager.Inst.ServerTimestamp;
            var newSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(nowTime);
            var curSeasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            if (newSeason == null)
            {
                newSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(curSeasonId);
            }
            var idx = newSeason.planeList.IndexOf(planeCode);
            if (idx >= 0)
            {
                var eventName = "体验和购买主题战机";
                var parameters = new Dictionary<string, object>() { { isBuy ? "购买主题战机" : "体验主题战机", $"{(isBuy ? "购买" : "体验")}S{curSeasonId}赛季主题战机{idx + 1}-{GAHelper.GetPlaneName(planeCode)}" } };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_SeasonManualBuyLevel(int level)
        {
            var eventName = "购买手册等级";
            var parameters = new Dictionary<string, object>() { {  "购买等级", "购买" + level + "级手册" } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Slot 0 always means activating the exclusive trait. For other slots, isUnlockSlot
        /// chooses between unlocking the slot and activating the trait newly placed in it.
        /// </summary>
        public static void GA_PlaneCharacter(string planeCode, int slotId, bool isUnlockSlot = false)
        {
            var planeName = GAHelper.GetPlaneName(planeCode);
            string des;
            if (slotId == 0)
            {
                var charName = GAHelper.GetPlaneCharName(CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneExclusiveChar(planeCode).CharFullTypeId);
                des = $"激活专属特性-{charName}";
            }
            else if (isUnlockSlot)
            {
                des = "解锁附属特性槽" + slotId;
            }
            else
            {
                var charName = GAHelper.GetPlaneCharName(ProfileMgr.PlaneCharacterProfile.GetPlaneNewSloatChar(planeCode, slotId).CharFullTypeId);
                des = $"激活附属特性{slotId}-{charName}";
            }
            var eventName = "飞机特性";
            var parameters = new Dictionary<string, object>() { { planeName, des } };
            OnEvent(eventName, parameters);
        }

        public static void GA_AddAlternativeCharacter(string planeCode, string chaId, int cnt, int price)
        {
            // 备选特性数据统计
            var planeName = GAHelper.GetPlaneName(planeCode);
            // The trait goes to the plane-trait event keyed by plane name. The price is logged
            // separately as diamond spend; a price of 0 or less logs no spend.
            var charName = GAHelper.GetPlaneCharName(chaId);
            var des = $"备选特性{cnt}_{charName}";
            var eventName = "飞机特性";
            var parameters = new Dictionary<string, object>() { { planeName, des } };
            OnEvent(eventName, parameters);

            // 钻石消耗统计
            Consume("diamond", price, "特性保留");
        }

        /// <summary>
        /// day is 1-based, and the config is read with day - 1.
        /// </summary>
        public static void GA_ReturnLogin(int day)
        {
            var rwd = CfgDataCollection.GetReturnCfgData().GetSumLoginRwd(day - 1);

            var eventName = "老玩家回归-登录";
            var parameters = new Dictionary<string, object>() { { "领取回归登录礼", $"第{day}天-{GAHelper.GetRewardsDes(rwd)}" } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// tabId 0, 1 and 2 name the tab; any other id sends an empty key. taskId is 0-based and
        /// shown as taskId + 1.
        /// </summary>
        public static void GA_ReturnTask(int tabId, int taskId)
        {
            var info = CfgDataCollection.GetReturnCfgData().GetTaskList(tabId)[taskId];
            string tab = string.Empty;
            switch (tabId)
            {
                case 0:
                    tab = "每日任务";
                    break;
                case 1:
                    tab = "进阶任务";
                    break;
                case 2:
                    tab = "闯关任务";
                    break;
            }

            var eventName = "老玩家回归-任务";
            var parameters = new Dictionary<string, object>() { { tab, $"领取任务{taskId + 1}奖励-{GAHelper.GetRewardsDes(info.reward)}" } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// A time of 0 is a free refresh; any other value is shown as the paid refresh count.
        /// </summary>
        public static void GA_ReturnStoreRefresh(int time)
        {
            var eventName = "老玩家回归-商城";
            var parameters = new Dictionary<string, object>() { { "钻石商城刷新", time == 0 ? "免费刷新" : $"付费刷新{time}次" } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The profile's purchase count is looked up with tabId + 1. The doubled braces in the
        /// string produce literal braces, which HandleMsg then replaces, so 兑换物品{X5}-2次 arrives as
        /// 兑换物品_X5__2次.
        /// </summary>
        public static void GA_ReturnStoreBuy(int tabId, int itemId)
        {
            var info = CfgDataCollection.GetReturnCfgData().GetStoreItem(tabId, itemId);
            var time = ProfileMgr.ReturnProfile.GetStoreGoodBuyTime(tabId + 1, info.id);

            var eventName = "老玩家回归-商城";
            var parameters = new Dictionary<string, object>() { { tabId == 0 ? "钻石商城兑换" : "金币商城兑换", $"兑换物品{{{GAHelper.GetRewardName(info.resId)}{info.resAmt}}}-{time}次" } };
            OnEvent(eventName, parameters);
        }

        public static void GA_ReturnGiftBuy(int iapId)
        {
            var name = GAHelper.GetIAPName(iapId);

            var eventName = "老玩家回归-礼包";
            var parameters = new Dictionary<string, object>() { { "礼包购买", name } };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The overload without arguments records the investment purchase. The int overload below
        /// records claiming the return of day time + 1.
        /// </summary>
        public static void GA_ReturnGoodFortune()
        {
            var eventName = "老玩家回归-幸运投资";
            var parameters = new Dictionary<string, object>() { { "6元投资回报", $"充值6元投资" } };
            OnEvent(eventName, parameters);
        }

        public static void GA_ReturnGoodFortune(int time)
        {
            var eventName = "老玩家回归-幸运投资";
            var parameters = new Dictionary<string, object>() { { "6元投资回报", $"领取第{time + 1}天投资回报" } };
            OnEvent(eventName, parameters);
        }

        public static void GA_ReturnRechargeRwd(int stage)
        {
            // stage selects the cumulative recharge tier, and its CNY target appears in the label.
            var info = CfgDataCollection.GetReturnCfgData().GetSumRechargeItem(stage);

            var eventName = "老玩家回归-幸运投资";
            var parameters = new Dictionary<string, object>() { { "累充福利", $"领取累充{info.targetAmt_CNY}元福利" } };
            OnEvent(eventName, parameters);
        }

        public static void GA_PilotLeague_Bind()
        {
            var eventName = "新兵邀请";
            var parameters = new Dictionary<string, object>
            {
                {"绑定好友", "完成好友绑定"},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Tab 0 is the daily list and uses TargetAmount. Other tabs use Data and also append the
        /// reward description. For UserLevelup tasks the number is shown as a military rank name.
        /// </summary>
        public static void GA_PilotLeague_ReceiveTask(int tabIndex, int taskIndex, int finishNum)
        {
            var isDaily = tabIndex == 0;
            var inviteTaskData = CfgDataCollection.GetInviteCfgData().GetTask(isDaily, taskIndex);
            var typeNum = isDaily ? inviteTaskData.TargetAmount : inviteTaskData.Data;
            var data = inviteTaskData.Type == InviteTaskType.UserLevelup ? GAHelper.GetMilitaryRank(typeNum) : typeNum.ToString();
            var typeDesc = $"{GAHelper.GetValue($"InviteTask_{inviteTaskData.Type}", data)}_{finishNum}人达成";
            if (!isDaily)
            {
                typeDesc += $"_{GAHelper.GetRewardsDes(inviteTaskData.Rewards)}";
            }

            var eventName = "新兵邀请";
            var parameters = new Dictionary<string, object>
            {
                {isDaily? "邀请好友": "领取联盟任务奖励", typeDesc},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// In group battles the group letter is the last character of the GroupId enum name, so
        /// GroupA gives A. Other group types, and battles with no group found, send nothing.
        /// </summary>
        public static void GA_ChampionsLeague_QuickOver(BattleId.GameMode gameMode, int battleId)
        {
            switch (gameMode)
            {
                case BattleId.GameMode.GT_CLGROUP_BATTLE:
                    var group = Dravinix.MonoSingleton<Dravinix.Realtime.CLGroupMgr>.Inst.GetCLGroupByBattleId(battleId);
                    if (group == null)
                    {
                        return;
                    }
                    switch (group.GroupId)
                    {
                        case Dravinix.Realtime.ChampionsLeague_GroupType.GroupA:
                        case Dravinix.Realtime.ChampionsLeague_GroupType.GroupB:
                        case Dravinix.Realtime.ChampionsLeague_GroupType.GroupC:
                        case Dravinix.Realtime.ChampionsLeague_GroupType.GroupD:
                            var g = group.GroupId.ToString().Last();
                            var eventName1 = "冠军杯挑战赛";
                            var parameters1 = new Dictionary<string, object>()
                            {
                                { "小组赛", $"{g}组弃权人数"},
                            };
                            OnEvent(eventName1, parameters1);
                            break;
                    }
                    break;
                case BattleId.GameMode.GT_CHAMPIONS_LEAGUE:
                    var eventName2 = "冠军杯挑战赛";
                    var parameters2 = new Dictionary<string, object>()
                    {
                        { "总决赛", "弃权人数"}
                    };
                    OnEvent(eventName2, parameters2);
                    break;
            }
        }

        /// <summary>
        /// The first event fires when TodayJoinedBattleIndex is 0. The other two compare stored
        /// counts with this battle's result: a stored 7 wins plus a win (win == 1), or a stored 2
        /// losses plus a loss (win == -1).
        /// </summary>
        public static void GA_ChampionsLeague_GameOver(int win)
        {
            if (Dravinix.ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex == 0)
            {
                var eventName1 = "冠军杯挑战赛";
                var parameters1 = new Dictionary<string, object>()
                {
                    { "入围赛", "参与人数"}
                };
                OnEvent(eventName1, parameters1);
            }
            // 入围赛8场全胜
            if (Dravinix.ProfileMgr.ChampionsLeagueProfile.TodayWinCnt == 7 && (win == 1))
            {
                var eventName2 = "冠军杯挑战赛";
                var parameters2 = new Dictionary<string, object>()
                {
                    { "入围赛", "8场全胜人数"}
                };
                OnEvent(eventName2, parameters2);
            }
            // 入围赛3场全败
            if (Dravinix.ProfileMgr.ChampionsLeagueProfile.TodayLoseCnt == 2 && (win == -1))
            {
                var eventName3 = "冠军杯挑战赛";
                var parameters3 = new Dictionary<string, object>()
                {
                    { "入围赛", "3场全败人数"}
                };
                OnEvent(eventName3, parameters3);
            }
        }

        /// <summary>
        /// Each stake sends two events: one participation count and one keyed by the gold amount
        /// staked.
        /// </summary>
        public static void GA_ChampionsLeague_Stake(ChampionsLeagueStakeType stakeType, int stakeGold)
        {
            switch (stakeType)
            {
                case ChampionsLeagueStakeType.Win:
                    var eventName1 = "冠军杯挑战赛";
                    var parameters1 = new Dictionary<string, object>()
                    {
                        { "胜场竞猜", "竞猜参与人数"}
                    };
                    OnEvent(eventName1, parameters1);

                    var eventName2 = "冠军杯挑战赛";
                    var parameters2 = new Dictionary<string, object>()
                    {
                        { "胜场竞猜", $"{stakeGold}金币押注人数"}
                    };
                    OnEvent(eventName2, parameters2);
                    break;
                case ChampionsLeagueStakeType.Champion:
                    var eventName3 = "冠军杯挑战赛";
                    var parameters3 = new Dictionary<string, object>()
                    {
                        { "冠军竞猜", "竞猜参与人数"}
                    };
                    OnEvent(eventName3, parameters3);

                    var eventName4 = "冠军杯挑战赛";
                    var parameters4 = new Dictionary<string, object>()
                    {
                        { "冠军竞猜", $"{stakeGold}金币押注人数"}
                    };
                    OnEvent(eventName4, parameters4);
                    break;
            }
        }

        /// <summary>
        /// isTK2Task chooses between the task count, labeled from the task's own template, and the
        /// successful-recommendation count. Both fill in the task's TargetAmt.
        /// </summary>
        public static void GA_VGRecommendTK2(bool isTK2Task, RecommendTaskItem taskItem)
        {
            if (isTK2Task)
            {
                var eventName = "好游推荐";
                var parameters = new Dictionary<string, object>()
                {
                    { "任务达成人数", GAHelper.GetValue($"RecommendTask_{taskItem.TaskId}", taskItem.TargetAmt)}
                };
                OnEvent(eventName, parameters);
            }
            else
            {
                var eventName = "好游推荐";
                var parameters = new Dictionary<string, object>()
                {
                    { "成功推荐人数", GAHelper.GetValue("RecommendTask_InviteFriend", taskItem.TargetAmt)}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Same split as GA_VGRecommendTK2, using the RTS task templates for the task branch.
        /// </summary>
        public static void GA_VGRecommendRTS(bool isTask, RecommendTaskItem taskItem)
        {
            if (isTask)
            {
                var eventName = "推荐下载RTS";
                var parameters = new Dictionary<string, object>()
                {
                    { "任务达成人数", GAHelper.GetValue($"RecommendTaskRts_{taskItem.TaskId}", taskItem.TargetAmt)},
                };
                OnEvent(eventName, parameters);
            }
            else
            {
                var eventName = "推荐下载RTS";
                var parameters = new Dictionary<string, object>
                {
                    {"成功推荐人数", GAHelper.GetValue("RecommendTask_InviteFriend", taskItem.TargetAmt)},
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// The first character of planeCode is the category label, so a code starting with '3'
        /// gives the key 3级战机.
        /// </summary>
        public static void GA_AcePlane(string planeCode, int taskId)
        {
            var eventName = "王牌战机任务";
            var parameters = new Dictionary<string, object>
            {
                {planeCode[0]+ "级战机", GAHelper.GetPlaneName(planeCode) + " - " +  GAHelper.GetValue($"AcePlaneTaskTitle_{taskId}")},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// When fewer planes than the mode's MaxSelectPlaneCnt are given, one basic plane of the
        /// category is appended to the caller's list, and duplicates are then removed before
        /// reporting. Example: a limit of 3 and planes [a, b] report a, b and the basic plane; if
        /// the basic plane is a, only a and b are reported. A null list stops after the battle
        /// count.
        /// </summary>
        public static void GA_InfiniteBattle(BattleId.GameMode gameMode, PlaneCategory cat, List<string> planeList)
        {
            var eventName1 = "制空霸权活动模式";
            var parameters1 = new Dictionary<string, object>
            {
                { $"制空霸权-{GAHelper.GetGameModeName(gameMode)}各级别战斗次数", $"{cat}级战斗次数"}
            };
            OnEvent(eventName1, parameters1);

            // 玩家出战的飞机
            if (planeList == null)
            {
                return;
            }
            var planeCount = gameMode == BattleId.GameMode.GT_INFINITEBATTLE_COMPETITION
                ? CfgDataCollection.GetInfiniteBattleCampFlagCfgData().MaxSelectPlaneCnt
                : CfgDataCollection.GetInfiniteBattleSingleScuffleCfgData().MaxSelectPlaneCnt;
            if (planeList.Count < planeCount)
            {
                // 补白
                var plane = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(cat);
                planeList.Add(plane);
            }

            foreach (var plane in planeList.Distinct())
            {
                var eventName2 = "制空霸权活动模式";
                var parameters2 = new Dictionary<string, object>
                {
                    { $"制空霸权-{GAHelper.GetGameModeName(gameMode)}{plane[0]}级飞机使用频次", $"{GAHelper.GetPlaneName( plane)}"}
                };
                OnEvent(eventName2, parameters2);
            }
        }

        /// <summary>
        /// The first description comes from detail. valueList[1] is then parsed as a second index,
        /// giving a range "first ~ second". Both values are multiplied by 100 and shown with %.
        /// </summary>
        public static void GA_EquipLottery_Wish(EquipmentRecordIndexDetail detail, List<string> valueList)
        {
            var name = GAHelper.GetEquipmentName(detail, true);
            var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(detail.equipType, detail.effectIdx);
            var value = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
            var desc = GAHelper.GetEquipmentEffect(effect) + $" +{value * 100}%";
            detail = EquipmentRecordIndexDetail.DissectToDetail(valueList[1]);
            value = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
            desc += $" ~ {value * 100}%";

            var eventName = "装备抽奖";
            var parameters = new Dictionary<string, object>
            {
                { "设置心愿装备", name + "_" + desc},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// isSingle means 1 draw, otherwise 5. Each index in equipIdxs then gets its own event with
        /// the equipment name and effect value.
        /// </summary>
        public static void GA_EquipLottery_Open(bool isSingle, List<string> equipIdxs)
        {
            var times = isSingle ? 1 : 5;
            var eventName1 = "装备抽奖";
            var parameters1 = new Dictionary<string, object>
            {
                {"打开装备宝箱次数", $"{times}次"},
            };
            OnEvent(eventName1, parameters1);

            foreach (var valueStr in equipIdxs)
            {
                var detail = EquipmentRecordIndexDetail.DissectToDetail(valueStr);
                var name = GAHelper.GetEquipmentName(detail, true);
                var equipType = EquipmentUtils.GetEquipmentType(detail.code);
                var effect = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(equipType, detail.effectIdx);

                var value = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
                var planeValue = $" +{value * 100}%";
                var desc = GAHelper.GetEquipmentEffect(effect) + planeValue;

                var eventName2 = "装备抽奖";
                var parameters2 = new Dictionary<string, object>
                {
                    {"获得装备统计", name + desc},
                };
                OnEvent(eventName2, parameters2);
            }
        }

        public static void GA_ChallengeTask(int cfgId)
        {
            var eventName = "冠军杯挑战赛任务";
            var parameters = new Dictionary<string, object>
            {
                {"任务达成统计",  GAHelper.GetValue($"ChampionsLeagueTask_{cfgId}")},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_AnyCharge()
        {
            // The label uses the name of the period active at ClientTrustyNowTime.
            var period = CfgDataCollection.GetAnyRechargeRwdCfgData().GetActivePeriod(TimeManager.Inst.ClientTrustyNowTime);
            var eventName = "任意充值活动";
            var parameters = new Dictionary<string, object>
            {
                {$"{GAHelper.GetFestivalName(period.tag)}任意充值", "领取任意充值奖励"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// One event per index, each shown 1-based.
        /// </summary>
        public static void GA_RechargeSign_Receive(string tag, params int[] indexArr)
        {
            foreach (var index in indexArr)
            {
                var eventName = "有奖签到活动";
                var parameters = new Dictionary<string, object>
                {
                    {$"{GAHelper.GetFestivalName(tag)}有奖签到", $"领取第{index + 1}天奖励"}
                };
                OnEvent(eventName, parameters);
            }
        }

        private static void GA_RechargeSign_IAP()
        {
            // The festival name comes from the period the recharge-sign profile reports as active.
            var period = ProfileMgr.RechargeSignProfile.GetActivePeriod();
            var eventName = "有奖签到活动";
            var parameters = new Dictionary<string, object>
            {
                {$"{GAHelper.GetFestivalName(period.tag)}有奖签到", "6元解锁有奖签到"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Reads the period active at ClientTrustyNowTime. dayIndex is shown 1-based.
        /// </summary>
        public static void GA_TreasureSign_Receive(int dayIndex)
        {
            var eventName = "争锋秘宝活动";
            var parameters = new Dictionary<string, object>
            {
                {$"{GAHelper.GetFestivalName(CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(TimeManager.Inst.ClientTrustyNowTime).tag)}争锋秘宝", $"领取第{dayIndex +1}天奖励"}
            };
            OnEvent(eventName, parameters);
        }

        private static void GA_TreasureSign_IAP()
        {
            var eventName = "争锋秘宝活动";
            var parameters = new Dictionary<string, object>
            {
                {$"{GAHelper.GetFestivalName(CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(TimeManager.Inst.ClientTrustyNowTime).tag)}争锋秘宝", "6元解锁争锋秘宝"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_LevelReward(int level)
        {
            var eventName = "飞行生涯奖励";
            var parameters = new Dictionary<string, object>
            {
                {"领取飞行生涯奖励", $"{level}级奖励"},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The key is the user name and the value the x, y, z coordinates. HandleMsg turns the
        /// separating commas into underscores.
        /// </summary>
        public static void GA_BattlePosError(Vector3 pos, string userName)
        {
            var eventName = "战斗坐标错误";
            var parameters = new Dictionary<string, object>
            {
                { userName, $"{pos.x} , {pos.y} , {pos.z}"},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_NewbiePlaneGift()
        {
            OnCustomEvent("98元飞机自选礼包", 1);
        }

        public static void GA_NewbiePlaneSelect(string planeCode)
        {
            var eventName = "98元飞机自选礼包";
            var parameters = new Dictionary<string, object>
            {
                {"各飞机选择情况", GAHelper.GetPlaneName(planeCode)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ExchangeGift(int primaryKey, int costVal)
        {
            // The key is the IAP name for primaryKey and the value the diamond price paid.
            var eventName = "蓝图书组合包购买次数统计";
            var parameters = new Dictionary<string, object>
            {
                { GAHelper.GetIAPName(primaryKey), $"{costVal}钻石购买"},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Ascending rank bounds used by GetRankInfoStr. Its search starts at index 2, so the first
        /// range always begins after the third entry.
        /// </summary>
        private static readonly List<int> recruitsRankFlagList = new List<int> {1, 2, 3, 10, 50, 100, 500};
        private static readonly List<int> challengeRankFlagList = new List<int> {1, 2, 3, 20, 50, 100};
        private static readonly List<int> competitionRankFlagList = new List<int> {1, 2, 3, 20, 50, 100};
        private static readonly List<int> anniversaryRankFlagList = new List<int> {1, 2, 3, 10, 20, 50, 100, 2000};
        /// <summary>
        /// Ranks of 3 or less are shown as themselves. Larger ranks are matched to the range
        /// (flagList[i], flagList[i+1]], starting at i = 2. Example with recruitsRankFlagList: rank
        /// 37 falls in (10, 50] and gives 领取第11至50名奖励. A rank above the last entry returns
        /// string.Empty.
        /// </summary>
        private static string GetRankInfoStr(int rank, List<int> flagList)
        {
            if (rank <= 3)
            {
                return $"领取第{rank}名奖励";
            }

            for (var i = 2; i < flagList.Count - 1; i++)
            {
                if (rank > flagList[i] && rank <= flagList[i + 1])
                {
                    return $"领取第{flagList[i] + 1}至{flagList[i + 1]}名奖励";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// idx 1 to 5 picks the category, and isTask chooses between a personal target text and a
        /// rank bucket. An unknown idx, or a rank past the last bound, leaves a string empty, and
        /// nothing is sent.
        /// </summary>
        public static void GA_RecruitsAct(int idx, int target, bool isTask)
        {
            var typeStr = string.Empty;
            var rankFlagStr = string.Empty;
            switch (idx)
            {
                case 1:
                    typeStr = "等级冲刺";
                    rankFlagStr = isTask ? $"玩家等级达到{target}级" : GetRankInfoStr(target, recruitsRankFlagList);
                    break;
                case 2:
                    typeStr = "最强战机";
                    rankFlagStr = isTask ? $"最强战机评分达到{target}" : GetRankInfoStr(target, recruitsRankFlagList);
                    break;
                case 3:
                    typeStr = "对战之王";
                    rankFlagStr = isTask ? $"联赛勋章数达到{target}" : GetRankInfoStr(target, recruitsRankFlagList);
                    break;
                case 4:
                    typeStr = "博士挑战";
                    rankFlagStr = isTask ? $"幽灵博士通关数达到{target}" : GetRankInfoStr(target, recruitsRankFlagList);
                    break;
                case 5:
                    typeStr = "王牌机库";
                    rankFlagStr = isTask ? $"最强3架战机评分达到{target}" : GetRankInfoStr(target, recruitsRankFlagList);
                    break;
            }

            if (!string.IsNullOrEmpty(typeStr) && !string.IsNullOrEmpty(rankFlagStr))
            {
                var eventName = "新兵争锋统计";
                var parameters = new Dictionary<string, object>
                {
                    {typeStr, (isTask ? "个人任务_" : "排名奖励_") + rankFlagStr}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// typeId and channelId must each be 0, 1 or 2. These switch expressions have no default
        /// arm, so any other value throws SwitchExpressionException.
        /// </summary>
        public static void GA_SharePlaneAndMail(int typeId, int channelId)
        {
            var typeName = typeId switch
            {
                0 => "结算战报分享统计",
                1 => "邮件战报分享统计",
                2 => "战机分享统计",
            };

            var channelName = channelId switch
            {
                0 => "分享至世界聊天",
                1 => "分享至战队聊天",
                2 => "分享至好友聊天",
            };

            var eventName = "战机和战报分享";
            var parameters = new Dictionary<string, object>
            {
                {typeName, channelName}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_OpenPushPlanePage()
        {
            OnCustomEvent("推荐飞机说明", "查看推荐飞机说明");
        }

        /// <summary>
        /// Only the task ids listed here are reported. The mission's Count string holds one target
        /// per level, separated by '/', and level is 1-based: with "5/10/20", level 2 puts 10 into
        /// the {0} placeholder. Nothing is sent when no challenge activity is active.
        /// </summary>
        public static void GA_ChallengeMission(string taskId, int level)
        {
            var missionType = string.Empty;
            switch (taskId)
            {
                case "1301":
                    missionType = "组队完成{0}次联机对战";
                    break;
                case "4105":
                    missionType = "赢得{0}次联机对战胜利";
                    break;
                case "4201":
                    missionType = "进行{0}场级别挑战赛(不限级别)";
                    break;
                case "5101":
                    missionType = "打开{0}个战斗宝箱";
                    break;
                case "5105":
                    missionType = "进行{0}次蓝图捐赠";
                    break;
                case "4301":
                    missionType = "完成{0}个地图关卡清扫";
                    break;
                case "4101":
                    missionType = "在联机对战中累计击落{0}架敌机";
                    break;
            }

            if (!string.IsNullOrEmpty(missionType))
            {
                var activeCfg = CfgDataCollection.GetChallengeMissionCfgData().GetActiveActivity(TimeManager.Inst.ServerNowTime);
                if (activeCfg == null)
                {
                    return;
                }

                var maxCount = activeCfg.GetPersonMissionData(taskId).Count.Split('/');
                var eventName = "挑战活动统计";
                var parameters = new Dictionary<string, object>
                {
                    {"挑战任务统计", string.Format(missionType, maxCount[level-1])}
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_ChallengePointReward(int grade)
        {
            var eventName = "挑战活动统计";
            var parameters = new Dictionary<string, object>
            {
                {"个人积分目标奖励", $"{grade}积分奖励"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Groups purchase counts in tens: 1 to 10 give idx 0 and 购买1~10次统计, and 23 gives idx 2 and
        /// 购买21~30次统计.
        /// </summary>
        public static void GA_BuyChallengeBox(int buyCnt)
        {
            var idx = Mathf.FloorToInt((buyCnt - 1) / 10f);
            var eventName = "挑战活动统计";
            var parameters = new Dictionary<string, object>
            {
                {"积分宝箱购买次数统计", $"购买{idx * 10 + 1}~{idx * 10 + 10}次统计"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Uses challengeRankFlagList, so rank 30 gives 领取第21至50名奖励. A rank past 100 sends an empty
        /// value.
        /// </summary>
        public static void GA_ChallengeRewardMail(int rank)
        {
            var eventName = "挑战活动统计";
            var parameters = new Dictionary<string, object>
            {
                {"战队排名奖励领取", $"{GetRankInfoStr(rank, challengeRankFlagList)}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// rankSubKey must be K, V or D. There is no default arm, so any other value throws
        /// SwitchExpressionException.
        /// </summary>
        public static void GA_RankCompetition(string rankKey, string rankSubKey)
        {
            var rankSubKeyName = rankSubKey switch
            {
                "K" => "击杀榜",
                "V" => "胜场榜",
                "D" => "伤害榜",
            };

            var eventName = "榜单冲刺活动统计";
            var parameters = new Dictionary<string, object>
            {
                {$"{rankKey}级榜单冲刺", $"{rankSubKeyName}_领取目标积分宝箱"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Uses competitionRankFlagList behind a 总榜_ prefix. Ranks past 100 leave only the prefix.
        /// </summary>
        public static void GA_RankCompetitionMail(string rankKey, int rank)
        {
            var eventName = "榜单冲刺活动统计";
            var parameters = new Dictionary<string, object>
            {
                {$"{rankKey}级榜单冲刺", $"总榜_{GetRankInfoStr(rank, competitionRankFlagList)}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Sends one of three events. If the active egg-plane config lists the key, the egg-plane
        /// gift event goes out. Otherwise, if the anniversary rank activity is active, its event
        /// goes out. Failing both, the rank-competition event for the active activity goes out;
        /// with no active activity, nothing is sent. A key of 0 is labeled as the free gift.
        /// </summary>
        public static void GA_SprintGift(int primaryKey = 0)
        {
            var eggCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            var iapCfgData = CfgDataCollection.GetIAPProductCfgData();
            var iapProduct = iapCfgData.GetProductByPrimaryKey(primaryKey);
            if (eggCfg != null && eggCfg.GiftList.Contains(primaryKey)) // 蛋机冲刺礼包
            {
                GA_EggPlane_BuyIAP(iapProduct.PrimaryKey);
            }
            else
            {
                string cat;
                string eventTag;
                string tag;

                if (CfgDataCollection.GetAnniversaryRankCfgData().IsActive())
                {
                    cat = "8周年冲刺挑战";
                    eventTag = "8周年助力礼包";
                    tag = "购买";
                }
                else
                {
                    cat = "榜单冲刺活动统计";
                    eventTag = "冲刺礼包";
                    var actCfgData = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
                    if (actCfgData == null) { return; }
                    var rankCompetitionPeriod = actCfgData.GetActiveCfgItem();
                    tag = $"{rankCompetitionPeriod?.Cat}级_购买";
                }

                var eventName = cat;
                var parameters = new Dictionary<string, object>
                {
                    {eventTag, $"{tag}{(primaryKey == 0 ? "免费礼包" : GAHelper.GetIAPName(primaryKey))}"}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// typeId 0 to 3 maps to C, B, A and S. Any other value throws SwitchExpressionException,
        /// because there is no default arm.
        /// </summary>
        public static void GA_AnniversaryTask(int typeId, int idx)
        {
            var typeName = typeId switch
            {
                0 => "C",
                1 => "B",
                2 => "A",
                3 => "S",
            };

            // The value is the task config's text template filled with its Amount.
            var cfg = CfgDataCollection.GetAnniversaryRankCfgData().GetTaskConfig(typeId, idx);
            var eventName = "8周年冲刺挑战";
            var parameters = new Dictionary<string, object>
            {
                {$"{typeName}级冲刺个人任务统计", GAHelper.GetValue($"TD_{cfg.Id}", cfg.Amount)}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The event name carries the year passed in. With anniversaryRankFlagList, rank 150 gives
        /// 领取第101至2000名奖励.
        /// </summary>
        public static void GA_AnniversaryMail(int year, string typeId, int rank)
        {
            var eventName = $"{year}周年冲刺挑战";
            var parameters = new Dictionary<string, object>
            {
                {$"{typeId}排名奖励领取", GetRankInfoStr(rank, anniversaryRankFlagList)}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Unlike GA_AnniversaryTask, an unknown typeId falls back to C. Open counts are grouped in
        /// tens starting at 1: counts 1 to 10 give 1至10, and 11 gives 11至20. Mathf.Max also puts a
        /// count of 0 into 1至10.
        /// </summary>
        public static void GA_AnniversaryEasterEgg(int typeId)
        {
            var firstChar = typeId switch
            {
                0 => "C",
                1 => "B",
                2 => "A",
                3 => "S",
                _ => "C"
            };
            var cnt = ProfileMgr.AnniversaryRankProfile.GetBoxOpenCount(typeId);
            var idx = Mathf.Max(0, cnt - 1) / 10;

            var eventName = "8周年冲刺挑战";
            var parameters = new Dictionary<string, object>
            {
                {"8周年彩蛋", $"{firstChar}级彩蛋_购买{idx * 10 + 1}至{idx * 10 + 10}次统计"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// isAd selects the advanced track; otherwise the free track is reported.
        /// </summary>
        public static void GA_ReceiveManualReward(int level, bool isAd)
        {
            var eventName = "8周年手册";
            var parameters = new Dictionary<string, object>
            {
                {isAd ? "领取进阶手册奖励" : "领取免费手册奖励", level + (isAd ? "级进阶手册" : "级免费手册")}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_BuyManualGift()
        {
            OnCustomEvent("8周年手册", "购买进阶手册");
        }

        public static void GA_BuyManualLevel(int level)
        {
            var eventName = "8周年手册";
            var parameters = new Dictionary<string, object>
            {
                {"购买手册等级", $"购买{level}级"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ManualTask(int taskId)
        {
            var cfg = CfgDataCollection.GetAnniversaryManualCfgData().GetTaskData(taskId);
            var eventName = "8周年手册";
            var parameters = new Dictionary<string, object>
            {
                {"手册任务", GAHelper.GetValue($"AnniversaryTaskDes_{taskId}", cfg.Condition)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_ManualTask(SpringFestActTurntableTaskItemData task)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"手册任务", "领取任务奖励_" + GAHelper.GetTaskDesc(task.Id, task.Amount)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_FireworkTask(SpringFestActFireworkTaskItemData task)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"烟花任务", "领取任务奖励_" + GAHelper.GetTaskDesc(task.Id, task.Amount)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_AnniversaryParty(RewardContentItem res)
        {
            var itemName = GAHelper.GetRewardName(res);
            var eventName = "8周年派对";
            var parameters = new Dictionary<string, object>
            {
                {"奖励兑换统计", $"兑换{itemName}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_AnniversaryCreateSquad()
        {
            OnCustomEvent("8周年组队", "创建队伍");
        }

        public static void GA_AnniversaryInviteFriend()
        {
            OnCustomEvent("8周年组队", "邀请好友");
        }

        public static void GA_AnniversaryAdvance()
        {
            OnCustomEvent("8周年组队", "激活进阶版");
        }

        public static void GA_AnniversaryRwd(int level, bool isAd)
        {
            var eventName = "8周年组队";
            var parameters = new Dictionary<string, object>
            {
                {isAd ? "领取个人手册奖励" : "领取团队手册奖励", $"{level}级奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_Emoji(int typeId, string id)
        {
            var eventName = "聊天表情发送统计";
            var parameters = new Dictionary<string, object>
            {
                {typeId == 1 ? "免费表情" : "活动表情", $"表情{id}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Sends one event for the button press, one per draw numbered from lastTotalTime + 1, and
        /// one per reward received. Example: lastTotalTime 7 and times 3 give 累计抽取8次, 9次 and 10次.
        /// </summary>
        public static void GA_NewPlaneLottery_Draw(int lastTotalTime, int times, List<RewardContentItem> rewardList)
        {
            var eventName1 = "新战机抽奖";
            var parameters1 = new Dictionary<string, object>
            {
                {"新战机抽奖按钮点击次数", $"点击抽{times}次"}
            };
            OnEvent(eventName1, parameters1);

            for (int i = 0; i < times; i++)
            {
                var eventName2 = "新战机抽奖";
                var parameters2 = new Dictionary<string, object>
                {
                    {"抽奖次数统计", $"累计抽取{lastTotalTime + i + 1}次"}
                };
                OnEvent(eventName2, parameters2);
            }

            foreach (var reward in rewardList)
            {
                var eventName3 = "新战机抽奖";
                var parameters3 = new Dictionary<string, object>
                {
                    {"物品抽取次数", GAHelper.GetRewardDesc(reward)}
                };
                OnEvent(eventName3, parameters3);
            }
        }

        /// <summary>
        /// Sends the same event cnt times, once per exchanged item.
        /// </summary>
        public static void GA_NewPlaneLottery_Exchange(RewardContentItem reward, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                var eventName = "新战机抽奖";
                var parameters = new Dictionary<string, object>
                {
                    {"战机抽奖兑换商店物品兑换统计", $"兑换{GAHelper.GetRewardName(reward)}"}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// positionIndex is 0-based and shown as day positionIndex + 1, as in the other login
        /// methods below.
        /// </summary>
        public static void GA_EggPlane_Login(int positionIndex)
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"登录活动", $"领取第{positionIndex + 1}天登录奖励"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// DrawCnt is read as already including this batch. With DrawCnt 25 and a ten-draw, the
        /// loop sends 抽取16次 through 抽取25次. Mathf.Max keeps the start at 0 when DrawCnt is smaller
        /// than the batch.
        /// </summary>
        public static void GA_EggPlane_Draw(bool isTen, List<RewardContentItem> rewardList)
        {
            var times = isTen ? 10 : 1;
            var eventName1 = "蛋机变装活动";
            var parameters1 = new Dictionary<string, object>
            {
                {"蛋机抽奖", $"点击抽取{times}次"}
            };
            OnEvent(eventName1, parameters1);

            var curCnt = ProfileMgr.EggPlaneProfile.DrawCnt;
            for (int i = Mathf.Max(0, curCnt - times); i < curCnt; i++)
            {
                var eventName2 = "蛋机变装活动";
                var parameters2 = new Dictionary<string, object>
                {
                    {"蛋机抽奖实际抽取次数", $"抽取{i + 1}次"}
                };
                OnEvent(eventName2, parameters2);
            }

            foreach (var reward in rewardList)
            {
                var eventName3 = "蛋机变装活动";
                var parameters3 = new Dictionary<string, object>
                {
                    {"物品抽取次数", GAHelper.GetRewardDesc(reward)}
                };
                OnEvent(eventName3, parameters3);
            }
        }

        public static void GA_EggPlane_Draw_Create()
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机抽奖", "成功合成蛋机次数"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_EggPlane_Battle_Task(AnniversaryRankTaskConfig config)
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机每日战斗活动", GAHelper.GetTaskDesc(config.Id, config.Amount) + "达成次数"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Uses the last egg-plane config entry. The default label is the end of the last range
        /// followed by '+'. Otherwise the first range that contains rank is used, shown as one
        /// number when its start and end are equal. Example: ranges 1-1 and 2-10 with rank 5 give
        /// 2-10, sent as 2_10.
        /// </summary>
        public static void GA_EggPlane_Battle_Rank(int rank)
        {
            var eggCfg = CfgDataCollection.GetEggPlaneCfgData().DataList.Last();
            var des = $"{eggCfg.RankRewards.Last().range.e}+";
            foreach (var item in eggCfg.RankRewards)
            {
                var range = item.range;
                if (rank >= range.s && rank <= range.e)
                {
                    des = range.s == range.e ? range.e.ToString() : $"{range.s}-{range.e}";
                    break;
                }
            }

            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机战斗排名统计", $"领取第{des}名奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_EggPlane_Battle_Exchange(int index)
        {
            // index selects an entry of the active config's BattleExchangeList, and that entry's
            // reward is named in the value.
            var res = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig().BattleExchangeList[index].Reward;
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机徽章兑换统计", $"兑换{GAHelper.GetRewardName(res)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_EggPlane_FreeGift()
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机助力礼包购买次数", $"领取免费助力礼包"}
            };
            OnEvent(eventName, parameters);
        }

        private static void GA_EggPlane_BuyIAP(int primaryKey)
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机助力礼包购买次数", $"购买{GAHelper.GetIAPName(primaryKey)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_EggPlane_ScoreBox()
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"蛋机彩蛋宝箱打开次数", $"打开{ProfileMgr.EggPlaneProfile.GetBoxOpenCount()}次"}
            };
            OnEvent(eventName, parameters);
        }
        
        public static void GA_EggPlane_Exchange(RewardContentItem res)
        {
            var eventName = "蛋机变装活动";
            var parameters = new Dictionary<string, object>
            {
                {"圣诞道具兑换活动", $"兑换{GAHelper.GetRewardName(res)}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// HOFTeamAvatars holds an id range in min-max form. The badge and background ids parsed
        /// from teamAvatar are each reported only when they fall inside that range, bounds
        /// included. Example: the range 100-120 reports badge 105 but not background 7.
        /// </summary>
        public static void GA_ChangeAvatar(string teamAvatar)
        {
            var hofAvatarInfo = CfgDataCollection.GetMiscCfgData().HOFTeamAvatars.Split('-').Select(int.Parse).ToList();
            
            void Event(int id, bool isBadge)
            {
                if (id >= hofAvatarInfo[0] && id <= hofAvatarInfo[1])
                {
                    string Name = GAHelper.GetTeamAvatarName(id);
                    var eventName = "名人堂队徽";
                    var parameters = new Dictionary<string, object>
                    {
                        {$"队徽{id}{Name}", $"{(isBadge ? "前景" : "后景")}使用次数"}
                    };
                    OnEvent(eventName, parameters);
                }
            }
            VelviVo.UGUITeamAvatarBinding.ParseAvatar(teamAvatar, out var badgeId, out var bgId);
            Event(badgeId, true);
            Event(bgId, false);
        }

        /// <summary>
        /// Sends two events: the stage reward claimed, and the season box opened, both labeled with
        /// the level title.
        /// </summary>
        public static void GA_AirbaseReceiveStageReward(int seasonId, int levelId)
        {
            var levelTitle = GAHelper.GetAirBaseLevelTitle(levelId);
            // 空军基地阶段奖励领取（T11-3）
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {"赛季段位奖励领取", levelTitle}
            };
            OnEvent(eventName, parameters);
            // 玩家赛季段位宝箱开启记录（T11-5）
            var eventName1 = "玩家赛季段位宝箱开启记录";
            var parameters1 = new Dictionary<string, object>
            {
                {$"S{seasonId}赛季段位宝箱开启", $"{levelTitle}宝箱"}
            };
            OnEvent(eventName1, parameters1);
        }

        /// <summary>
        /// diamond defaults to 0, and then Consume sends no spend.
        /// </summary>
        public static void GA_AirbaseUpgradeNode(AirbaseTechNodeConfig config, int diamond = 0)
        {
            var nodeName = GAHelper.GetNodeName(config);
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {"科技树研发", nodeName}
            };
            OnEvent(eventName, parameters);

            Consume("diamond", diamond, "空军基地切换多选一Buff");
        }

        /// <summary>
        /// Sends one event per plane and one per weapon, in list order; a repeated entry is sent
        /// each time it appears.
        /// </summary>
        public static void GA_AirbaseConfigAttackPlane(List<string> planes, List<string> weapons)
        {
            foreach (var me in planes)
            {
                var eventName = "空军基地";
                var parameters = new Dictionary<string, object>
                {
                    {"配置航母飞机数据", GAHelper.GetPlaneName(me)}
                };
                OnEvent(eventName, parameters);
            }
            
            foreach (var id in weapons)
            {
                var eventName = "空军基地";
                var parameters = new Dictionary<string, object>
                {
                    {"配置航母武器数据", GAHelper.GetWeaponName(id)}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Same layout as GA_AirbaseConfigAttackPlane, under the defense hangar keys.
        /// </summary>
        public static void GA_AirbaseConfigDefensePlane(List<string> planes, List<string> weapons)
        {
            foreach (var me in planes)
            {
                var eventName = "空军基地";
                var parameters = new Dictionary<string, object>
                {
                    {"配置防御机库飞机数据", GAHelper.GetPlaneName(me)}
                };
                OnEvent(eventName, parameters);
            }
            
            foreach (var id in weapons)
            {
                var eventName = "空军基地";
                var parameters = new Dictionary<string, object>
                {
                    {"配置防御机库武器数据", GAHelper.GetWeaponName(id)}
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_ViewAirbaseEnemy(bool isAI)
        {
            // 基地侦查次数
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {(isAI ? "AI基地侦查次数" : "玩家基地侦查次数"), "次数"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The challenge event is sent only while another airbase is being viewed. Ranks 1 to 10
        /// form one bucket, and every other rank, including 0, is labeled 11-200. Then every
        /// reward, and every ExtRewards entry except the listed keys, is recorded with a range
        /// label from GAHelper.GetRange.
        /// </summary>
        public static void GA_AirbaseGameOver(Dravinix.BattleResultCalc.BattleResultDataAirbase battleResultData)
        {
            // The key depends on whether the opponent is AI, so rewards from AI and player bases
            // are counted apart.
            void Record(string resId, int amount)
            {
                var eventName = "空军基地";
                var parameters = new Dictionary<string, object>
                {
                    {battleResultData.IsAI ? "攻打AI入侵获得收益" : "攻打玩家入侵基地获得收益", GAHelper.GetRewardName(resId) + GAHelper.GetRange(resId, amount)}
                };
                OnEvent(eventName, parameters);
            }

            if (ViewOtherAirbaseUtils.OtherAirbaseData != null)
            {
                var rank = ViewOtherAirbaseUtils.OtherAirbaseData.Rank;
                string rankDesc;
                if (rank >= 1 && rank <= 10)
                {
                    rankDesc = "1-10";
                }
                else
                {
                    rankDesc = "11-200";
                }
                var result = battleResultData.GameResult == Dravinix.Base.GameResult.Victory ? "胜利" : "失败";
                // 挑战排名区间玩家挑战次数
                var eventName = "空军基地挑战";
                var parameters = new Dictionary<string, object>
                {
                    {"挑战次数", $"排名{rankDesc}玩家挑战次数"},
                    {"挑战结果", $"排名{rankDesc}玩家挑战{result}次数"}
                };
                OnEvent(eventName, parameters);
            }
            // 战斗收益
            foreach (var rwd in battleResultData.Rewards)
            {
                Record(rwd.CostType, rwd.CostValue);
            }

            foreach (var kv in battleResultData.ExtRewards)
            {
                var key = kv.Key;
                switch (key)
                {
                    case "A2":
                    case "A3":
                    case "B2":
                    case "B3":
                    case "C2":
                    case "C3":
                    case "D2":
                    case "D3":
                    case "AirbaseSeasonScore":
                    case "KeyBonusStar":
                        break;
                    default:
                        Record(kv.Key, kv.Value);
                        break;
                }
            }
        }
        
        /// <summary>
        /// A null list is ignored. Command buildings go under one key and every other facility type
        /// under the other.
        /// </summary>
        public static void GA_AirbaseAttackFacilities(List<int> facilityIds)
        {
            if (facilityIds == null) { return;}

            foreach (var id in facilityIds)
            {
                var type = AirbaseFacilityUtils.GetFacilityType(id);
                var eventName1 = "空军基地建筑摧毁次数";
                var parameters1 = new Dictionary<string, object>
                {
                    {type == AirbaseFacilityType.Command ? "指挥部" : "防御建筑", $"{GAHelper.GetFacilityName(id, type)}被摧毁次数"}
                };
                OnEvent(eventName1, parameters1);
            }
        }

        public static void GA_UpgradeFacilityNow(int diamond)
        {
            Consume("diamond", diamond, "空军基地科技树研发立即完成");
        }

        public static void GA_ViewLockPlane(string planeCode)
        {
            var info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            var eventName = "飞机解锁点击查看次数";
            var parameters = new Dictionary<string, object>
            {
                { $"查看解锁{info.Category}级飞机" , GAHelper.GetPlaneName(planeCode) }
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_Chest_JoinUnlockQueue()
        {
            var eventName = "王牌手册宝箱解锁";
            var parameters = new Dictionary<string, object>()
            {
               { "宝箱解锁", "点击排队解锁次数" }
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_Chest_CancelQueue()
        {
            var eventName = "王牌手册宝箱解锁";
            var parameters = new Dictionary<string, object>()
            {
                { "宝箱解锁", "点击取消排队次数" }
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ReceiveDefenseReward(bool isAI)
        {
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {$"基地摧毁{(isAI ? "AI" : "玩家")}敌机获得奖励次数", "次数"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_UnlockCloud(string posId)
        {
            var eventName = "地区云朵解锁次数";
            var parameters = new Dictionary<string, object>
            {
                {"云朵解锁", $"{posId}号云朵"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// operate values 1 to 3 map to build, remove and rebuild. Any other value falls back to a
        /// generic operate label.
        /// </summary>
        public static void GA_AirbaseFacilityOperate(AirbaseFacilityType facilityType, int operate)
        {
            var facilityName = GAHelper.GetAirbaseFacilityName(facilityType);
            var operateName = operate switch
            {
                1 => "建造",
                2 => "移除",
                3 => "重建",
                _ => "操作"
            };

            var eventName = "空军基地建筑";
            var parameters = new Dictionary<string, object>
            {
                {$"{facilityName}{operateName}", $"{operateName}{facilityName}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The diamond cost goes through GA_AirbaseUpgradeDiamondConsume, which logs nothing for 0
        /// or less.
        /// </summary>
        public static void GA_AirbaseFacilityUpgrade(AirbaseFacilityData facilityData, int newLevel, int diamond)
        {
            var facilityName = GAHelper.GetAirbaseFacilityName(facilityData.FacilityType);
            var eventName = "空军基地建筑";
            var parameters = new Dictionary<string, object>
            {
                {$"{facilityName}升级", $"{facilityName}{newLevel}级"}
            };
            OnEvent(eventName, parameters);

            GA_AirbaseUpgradeDiamondConsume(diamond);
        }

        /// <summary>
        /// A null list is ignored. Each reward found in the vault gets its own event.
        /// </summary>
        public static void GA_GHostHouseOpen(List<RewardContentItem> rewardList)
        {
            if (rewardList == null) { return; }

            foreach (var reward in rewardList)
            {
                var eventName = "幽灵博士的隐藏宝库";
                var parameters = new Dictionary<string, object>
                {
                    {"奖励刷出次数", GAHelper.GetRewardDesc(reward)}
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Rewards whose resId is HonorCoin also send an honor coin event with the amount.
        /// </summary>
        public static void GA_GHostHouseReceive(List<RewardContentItem> rewardList)
        {
            foreach (var reward in rewardList)
            {
                var eventName = "幽灵博士的隐藏宝库";
                var parameters = new Dictionary<string, object>
                {
                    {"奖励领取次数", GAHelper.GetRewardDesc(reward)}
                };
                OnEvent(eventName, parameters);
                
                if (reward.resId == "HonorCoin")
                {
                    GA_HonorCoinRewardExchange_GhostVault(reward.amount);
                }
            }
        }

        public static void GA_SelvabexSignReward(int day)
        {
            // day is passed to the config as given and shown unchanged in the label.
            var rewards = CfgDataCollection.GetSelvabexSignInRewardCfgData().GetRewardStr(day);
            var eventName = "vivo特权奖励领取";
            var parameters = new Dictionary<string, object>
            {
                {"奖励领取记录",$"第{day}天{GAHelper.GetRewardsDes(rewards)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_AirbaseUpgradeDiamondConsume(int diamond)
        {
            if (diamond > 0)
            {
                Consume("diamond", diamond, "空军基地科技研发");
            }
        }

        public static void GA_ThemedEvent_Login(int positionIndex)
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"新版本登录",$"第{positionIndex + 1}天"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_Login(int positionIndex)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"春节登录", $"领取第{positionIndex + 1}天奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_Christmas_Login(int positionIndex)
        {
            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"圣诞登录", $"领取第{positionIndex + 1}天奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ThemedEvent_Task(AnniversaryRankTaskConfig config)
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"新版本每日任务", GAHelper.GetTaskDesc(config.Id, config.Amount)}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Sends the same task event cnt times.
        /// </summary>
        public static void GA_ChristmasTask_Task(ChristmasActContributionTaskItemData config, int cnt)
        {
            for (int i = 0; i < cnt; i++)
            {
                var eventName = "圣诞主题活动";
                var parameters = new Dictionary<string, object>
                {
                    {"争锋共赢任务", "领取任务奖励_" + GAHelper.GetTaskDesc(config.Id, config.Amount)}
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_ThemedEvent_FreeGift()
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"领取助力礼包", "免费助力礼包领取次数"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Logs the purchase, then the diamonds as spend; a diamond amount of 0 or less logs no
        /// spend.
        /// </summary>
        public static void GA_ThemedEvent_BuyEgg(int diamond)
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"购买新版本彩蛋", "彩蛋购买次数"}
            };
            OnEvent(eventName, parameters);
            Consume("diamond", diamond, "新版本彩蛋购买");
        }

        public static void GA_ThemedEvent_Medal_Exchange(RewardContentItem item)
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"新版本徽章兑换", "兑换" + GAHelper.GetRewardName(item)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ThemedEvent_Exchange(RewardContentItem res)
        {
            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"新版本道具兑换", "兑换" + GAHelper.GetRewardName(res)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ChristmasAct_Exchange(ChristmasActExchangeItemData cfgItem)
        {
            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"圣诞兑换", $"兑换奖励{cfgItem.Index + 1}{GAHelper.GetRewardName(cfgItem.Reward.resId)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_Exchange(SpringFestActExchangeItemData cfgItem)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"春节兑换", $"兑换奖励{cfgItem.Index + 1}{GAHelper.GetRewardName(cfgItem.Reward.resId)}"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Same range search as GA_EggPlane_Battle_Rank, over the nearest period's RankRwds with L
        /// and R as the bounds.
        /// </summary>
        public static void GA_ThemedEvent_ReceiveRank(int rank)
        {
            var eggCfg = CfgDataCollection.GetThemedEventCfgData().GetNearPeriod();
            var des = $"{eggCfg.RankRwds.Last().R}+";
            foreach (var item in eggCfg.RankRwds)
            {
                var range = item;
                if (rank >= range.L && rank <= range.R)
                {
                    des = range.L == range.R ? range.R.ToString() : $"{range.L}-{range.R}";
                    break;
                }
            }

            var eventName = "新版本狂欢活动";
            var parameters = new Dictionary<string, object>
            {
                {"新版本挑战排名奖励领取", $"领取第{des}名奖励"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Same range search again, over ContributionRanks with Start and End as the bounds.
        /// </summary>
        public static void GA_ChristmasTask_ReceiveRank(int rank)
        {
            var cfgList = CfgDataCollection.GetChristmasActCfgData().ContributionRanks;
            var des = $"{cfgList.Last().End}+";
            foreach (var item in cfgList)
            {
                var range = item;
                if (rank >= range.Start && rank <= range.End)
                {
                    des = range.Start == range.End ? range.End.ToString() : $"{range.Start}-{range.End}";
                    break;
                }
            }

            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"争锋个人排名奖励", $"领取第{des}名奖励"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Only items whose resId is AirBaseTechPoint are reported, one event each with its amount.
        /// </summary>
        public static void GA_KeyBonusReward(List<RewardContentItem> rewards)
        {
            foreach (var rewardItem in rewards)
            {
                if (rewardItem.resId == "AirBaseTechPoint")
                {
                    var eventName1 = "胜利宝箱获取科技点记录";
                    var parameters1 = new Dictionary<string, object>
                    {
                        {"开启胜利宝箱获取科技点次数", $"获得{rewardItem.amount}科技点"}
                    };
                    OnEvent(eventName1, parameters1);
                }
            }
        }

        public static void GA_AirbaseSeasonScore(int score)
        {
            var eventName = "空军基地获得星阶次数统计";
            var parameters = new Dictionary<string, object>
            {
                {"奖励星阶次数统计", $"赢得{score}星阶"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// A boardId of 0 or less sends nothing. Ids 1, 2 and 3 name the board, and any larger id
        /// is labeled unknown. Board 1 groups ranks as 1 to 3 singly, 4 to 10, 11 to 20, and every
        /// rank above 20 as 21 to 30. Other boards use 1 to 3 singly, 4 to 10, 11 to 20, 21 to 50,
        /// and every rank above 50 as 51 to 100. Example: board 2, rank 35 gives 21至50.
        /// </summary>
        public static void GA_ReceiveTerritorySeasonRwd(int boardId, int rank, int amount)
        {
            {
                if (boardId <= 0) { return; }
                var boardName = boardId switch
                {
                    1 => "金",
                    2 => "银",
                    3 => "铜",
                    _ => "未知",
                };

                int startIdx = rank;
                int endIdx = rank;
                switch (boardId)
                {
                    case 1:
                        if (rank <= 10)
                        {
                            if (rank >= 4)
                            {
                                startIdx = 4;
                                endIdx = 10;
                            }
                        }
                        else if (rank <= 20)
                        {
                            startIdx = 11;
                            endIdx = 20;
                        }
                        else
                        {
                            startIdx = 21;
                            endIdx = 30;
                        }
                        break;
                    default:
                        if (rank <= 20)
                        {
                            if (rank >= 4)
                            {
                                if (rank <= 10)
                                {
                                    startIdx = 4;
                                    endIdx = 10;
                                }
                                else
                                {
                                    startIdx = 11;
                                    endIdx = 20;
                                }
                            }
                        }
                        else if (rank <= 50)
                        {
                            startIdx = 21;
                            endIdx = 50;
                        }
                        else
                        {
                            startIdx = 51;
                            endIdx = 100;
                        }
                        break;
                }

                var rankDesc = startIdx == endIdx ? startIdx.ToString() : $"{startIdx}至{endIdx}";
                var eventName = "世界争霸赛排行榜奖励领取";
                var parameters = new Dictionary<string, object>
                {
                    {$"{boardName}榜奖励领取", $"领取第{rankDesc}名奖励"}
                };
                OnEvent(eventName, parameters);
                
                // The same board name and rank label are reused for the honor coin event.
                GA_HonorCoinReward_Territory(boardName, rankDesc, amount);
            }
        }

        public static void GA_AirbaseAttack(bool attackFromLeft)
        {
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {"进攻方向选择", $"选择{(attackFromLeft ? "左" : "右")}侧进攻"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_AirbaseChallenge(bool attackFromLeft)
        {
            var eventName = "空军基地";
            var parameters = new Dictionary<string, object>
            {
                {"进攻方向选择", $"选择{(attackFromLeft ? "左" : "右")}侧进攻"}
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// Sends one event per exchanged item, num times.
        /// </summary>
        public static void GA_AirbaseExchange(AirbaseExchangeItemData data, int num)
        {
            for (var i = 0; i < num; i++)
            {
                var eventName = "空军基地挑战";
                var parameters = new Dictionary<string, object>
                {
                    {"挑战商店兑换", "兑换" + GAHelper.GetRewardDesc(data.Reward)}
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_WeeklyBountyTask(WeeklyBountyTaskItemData cfgItem)
        {
            var taskDes = GAHelper.GetTaskDesc(cfgItem.Id, cfgItem.Amount);
            var eventName = "每周悬赏活动";
            var parameters = new Dictionary<string, object>
            {
                {"领取任务奖励", "领取任务奖励_" + taskDes}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SeasonGiftTask(SeasonGiftTaskItemData cfgItem)
        {
            var taskDes = GAHelper.GetTaskDesc(cfgItem.Id, cfgItem.Amount);
            var eventName = "赛季礼物活动";
            var parameters = new Dictionary<string, object>
            {
                {"任务奖励领取", "领取任务奖励_" + taskDes}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SeasonGiftExchange(SeasonGiftExchangeItemData cfgItem)
        {
            var eventName = "赛季礼物活动";
            var parameters = new Dictionary<string, object>
            {
                {"奖励兑换", "兑换物品" + GAHelper.GetRewardDesc(cfgItem.Reward)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ChristmasAct_ReceiveTeamReward(int score)
        {
            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"争锋战队积分奖励", $"领取{score}积分奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ChristmasAct_ReceiveTreeTaskReward(ChristmasActTreeTaskItemData config)
        {
            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"圣诞树任务", "领取任务奖励_" + GAHelper.GetTaskDesc(config.Id, config.Amount)}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ChristmasAct_ReceiveTreeReward(ChristmasActTreeRewardItemData cfgItem)
        {
            var eventName = "圣诞主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"圣诞树奖励", $"第{cfgItem.Layer}层选择第{cfgItem.Index + 1}奖励 {GAHelper.GetRewardDesc(cfgItem.Reward)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_Turntable(RewardContentItem rewardItem)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"幸运轮盘奖励", $"抽到{GAHelper.GetRewardName(rewardItem.resId)}"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_ReceiveFireworkReward(bool isFree, SpringFestActFireworkRewardData cfgItem)
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"烟花等级奖励", $"领取{cfgItem.Lv}级{(isFree ? "免费版" : "付费版")}奖励"}
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_SpringFest_UnlockFirework()
        {
            var eventName = "春节主题活动";
            var parameters = new Dictionary<string, object>
            {
                {"解锁付费版烟花", "解锁次数" }
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// This is the only honor coin method that sends without the player brackets; the
        /// territory, exchange, air supremacy and champion cup ones pass true.
        /// </summary>
        public static void GA_HonorCoinRewardExchange_GhostVault(int value)
        {
            var eventName = "荣誉币奖励与兑换";
            var parameters = new Dictionary<string, object>
            {
                {"幽灵宝库获得荣誉币", $"{value}荣誉币"},
            };
            OnEvent(eventName, parameters);
        }
        
        public static void GA_HonorCoinReward_Territory(string boardName, string rankDesc, int amount)
        {
            var eventName = "荣誉币奖励与兑换";
            var parameters = new Dictionary<string, object>
            {
                {"世界争霸赛结算获得荣誉币", $"{boardName}榜第{rankDesc}名{amount}荣誉币奖励"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_HonorCoinRewardExchange_Exchange((RewardContentItem reward, int cost) config)
        {
            var itemName = GAHelper.GetRewardName(config.reward);
            var eventName = "荣誉币奖励与兑换";
            var parameters = new Dictionary<string, object>
            {
                {"荣誉币兑换", $"{config.cost}荣誉币兑换{config.reward.amount}{itemName}"},
            };
            OnEvent(eventName, parameters, true);
        }

        /// <summary>
        /// Ranks 1 to 3 are shown singly, then 4 to 10 and 11 to 20. Every other rank, including 0
        /// or below, is labeled 第21名以后.
        /// </summary>
        public static void GA_HonorCoinRewardExchange_AirSupremacy(int rank, int amount)
        {
            string rankDesc;
            if (rank <= 10 && rank >= 4)
            {
                rankDesc = "第4至10名";
            }
            else
            {
                switch (rank)
                {
                    case 1:
                        rankDesc = "第1名";
                        break;
                    case 2:
                        rankDesc = "第2名";
                        break;
                    case 3:
                        rankDesc = "第3名";
                        break;
                    default:
                        if (rank > 10 && rank <= 20)
                        {
                            rankDesc = "第11至20名";
                        }
                        else
                        {
                            rankDesc = "第21名以后";
                        }
                        break;
                }
            }

            var eventName = "荣誉币奖励与兑换";
            var parameters = new Dictionary<string, object>
            {
                {"制空霸权结算获得荣誉币", $"{rankDesc}{amount}荣誉币奖励"},
            };
            OnEvent(eventName, parameters, true);
        }
        
        /// <summary>
        /// Ranks 1 to 4 are shown singly, then 5 to 8, 9 to 16 and 17 to 32. Ranks 33 to 100 get
        /// the label 第32至100名, and all others, including 0 or below, 第100名以后.
        /// </summary>
        public static void GA_HonorCoinRewardExchange_ChampionCup(int rank, int amount)
        {
            string rankDesc;
            if (rank <= 32 && rank >= 5)
            {
                if (rank <= 8)
                {
                    rankDesc = "第5至8名";
                }
                else if (rank <= 16)
                {
                    rankDesc = "第9至16名";
                }
                else
                {
                    rankDesc = "第17至32名";
                }
            }
            else
            {
                switch (rank)
                {
                    case 1:
                        rankDesc = "第1名";
                        break;
                    case 2:
                        rankDesc = "第2名";
                        break;
                    case 3:
                        rankDesc = "第3名";
                        break;
                    case 4:
                        rankDesc = "第4名";
                        break;
                    default:
                        if (rank > 32 && rank <= 100)
                        {
                            rankDesc = "第32至100名";
                        }
                        else
                        {
                            rankDesc = "第100名以后";
                        }
                        break;
                }
            }

            var eventName = "荣誉币奖励与兑换";
            var parameters = new Dictionary<string, object>
            {
                {"冠军杯结算获得荣誉币", $"{rankDesc}{amount}荣誉币奖励"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_GoldCoreTreasure_Turn(bool isPaid, int count)
        {
            var typeStr = isPaid ? "付费转动" : "免费转动";
            var eventName = "金芯藏宝活动";
            var parameters = new Dictionary<string, object>
            {
                {"单次转动次数", $"{typeStr}{count}次"},
            };
            OnEvent(eventName, parameters, true);
        }

        /// <summary>
        /// Numbers each turn from totalTurns + 1. Example: totalTurns 4 and count 2 send 转动5次 and
        /// 转动6次.
        /// </summary>
        public static void GA_GoldCoreTreasureActivity_AccumulatedTurns(int totalTurns,int count)
        {
            for (int i = 0; i < count; i++)
            {
                var eventName = "金芯藏宝活动";
                var parameters = new Dictionary<string, object>
                {
                    {"累计转动次数", $"转动{totalTurns + i + 1}次"},
                };
                OnEvent(eventName, parameters, true);
            }
        }

        public static void GA_GoldCoreTreasureActivity_RewardDraw(List<RewardContentItem> rewards)
        {
            foreach (var reward in rewards)
            {
                var eventName = "金芯藏宝活动";
                var parameters = new Dictionary<string, object>
                {
                    {"奖励抽取统计", $"抽到{reward.amount}{GAHelper.GetRewardName(reward)}"},
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_GoldCoreTreasureActivity_ExchangeStore(RewardContentItem reward)
        {
            var eventName = "金芯藏宝活动";
            var parameters = new Dictionary<string, object>
            {
                {"藏宝商城兑换", "兑换" + GAHelper.GetRewardDesc(reward)},
            };
            OnEvent(eventName, parameters, true);
        }

        /// <summary>
        /// Sends the same exchange event targetAmt times.
        /// </summary>
        public static void GA_GoldCoreTreasureActivity_PointsExchange(int targetAmt, string resId, int amount)
        {
            var itemName = GAHelper.GetRewardName(resId);
            for (int i = 0; i < targetAmt; i++)
            {
                var eventName = "金芯藏宝活动";
                var parameters = new Dictionary<string, object>
                {
                    {"藏宝积分兑换", $"使用{amount}{itemName}兑换"},
                };
                OnEvent(eventName, parameters, true);
            }
        }

        /// <summary>
        /// boxId indexes IapArr, which holds IAP primary keys. The label shows that product's CNY
        /// price and the chosen item id.
        /// </summary>
        public static void GA_ExclusiveCustomGiftPack_Displayed(int boxId, int itemId)
        {
            var priceArr = CfgDataCollection.GetCustomGiftCfgData().IapArr;
            var iapProduct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(priceArr[boxId]);
            var eventName = "专属定制礼包";
            var parameters = new Dictionary<string, object>
            {
                {"专属定制礼包展示", $"{iapProduct.Price_CNY}元自选礼包选择奖励{itemId}"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_ExclusiveCustomGiftPack_Purchased(int primaryKey)
        {
            var iapProduct = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
            var owningProductName = $"{iapProduct.Price_CNY}元自选礼包购买";
            var eventName = "专属定制礼包";
            var parameters = new Dictionary<string, object>
            {
                {"礼包购买次数", $"{owningProductName}"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_StarLevelHandbook_LevelPurchased()
        {
            var eventName = "星阶手册";
            var parameters = new Dictionary<string, object>
            {
                {"购买星阶王牌手册", $"王牌手册购买次数"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_StarLevelHandbook_ClaimReward(int tag, int level)
        {
            var eventName = "星阶手册";
            var parameters = new Dictionary<string, object>
            {
                {"领取" + (tag == 0 ? "免费版" : "进阶版") + "奖励", $"领取{level}级奖励"},
            };
            OnEvent(eventName, parameters, true);
        }

        public static void GA_NewbieTask(NewbieTaskCfgItem config)
        {
            var eventName = "新手成长任务";
            var parameters = new Dictionary<string, object>
            {
                {$"领取第{config.Chapter}章任务奖励", GAHelper.GetTaskDesc(config.TargetId, config.TargetCnt)},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// btnIdx 1 and 2 name specific tabs; any other value gets the default tab. Each (level,
        /// isAd) pair sends one event, with level shown as level + 1 and isAd selecting the elite
        /// track.
        /// </summary>
        public static void GA_BattlePass(int btnIdx, List<(int,bool)> rewardList)
        {
            var tabName = btnIdx switch
            {
                1 => "对战之王",
                2 => "极限突围",
                _ => "地区挑战"
            };

            foreach (var (level,isAd) in rewardList)
            {
                var eventName = "新手福利通行证活动";
                var parameters = new Dictionary<string, object>
                {
                    {$"领取{tabName}奖励", $"领取{(isAd ? "精英版" : "免费版")}奖励奖励{level + 1}"},
                };
                OnEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// levelList1 entries are reported as the basic fund and levelList2 entries as the boost
        /// fund, one event each.
        /// </summary>
        public static void GA_NewFundation(List<int> levelList1, List<int> levelList2)
        {
            foreach (var level in levelList1)
            {
                var eventName = "新手福利通行证活动";
                var parameters = new Dictionary<string, object>
                {
                    {"领取成长基金奖励", $"领取基础基金{level}"},
                };
                OnEvent(eventName, parameters);
            }
            foreach (var level in levelList2)
            {
                var eventName = "新手福利通行证活动";
                var parameters = new Dictionary<string, object>
                {
                    {"领取成长基金奖励", $"领取助力基金{level}"},
                };
                OnEvent(eventName, parameters);
            }
        }

        public static void GA_WipeOutPos(BattleId.GameMode gameMode, int level)
        {
            var gameModeName = GAHelper.GetGameModeName(gameMode);
            var eventName = "扫荡功能使用次数";
            var parameters = new Dictionary<string, object>
            {
                {$"{gameModeName}关卡扫荡次数", $"{level}级{gameModeName}关卡扫荡"},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_ChangeTeamName()
        {
            var eventName = "战队改名功能使用次数";
            var parameters = new Dictionary<string, object>
            {
                {"战队改名次数", $"战队改名次数"},
            };
            OnEvent(eventName, parameters);
        }

        /// <summary>
        /// The quality enum's name forms the key, giving one counter per quality.
        /// </summary>
        public static void GA_DevelopmentCharacter(PlaneCharQuality quality)
        {
            var eventName = "特性研发保底";
            var parameters = new Dictionary<string, object>
            {
                {$"{quality}级特性研发保底次数", $"保底次数"},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_VideoAdRewardStart()
        {
            var eventName = "观影宝藏广告次数";
            var parameters = new Dictionary<string, object>
            {
                {"点击广告次数", $"点击广告次数"},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_VideoAdReward()
        {
            var eventName = "观影宝藏广告次数";
            var parameters = new Dictionary<string, object>
            {
                {"观看成功领取奖励次数", $"观看成功领取奖励次数"},
            };
            OnEvent(eventName, parameters);
        }

        public static void GA_PlaneTrial(string planeCode)
        {
            var eventName = "首充飞机试飞";
            var parameters = new Dictionary<string, object>
            {
                {"试飞首充飞机", $"试飞{GAHelper.GetPlaneName(planeCode)}飞机"},
            };
            OnEvent(eventName, parameters);
        }
        #endregion
    }
}
