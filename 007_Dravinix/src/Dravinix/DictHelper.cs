/*
 * Converts the loosely typed values of parsed JSON (object, List<object> and Dictionary<string,
 * object>) into a requested target type. ReadType is the entry point. It handles scalars, Vector3,
 * Quaternion and enums itself, passes generic lists and dictionaries to ReadListType and
 * ReadDictType, and passes arrays to ReadArrayType. ReadDictType calls back into ReadType for
 * nested values, so nesting is resolved by recursion between these methods. An unsupported target
 * type yields null rather than an exception, but a bad value for a supported type lets the Convert
 * or Parse exception escape.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

namespace Dravinix
{
    // 与Json相关方法
    public static class DictHelper
    {
        /// <summary>
        /// Dispatches on the target type in a fixed order: exact scalar types, Vector3 and
        /// Quaternion, enums, generic types, then arrays. Any other type returns null. A null value
        /// returns null for every target, value types such as int included, so callers that unbox
        /// the result must allow for that.
        /// </summary>
        public static object ReadType(object value, Type t)
        {
            if (value == null)
            {
                return null;
            }

            // float and double parse strings with the invariant culture, so "1.5" reads as 1.5
            // whatever the device locale is. The int and bool conversions below pass no culture.
            if (t == typeof(float))
            {
                return Convert.ToSingle(value, CultureInfo.InvariantCulture);
            }
            else if (t == typeof(double))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else if (t == typeof(int))
            {
                // A double is rounded to the nearest integer with ties going to even, so 2.5
                // becomes 2 and 3.5 becomes 4. A string must hold a whole number.
                return Convert.ToInt32(value);
            }
            else if (t == typeof(string))
            {
                return value.ToString();
            }
            else if (t == typeof(bool))
            {
                return Convert.ToBoolean(value);
            }
            else if (t == typeof(Vector3))
            {
                // Read from the value's string form through the ToVector3 string extension;
                // Quaternion below works the same way with ToQuaternion.
                return value.ToString().ToVector3();
            }
            else if (t == typeof(Quaternion))
            {
                return value.ToString().ToQuaternion();
            }
            else if (t.IsEnum)
            {
                // Enum.Parse matches member names case-sensitively and also accepts numeric
                // strings. An unknown name throws ArgumentException.
                return Enum.Parse(t, value.ToString());
            }
            else if (t.IsGenericType)
            {
                // Generic targets are routed by the runtime shape of the value: a List<object>
                // goes to the list reader and a Dictionary<string, object> to the dictionary
                // reader. Anything else returns null, including a Nullable target given a plain
                // number.
                var list = value as List<object>;
                if (list != null)
                {
                    return ReadListType(list, t);
                }

                var dict = value as Dictionary<string, object>;
                if (dict != null)
                {
                    return ReadDictType(dict, t);
                }
                return null;
            }
            else if (t.IsArray)
            {
                // An array target expects the value to be a List<object>, and the cast throws for
                // anything else. The list is copied to an object[] so ReadArrayType can index it.
                return ReadArrayType(((List<object>)value).ToArray(), t);
            }

            return null;
        }

        /// <summary>
        /// Supports only List&lt;string&gt;, List&lt;int&gt;, List&lt;float&gt; and
        /// List&lt;bool&gt;; any other list type returns null. Each element is converted by the
        /// same rule ReadType uses for that scalar, and the result keeps the input's count and
        /// order.
        /// </summary>
        static object ReadListType(List<object> obj, Type t)
        {
            if (obj == null)
            {
                return null;
            }

            if (t == typeof(List<string>))
            {
                List<string> tmp = new List<string>();
                foreach (var item in obj)
                {
                    tmp.Add(item.ToString());
                }
                return tmp;
            }
            else if (t == typeof(List<int>))
            {
                List<int> tmp = new List<int>();
                foreach (var item in obj)
                {
                    tmp.Add(Convert.ToInt32(item));
                }
                return tmp;
            }
            else if (t == typeof(List<float>))
            {
                List<float> tmp = new List<float>();
                foreach (var item in obj)
                {
                    tmp.Add(Convert.ToSingle(item, CultureInfo.InvariantCulture));
                }
                return tmp;
            }
            else if (t == typeof(List<bool>))
            {
                List<bool> tmp = new List<bool>();
                foreach (var item in obj)
                {
                    tmp.Add(Convert.ToBoolean(item));
                }
                return tmp;
            }
            return null;
        }

        /// <summary>
        /// Keys are copied unchanged, and the source already has unique keys, so Add never meets a
        /// duplicate. Supported value types are string, int, float and bool, dictionaries of those,
        /// lists of those, and a dictionary of string lists. Any other target returns null.
        /// </summary>
        static object ReadDictType(Dictionary<string, object> obj, Type t)
        {
            if (obj == null)
            {
                return null;
            }

            if (t == typeof(Dictionary<string, string>))
            {
                Dictionary<string, string> tmp = new Dictionary<string, string>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, item.Value.ToString());
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, int>))
            {
                Dictionary<string, int> tmp = new Dictionary<string, int>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, Convert.ToInt32(item.Value));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, float>))
            {
                Dictionary<string, float> tmp = new Dictionary<string, float>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, Convert.ToSingle(item.Value, CultureInfo.InvariantCulture));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, bool>))
            {
                Dictionary<string, bool> tmp = new Dictionary<string, bool>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, Convert.ToBoolean(item.Value));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, Dictionary<string, string>>))
            {
                // Nested values go back through ReadType. If an inner value is not a
                // Dictionary<string, object>, ReadType returns null, the cast accepts that null,
                // and the key maps to null instead of failing.
                Dictionary<string, Dictionary<string, string>> tmp = new Dictionary<string, Dictionary<string, string>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (Dictionary<string, string>)ReadType(item.Value, typeof(Dictionary<string, string>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, Dictionary<string, int>>))
            {
                Dictionary<string, Dictionary<string, int>> tmp = new Dictionary<string, Dictionary<string, int>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (Dictionary<string, int>)ReadType(item.Value, typeof(Dictionary<string, int>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, Dictionary<string, float>>))
            {
                Dictionary<string, Dictionary<string, float>> tmp = new Dictionary<string, Dictionary<string, float>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (Dictionary<string, float>)ReadType(item.Value, typeof(Dictionary<string, float>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, Dictionary<string, bool>>))
            {
                Dictionary<string, Dictionary<string, bool>> tmp = new Dictionary<string, Dictionary<string, bool>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (Dictionary<string, bool>)ReadType(item.Value, typeof(Dictionary<string, bool>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, Dictionary<string, List<string>>>))
            {
                // Goes three levels deep. Each inner value is read as Dictionary<string,
                // List<string>>, which reenters this method, and that branch reads each list
                // through ReadListType.
                Dictionary<string, Dictionary<string, List<string>>> tmp = new Dictionary<string, Dictionary<string, List<string>>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (Dictionary<string, List<string>>)ReadType(item.Value, typeof(Dictionary<string, List<string>>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, List<string>>))
            {
                Dictionary<string, List<string>> tmp = new Dictionary<string, List<string>>();
                foreach (var item in obj)
                {
                    // Each value is read as a list through ReadType, so a value that is not a
                    // List<object> becomes a null entry.
                    tmp.Add(item.Key, (List<string>)ReadType(item.Value, typeof(List<string>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, List<int>>))
            {
                Dictionary<string, List<int>> tmp = new Dictionary<string, List<int>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (List<int>)ReadType(item.Value, typeof(List<int>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, List<float>>))
            {
                Dictionary<string, List<float>> tmp = new Dictionary<string, List<float>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (List<float>)ReadType(item.Value, typeof(List<float>)));
                }
                return tmp;
            }
            else if (t == typeof(Dictionary<string, List<bool>>))
            {
                Dictionary<string, List<bool>> tmp = new Dictionary<string, List<bool>>();
                foreach (var item in obj)
                {
                    tmp.Add(item.Key, (List<bool>)ReadType(item.Value, typeof(List<bool>)));
                }
                return tmp;
            }
            return null;
        }

        /// <summary>
        /// Receives the List&lt;object&gt; that ReadType copied into an array. Only string[],
        /// int[], float[] and bool[] are built, element by element at the same index; other array
        /// types return null.
        /// </summary>
        static object ReadArrayType(object[] obj, Type t)
        {
            if (obj == null)
            {
                return null;
            }

            if (t == typeof(string[]))
            {
                string[] tmp = new string[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                {
                    tmp[i] = obj[i].ToString();
                }
                return tmp;
            }
            else if (t == typeof(int[]))
            {
                int[] tmp = new int[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                {
                    tmp[i] = Convert.ToInt32(obj[i]);
                }
                return tmp;
            }
            else if (t == typeof(float[]))
            {
                float[] tmp = new float[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                {
                    tmp[i] = Convert.ToSingle(obj[i], CultureInfo.InvariantCulture);
                }
                return tmp;
            }
            else if (t == typeof(bool[]))
            {
                bool[] tmp = new bool[obj.Length];
                for (int i = 0; i < obj.Length; i++)
                {
                    tmp[i] = Convert.ToBoolean(obj[i]);
                }
                return tmp;
            }
            return null;
        }
    }
}
