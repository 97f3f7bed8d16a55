using System;
using System.Text;

namespace Dravinix
{
    public static class Base64Extensions
    {
        /// <summary>
        /// 将 URL 友好的 Base64 字符串（base64url 格式）转换为字节数组
        /// </summary>
        /// <param name="input">输入的 base64url 字符串</param>
        /// <returns>解码后的字节数组</returns>
        /// <exception cref="ArgumentException">输入字符串无效时抛出</exception>
        public static byte[] FromBase64UrlString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("输入字符串为空");
            }

            // 1. 将 base64url 转换为标准的 Base64 格式
            string base64 = input.Replace('-', '+').Replace('_', '/');

            // 2. 添加缺失的填充符 '='
            int paddingNeeded = (4 - (base64.Length % 4)) % 4;
            base64 += new string('=', paddingNeeded);

            // 3. 解码为字节数组
            try
            {
                return Convert.FromBase64String(base64);
            }
            catch (FormatException ex)
            {
                // Format errors are rethrown as ArgumentException so callers handle one exception
                // type for bad input.
                throw new ArgumentException("无效的 Base64 字符串: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 将 URL 友好的 Base64 字符串（base64url 格式）转换为 UTF-8 字符串
        /// </summary>
        /// <param name="input">输入的 base64url 字符串</param>
        /// <returns>解码后的 UTF-8 字符串</returns>
        /// <exception cref="ArgumentException">输入字符串无效时抛出</exception>
        public static string FromBase64UrlStringToUtf8(string input)
        {
            byte[] bytes = FromBase64UrlString(input);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
