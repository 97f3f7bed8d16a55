/*
 * Models one StoreKit 2 subscription offer and its billing period, with helpers that turn their
 * fields into English display text. The price appears twice: Price is a ready-made localized
 * string that is shown as-is, while MicroPrice holds millionths of a currency unit and feeds
 * GetDecimalPrice. The description methods branch on OfferType or PaymentMode and call
 * AppleSubscriptionPeriod's GetPeriodDescription or GetUnitDescription for the period part,
 * substituting "unknown" when Period is null. IsEligible starts as true, so an offer counts as
 * usable unless it is explicitly marked otherwise.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Dravinix.OneSDK
{
    /// <summary>
    /// Apple StoreKit 2 产品订阅优惠对象
    /// 支持：Introductory Offer / Promotional Offer / Offer Code
    /// </summary>
    public class AppleSubscriptionOffer
    {
        /// <summary>
        /// [optional] 优惠 ID
        /// </summary>
        [JsonProperty("offerId")]
        public string OfferId { get; set; }

        /// <summary>
        /// [required] 优惠类型
        /// </summary>
        [JsonProperty("type")]
        public AppleOfferType OfferType { get; set; }

        /// <summary>
        /// [required] 优惠本地化价格（含货币符号）
        /// </summary>
        [JsonProperty("price")]
        public string Price { get; set; }

        /// <summary>
        /// [required] 优惠单价（微单位：600000 = $0.60）
        /// </summary>
        [JsonProperty("microPrice")]
        public long MicroPrice { get; set; }

        /// <summary>
        /// [required] 优惠货币代码 ISO 4217（如：USD）
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// [required] 优惠支付模式
        /// </summary>
        [JsonProperty("paymentMode")]
        public ApplePaymentMode PaymentMode { get; set; }

        /// <summary>
        /// [required] 订阅周期单位
        /// </summary>
        [JsonProperty("period")]
        public AppleSubscriptionPeriod Period { get; set; }

        /// <summary>
        /// [required] 此优惠持续的周期数
        /// </summary>
        [JsonProperty("numberOfPeriods")]
        public int NumberOfPeriods { get; set; }

        /// <summary>
        /// [required] 用户是否适用此优惠
        /// </summary>
        [JsonProperty("isEligible")]
        public bool IsEligible { get; set; } = true;

        /// <summary>
        /// 获取代表优惠的价格（不含货币符号）
        /// 通过 microPrice 字段计算（600000 / 1,000,000 = 0.6）
        /// </summary>
        public decimal GetDecimalPrice()
        {
            // The division is done in double and the result is then converted to decimal. For
            // example, 600000 gives 0.6 and 4990000 gives 4.99.
            return (decimal)(MicroPrice / 1000000.0);
        }

        /// <summary>
        /// 是否是免费试用 Offer
        /// </summary>
        public bool IsFreeTrial => PaymentMode == ApplePaymentMode.FreeTrial;

        /// <summary>
        /// 获取支付模式可读描述
        /// </summary>
        public string GetPaymentModeDescription()
        {
            // Any PaymentMode value other than the three named cases falls to "Unknown".
            switch (PaymentMode)
            {
                case ApplePaymentMode.FreeTrial:   return "Free Trial";
                case ApplePaymentMode.PayUpFront:  return "Pay Up Front";
                case ApplePaymentMode.PayAsYouGo:  return "Pay As You Go";
                default:                           return "Unknown";
            }
        }

        /// <summary>
        /// 获取 OfferType 可读描述
        /// </summary>
        public string GetOfferDescription()
        {
            switch (OfferType)
            {
                case AppleOfferType.Introductory:
                    // An introductory free trial is described by its length rather than its price,
                    // so a 3-day period gives "Free Trial for 3 days". A null Period gives
                    // "unknown".
                    if (IsFreeTrial)
                        return "Free Trial for " + (Period?.GetPeriodDescription() ?? "unknown");
                    return "Introductory Offer: " + Price;
                case AppleOfferType.Promotional:
                    // Promotional and offer-code offers show OfferId when it is present and fall
                    // back to the localized Price when OfferId is null or empty.
                    return "Promotional Offer: " + (string.IsNullOrEmpty(OfferId) ? Price : OfferId);
                case AppleOfferType.OfferCode:
                    return "Offer Code: " + (string.IsNullOrEmpty(OfferId) ? Price : OfferId);
                default:
                    return "Offer: " + Price;
            }
        }

        /// <summary>
        /// 获取完整的 Offer 描述（包含价格和周期）
        /// </summary>
        public string GetFullDescription()
        {
            // periodStr is the lowercased unit adjective, for example "monthly" for Month or
            // "weekly" for Week. It is used only by the PayAsYouGo and default branches.
            var periodStr = Period?.GetUnitDescription()?.ToLower() ?? "unknown";
            string result;

            switch (PaymentMode)
            {
                case ApplePaymentMode.FreeTrial:
                    result = $"Free for {Period?.GetPeriodDescription() ?? "unknown"}";
                    // The multiplier is appended only for more than one period. Period 1 week with
                    // NumberOfPeriods 2 gives "Free for 1 week × 2 (Free Trial)".
                    if (NumberOfPeriods > 1) result += $" × {NumberOfPeriods}";
                    result += " (Free Trial)";
                    break;
                case ApplePaymentMode.PayAsYouGo:
                    result = $"{Price} per {periodStr}";
                    // A count of 1 says "cycle" and larger counts say "cycles"; a zero or negative
                    // count adds no cycle clause.
                    if (NumberOfPeriods > 0) result += $" for {NumberOfPeriods} {(NumberOfPeriods == 1 ? "cycle" : "cycles")}";
                    result += " (Pay As You Go)";
                    break;
                case ApplePaymentMode.PayUpFront:
                    result = $"{Price} one-time";
                    // With Period 2 months and Price "$2.99", this gives "$2.99 one-time (2
                    // months) (Pay Up Front)". Without a Period, the bracketed length is left out.
                    if (Period != null) result += $" ({Period.GetPeriodDescription()})";
                    result += " (Pay Up Front)";
                    break;
                default:
                    // Unrecognized payment modes get the plain price-per-unit text with no suffix.
                    result = $"{Price} per {periodStr}";
                    break;
            }
            return result;
        }

        public override string ToString()
        {
            // Period is printed through AppleSubscriptionPeriod.ToString, for example "3 Day(s)".
            // MicroPrice and Currency are not included.
            return $"[AppleSubscriptionOffer] OfferId={OfferId}, Type={OfferType}, Price={Price}, " +
                   $"PaymentMode={PaymentMode}, Period={Period}, NumberOfPeriods={NumberOfPeriods}, IsEligible={IsEligible}";
        }
    }

    /// <summary>
    /// Apple Subscription Period 对象
    /// </summary>
    public class AppleSubscriptionPeriod
    {
        /// <summary>
        /// 周期时长中的单位个数
        /// </summary>
        [JsonProperty("numberOfUnits")]
        public int NumberOfUnits { get; set; }

        /// <summary>
        /// 周期时长的单位
        /// </summary>
        [JsonProperty("unit")]
        public AppleSubscriptionPeriodUnit Unit { get; set; }

        /// <summary>
        /// 获取单位可读描述
        /// </summary>
        public string GetUnitDescription()
        {
            // Returns an adjective form of the unit, with "Unknown Period" for values outside the
            // four units.
            switch (Unit)
            {
                case AppleSubscriptionPeriodUnit.Day:   return "Daily";
                case AppleSubscriptionPeriodUnit.Week:  return "Weekly";
                case AppleSubscriptionPeriodUnit.Month: return "Monthly";
                case AppleSubscriptionPeriodUnit.Year:  return "Yearly";
                default: return "Unknown Period";
            }
        }

        /// <summary>
        /// 获取周期描述（如："3 days", "1 month"）
        /// </summary>
        public string GetPeriodDescription()
        {
            // Builds the text from the enum name in lowercase and adds "s" only when the count is
            // above 1. So 3 Day gives "3 days" and 1 Month gives "1 month".
            string unitStr = Unit.ToString().ToLower();
            if (NumberOfUnits > 1) unitStr += "s";
            return $"{NumberOfUnits} {unitStr}";
        }

        public override string ToString()
        {
            // Always writes "(s)" after the enum name, whatever the count, for example "1
            // Month(s)".
            return $"{NumberOfUnits} {Unit}(s)";
        }
    }
}
