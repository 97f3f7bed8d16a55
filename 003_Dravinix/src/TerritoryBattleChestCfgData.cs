/*
 * Maps each chest level in the territoryBattleChest JSON to a ChestRewardCfgItem, reading bp, chip
 * and gold amounts from LT_Num, XP_Num and JB_Num with a default of 0 for each.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix {
    public class TerritoryBattleChestCfgData : TextCfgData {
        private Dictionary<int, ChestRewardCfgItem> dataDic = new Dictionary<int, ChestRewardCfgItem>();
        public override string ConfigFileName {
            get {
                return "territoryBattleChest";
            }
        }

        /// <summary>
        /// dataDic is not cleared, so a reload overwrites levels present in the new text and keeps
        /// levels absent from it.
        /// </summary>
        protected override void Load(string txt) {
            var chestsByLevel = (Json.Deserialize(txt) as Dictionary<string, object>);
            foreach(KeyValuePair<string, object> entry in chestsByLevel) {
                int chestLevel = int.Parse(entry.Key);
                Dictionary<string, object> data = entry.Value as Dictionary<string, object>;
                ChestRewardCfgItem item = new ChestRewardCfgItem();
                item.bpAmt = DataUtil.TryGetInt(data, "LT_Num", 0);
                item.chipAmt = DataUtil.TryGetInt(data, "XP_Num", 0);
                item.goldAmt = DataUtil.TryGetInt(data, "JB_Num", 0);
                dataDic[chestLevel] = item;
            }
        }

        /// <summary>
        /// Returns null for a level that has no entry.
        /// </summary>
        public ChestRewardCfgItem GetChestRewardCfgItem(int chestLevel) {
            ChestRewardCfgItem result;
            dataDic.TryGetValue(chestLevel, out result);
            return result;
        }
    }
}
