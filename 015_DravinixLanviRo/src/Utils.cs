/*
 * Static helpers: regexes for checking input formats, a currency-symbol lookup, channel checks
 * that compare LanviRoMgr.ChannelId against fixed names, and extension methods that wrap text in
 * rich-text color tags.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Dravinix.LanviRo
{
    internal static class Utils
    {
        /// <summary>
        /// Matches exactly 11 digits, the first of which is 1; the anchors reject any extra
        /// characters.
        /// </summary>
        public static readonly Regex PhoneNumberRegex = new Regex(@"^1[0-9]\d{9}$");
        public static readonly Regex EmailRegex = new Regex(@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");

        public static string GetCurrencySymbol(string currencyCode)
        {
            try
            {
                // Scans every specific culture and returns the symbol of the first one whose
                // region uses the code. The comparison is case-sensitive, so "usd" finds nothing
                // and falls back to "$", as does any exception raised during the scan.
                var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                    .Select(culture => new RegionInfo(culture.Name))
                    .FirstOrDefault(r => r.ISOCurrencySymbol == currencyCode);

                if (region != null)
                {
                    return region.CurrencySymbol;
                }
                else
                {
                    Debug.LogWarning($"Currency code not found: {currencyCode}");
                    return "$";
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return "$";
            }
        }

        /// <summary>
        /// 判断是否是正式版本
        /// </summary>
        public static bool IsOfficialVersion()
        {
            // Four fixed channel names count as official; this comparison is exact and
            // case-sensitive, unlike IsChannel.
            return LanviRoMgr.ChannelId == "official"
                   || LanviRoMgr.ChannelId == "Douyin"
                   || LanviRoMgr.ChannelId == "kuaibao"
                   || LanviRoMgr.ChannelId == "taptap";
        }

        public static bool RealNameVisible => IsOfficialVersion() || LanviRoMgr.ChannelId == "AppStore_Dravinix_China";

        public static bool IsChannel(OneSDK.ChannelId channelId)
        {
            // Matches the current channel against the enum's string form, ignoring case.
            return string.Equals(LanviRoMgr.ChannelId, channelId.ToStringFast(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判断是否支持优惠券数据请求
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportCoupon()
        {
            return IsOfficialVersion();
        }

        public static bool SupportGuestLogin()
        {
            return LanviRoMgr.SupportGuestLogin;
        }

        /// <summary>
        /// 包装颜色
        /// </summary>
        /// <param name="source"></param>
        /// <param name="color"></param>
        /// <param name="confirmUseClr">是否使用颜色标签</param>
        /// <returns></returns>
        public static string WrapColor(string source, string color, bool confirmUseClr = true)
        {
            if (!confirmUseClr || string.IsNullOrEmpty(color))
            {
                return source;
            }
            else
            {
                // Adds '#' when it is missing, so "ff8800" and "#ff8800" both give
                // "<color=#ff8800>text</color>".
                if (!color.StartsWith("#"))
                {
                    color = "#" + color;
                }
                return "<color=" + color + ">" + source + "</color>";
            }
        }

        public static string SetColor(this string source, string color, bool confirmUseClr = true)
        {
            return WrapColor(source, color, confirmUseClr);
        }

        public static string SetColor(this string source, Color color, bool confirmUseClr = true)
        {
            // The default Color, fully transparent black, means no color. Any other color loses
            // its alpha, so Color.red gives "<color=#FF0000>".
            if (color == default || !confirmUseClr)
            {
                return source;
            }

            return SetColor(source, ColorUtility.ToHtmlStringRGB(color));
        }
    }
}
