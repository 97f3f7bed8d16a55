/*
 * Keeps one shared I18N table of text keys and localized strings, plus the SystemLanguage last
 * loaded into it. LoadLanguage fills the table and sets CurrentLanguage, and every lookup overload
 * reads that same table. For a non-blank key a lookup never returns a blank result: a missing or
 * blank entry falls back to the key itself. In the argument overloads, any exception raised while
 * formatting also falls back to the key. The list overloads route by item count to the fixed-arity
 * overloads, and GetAddColonValue builds labels with a localized colon.
 */
using I18NTable;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravinix.LanviRo
{
    internal static class LanguageMgr
    {
        /// <summary>
        /// The setter is private and nothing here assigns it, so LoadLanguage feeds this one
        /// instance.
        /// </summary>
        public static I18N I18N { get; private set; } = new I18N();
        /// <summary>
        /// Stays Unknown until a non-null JSON is loaded, so the Chinese checks below return false
        /// before then.
        /// </summary>
        public static SystemLanguage CurrentLanguage { get; private set; } = SystemLanguage.Unknown;

        public static bool IsChinese()
        {
            return CurrentLanguage == SystemLanguage.ChineseSimplified
                   || CurrentLanguage == SystemLanguage.ChineseTraditional
                   || CurrentLanguage == SystemLanguage.Chinese;
        }

        public static bool IsChineseSimplified()
        {
            return CurrentLanguage == SystemLanguage.ChineseSimplified;
        }

        public static bool IsChineseSimplified(SystemLanguage systemLanguage)
        {
            return systemLanguage == SystemLanguage.ChineseSimplified;
        }

        /// <summary>
        /// A null json changes nothing, neither the language nor the table. The language is set
        /// first, so if I18N.LoadLanguage throws, CurrentLanguage already reports the new value.
        /// </summary>
        public static void LoadLanguage(SystemLanguage currentLanguage, string json)
        {
            if (json != null)
            {
                CurrentLanguage = currentLanguage;
                I18N.LoadLanguage(json);
            }
        }

        public static bool ContainsKey(string key) => I18N.ContainsKey(key);

        /// <summary>
        /// There is no try/catch here, unlike the argument overloads, so an exception from
        /// I18N.GetValue reaches the caller. Example: a key "LoginTime" with no entry, or a blank
        /// one, returns "LoginTime".
        /// </summary>
        public static string GetValue(string key)
        {
            var text = I18N.GetValue(key);

            if (!KeyValueValid(key, text))
            {
                return key;
            }

            return text;
        }

        /// <summary>
        /// For a string argument C# binds this overload rather than the object one, because T1
        /// matches exactly. A FormatException from the table's formatting is logged with the key
        /// and a fixed argument count, and the key is returned instead.
        /// </summary>
        public static string GetValue<T1>(string key, T1 arg1)
        {
            try
            {
                var text = I18N.GetValue(key, arg1);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:1");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        /// <summary>
        /// Bound when the argument's static type is object, since C# prefers the non-generic method
        /// when both signatures are identical.
        /// </summary>
        public static string GetValue(string key, object arg0)
        {
            try
            {
                var text = I18N.GetValue(key, arg0);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:1");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        public static string GetValue<T1, T2>(string key, T1 arg1, T2 arg2)
        {
            try
            {
                var text = I18N.GetValue(key, arg1, arg2);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:2");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        public static string GetValue(string key, object arg0, object arg1)
        {
            try
            {
                var text = I18N.GetValue(key, arg0, arg1);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:2");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        public static string GetValue<T1, T2, T3>(string key, T1 arg1, T2 arg2, T3 arg3)
        {
            try
            {
                var text = I18N.GetValue(key, arg1, arg2, arg3);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:3");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        public static string GetValue<T1, T2, T3, T4>(string key, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            try
            {
                var text = I18N.GetValue(key, arg1, arg2, arg3, arg4);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:4");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        public static string GetValue(string key, object arg0, object arg1, object arg2)
        {
            try
            {
                var text = I18N.GetValue(key, arg0, arg1, arg2);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError("FormatException: " + key + ", ArgumentCount:3");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        /// <summary>
        /// Receives the list overloads' four-or-more case; the logged ArgumentCount is the array
        /// length.
        /// </summary>
        public static string GetValue(string key, params object[] values)
        {
            try
            {
                var text = I18N.GetValue(key, values);

                if (!KeyValueValid(key, text))
                {
                    return key;
                }

                return text;
            }
            catch (FormatException)
            {
                Debug.LogError($"FormatException: {key}, ArgumentCount:{values.Length}");
                return key;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return key;
            }
        }

        /// <summary>
        /// Zero to three items reach the fixed-arity overloads, and since each item is a string the
        /// generic ones are bound. Four or more, such as five, are copied into an object[5] and
        /// formatted through the params overload; an empty list does a plain lookup.
        /// </summary>
        public static string GetValue(string key, List<string> values)
        {
            return values.Count switch
            {
                0 => GetValue(key),
                1 => GetValue(key, values[0]),
                2 => GetValue(key, values[0], values[1]),
                3 => GetValue(key, values[0], values[1], values[2]),
                _ => GetValue(key, values.Select(t => (object)t).ToArray())
            };
        }

        /// <summary>
        /// Same routing as the List&lt;string&gt; overload, for callers holding an
        /// IList&lt;string&gt;.
        /// </summary>
        public static string GetValue(string key, IList<string> values)
        {
            return values.Count switch
            {
                0 => GetValue(key),
                1 => GetValue(key, values[0]),
                2 => GetValue(key, values[0], values[1]),
                3 => GetValue(key, values[0], values[1], values[2]),
                _ => GetValue(key, values.Select(t => (object)t).ToArray())
            };
        }

        /// <summary>
        /// Example: key "LoginTime" with Rear gives the localized label and then the localized
        /// colon. If neither entry exists, both fall back to their keys and the result is
        /// "LoginTime:". A value outside the three named ones is handled like Front.
        /// </summary>
        public static string GetAddColonValue(string key, ColonAppendPos pos = ColonAppendPos.Rear)
        {
            return pos switch
            {
                ColonAppendPos.Front => GetLanguageColon() + GetValue(key),
                ColonAppendPos.Rear => GetValue(key) + GetLanguageColon(),
                ColonAppendPos.Both => GetLanguageColon() + GetValue(key) + GetLanguageColon(),
                _ => GetLanguageColon() + GetValue(key)
            };
        }

        /// <summary>
        /// The colon is itself a table entry under the key ":", so each language can supply its
        /// own; with no entry, ":" comes back unchanged.
        /// </summary>
        public static string GetLanguageColon()
        {
            return GetValue(":");
        }

        /// <summary>
        /// A blank key is always valid, so a null or whitespace key returns whatever the table
        /// gave, possibly null; only a non-blank key with a blank value is rejected.
        /// </summary>
        private static bool KeyValueValid(string key, string text)
        {
            if (!string.IsNullOrWhiteSpace(key) && string.IsNullOrWhiteSpace(text)) //如果 key 有效，value 不能为空
            {
                return false;
            }

            return true;
        }

        public enum ColonAppendPos
        {
            Front,
            Rear,
            Both
        }
    }
}
