/*
 * Maps the AccessLevel enum to and from strings with hand-written switches and literals, without
 * reflection. TryParse and IsDefinedFast(string) match exact member names. ToStringFast and
 * ToDescriptionFast return those same names, and ToDisplayFast returns the localized display name.
 * The two public dictionaries hold the same display names and serialized names as ToDisplayFast
 * and ToDescriptionFast. GetValuesFast, GetNamesFast and GetLengthFast return the five members in
 * declaration order as fixed literals. Nothing is read from the enum at run time, so adding,
 * renaming or removing a member means editing every switch, both dictionaries, both arrays and the
 * count of 5 together, or the lookups will disagree.
 */
using System;
using System.Collections.Generic;   // 字典

namespace Dravinix
{
    /// <summary>
    /// AccessLevel扩展类。
    /// </summary>
    public static class AccessLevelExtensions
    {
        /// <summary>
        /// 显示名称，枚举类型到显示名称。
        /// </summary>
        public static readonly Dictionary<AccessLevel, string> DisplayNamesDictionary = new Dictionary<AccessLevel, string>
        {
            {
                AccessLevel.None, "无权限"
            }
            ,
            {
                AccessLevel.Tester, "测试人员"
            }
            ,
            {
                AccessLevel.Judge, "观战裁判"
            }
            ,
            {
                AccessLevel.Gm, "普通GM"
            }
            ,
            {
                AccessLevel.Admin, "管理员"
            }
        };

        /// <summary>
        /// 描述，枚举类型到序列化后值。
        /// </summary>
        public static readonly Dictionary<AccessLevel, string> DisplayDescriptionsDictionary = new Dictionary<AccessLevel, string>
        {
            {
                AccessLevel.None, "None"
            }
            ,
            {
                AccessLevel.Tester, "Tester"
            }
            ,
            {
                AccessLevel.Judge, "Judge"
            }
            ,
            {
                AccessLevel.Gm, "Gm"
            }
            ,
            {
                AccessLevel.Admin, "Admin"
            }
        };

