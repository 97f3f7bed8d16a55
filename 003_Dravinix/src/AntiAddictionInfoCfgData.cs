/*
 * Loads per-age charge limits from the "Charge" object. Each key is an age, and each value is a
 * float list whose element 0 feeds GetSingleChargeLimit and element 1 feeds GetTotalChargeLimit.
 * Both getters return the smallest value among all keys strictly greater than the given age, and
 * float.MaxValue when no key qualifies or nothing was loaded.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class AntiAddictionInfoCfgData : TextCfgData
    {
        private Dictionary<int, IList<float>> _chargeLimits;

        public override string ConfigFileName
        {
            get { return "antiAddictionInfo"; }
        }

        protected override void Load(string cfgDataContent)
        {
            var data = MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            if (data != null)
            {
                var ageDict = data["Charge"] as Dictionary<string, object>;
                if (ageDict != null)
                {
                    // The map is rebuilt only when "Charge" is present; otherwise _chargeLimits
                    // keeps its earlier value, which is null before any successful load.
                    _chargeLimits = new Dictionary<int, IList<float>>();
                    foreach (var item in ageDict)
                    {
                        var age = int.Parse(item.Key);
                        _chargeLimits[age] = DataUtil.ParseFloatList(item.Value.ToString());
                    }
                }
            }

        }

        public float GetSingleChargeLimit(int age)
        {
            var limit = float.MaxValue;
            if (_chargeLimits != null)
            {
                var it = _chargeLimits.GetEnumerator();
                while (it.MoveNext())
                {
                    // With keys 8 and 16 holding 50 and 100 at index 0: age 5 gives 50, age 10
                    // gives 100, and age 16 gives float.MaxValue.
                    if (age < it.Current.Key && it.Current.Value[0] < limit)
                    {
                        limit = it.Current.Value[0];
                    }
                }
            }

            return limit;
        }

        public float GetTotalChargeLimit(int age)
        {
            var limit = float.MaxValue;
            if (_chargeLimits != null)
            {
                var it = _chargeLimits.GetEnumerator();
                while (it.MoveNext())
                {
                    // Uses the same rule as GetSingleChargeLimit, but reads element 1, so every
                    // list must have at least two values.
                    if (age < it.Current.Key && it.Current.Value[1] < limit)
                    {
                        limit = it.Current.Value[1];
                    }
                }
            }

            return limit;
        }
    }
}
