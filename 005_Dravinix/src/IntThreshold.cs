/*
 * Integer range with inclusive checks, clamping, progress fractions and random picks. The
 * constructors call Validate so Min never ends up above Max, but fields written directly are not
 * rechecked.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [Serializable]
    public struct IntThreshold
    {
        public int Min;
        public int Max;
        
        public IntThreshold(int min, int max)
        {
            Min = min;
            Max = max;
            Validate();
        }

        public IntThreshold(string s, char separator = ',')
        {
            var parts = s.Split(new []{separator}, 2);
            int.TryParse(parts[0], out Min);
            // The text needs the separator. 3,7 gives (3, 7), and an unparseable part becomes 0;
            // with no separator there is no parts[1], and the line throws.
            int.TryParse(parts[1], out Max);
            Validate();
        }
        
        // 确保Min 永远比Max小
        public void Validate()
        {
            if (Min > Max)
            {
                // A reversed pair collapses onto Max, so (5, 3) becomes (3, 3) instead of being
                // swapped.
                Min = Max;
            }
        }

        public int Random()
        {
            // Unity's integer Range excludes Max, so (3, 7) yields 3 to 6, and equal bounds always
            // yield Min.
            return UnityEngine.Random.Range(Min, Max);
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
            return Mathf.Clamp(v, Min, Max);
        }

        /// <summary>
        /// 计算这个值在这个区间中的百分比值，注意可能超过1
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public float Progress(float v)
        {
            // Subtracts as integers and divides as floats. With (0, 10), v = 2.5 gives 0.25 and v
            // = 15 gives 1.5; equal bounds divide by zero.
            return (v - Min) / (Max - Min);
        }

        /// <summary>
        /// 计算这个值在这个区间中的百分比值,并保证在(0,1)
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public float Progress01(float v)
        {
            // Max is tested first, which also keeps equal bounds away from the zero division in
            // Progress.
            if (v >= Max) return 1.0f;
            if (v <= Min) return 0f;
            return Progress(v);
        }
    }
}
