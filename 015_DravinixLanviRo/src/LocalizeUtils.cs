/*
 * Turns payment and game data into display text through LanguageMgr, so any missing entry shows as
 * its key.
 */
using System;
using System.Globalization;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    internal static class LocalizeUtils
    {
        /// <summary>
        /// Any PayStatus outside the six listed throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetPayStatus(PayStatus status)
        {
            return status switch
            {
                PayStatus.Unpaid => LanguageMgr.GetValue(LanviRoLanguageKey.未支付),
                PayStatus.Paid => LanguageMgr.GetValue(LanviRoLanguageKey.已支付),
                PayStatus.PaidButPriceNotMatch => LanguageMgr.GetValue(LanviRoLanguageKey.价格不匹配),
                PayStatus.Refunded => LanguageMgr.GetValue(LanviRoLanguageKey.已退款),
                PayStatus.ParamInvalid => LanguageMgr.GetValue(LanviRoLanguageKey.参数异常),
                PayStatus.Cancelled => LanguageMgr.GetValue(LanviRoLanguageKey.已取消),
                _ => throw new ArgumentOutOfRangeException(nameof(status))
            };
        }

        /// <summary>
        /// Keys are built from the game symbol; for example, "G1" looks up "G1_GameName".
        /// </summary>
        public static string GetAppName(string gameSymbol)
        {
            return LanguageMgr.GetValue(gameSymbol + "_GameName");
        }

        public static string GetAppDesc(string gameSymbol)
        {
            return LanguageMgr.GetValue(gameSymbol + "_Introduction");
        }

        public static string GetPayWay(PayWay payWay)
        {
            return LanguageMgr.GetValue(payWay.ToStringFast());
        }

        /// <summary>
        /// Example: "USD" and 12.50m give "USD ", then the symbol from Utils.GetCurrencySymbol,
        /// then "12.5". The format keeps up to six decimals, drops trailing zeros and always uses a
        /// dot.
        /// </summary>
        public static string GetPriceString(string currency, decimal price)
        {
            return currency + " " + Utils.GetCurrencySymbol(currency) + price.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }
}