        /// <summary>
        /// 名称解析方法。用于把字符串解析为枚举类型值。
        /// 注意：值仅在返回true时有效。
        /// </summary>
        /// <param name="name">字符串。</param>
        /// <param name="value">枚举类型值。</param>
        /// <returns>名称对应的枚举类型值。</returns>
        public static bool TryParse(string name, out AccessLevel value)
        {
            // Matching is ordinal and case-sensitive: "Gm" parses but "GM" or " Gm" falls to
            // default. A null name also reaches default rather than throwing, because a string
            // switch matches null against no constant case.
            switch (name)
            {
                // Each recognised name sets the matching member and reports success, so
                // TryParse("Judge", out v) gives v == AccessLevel.Judge and true.
                case "None":
                {
                    value = AccessLevel.None;
                    return true;
                }
                case "Tester":
                {
                    value = AccessLevel.Tester;
                    return true;
                }
                case "Judge":
                {
                    value = AccessLevel.Judge;
                    return true;
                }
                case "Gm":
                {
                    value = AccessLevel.Gm;
                    return true;
                }
                case "Admin":
                {
                    value = AccessLevel.Admin;
                    return true;
                }
                // The out parameter must be assigned, so failure still sets it to
                // AccessLevel.None. Because None is also a valid parse result, callers must test
                // the returned bool rather than the value.
                default:
                {
                    //出错处理
                    value = AccessLevel.None;
                    // Returning false is the only failure signal; bad input never throws here.
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取字符串方法。用于获取枚举类型名称的字符串。实际上就是枚举类型值的const字符串。
        /// </summary>
        /// <param name="states">枚举类型值。</param>
        /// <param name="defaultValue">可选的默认值。</param>
        /// <returns>枚举类型值对应的字符串。</returns>
        public static string ToStringFast(this AccessLevel states, string defaultValue = null)
        {
            // The returned strings are the member identifiers, the same text as GetNamesFast and
            // ToDescriptionFast, so the result round-trips through TryParse.
            switch (states)
            {
                // Each case returns a string literal, so repeated calls hand back the same
                // interned instance instead of building a new string.
                case AccessLevel.None:
                {
                    //返回常量名
                    return "None";
                }
                case AccessLevel.Tester:
                {
                    //返回常量名
                    return "Tester";
                }
                case AccessLevel.Judge:
                {
                    //返回常量名
                    return "Judge";
                }
                case AccessLevel.Gm:
                {
                    //返回常量名
                    return "Gm";
                }
                case AccessLevel.Admin:
                {
                    //返回常量名
                    return "Admin";
                }
                //未定义的值
                default:
                {
                    //没有默认值则报错
                    if (defaultValue == null)
                    {
                        // The exception carries the bad value as its actual value, so
                        // (AccessLevel)99 with no defaultValue reports 99. Pass any non-null
                        // defaultValue to get a fallback string instead.
                        throw new ArgumentOutOfRangeException(nameof(states), states, null);
                    }

                    //使用默认值
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// 获取是否定义过的值方法。用于检查枚举类型进行了定义。
        /// </summary>
        /// <param name="states">枚举类型值。</param>
        /// <returns>该枚举类型是否是被定义的。</returns>
        public static bool IsDefinedFast(AccessLevel states)
        {
            // Gives true only for the five members listed here. Any other underlying value, such
            // as one made by casting an out-of-range integer, gives false, which lets callers
            // avoid the exception in ToStringFast and ToDisplayFast.
            switch (states)
            {
                case AccessLevel.None:
                {
                    //返回定义状态
                    return true;
                }
                case AccessLevel.Tester:
                {
                    //返回定义状态
                    return true;
                }
                case AccessLevel.Judge:
                {
                    //返回定义状态
                    return true;
                }
                case AccessLevel.Gm:
                {
                    //返回定义状态
                    return true;
                }
                case AccessLevel.Admin:
                {
                    //返回定义状态
                    return true;
                }
                default:
                {
                    //返回未定义状态
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取是否定义过的值方法。用于检查常量名字符串是否是枚举类型名称的字符串。
        /// </summary>
        /// <param name="states">常量名。</param>
        /// <returns>该字符串是否是一个常量名。</returns>
        public static bool IsDefinedFast(string states)
        {
            //概述：根据常量字符串哈希值决定代码分支
            switch (states)
            {
                    //枚举类型值为None
                case "None":
                {
                    //返回定义状态
                    return true;
                }
                    //枚举类型值为Tester
                case "Tester":
                {
                    //返回定义状态
                    return true;
                }
                    //枚举类型值为Judge
                case "Judge":
                {
                    //返回定义状态
                    return true;
                }
                    //枚举类型值为Gm
                case "Gm":
                {
                    //返回定义状态
                    return true;
                }
                    //枚举类型值为Admin
                case "Admin":
                {
                    //返回定义状态
                    return true;
                }
                    //未定义的值
                default:
                {
                    //返回未定义状态
                    return false;
                }
            }
        }

        /// <summary>
        /// 显示名称获取方法。用于获取枚举类型的显示名称。
        /// </summary>
        /// <param name="states">枚举类型值。</param>
        /// <param name="defaultValue">特定的默认显示名称。</param>
        /// <returns>枚举类型对于的显示名称。</returns>
        public static string ToDisplayFast(this AccessLevel states, string defaultValue = null)
        {
            // These display strings must stay identical to the values in DisplayNamesDictionary,
            // since nothing ties the two together; the switch returns them without a dictionary
            // lookup.
            switch (states)
            {
                case AccessLevel.None:
                {
                    //返回值
                    return "无权限";
                }
                case AccessLevel.Tester:
                {
                    //返回值
                    return "测试人员";
                }
                case AccessLevel.Judge:
                {
                    //返回值
                    return "观战裁判";
                }
                case AccessLevel.Gm:
                {
                    //返回值
                    return "普通GM";
                }
                case AccessLevel.Admin:
                {
                    //返回值
                    return "管理员";
                }
                //未定义的值
                default:
                {
                    //没有默认值则报错
                    if (defaultValue == null)
                    {
                        // Same fallback rule as ToStringFast: an undeclared value throws unless a
                        // non-null defaultValue is supplied, which is then returned unchanged as
                        // the display text.
                        throw new ArgumentOutOfRangeException(nameof(states), states, null);
                    }

                    //使用默认值
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// 序列化获取方法。用于获取枚举类型序列化后对应的值。
        /// </summary>
        /// <param name="states">枚举类型值。</param>
        /// <param name="defaultValue">特定的序列化值。</param>
        /// <returns>枚举类型对应的序列化值。</returns>
        public static string ToDescriptionFast(this AccessLevel states, string defaultValue = null)
        {
            // Returns the same strings as ToStringFast and as DisplayDescriptionsDictionary.
            // TryParse accepts exactly these strings, so a serialized value read back gives the
            // same member, e.g. Admin → "Admin" → Admin.
            switch (states)
            {
                case AccessLevel.None:
                {
                    //返回值
                    return "None";
                }
                case AccessLevel.Tester:
                {
                    //返回值
                    return "Tester";
                }
                case AccessLevel.Judge:
                {
                    //返回值
                    return "Judge";
                }
                case AccessLevel.Gm:
                {
                    //返回值
                    return "Gm";
                }
                case AccessLevel.Admin:
                {
                    //返回值
                    return "Admin";
                }
                //未定义的值
                default:
                {
                    //没有默认值则报错
                    if (defaultValue == null)
                    {
                        // Undeclared values follow the same rule as the other converters: an
                        // exception without a defaultValue, otherwise the supplied string.
                        throw new ArgumentOutOfRangeException(nameof(states), states, null);
                    }

                    //使用默认值
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// 枚举类型值组获取方法。用于获取枚举类型所有声明过的枚举类型值。
        /// </summary>
        /// <returns>枚举类型的值组。</returns>
        public static AccessLevel[] GetValuesFast()
        {
            //按照声明顺序输出枚举类型组
            return new[]
            {
                AccessLevel.None
                ,
                AccessLevel.Tester
                ,
                AccessLevel.Judge
                ,
                AccessLevel.Gm
                ,
                AccessLevel.Admin
            };
        }

        /// <summary>
        /// 枚举类型名字符串组获取方法。用于获取枚举类型所有声明过的常量名字符串。
        /// </summary>
        /// <returns>枚举类型的名称组。</returns>
        public static string[] GetNamesFast()
        {
            //按照声明顺序输出枚举类型组
            return new[]
            {
                "None"
                ,
                "Tester"
                ,
                "Judge"
                ,
                "Gm"
                ,
                "Admin"
            };
        }

        /// <summary>
        /// 枚举类型成员数量获取方法。
        /// </summary>
        /// <returns>枚举类型的值组的长度，也就是枚举类型已声明的枚举类型值的数量。</returns>
        public static int GetLengthFast()
        {
            //返回长度
            return 5;
        }
    }
}
