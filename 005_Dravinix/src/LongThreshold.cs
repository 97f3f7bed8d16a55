/*
 * Long counterpart of IntThreshold without Random. The same Validate rule collapses a reversed
 * pair onto Max, and the checks that take a float convert the long bounds to float.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [Serializable]
    public struct LongThreshold
    {
        public long Min;
        public long Max;

        public LongThreshold(long min, long max)
        {
            Min = min;
            Max = max;
            Validate();
        }

        public LongThreshold(string s, char separator = ',')
        {
            var parts = s.Split(new[] {separator}, 2);
            long.TryParse(parts[0], out Min);
            // As in IntThreshold, text without the separator throws on parts[1], and an
            // unparseable part becomes 0.
            long.TryParse(parts[1], out Max);
            Validate();
        }

        // 确保Min 永远比Max小
        public void Validate()
        {
            if (Min > Max)
            {
                Min = Max;
            }
        }

        public override string ToString()
        {
            return string.Format("({0},{1})", Min, Max);
        }

        public string ToString(string format)
        {
            return string.Format(format, Min, Max);
        }

        public bool InRange(float v)
        {
            if (v >= Min && v <= Max) return true;
            return false;
        }

        public float Clamp(float v)
        {
            // The bounds become floats here, so values above 2^24 (16,777,216) may be rounded
            // before the comparison.
            return Mathf.Clamp(v, Min, Max);
        }

        /// <summary>
        /// 计算这个值在这个区间中的百分比值，注意可能超过1
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public float Progress(float v)
        {
            // With (0, 10), v = 4 gives 0.4. Equal bounds divide by zero, which Progress01 avoids
            // by testing Max first.
            return (v - Min) / (Max - Min);
        }

        /// <summary>
        /// 计算这个值在这个区间中的百分比值,并保证在(0,1)
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public float Progress01(float v)
        {
            if (v >= Max) return 1.0f;
            if (v <= Min) return 0f;
            return Progress(v);
        }
    }
}
