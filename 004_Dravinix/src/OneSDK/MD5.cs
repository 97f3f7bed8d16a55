/*
 * Computes MD5 digests of a string, a stream or a byte range, and formats each digest as 32
 * uppercase hex characters, two per byte. The string overload hashes the string's UTF-8 bytes. The
 * whole-array overload forwards to the range overload. Each hashing overload creates and disposes
 * its own MD5 instance, so calls share no state.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dravinix.OneSDK
{
    public static class MD5
    {
        /// <summary>
        /// 字符串进行32位MD5加密
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <returns>大写32位MD5加密后字符串</returns>
        public static string GetMD5Hash(string str)
        {
            // MD5构造和解析工具类
            StringBuilder md5Builder = new StringBuilder();

            //创建md5对象
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // 将字符串转换成字节流，既是byte[] ，使用UTF8、Unicode或者ASCII进行编码
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                //进行MD5加密计算，返回byte类型的16位数组MD5类型
                byte[] md5Bytes = md5.ComputeHash(bytes);

                // 遍历加密后的byte数组，获得32位16进制加密结果
                for (int i = 0, l = md5Bytes.Length; i < l; i++)
                {
                    // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                    md5Builder.Append(md5Bytes[i].ToString("X2"));
                }
            }        
            // Sixteen digest bytes formatted with X2 give 32 characters; for example, a byte 0x0A
            // becomes "0A". VerifyMD5Hash compares against this uppercase text with CompareTo, so
            // a lowercase hash of the same data does not match.
            return md5Builder.ToString();
        }
        
        /// <summary>
        /// 校验字符串的MD5值是否与给定的哈希一致
        /// </summary>
        /// <param name="str">需要验证的字符串</param>
        /// <param name="hash">经过MD5加密的哈希字符串</param>
        /// <returns>一致返回true，否则返回false</returns>
        public static bool VerifyMD5Hash(string str, string hash)
        {
            // 对比加密后的字符串 
            return GetMD5Hash(str).CompareTo(hash) == 0;
        }

        /// <summary>
        /// 生成文件的MD5字符串
        /// </summary>
        /// <param name="stream">需要计算的数据流</param>
        /// <returns>大写32位MD5字符串</returns>
        public static string GetMD5Hash(Stream stream)
        {
            // MD5构造和解析工具类
            StringBuilder md5Builder = new StringBuilder();

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // ComputeHash reads from the stream's current position to its end, so a stream
                // that was already read must be rewound first. The stream is not disposed here.
                var md5Bytes = md5.ComputeHash(stream);
                for (int i = 0, l = md5Bytes.Length; i < l; i++)
                {
                    md5Builder.Append(md5Bytes[i].ToString("X2"));
                }
            }

            return md5Builder.ToString();
        }

        /// <summary>
        /// Hashes only length bytes starting at offset, and ComputeHash throws if that range falls
        /// outside the buffer. For example, with a 10-byte buffer, offset 2 and length 5 hash bytes
        /// 2 through 6.
        /// </summary>
        public static string GetMD5Hash(byte[] buffer, int offset, int length)
        {
            // MD5构造和解析工具类
            StringBuilder md5Builder = new StringBuilder();

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var md5Bytes = md5.ComputeHash(buffer, offset, length);
                for (int i = 0, l = md5Bytes.Length; i < l; i++)
                {
                    md5Builder.Append(md5Bytes[i].ToString("X2"));
                }
            }

            return md5Builder.ToString();
        }

        public static string GetMD5Hash(byte[] buffer)
        {
            // A null buffer throws at buffer.Length, before ComputeHash is reached.
            return GetMD5Hash(buffer, 0, buffer.Length);
        }
    }
}
