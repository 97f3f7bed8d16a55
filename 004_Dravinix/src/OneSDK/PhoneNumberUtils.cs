/*
 * Reads and writes phone numbers in the "(code)number" text form. ParsePhoneNumber splits such a
 * string with the regex, and GetFullPhoneNumber joins the parts back into the same form.
 * IsChinaCountryCode matches only the exact text "86", so "+86" returns false.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Dravinix.OneSDK
{
    public static class PhoneNumberUtils
    {
        /// <summary>
        /// 正则表达式来匹配电话号码
        /// </summary>
        public static Regex PhoneNumberRegex = new Regex(@"^\((\d{1,4})\)(\d{1,11})");

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsChinaCountryCode(string countryCode) => countryCode == "86";

        /// <summary>
        /// 解析电话号码为区号和号码
        /// 
        /// 格式为 (区号)号码
        /// </summary>
        public static bool ParsePhoneNumber(string phone, out string countryCode, out string phoneNumber)
        {
            // For example, "(86)13800138000" gives countryCode "86" and phoneNumber "13800138000".
            // A string without a leading parenthesized code of 1 to 4 digits fails, and both
            // outputs are set to null.
            var match = PhoneNumberRegex.Match(phone);
            if (match.Success && match.Groups.Count == 3)
            {
                countryCode = match.Groups[1].Value;     // 提取区号
                phoneNumber = match.Groups[2].Value;     // 提取号码
                return true;
            }
            else
            {
                countryCode = null;
                phoneNumber = null;
                return false;
            }
        }

        /// <summary>
        /// 获取带区号的电话号码
        /// (区号)号码
        /// </summary>
        public static string GetFullPhoneNumber(string countryCode,string phoneNumber)=> $"({countryCode}){phoneNumber}";
    }
}
