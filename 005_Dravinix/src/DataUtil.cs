/*
 * Turns loosely typed data, such as dictionaries of objects from a JSON parser and delimited
 * strings, into ints, floats, strings, enums, vectors and lists, and turns lists back into
 * delimited strings. The TryGet methods share one pattern: a missing key or null value gives the
 * default, a value already of the wanted type is unboxed directly, and anything else is converted
 * through its string form. Most parse failures become zero or default values, some with an error
 * log, instead of being thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Globalization;

namespace Dravinix
{
    public partial class DataUtil
    {
        /// <summary>
        /// 解析整形列表
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static IList<int> ParseIntList(string str, char split = '|')
        {
            // Null or empty input gives an empty array rather than one zero entry.
            if (string.IsNullOrEmpty(str))
            {
                return new int[0];
            }

            string[] parts = str.Split(split);
            int[] list = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // A piece that fails to parse stores 0, so 1||3 gives [1, 0, 3].
                int.TryParse(parts[i], out var result);
                list[i] = result;
            }

            return list;
        }

        /// <summary>
        /// 解析浮点型列表
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static IList<float> ParseFloatList(string str, char split = '|')
        {
            if (string.IsNullOrEmpty(str))
            {
                return new float[0];
            }

            string[] parts = str.Split(split);
            float[] list = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Invariant culture keeps the decimal point a dot whatever the device locale, so
                // 1.5|x gives [1.5, 0].
                float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var result);
                list[i] = result;
            }

            return list;
        }

        /// <summary>
        /// 解析字符串列表
        /// </summary>
        /// <param name="str"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static IList<string> ParseStringList(string str, char split = ',')
        {
            // Empty pieces are kept: a,,b gives three entries, and the middle one is empty.
            return str.Split(split);
        }

        /// <summary>
        /// 尝试获取整形，解析失败返回0
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static int TryGetInt(IDictionary<string, object> dic, string key, int defaultVal = 0)
        {
            int val = defaultVal;

            // dic must not be null here, unlike in TryGetDictionary and TryGetList, which check
            // for it.
            if (dic.ContainsKey(key))
            {
                var rawValue = dic[key];
                if (rawValue == null) return defaultVal;

                if (rawValue is int)
                {
                    val = (int) rawValue;
                    return val;
                }

                // Other boxed types go through their string form. A boxed long 5 becomes 5, while
                // a double 2.5 fails to parse and yields defaultVal, not 0.
                if (!int.TryParse(rawValue.ToString(), out val))
                {
                    val = defaultVal;
                }
            }

            return val;
        }

        /// <summary>
        /// 尝试获取float，解析失败返回0
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static float TryGetFloat(IDictionary<string, object> dic, string key, float defaultVal = 0)
        {
            float val = defaultVal;
            if (dic.ContainsKey(key))
            {
                var rawValue = dic[key];
                if (rawValue == null) return defaultVal;
                
                if (rawValue is float)
                {
                    val = (float) rawValue;
                    return val;
                }

                // Parsed with the current culture, unlike ParseFloatList. A boxed int or double is
                // converted through ToString, so a boxed 3 becomes 3f.
                if (!float.TryParse(rawValue.ToString(), out val))
                {
                    val = defaultVal;
                }
            }

            return val;
        }

        /// <summary>
        /// 尝试获取double，解析失败返回0
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static double TryGetDouble(IDictionary<string, object> dic, string key, double defaultVal = 0)
        {
            double val = defaultVal;
            if (dic.ContainsKey(key))
            {
                var rawValue = dic[key];
                if (rawValue == null) return defaultVal;
                
                // A boxed float is not a double, so it takes the string path below.
                if (rawValue is double)
                {
                    val = (double) rawValue;
                    return val;
                }

                if (!double.TryParse(rawValue.ToString(), out val))
                {
                    val = defaultVal;
                }
            }

            return val;
        }

        /// <summary>
        /// 尝试获取long,解析失败返回0
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static long TryGetLong(IDictionary<string, object> dic, string key, long defaultVal = 0)
        {
            long val = defaultVal;
            if (dic.ContainsKey(key))
            {
                var rawValue = dic[key];
                if (rawValue == null) return defaultVal;

                // A boxed int is not a long, so it takes the string path below, which still turns
                // 7 into 7L.
                if (rawValue is long)
                {
                    val = (long) rawValue;
                    return val;
                }

                if (!long.TryParse(rawValue.ToString(), out val))
                {
                    val = defaultVal;
                }
            }

            return val;
        }

        /// <summary>
        /// 尝试得到字符串,失败返回默认值
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="defaultVal"></param>
        /// <returns></returns>
        public static string TryGetString(IDictionary<string, object> dic, string key, string defaultVal = "")
        {
            string val = defaultVal;
            if (dic.ContainsKey(key))
            {
                var rawValue = dic[key];
                if (rawValue == null) return defaultVal;
                
                if (rawValue is string)
                {
                    val = (string) rawValue;
                    return val;
                }

                // Non-string values use ToString, so a boxed 3 gives 3. defaultVal is returned
                // only for a missing key or a null value.
                val = rawValue.ToString();
            }

            return val;
        }

        public static Dictionary<string, object> TryGetDictionary(IDictionary<string, object> dic, string key)
        {
            Dictionary<string, object> subDic = null;
            if (dic != null && dic.ContainsKey(key))
            {
                // The as-cast returns the stored instance itself, or null when the value is some
                // other type, such as a list.
                subDic = dic[key] as Dictionary<string, object>;
            }

            return subDic;
        }

        public static List<object> TryGetList(IDictionary<string, object> dic, string key)
        {
            List<object> list = null;
            if (dic != null && dic.ContainsKey(key))
            {
                // Same rule as TryGetDictionary: the result is null for a null dic, a missing key,
                // or a value that is not a List<object>.
                list = dic[key] as List<object>;
            }

            return list;
        }

        /// <summary>
        ///  尝试获取整形列表，
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static List<int> TryGetIntList(IDictionary<string, object> dic, string key)
        {
            // Always returns a list, which is empty when the key is missing. On the first element
            // Convert.ToInt32 rejects, the error is logged and the elements converted so far are
            // returned.
            List<int> list = new List<int>();
            try
            {
                var rawList = TryGetList(dic, key);
                if (rawList != null)
                {
                    for (int i = 0; i < rawList.Count; i++)
                    {
                        // Strings are parsed, and floating values are rounded to the nearest
                        // integer with ties going to even, so 2.5 gives 2 and 2.6 gives 3.
                        var val = Convert.ToInt32(rawList[i]);
                        list.Add(val);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 尝试获取枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T TryGetEnum<T>(IDictionary<string, object> dic, string key)
        {
            try
            {
                if (dic.ContainsKey(key))
                {
                    var rawValue = dic[key];
                    // The name lookup ignores case, so the text blue parses to Camp.Blue, and
                    // numeric text such as 2 is accepted as the underlying value. Any failure,
                    // including a null value, is logged and returns default(T).
                    return (T) Enum.Parse(typeof(T), rawValue.ToString(), true);
                }

                return default(T);
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
                return default(T);
            }
        }

        public static Vector3 TryGetVector3(IDictionary<string, object> dic, string key, Vector3 defaultVal = default(Vector3))
        {
            // defaultVal covers only a missing key or a null value. A malformed string still goes
            // through ParseVector3 and yields Vector3.zero.
            if (dic.ContainsKey(key) && dic[key] != null)
            {
                return ParseVector3(dic[key].ToString());
            }

            return defaultVal;
        }

        public static Vector3 TryGetVector2(IDictionary<string, object> dic, string key, Vector2 defaultVal)
        {
            if (dic.ContainsKey(key) && dic[key] != null)
            {
                // The Vector2 result is widened to a Vector3 with z = 0, and defaultVal is widened
                // the same way.
                return ParseVector2(dic[key].ToString());
            }

            return defaultVal;
        }

        /// <summary>
        /// 解析Vector3
        /// </summary>
        /// <param name="valStr"></param>
        /// <returns></returns>
        public static Vector3 ParseVector3(string valStr)
        {
            try
            {
                // Only the first character is checked before parentheses are trimmed from both
                // ends. An empty or null string throws here and falls into the catch.
                if (valStr[0] == '(')
                {
                    valStr = valStr.Trim('(', ')');
                }
                string[] parts = valStr.Split(',');
                // Needs at least three parts and ignores any extra ones. One part that does not
                // parse zeroes the whole vector, unlike Coord's per-component parsing. For
                // example, (1.5,2,3) gives (1.5, 2, 3).
                return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                    float.Parse(parts[1], CultureInfo.InvariantCulture),
                    float.Parse(parts[2], CultureInfo.InvariantCulture));
            }
            catch
            {
                Debug.LogError("ParseVector3 error :" + valStr);
                return Vector3.zero;
            }
        }

        public static Vector2 ParseVector2(string valStr)
        {
            try
            {
                if (valStr[0] == '(')
                {
                    valStr = valStr.Trim('(', ')');
                }
                string[] parts = valStr.Split(',');
                // Built as a Vector3 and narrowed to a Vector2, so only the first two parts are
                // read and a third part is ignored.
                return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                    float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            catch
            {
                Debug.LogError("ParseVector2 error :" + valStr);
                return Vector3.zero;
            }
        }

        /// <summary>
        /// 组合列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        public static string CombineList<T>(IList<T> list, char split)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                // The separator goes before every item except the first, so [1, 2, 3] with '|'
                // gives 1|2|3, which ParseIntList reads back as the same values. An empty list
                // gives an empty string.
                if (i == 0)
                {
                    sb.Append(list[i]);
                }
                else
                {
                    sb.Append(split);
                    sb.Append(list[i]);
                }
            }

            return sb.ToString();
        }

        public static void ParserIntVector3Dic(Dictionary<string, object> rawDic, Dictionary<int, Vector3> outputDic)
        {
            if (rawDic == null || outputDic == null)
            {
                Debug.LogError("参数不能为空!");
                return;
            }

            // Keys that are not integers are skipped. Parsed keys overwrite existing entries in
            // outputDic, and entries not in rawDic stay as they were. For example, {1: (0,1,0), x:
            // ...} stores only key 1.
            foreach (var kv in rawDic)
            {
                int index = 0;
                if (int.TryParse(kv.Key, out index))
                {
                    outputDic[index] = ParseVector3(kv.Value.ToString());
                }
            }
        }

        public static void ParseIntStringDic(Dictionary<string, object> rawDic, Dictionary<int, string> outputDic)
        {
            if (rawDic == null || outputDic == null)
            {
                Debug.LogError("参数不能为空!");
                return;
            }

            foreach (var kv in rawDic)
            {
                int index = 0;
                if (int.TryParse(kv.Key, out index))
                {
                    // Values are stored as their ToString text, so a boxed 5 is stored as the
                    // string 5.
                    outputDic[index] = kv.Value.ToString();
                }
            }
        }

        public static void ParseIntFloatDic(Dictionary<string, object> rawDic, Dictionary<int, float> outputDic)
        {
            if (rawDic == null || outputDic == null)
            {
                Debug.LogError("参数不能为空!");
                return;
            }

            foreach (var kv in rawDic)
            {
                int index = 0;
                if (int.TryParse(kv.Key, out index))
                {
                    // Parsing goes through the value's string form with the current culture, and
                    // text that is not a number throws out of this method.
                    outputDic[index] = Convert.ToSingle(kv.Value.ToString());
                }
            }
        }

        public static void ParserIntIntDic(Dictionary<string, object> rawDic, Dictionary<int, int> outputDic)
        {
            if (rawDic == null || outputDic == null)
            {
                Debug.LogError("参数不能为空!");
                return;
            }

            foreach (var kv in rawDic)
            {
                int index = 0;
                if (int.TryParse(kv.Key, out index))
                {
                    // Converts the boxed value directly, so longs, rounded doubles and numeric
                    // strings all work. Values outside the int range throw.
                    outputDic[index] = Convert.ToInt32(kv.Value);
                }
            }
        }
    }
}
