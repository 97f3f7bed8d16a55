/*
 * Shared Regex instances for input validation, built once when the type loads.
 */
using System.Text.RegularExpressions;

namespace Dravinix
{
    /// <summary>
    /// 全局共享的正则表达式池
    /// </summary>
    public static class RegexPools
    {
        /// <summary>
        /// Eleven digits starting with 1.
        /// </summary>
        public static Regex PhoneNumberRegex = new Regex(@"^1[0-9]\d{9}$");

        /// <summary>
        /// Matches a UTF-16 surrogate code unit, which occurs in characters outside the Basic
        /// Multilingual Plane, such as many emoji.
        /// </summary>
        public static Regex WordRegex = new Regex(@"\p{Cs}");

        public static Regex EmailRegex = new Regex(
              @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
              RegexOptions.IgnoreCase);

        public static Regex TimeFormatRegex = new Regex(@"^(((20[0-3][0-9]-(0[13578]|1[02])-(0[1-9]|[12][0-9]|3[01]))|(20[0-3][0-9]-(0[2469]|11)-(0[1-9]|[12][0-9]|30))) (20|21|22|23|[0-1][0-9]):[0-5][0-9]:[0-5][0-9])$");
    }
}
