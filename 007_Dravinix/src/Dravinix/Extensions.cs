/*
 * Extension helpers that capitalize a string's first character and format a float as a percentage.
 */
namespace Dravinix
{
    /// <summary> 扩展方法 </summary>
    public static class Extensions
    {
        /// <summary> 开头字符转大写 </summary>
        public static string ToFirstCharUpper(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            // Only the first character changes, using the current culture, so "abc" becomes "Abc".
            // Null and empty strings come back unchanged.
            return char.ToUpper(str[0]).ToString() + str.Substring(1);
        }

        /// <summary> 浮点数转百分比 0.01 转为 1% </summary>
        public static string ToPercentString(this float f)
        {
            // The % specifier multiplies by 100 and keeps at most two decimals, so 0.125f gives
            // "12.5%".
            return f.ToString("0.##%");
        }
    }
}
