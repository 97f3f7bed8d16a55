// Typed reads from parsed-JSON and network dictionaries (dict.TryGetInt("k") and the like): a missing key, a null or an unreadable value gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using Dravinix;
using Dravinix.MiniJSON;

public static class JsonDictionaryExtensions
{
    public static object Deserialize(this string json) => Json.Deserialize(json);
    public static T Deserialize<T>(this string json) where T : class => Json.Deserialize<T>(json);
    public static string Serialize(this object value) => Json.Serialize(value);

    /// <summary>
    /// Each TryGetX and GetX pair calls the same DataUtil method, so the two names behave alike.
    /// </summary>
    public static int TryGetInt(this IDictionary<string, object> dic, string key, int defaultValue = 0) => DataUtil.TryGetInt(dic, key, defaultValue);
    public static int GetInt(this IDictionary<string, object> dic, string key, int defaultValue = 0) => DataUtil.TryGetInt(dic, key, defaultValue);
    public static float TryGetFloat(this IDictionary<string, object> dic, string key, float defaultValue = 0f) => DataUtil.TryGetFloat(dic, key, defaultValue);
    public static float GetFloat(this IDictionary<string, object> dic, string key, float defaultValue = 0f) => DataUtil.TryGetFloat(dic, key, defaultValue);
    public static double TryGetDouble(this IDictionary<string, object> dic, string key, double defaultValue = 0d) => DataUtil.TryGetDouble(dic, key, defaultValue);
    public static double GetDouble(this IDictionary<string, object> dic, string key, double defaultValue = 0d) => DataUtil.TryGetDouble(dic, key, defaultValue);
    public static long TryGetLong(this IDictionary<string, object> dic, string key, long defaultValue = 0L) => DataUtil.TryGetLong(dic, key, defaultValue);
    public static long GetLong(this IDictionary<string, object> dic, string key, long defaultValue = 0L) => DataUtil.TryGetLong(dic, key, defaultValue);
    public static string TryGetString(this IDictionary<string, object> dic, string key, string defaultValue = "") => DataUtil.TryGetString(dic, key, defaultValue);
    public static Dictionary<string, object> TryGetDictionary(this IDictionary<string, object> dic, string key) => DataUtil.TryGetDictionary(dic, key);
    public static List<object> TryGetList(this IDictionary<string, object> dic, string key) => DataUtil.TryGetList(dic, key);
    public static List<int> TryGetIntList(this IDictionary<string, object> dic, string key) => DataUtil.TryGetIntList(dic, key);

    /// <summary>An int under any key type (e.g. the byte keys of network data).</summary>
    public static int GetInt<TKey>(this IDictionary<TKey, object> dic, TKey key, int defaultValue = 0) => Read(dic, key, defaultValue);

    /// <summary>The value under the key as text (null when missing).</summary>
    public static string Get(this IDictionary<string, object> dic, string key) =>
        dic != null && key != null && dic.TryGetValue(key, out var value) ? value?.ToString() : null;

    /// <summary>The value under the key as T: taken as is, or converted between number types, strings and enums.</summary>
    public static T Get<T>(this IDictionary<string, object> dic, string key, T defaultValue = default) => Read(dic, key, defaultValue);
    public static T Get<T>(this IDictionary<byte, object> dic, byte key, T defaultValue = default) => Read(dic, key, defaultValue);

    /// <summary>
    /// No conversion here. A key that is present with a null value returns null, not defaultValue.
    /// </summary>
    public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue defaultValue) =>
        dic != null && key != null && dic.TryGetValue(key, out var value) ? value : defaultValue;

    /// <summary>
    /// A null dictionary, key or value, or a missing key, gives defaultValue. Only format, cast,
    /// overflow and argument errors are swallowed; any other exception reaches the caller.
    /// </summary>
    private static T Read<TKey, T>(IDictionary<TKey, object> dic, TKey key, T defaultValue)
    {
        if (dic == null || key == null || !dic.TryGetValue(key, out var value) || value == null) return defaultValue;
        // A value already of type T comes back unchanged, e.g. the long the JSON parser gives when
        // read as long.
        if (value is T t) return t;
        try
        {
            // A Nullable target converts to its underlying type, so reading int? from "5" gives 5.
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
                return value is string s ? (T)Enum.Parse(target, s) : (T)Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            // A long 5 read as int gives 5; a long past int range, or "12.5" read as int, falls to
            // defaultValue. Lists and dictionaries are not IConvertible and also give
            // defaultValue.
            if (value is IConvertible) return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
        {
        }
        return defaultValue;
    }

    /// <summary>Readable text of a value for the log: its JSON form.</summary>
    public static string ToStringExt(this object value) => Json.Serialize(value);
}
