/*
 * Loads per-chest reward settings from a JSON object whose numeric keys are chest ids, and answers
 * lookups by chest id. Load stores one SpecialChestRewardData per key that parses as an int and
 * skips keys that don't parse. Range fields go through TryGetIntValueRange and ParseIntValueRange,
 * which turn a "min,max" or single-number string into an IntValueRange. Each getter goes through
 * GetCfgItem and falls back to zero, an empty string or a default range for an unknown id, so
 * IsSpecialChest is what tells a missing chest apart from one configured with zeros.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dravinix
{
    public class SpecialChestDataCfgData
        : Dravinix.TextCfgData
    {
        #region overrides
        public override string ConfigFileName
        {
            get { return "specialChestData"; }
        }

        protected override void Load(string txt)
        {
            dict.Clear();
            // If the text is not a JSON object, the table stays empty after the Clear above.
            var dic = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            if (dic != null)
            {
                dict.Clear();
                foreach(var itor in dic)
                {
                    int id = 0;
                    if(int.TryParse(itor.Key,out id))
                    {
                        var itemDic = itor.Value as Dictionary<string, object>;
                        var item = new SpecialChestRewardData();
                        item.blueprintAmount = DataUtil.TryGetInt(itemDic, "LT");
                        item.goldAmountRange = TryGetIntValueRange(itemDic, "gold");
                        item.chipAmountRange = TryGetIntValueRange(itemDic, "XP"); 
                        item.partValueRange = TryGetIntValueRange(itemDic, "DJ");
                        item.fixedBlueprintReward = DataUtil.TryGetString(itemDic, "FLT");
                        dict[id] = item;
                    }
                }
             }
        }
        #endregion
        #region helpers
        public static IntValueRange TryGetIntValueRange(Dictionary<string,object> dic, string key, IntValueRange defaultVal= default(IntValueRange))
        {
            if(dic != null && dic.ContainsKey(key))
            {
                // The value is turned into text first, so a plain JSON number and a quoted string
                // are handled alike.
                return ParseIntValueRange(dic[key].ToString());
            }
            return defaultVal;
        }

        public static IntValueRange ParseIntValueRange(string str)
        {
            if (string.IsNullOrEmpty(str))
                return default(IntValueRange);
            // Only the first two comma-separated parts are used: "3,8" gives min 3 and max 8, "5"
            // gives min and max 5, and a part that fails to parse becomes 0, so "x,7" gives min 0
            // and max 7.
            var ss = str.Split(',');
            IntValueRange range = default(IntValueRange);
            range.min = 0;
            int.TryParse(ss[0], out range.min);
            range.max = range.min;
            if (ss.Length > 1)
            {
                int.TryParse(ss[1], out range.max);
            }
            return range;
        }
        #endregion
        #region interface
        public bool IsSpecialChest(int chestId)
        {
            return dict.ContainsKey(chestId);
        }
        /// <summary>
        /// Returns null for an unknown chest id; the public getters below turn that into their own
        /// defaults.
        /// </summary>
        SpecialChestRewardData GetCfgItem(int chestId)
        {
            SpecialChestRewardData val = null;
            dict.TryGetValue(chestId, out val);
            return val;
        }
        /// <summary>
        /// Adds the number after the colon in the fixed blueprint string to the plain blueprint
        /// amount; text before the colon is not used here. For example, blueprintAmount 2 with the
        /// fixed string "abc:3" gives 5, and a fixed string with no colon adds nothing.
        /// </summary>
        public int GetTotalRewardBlueprintAmount(int chestId)
        {
            var typedAmount = GetRewardBlueprintAmount(chestId);
            var fixedBluePrint = GetFixedBlueprintReward(chestId);
            if (!string.IsNullOrEmpty(fixedBluePrint))
            {
                int val = 0;
                var ss = fixedBluePrint.Split(':');
                if (ss.Length > 1)
                {
                    int.TryParse(ss[1], out val);
                }
                typedAmount += val;
            }
            return typedAmount;
        }
        public int GetRewardBlueprintAmount(int chestId)
        {
            var item = GetCfgItem(chestId);
            return item == null ? 0 : item.blueprintAmount;
        }
        public string GetFixedBlueprintReward(int chestId)
        {
            var item = GetCfgItem(chestId);
            return item == null ? string.Empty : item.fixedBlueprintReward;
        } 
        public IntValueRange GetGoldAmountRange(int chestId)
        {
            var item = GetCfgItem(chestId);
            return item == null ? default(IntValueRange) : item.goldAmountRange;
        } 
        public IntValueRange GetChipAmountRange(int chestId)
        {
            var item = GetCfgItem(chestId);
            return item == null ? default(IntValueRange) : item.chipAmountRange;
        }
        public IntValueRange GetPartValueRange(int chestId)
        {
            var item = GetCfgItem(chestId);
            return item == null ? default(IntValueRange) : item.partValueRange;
        }


        #endregion
        #region fields
        Dictionary<int, SpecialChestRewardData> dict = new Dictionary<int, SpecialChestRewardData>();
        #endregion
    }
}
