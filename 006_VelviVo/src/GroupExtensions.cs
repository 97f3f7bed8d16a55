/*
 * Extension helpers that read typed values from string-keyed object dictionaries, with
 * range-checked narrowing, and that pass a Task<bool> result to a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public static class GroupExtensions
{
    //从一个IDictionary里尝试获得一个键值对，并自动转换为T类型的值
    //如果获取失败，返回的是给定的默认值
    public static T GetEnum<T>(this IDictionary<string, object> dic, string key, T defaultValue = default)
    {
        // A non-enum T returns the default before the dictionary is read.
        if (!typeof(T).IsEnum) return defaultValue;

        if (!dic.ContainsKey(key)) return defaultValue;

        var storedValue = dic[key];

        if (storedValue is string)
        {
            // The text must match an enum name exactly, case included, so a numeric string such as
            // "3" falls back to the default and never reaches Enum.Parse.
            if (!Enum.GetNames(typeof(T)).Contains(storedValue)) return defaultValue; //如果一个枚举体里不包含这个字符串，证明指定名称并不存在
            return (T)Enum.Parse(typeof(T), storedValue.ToString());
        }
        else if (storedValue is int || storedValue is uint || storedValue is byte || storedValue is short || storedValue is ushort || storedValue is long || storedValue is ulong)
        {
            // Enum.ToObject accepts any integral value, even one with no named member; for example
            // 7L yields (T)7.
            return (T)Enum.ToObject(typeof(T), storedValue);
        }

        return defaultValue;
    }

    public static T Get<T>(this IDictionary<string, object> hashTable, byte key, T defaultValue = default)
    {
        // The byte key is looked up by its decimal text, so key 5 reads entry "5".
        string strKey = key.ToString();
        if (!hashTable.ContainsKey(strKey)) //如果Hashtable里没有这个元素
            return defaultValue;
        var storedValue = hashTable[strKey];

        Type sourceType = storedValue.GetType();
        Type targetType = typeof(T);
        // Only these three narrowings convert, each range-checked and throwing
        // InvalidCastException outside it, for example an int 300 read as byte; any other mismatch
        // ends in the default unless the value is still a T.
        if (sourceType != targetType)
        {
            //如果要反序列化的类型长(整型)，转换的目标值是integer
            if (sourceType == typeof(long) && targetType == typeof(int))
            {
                long number = (long)storedValue;

                if (number >= int.MinValue && number <= int.MaxValue) return (T)(object)Convert.ToInt32(storedValue);

                throw new InvalidCastException("Can not Cast from long to int " + storedValue);
            }
            if (sourceType == typeof(long) && targetType == typeof(byte))
            {
                long number = (long)storedValue;

                if (number >= byte.MinValue && number <= byte.MaxValue) return (T)(object)Convert.ToByte(storedValue);

                throw new InvalidCastException("Can not Cast from long to byte " + storedValue);
            }
            if (sourceType == typeof(int) && targetType == typeof(byte))
            {
                int number = (int)storedValue;

                if (number >= byte.MinValue && number <= byte.MaxValue) return (T)(object)Convert.ToByte(storedValue);

                throw new InvalidCastException("Can not Cast from int to byte " + storedValue);
            }
        }

        if (storedValue is T) return (T)storedValue;
        return defaultValue;
    }
    public static async void OnCommandCompleted(this Task<bool> task, Action<bool> continuation)
    {
        // Being async void, the method returns to its caller at the await and cannot be awaited;
        // continuation receives the result when the task finishes.
        continuation(await task);
    }
}
