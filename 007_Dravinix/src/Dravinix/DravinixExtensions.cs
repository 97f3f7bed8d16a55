// The project's general helpers and extension methods (sorting with a "goes after" test, transform paths,
// text to vectors, config value conversion), own code from the callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Dravinix
{
    public static class DravinixExtensions
    {
        /// <summary>A parsed config value as the property's type (DictHelper's rules; other IConvertible types by Convert).</summary>
        public static object ConvertToBaseType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            var result = DictHelper.ReadType(value, type);
            if (result == null && value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return result;
        }

        public static bool IsNullOrWhiteSpace(string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>Sorts in place, keeping equal items in order; goesAfter(a, b) is true when a must come after b.</summary>
        public static void QuikSort<T>(this IList<T> list, Func<T, T, bool> goesAfter) => StableSort(list, goesAfter);

        /// <summary>Same rule as QuikSort: goesAfter(a, b) true swaps a behind b.</summary>
        public static void BubbleSort<T>(this IList<T> list, Func<T, T, bool> goesAfter) => StableSort(list, goesAfter);

        static void StableSort<T>(IList<T> list, Func<T, T, bool> goesAfter)
        {
            if (list == null || list.Count < 2) return;
            var sorted = list.OrderBy(x => x, Comparer<T>.Create((a, b) => goesAfter(a, b) ? 1 : goesAfter(b, a) ? -1 : 0)).ToList();
            for (int i = 0; i < sorted.Count; i++) list[i] = sorted[i];
        }

        public static Transform FindChildByPath(this Transform root, string path) =>
            root == null ? null : string.IsNullOrEmpty(path) ? root : root.Find(path);

        /// <summary>Sets the world yaw, keeping pitch and roll.</summary>
        public static void EulerAnglesY(this Transform t, float y)
        {
            var e = t.eulerAngles;
            t.eulerAngles = new Vector3(e.x, y, e.z);
        }

        /// <summary>"(x, y, z)" or "x,y,z"; anything else gives zero.</summary>
        public static Vector3 ToVector3(this string str)
        {
            var v = ParseFloats(str);
            return v.Length == 3 ? new Vector3(v[0], v[1], v[2]) : Vector3.zero;
        }

        /// <summary>"(x, y, z, w)" as a rotation, or three numbers as Euler angles; anything else gives identity.</summary>
        public static Quaternion ToQuaternion(this string str)
        {
            var v = ParseFloats(str);
            if (v.Length == 4) return new Quaternion(v[0], v[1], v[2], v[3]);
            return v.Length == 3 ? Quaternion.Euler(v[0], v[1], v[2]) : Quaternion.identity;
        }

        static float[] ParseFloats(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return Array.Empty<float>();
            var parts = str.Trim().Trim('(', ')').Split(',');
            var result = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i])) return Array.Empty<float>();
            return result;
        }

        public static IList<string> ParseStringList(this string str, char split = ',') => DataUtil.ParseStringList(str, split);
        public static string FromBase64UrlStringToUtf8(this string input) => Base64Extensions.FromBase64UrlStringToUtf8(input);
        public static T[] NewArrayIfNullOrLengthNotEqual<T>(this T[] array, int length) => CfgDataUtils.NewArrayIfNullOrLengthNotEqual(array, length);
        public static bool IsSameDay(this DateTime a, DateTime b) => TimeUtil.IsSameDay(a, b);
    }
}

namespace Dravinix
{
    /// <summary>The sorts as the pages call them: Sort.BubbleSort(list, goesAfter).</summary>
    public static class Sort
    {
        public static void BubbleSort<T>(IList<T> list, Func<T, T, bool> goesAfter) => DravinixExtensions.BubbleSort(list, goesAfter);
    }
}
