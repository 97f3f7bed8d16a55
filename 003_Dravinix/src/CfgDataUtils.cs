/*
 * Parsing helpers for configuration text. They turn JSON into fields by reflection and strings
 * into numbers, dates, vectors, resource costs and reward lists, and they also slice URLs and dump
 * public fields back to JSON. SetPrivateFieldByReflection deserialises with MiniJSON and writes
 * each key into the field of the same name with a leading underscore. It narrows wide JSON numbers
 * to int or float and passes string values for non-string fields to TrySetVector3. The Try*
 * helpers swallow parse failures and return a default. ParseFloat throws on bad text, while
 * ParseResCost logs and returns an empty resource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 配置数据工具类
    /// </summary>
    public static class CfgDataUtils
    {
        /// <summary>
        /// 通过反射设置私有成员，仅用于配置文件解析
        /// 仅解析 int/float/string/vector3
        /// </summary>
        public static void SetPrivateFieldByReflection<T>(this T instance, string txt) where T : TextCfgData
        {
            // If txt is not a JSON object the as-cast yields null, and the foreach below then
            // throws a NullReferenceException.
            var dict = Dravinix.MiniJSON.Json.Deserialize(txt) as IDictionary<string, object>;
            Type type = typeof(T);
            object dataValue;
            foreach (var kv in dict)
            {
                // A JSON key "level" maps to the field "_level". Keys with no matching instance
                // field, public or not, are skipped silently.
                string fieldKey = "_" + kv.Key;
                FieldInfo fieldInfo = type.GetField(fieldKey, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (fieldInfo == null)
                {
                    continue;
                }

                dataValue = kv.Value;
                // The branch is picked from the parsed value's runtime type, not from the field's
                // type.
                switch (Type.GetTypeCode(dataValue.GetType()))
                {
                    case TypeCode.Boolean:
                    case TypeCode.Int32:
                    case TypeCode.Single:
                        // These values are stored as they are, so the field must already have a
                        // compatible type or SetValue throws ArgumentException.
                        fieldInfo.SetValue(instance, dataValue);
                        break;
                    case TypeCode.Int64:
                        // Narrowed so the value fits an int field; Convert.ToInt32 throws
                        // OverflowException for values outside the int range.
                        fieldInfo.SetValue(instance, Convert.ToInt32(dataValue));
                        break;
                    case TypeCode.Double:
                        // Narrowed to float, so a double field cannot receive a value through this
                        // path.
                        fieldInfo.SetValue(instance, Convert.ToSingle(dataValue));
                        break;
                    case TypeCode.String:
                        // String fields take the text as is; other fields are tried as "(x,y,z)"
                        // first and stored as plain strings if that fails.
                        if (fieldInfo.FieldType == typeof(string))
                            fieldInfo.SetValue(instance, dataValue);
                        else
                            fieldInfo.TrySetVector3(instance, dataValue.ToString());
                        break;
                    default:
                        // Any other value kind, such as a nested object or list, is logged and the
                        // field is left unset.
                        Debug.LogError(dataValue.ToString() + " invalid type");
                        break;
                }
            }
        }

        /// <summary>
        /// Stores a Vector3 when the text holds three comma-separated floats, with or without
        /// surrounding parentheses, and otherwise stores the original string. For example,
        /// "(1,2.5,-3)" becomes Vector3(1, 2.5, -3). "1,2" has only two parts, so it is stored as
        /// text, which succeeds only if the field can hold a string.
        /// </summary>
        private static void TrySetVector3(this FieldInfo fieldInfo, object instance, string dataValue)
        {
            string trimedStr = dataValue;
            if (trimedStr.StartsWith("(") && trimedStr.EndsWith(")"))
            {
                // Trim strips every leading and trailing parenthesis, so "((1,2,3))" parses too.
                trimedStr = trimedStr.Trim(new char[] {'(', ')'});
            }

            string[] floatStr = trimedStr.Split(',');
            if (floatStr.Length != 3)
            {
                fieldInfo.SetValue(instance, dataValue);
                return;
            }
            float[] floatArray = new float[floatStr.Length];
            for (int i = 0; i < floatStr.Length; i++)
            {
                // Invariant culture keeps '.' as the decimal point whatever the device locale. A
                // single bad part drops back to storing the whole string.
                if (!float.TryParse(floatStr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out floatArray[i]))
                {
                    fieldInfo.SetValue(instance, dataValue);
                    return;
                }
            }
            
            fieldInfo.SetValue(instance, new Vector3(floatArray[0], floatArray[1], floatArray[2]));
        }

        /// <summary>
        /// Parses with the current culture and the default integer style. Null, empty or
        /// non-numeric text gives defaultValue, so "12a".TryParseInt(5) returns 5.
        /// </summary>
        public static int TryParseInt(this string source, int defaultValue = 0)
        {
            int result;
            if (int.TryParse(source, out result))
                return result;
            return defaultValue;
        }

        public static float TryParseFloat(this string source, float defaultValue = 0f)
        {
            float result;
            // Invariant culture, so "1.5" parses the same on any locale; failure returns
            // defaultValue.
            if (float.TryParse(source, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public static DateTime TryParseDateTime(this string source, DateTime defaultValue = default(DateTime))
        {
            DateTime result;
            // Current-culture parse. On failure it returns defaultValue, which is
            // DateTime.MinValue unless the caller passes another value.
            if(DateTime.TryParse(source, out result))
            {
                return result;
            }
            return defaultValue;
        }

        //id,type_id,content
        //148,的特点，1,2
        public static string GetParam(this IList<string> source, IList<string> headers, string header)
        {
            // Looks up a column by header name in a CSV-style row. Null inputs, a row whose column
            // count differs from the header count, or an unknown header all give null. If a header
            // appears twice, the first match wins.
            if (source == null || headers == null)
                return null;
            if (source.Count != headers.Count)
            {
                return null;
            }
            int index = headers.IndexOf(header);
            if (index == -1)
                return null;
            return source[index];
        }

        /// <summary>
        /// Null or empty text gives 0. Text containing '%' is parsed with the percent character
        /// replaced and the result divided by 100; other text is parsed as is, so "1.5" gives 1.5.
        /// float.Parse uses the current culture and throws on bad text instead of falling back.
        /// </summary>
        public static float ParseFloat(string _value)
        {
            float res = 0;
            if (!string.IsNullOrEmpty(_value))
            {
                if (_value.Contains("%"))
                {
                    res = float.Parse(_value.Replace('%', (char)0)) / 100.0f;
                }
                else
                {
                    res = float.Parse(_value);
                }
            }
            return res;
        }
        public static string GetIpFromUrl(string url)
        {
            int pos = url.IndexOf("://");
            if (pos >= 0)
            {
                url = url.Substring(pos + 3);
            }
            pos = url.IndexOf("/");
            if (pos >= 0)
            {
                url = url.Substring(0, pos);
            }
            return url;
        }
        public static string GetServerProjectRoot(string url)
        {
            int pos = 0;
            int sp = -1;
            int ep = -1;

            for (int i = 0; i < url.Length; i++)
            {
                char c = url[i];
                if (c == '/')
                {
                    pos++;
                    if (pos == 3)
                    {
                        sp = i + 1;
                    }
                    if (pos == 4)
                    {
                        ep = i;
                    }
                }
            }
            string root = string.Empty;
            if (sp >= 0 && ep > sp)
            {
                root = url.Substring(sp, ep - sp);
            }
            return root;
        }

        /// <summary>
        /// 分析cost消耗type
        /// </summary>
        public static List<string> ParseCostTypeList(string str, char split = '|')
        {
            // Every part goes through ResHelper.UnifyResId, including empty parts produced by
            // doubled or trailing separators.
            List<string> list = new List<string>();
            var txts = str.Split(split);
            for (int i = 0; i < txts.Length; i++)
            {
                list.Add(ResHelper.UnifyResId(txts[i]));
            }
            return list;
        }

        /// <summary>
        /// 将格式化过的str，分析成rewards
        /// </summary>
        public static List<ResCost> ParseResCostList(string str, char split = ',')
        {
            var list = new List<ResCost>();
            if (string.IsNullOrEmpty(str))
                return list;
            // DataUtil.ParseStringList does the splitting and ResCost.FromString parses each
            // piece, so their rules decide what a valid piece looks like.
            var txts = DataUtil.ParseStringList(str, split);
            foreach (var s in txts)
            {
                list.Add(ResCost.FromString(s));
            }

            return list;
        }

        /// <summary>
        /// 分析cost数据
        /// </summary>
        public static ResCost ParseResCost(string str, char split = ':')
        {
            // Expects "type:amount", so "gold:100" gives the unified id for "gold" and 100, and
            // parts after the second are ignored. A missing amount, a non-integer amount or a null
            // str lands in the catch. The catch logs and returns ResHelper.CreateEmptyRes()
            // instead of throwing.
            try
            {
                var items = str.Split(split);
                string type = ResHelper.UnifyResId(items[0]);
                int amt = int.Parse(items[1]);
                return new ResCost(type, amt);
            }
            catch (Exception ex)
            {
                Debug.LogError("数据:" + str + " 格式错误,需要处理." + ex);
                return ResHelper.CreateEmptyRes();
            }
        }

     
        /// <summary>
        /// 通过格式为type:amt的字段解析成奖励列表
        /// </summary>
        public static List<RewardContentItem> ParseRewardList(string rwdStr)
        {
            List<RewardContentItem> rwdList = new List<RewardContentItem>();
            if (!string.IsNullOrEmpty(rwdStr))
            {
                string[] split = rwdStr.Split(',');
                foreach (var str in split)
                {
                    // RewardContentItem parses each "type:amt" piece itself. Pieces that leave k1
                    // empty or give an amount of zero or less are dropped, so "gold:0" is skipped.
                    RewardContentItem item = new RewardContentItem(str);
                    if (!string.IsNullOrEmpty(item.k1) && item.amount > 0)
                    {
                        rwdList.Add(item);
                    }
                }
            }
            return rwdList;
        }

        /// <summary>
        /// 从奖励字典中解析出RewardContentItem列表
        /// </summary>
        public static List<RewardContentItem> ParseRewardList(Dictionary<string, object> rwdDict)
        {
            List<RewardContentItem> rwdList = new List<RewardContentItem>();
            if (rwdDict != null && rwdDict.Count > 0)
            {
                foreach (var kv in rwdDict)
                {
                    // Each entry is rebuilt as "key:value" text, so the same constructor parsing
                    // and filtering as the string overload applies.
                    RewardContentItem item = new RewardContentItem($"{kv.Key}:{kv.Value}");
                    if (!string.IsNullOrEmpty(item.k1) && item.amount > 0)
                    {
                        rwdList.Add(item);
                    }
                }
            }
            return rwdList;
        }

        /// <summary>
        /// 提取宝箱cfgId
        /// </summary>
        public static int ExtractChestId(string cfgStr)
        {
            // Takes the first run of digits after the first "BX"; "ABX_12_3" yields 12 because
            // scanning stops at the first non-digit after a digit. If there is no "BX" or no
            // digit, the builder stays empty, TryParse fails and 0 is returned.
            int chestId = 0;
            try
            {
                int preIndex = cfgStr.IndexOf("BX", StringComparison.Ordinal);
                bool foundNum = false;
                StringBuilder sBuilder = new StringBuilder();
                if (preIndex >= 0)
                {
                    for (int i = preIndex; i < cfgStr.Length; i++)
                    {
                        int charValue = Convert.ToInt32(cfgStr[i]);
                        // 48 to 57 are the character codes of '0' to '9'.
                        if (charValue >= 48 && charValue <= 57)
                        {
                            sBuilder.Append(cfgStr[i]);
                            foundNum = true;
                        }
                        else
                        {
                            if (foundNum)
                                break;
                        }
                    }
                }
                // A digit run too long for an int also fails TryParse and gives 0.
                int.TryParse(sBuilder.ToString(), out chestId);
            }
            catch (Exception)
            {
                //解析失败返回0.
            }
            return chestId;
        }
        
        /// <summary>
        /// 当数据不存在时，返回默认值
        /// </summary>
        public static T TryGet<T>(this string[] arr, int index, T defaultVal = default(T))
        {
            // A null array, an index past the end or an empty item gives defaultVal. Otherwise
            // Convert.ChangeType converts with the current culture and throws on text it cannot
            // convert, such as "abc" as int.
            if (arr == null || arr.Length <= index)
            {
                return defaultVal;
            }

            var arrItem = arr[index];
            if (string.IsNullOrEmpty(arrItem))
            {
                return defaultVal;
            }
            
            return (T) Convert.ChangeType(arrItem,typeof(T));
        }

        /// <summary>
        /// 如果数组为空，或者长度和预期不一致，返回默认值
        /// </summary>
        public static T[] NewArrayIfNullOrLengthNotEqual<T>(T[] array, int length)
        {
            // The given array is reused only when its length matches; otherwise a fresh array of
            // default elements is returned, so callers must keep the returned reference.
            if (array == null || array.Length != length)
            {
                array = new T[length];
            }

            return array;
        }

        /// <summary>
        /// Collects only public fields, not properties, keyed by field name, and serialises them
        /// with MiniJSON. Nested values are written according to MiniJSON's own rules.
        /// </summary>
        public static string ToSimpleString(object obj)
        {
            var fieldInfos = obj.GetType().GetFields();
            var dict = new Dictionary<string, object>();
            foreach (var fieldInfo in fieldInfos)
            {
                var v = fieldInfo.GetValue(obj);
                dict[fieldInfo.Name] = v;
            }

            return Dravinix.MiniJSON.Json.Serialize(dict);
        }
    }
}
