/*
 * Holds one store product read from JSON, together with parsed subscription offers for Google Play
 * or Apple. After Json.NET fills the properties, the OnDeserialized hook checks SDKType and
 * ProductType. For a subscription (type 2) with a non-null Offer string, it parses that string
 * into either SubscriptionOfferDetails or AppleSubscriptionOffers. The Apple helpers
 * (introductory, promotional, free trial, best offer) and the Google helpers (standard, best) read
 * only those parsed lists and never the raw Offer text. Update copies newer store data, including
 * the parsed lists, into an existing instance and sets Updated. Equality compares ProductId alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// 产品信息类
    /// 支持 Google Play 和 Apple App Store（含 StoreKit 2 订阅优惠）
    /// </summary>
    public class ProductInfo : IEquatable<ProductInfo>
    {
        /// <summary>
        /// [Apple SK2 专用] 订阅优惠列表（introductoryOffer + promotionalOffers），从 Offer 字段反序列化
        /// </summary>
        [JsonIgnore]
        public List<AppleSubscriptionOffer> AppleSubscriptionOffers { get; private set; }

        /// <summary>
        /// [Apple SK2 专用] 首次引介优惠（Introductory Offer）。无引介优惠时为 null
        /// </summary>
        [JsonIgnore]
        public AppleSubscriptionOffer AppleIntroductoryOffer
        {
            // Returns the first introductory offer in list order. It returns null when no such
            // offer exists or when the Apple list was never parsed.
            get
            {
                if (AppleSubscriptionOffers == null) return null;
                foreach (var o in AppleSubscriptionOffers)
                    if (o.OfferType == AppleOfferType.Introductory) return o;
                return null;
            }
        }

        /// <summary>
        /// [Apple SK2 专用] 促销优惠列表（Promotional Offers）
        /// </summary>
        [JsonIgnore]
        public List<AppleSubscriptionOffer> ApplePromotionalOffers
        {
            // Builds a fresh list on every read, so changing the returned list does not affect
            // AppleSubscriptionOffers. When nothing was parsed, the result is empty rather than
            // null.
            get
            {
                if (AppleSubscriptionOffers == null) return new List<AppleSubscriptionOffer>();
                var result = new List<AppleSubscriptionOffer>();
                foreach (var o in AppleSubscriptionOffers)
                    if (o.OfferType == AppleOfferType.Promotional) result.Add(o);
                return result;
            }
        }

        /// <summary>
        /// [Apple SK2 专用] 是否有可用的免费试用
        /// </summary>
        [JsonIgnore]
        public bool HasFreeTrialOffer
        {
            // Looks only at the first introductory offer; a later introductory entry is not
            // considered. That offer must be both a free trial and eligible.
            get
            {
                var intro = AppleIntroductoryOffer;
                return intro != null && intro.IsFreeTrial && intro.IsEligible;
            }
        }

        /// <summary>
        /// [Apple SK2 专用] 取最优适用优惠（有免费试用则返回免费试用，否则返回最低价）
        /// </summary>
        public AppleSubscriptionOffer GetBestAppleOffer()
        {
            if (AppleSubscriptionOffers == null || AppleSubscriptionOffers.Count == 0)
                return null;

            AppleSubscriptionOffer best = null;
            foreach (var o in AppleSubscriptionOffers)
            {
                // Null entries and offers with IsEligible false are skipped. If every offer is
                // skipped, the method returns null.
                if (o == null || !o.IsEligible) continue;
                // The first eligible free trial is returned immediately, even when a paid offer
                // was seen earlier. Otherwise the strictly lowest MicroPrice wins and ties keep
                // the earlier offer: offers at 990000 and 490000 return the 490000 one.
                if (o.IsFreeTrial) return o;
                if (best == null || o.MicroPrice < best.MicroPrice)
                    best = o;
            }
            return best;
        }

        /// <summary>
        /// [Apple SK2 专用] 从 Offer JSON 字符串反序列化 Apple Subscription Offer 列表
        /// </summary>
        private void DeserializeAppleSubsOffer()
        {
            try
            {
                // An empty Offer leaves AppleSubscriptionOffers as it was, which is null on a
                // newly deserialized object.
                if (string.IsNullOrEmpty(Offer)) return;

                // A string that is not a JSON array makes Parse throw before the list is created.
                // An element that is not an object throws inside the loop, and the offers added
                // before it stay in the list.
                var jArray = JArray.Parse(Offer);
                AppleSubscriptionOffers = new List<AppleSubscriptionOffer>();

                foreach (JObject obj in jArray)
                {
                    var offer = new AppleSubscriptionOffer();

                    // 解析 offerType
                    var typeStr = obj.Value<string>("type") ?? "";
                    // A missing type becomes "" and is parsed as Introductory.
                    offer.OfferType = ParseOfferType(typeStr);
                    
                    // The id is read from the "id" key here, not from "offerId". A missing id
                    // becomes "" rather than null.
                    offer.OfferId = obj.Value<string>("id") ?? "";
                    offer.Price = obj.Value<string>("price") ?? "";
                    
                    // Without a "microPrice" key, MicroPrice stays 0. Without a "currency" key,
                    // Currency stays null.
                    if (obj.ContainsKey("microPrice"))
                        offer.MicroPrice = obj.Value<long>("microPrice");
                    
                    if (obj.ContainsKey("currency"))
                        offer.Currency = obj.Value<string>("currency") ?? "";

                    // 解析 paymentMode
                    var modeStr = obj.Value<string>("paymentMode") ?? "";
                    // A missing or unrecognized payment mode becomes FreeTrial, which also makes
                    // IsFreeTrial true for that offer.
                    offer.PaymentMode = ParsePaymentMode(modeStr);

                    // 解析 period
                    var periodStr = obj.Value<string>("period") ?? "";
                    // The period text, such as "3 days", is turned into a count and a unit. Empty
                    // text gives 1 month.
                    offer.Period = ParseSubscriptionPeriod(periodStr);
                    
                    // 解析 numberOfPeriods
                    if (obj.ContainsKey("numberOfPeriods"))
                        offer.NumberOfPeriods = obj.Value<int>("numberOfPeriods");
                    else
                        offer.NumberOfPeriods = 1;

                    // 解析 isEligible
                    if (obj.ContainsKey("isEligible"))
                        offer.IsEligible = obj.Value<bool>("isEligible");
                    else
                        offer.IsEligible = true; // 默认为 true

                    // A missing "numberOfPeriods" key counts as 1 period, and a missing
                    // "isEligible" key counts as eligible.
                    AppleSubscriptionOffers.Add(offer);
                }

                // The parse is logged only when at least one offer was read.
                if (AppleSubscriptionOffers.Count > 0)
                    Debug.Log($"[ProductInfo] Parsed {AppleSubscriptionOffers.Count} Apple subscription offer(s) for product {ProductId}");
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so deserialization of the product still
                // completes. In that case the offer list may be null or only partly filled.
                Debug.LogError($"[ProductInfo] Failed to deserialize Apple subscription offer for product {ProductId}");
                Debug.LogException(e);
            }
        }

        // 解析 OfferType: "introductory", "promotional", "offerCode"
        private static AppleOfferType ParseOfferType(string typeStr)
        {
            // Matching ignores case, so "offerCode" matches "offercode". Any other value falls
            // back to Introductory. Callers pass "" instead of null.
            switch (typeStr.ToLowerInvariant())
            {
                case "introductory": return AppleOfferType.Introductory;
                case "promotional": return AppleOfferType.Promotional;
                case "offercode":   return AppleOfferType.OfferCode;
                default: return AppleOfferType.Introductory;
            }
        }

        // 解析 PaymentMode: "freeTrial", "payUpFront", "payAsYouGo"
        private static ApplePaymentMode ParsePaymentMode(string modeStr)
        {
            // Matching ignores case, and any unrecognized value falls back to FreeTrial.
            switch (modeStr.ToLowerInvariant())
            {
                case "freetrial":   return ApplePaymentMode.FreeTrial;
                case "payupfront":  return ApplePaymentMode.PayUpFront;
                case "payasyougo":  return ApplePaymentMode.PayAsYouGo;
                default: return ApplePaymentMode.FreeTrial;
            }
        }

        // 解析 Period 格式，如 "3 days", "1 month"
        private static AppleSubscriptionPeriod ParseSubscriptionPeriod(string periodStr)
        {
            // The period starts as 1 Month and is used unchanged when the text is empty or cannot
            // be read.
            var period = new AppleSubscriptionPeriod { NumberOfUnits = 1, Unit = AppleSubscriptionPeriodUnit.Month };
            if (string.IsNullOrEmpty(periodStr)) return period;

            // The text is split on single spaces. "3 days" gives 3 and Day, and "week" gives 1 and
            // Week. "abc days" fails the number parse, has two parts and so keeps the 1 Month
            // default.
            var parts = periodStr.Trim().Split(' ');
            if (parts.Length >= 2 && int.TryParse(parts[0], out int units))
            {
                period.NumberOfUnits = units;
                period.Unit = ParsePeriodUnit(parts[1]);
            }
            else if (parts.Length == 1)
            {
                period.Unit = ParsePeriodUnit(parts[0]);
            }
            return period;
        }

        private static AppleSubscriptionPeriodUnit ParsePeriodUnit(string unitStr)
        {
            // 去掉末尾的 's'（复数 → 单数）
            var normalized = unitStr.ToLowerInvariant().TrimEnd('s');
            switch (normalized)
            {
                case "day":   return AppleSubscriptionPeriodUnit.Day;
                case "week":  return AppleSubscriptionPeriodUnit.Week;
                case "month": return AppleSubscriptionPeriodUnit.Month;
                case "year":  return AppleSubscriptionPeriodUnit.Year;
                default:      return AppleSubscriptionPeriodUnit.Month;
            }
        }

        /// <summary>
        /// 应用商店类型
        /// </summary>
        [JsonProperty("sdkType")]
        public string SDKType { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        [JsonProperty("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        [JsonProperty("productType")]
        public int ProductType { get; set; }

        /// <summary>
        /// 产品本地化价格
        /// </summary>
        [JsonProperty("price")]
        public string Price { get; set; }

        /// <summary>
        /// Raw offer JSON from the store. It is parsed only in the OnDeserialized hook, and only
        /// for subscription products.
        /// </summary>
        [JsonProperty("offer")]
        public string Offer { get; set; }

        /// <summary>
        /// 产品单价（微单位）
        /// </summary>
        [JsonProperty("microPrice")]
        public long MicroPrice { get; set; }

        /// <summary>
        /// 产品货币代码
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        [JsonProperty("productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// 产品描述
        /// </summary>
        [JsonProperty("productDesc")]
        public string ProductDesc { get; set; }

        /// <summary>
        /// 获取产品价格（不含货币符号）
        /// </summary>
        /// <returns>由微单位换算的价格</returns>
        public decimal GetDecimalPrice()
        {
            // Same micro-unit conversion as the Apple offer: 1990000 gives 1.99.
            return (decimal)(MicroPrice / 1000000.0);
        }

        /// <summary>
        /// 构造函数（反序列化用）
        /// </summary>
        public ProductInfo()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductInfo(string productId, string productName, string productDesc, int productType,
            string currency, long microPrice, bool updated = false)
        {
            // Products built here have no SDKType or Offer, so no offer lists are parsed for them.
            // The updated argument sets the Updated flag directly.
            ProductId = productId;
            ProductType = productType;
            Currency = currency;
            MicroPrice = microPrice;
            // Price is the currency symbol followed by the amount, formatted with the invariant
            // culture and up to six decimals, with trailing zeros dropped. For example, 4990000
            // formats as "4.99" and 5000000 as "5".
            Price = GetCurrencySymbol(currency) + ((decimal)(microPrice / 1000000.0))
                    .ToString("0.######", CultureInfo.InvariantCulture);
            ProductName = productName;
            ProductDesc = productDesc;
            Updated = updated;
        }

        /// <summary>
        /// 根据货币代码获取货币符号
        /// </summary>
        /// <param name="currencyCode">ISO 4217 货币代码</param>
        /// <returns>货币符号</returns>
        private static string GetCurrencySymbol(string currencyCode)
        {
            try
            {
                // Scans every specific culture, builds a RegionInfo from each culture name and
                // takes the first region whose ISO currency code matches. If no region matches (a
                // null code included) or the scan throws, the result is "$". This scan runs on
                // every call to the constructor.
                var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                    .Select(culture => new RegionInfo(culture.Name))
                    .FirstOrDefault(r => r.ISOCurrencySymbol == currencyCode);

                if (region != null)
                    return region.CurrencySymbol;

                Debug.LogWarning($"Currency code not found: {currencyCode}");
                return "$";
            }
            catch (Exception error)
            {
                Debug.LogException(error);
                return "$";
            }
        }

        /// <summary>
        /// 更新产品信息
        /// </summary>
        public void Update(ProductInfo productInfo)
        {
            // Every store field is overwritten except ProductId and SDKType. The parsed offer
            // lists are assigned by reference, so both objects then share the same list instances.
            ProductType = productInfo.ProductType;
            Price = productInfo.Price;
            Offer = productInfo.Offer;
            MicroPrice = productInfo.MicroPrice;
            Currency = productInfo.Currency;
            ProductName = productInfo.ProductName;
            ProductDesc = productInfo.ProductDesc;
            SubscriptionOfferDetails = productInfo.SubscriptionOfferDetails;
            AppleSubscriptionOffers = productInfo.AppleSubscriptionOffers; // Apple SK2 专用
            Updated = true;
        }

        /// <summary>
        /// 产品是否有更新
        /// </summary>
        [JsonIgnore]
        public bool Updated { get; private set; }

        public bool Equals(ProductInfo other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return ProductId == other.ProductId;
        }
        
        /// <summary>
        /// Json.NET calls this after all properties are set, so SDKType, ProductType and Offer are
        /// already in place. Both string checks are case-sensitive, and type 2 marks a
        /// subscription.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (SDKType == "Google" && ProductType == 2 && Offer != null)
                DeserializeGoogleSubsOffer();
            if (SDKType == "ApplePay" && ProductType == 2 && Offer != null)
                DeserializeAppleSubsOffer();
        }

        /// <summary>
        /// [Google Play] 订阅优惠明细（反序列化时从 Offer JSON 解析）
        /// </summary>
        public List<SubscriptionOfferDetail> SubscriptionOfferDetails { get; set; }

        /// <summary>
        /// [Google Play] 获取标准基础方案（OfferId 为空且含定价阶段的第一个）
        /// </summary>
        public SubscriptionOfferDetail GetStandardOfferDetail()
        {
            // Prefers the base plan, meaning the first entry with no OfferId and at least one
            // pricing phase. Failing that, it takes the first entry with any phases, and otherwise
            // returns null.
            if (SubscriptionOfferDetails == null) return null;
            foreach (var detail in SubscriptionOfferDetails)
                if (detail != null && string.IsNullOrEmpty(detail.OfferId) &&
                    detail.PricingPhases != null && detail.PricingPhases.Count > 0)
                    return detail;
            // 兜底：返回第一个有效的方案
            foreach (var detail in SubscriptionOfferDetails)
                if (detail?.PricingPhases != null && detail.PricingPhases.Count > 0)
                    return detail;
            return null;
        }

        /// <summary>
        /// [Google Play] 获取最低价优惠方案（用于价格展示）
        /// </summary>
        public SubscriptionOfferDetail GetBestOfferDetail()
        {
            // Compares the price of each single phase across all details, so a detail with a cheap
            // first phase wins. For example, A with phases 0 and 9990000 beats B with one phase at
            // 4990000. Ties keep the earlier detail.
            if (SubscriptionOfferDetails == null) return null;

            SubscriptionOfferDetail best = null;
            long? bestPrice = null;

            foreach (var detail in SubscriptionOfferDetails)
            {
                if (detail?.PricingPhases == null) continue;
                foreach (var phase in detail.PricingPhases)
                {
                    if (phase == null) continue;
                    if (!bestPrice.HasValue || phase.PriceAmountMicros < bestPrice.Value)
                    {
                        bestPrice = phase.PriceAmountMicros;
                        best = detail;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// 反序列化 Google Play 订阅优惠
        /// </summary>
        private void DeserializeGoogleSubsOffer()
        {
            // Whitespace-only Offer text, a JSON null or malformed JSON all leave an empty list
            // instead of null. Exceptions other than JsonException still propagate.
            if (!string.IsNullOrWhiteSpace(Offer))
            {
                try
                {
                    SubscriptionOfferDetails = JsonConvert.DeserializeObject<List<SubscriptionOfferDetail>>(Offer)
                                               ?? new List<SubscriptionOfferDetail>();
                }
                catch (JsonException)
                {
                    SubscriptionOfferDetails = new List<SubscriptionOfferDetail>();
                }
            }
            else
            {
                SubscriptionOfferDetails = new List<SubscriptionOfferDetail>();
            }
        }
    }

    /// <summary>
    /// 订阅优惠详情类（Google Play）
    /// </summary>
    public class SubscriptionOfferDetail
    {
        [JsonProperty("offerIdToken")]
        public string OfferIdToken { get; set; }

        [JsonProperty("basePlanId")]
        public string BasePlanId { get; set; }

        [JsonProperty("offerId")]
        public string OfferId { get; set; }

        [JsonProperty("pricingPhases")]
        public List<PricingPhase> PricingPhases { get; set; }

        [JsonProperty("offerTags")]
        public List<string> OfferTags { get; set; }

        /// <summary>
        /// A detail with a non-empty OfferId counts as a discount; the base plan has none.
        /// </summary>
        public bool IsDiscountOffer => !string.IsNullOrEmpty(OfferId);
        public bool HasMultiplePhases => PricingPhases != null && PricingPhases.Count > 1;

        public string GetOfferDescription()
        {
            if (!IsDiscountOffer) return "Standard Plan";
            if (HasMultiplePhases)
            {
                var first = PricingPhases[0];
                var last  = PricingPhases[PricingPhases.Count - 1];
                // Phases $0.99 for 3 cycles followed by $9.99 give "First 3 at $0.99, then $9.99".
                // A first phase with a zero count falls through to "Special Offer: " plus the id.
                if (first.BillingCycleCount > 0)
                    return $"First {first.BillingCycleCount} at {first.FormattedPrice}, then {last.FormattedPrice}";
            }
            return $"Special Offer: {OfferId}";
        }
    }

    /// <summary>
    /// 定价阶段类
    /// </summary>
    public class PricingPhase
    {
        [JsonProperty("priceAmountMicros")]
        public long PriceAmountMicros { get; set; }

        [JsonProperty("priceCurrencyCode")]
        public string PriceCurrencyCode { get; set; }

        [JsonProperty("formattedPrice")]
        public string FormattedPrice { get; set; }

        [JsonProperty("billingPeriod")]
        public string BillingPeriod { get; set; }

        [JsonProperty("recurrenceMode")]
        public int RecurrenceMode { get; set; }

        [JsonProperty("billingCycleCount")]
        public int BillingCycleCount { get; set; }

        public BillingPeriodType PeriodType
        {
            get
            {
                // BillingPeriod is an ISO 8601 duration. Only single-unit values are mapped, so
                // "P3M" or "P6M" give Unknown.
                switch (BillingPeriod)
                {
                    case "P1M": return BillingPeriodType.Monthly;
                    case "P1Y": return BillingPeriodType.Yearly;
                    case "P1W": return BillingPeriodType.Weekly;
                    case "P1D": return BillingPeriodType.Daily;
                    default:    return BillingPeriodType.Unknown;
                }
            }
        }

        public RecurrenceType Recurrence
        {
            get
            {
                // Integer codes other than 1, 2 and 3 give Unknown.
                switch (RecurrenceMode)
                {
                    case 1: return RecurrenceType.Infinite;
                    case 2: return RecurrenceType.Finite;
                    case 3: return RecurrenceType.NonRecurring;
                    default: return RecurrenceType.Unknown;
                }
            }
        }

        public string GetPeriodDescription()
        {
            switch (PeriodType)
            {
                case BillingPeriodType.Monthly: return "Monthly";
                case BillingPeriodType.Yearly:  return "Yearly";
                case BillingPeriodType.Weekly:  return "Weekly";
                case BillingPeriodType.Daily:   return "Daily";
                default:                        return "Unknown Period";
            }
        }

        public string GetFullDescription()
        {
            // FormattedPrice "$4.99" with period P1M gives "$4.99 per monthly". A Finite phase
            // with BillingCycleCount 3 then adds " for 3 cycles".
            string base_ = $"{FormattedPrice} per {GetPeriodDescription().ToLower()}";
            if (Recurrence == RecurrenceType.Finite && BillingCycleCount > 0)
                base_ += $" for {BillingCycleCount} {(BillingCycleCount == 1 ? "cycle" : "cycles")}";
            return base_;
        }
    }
}
