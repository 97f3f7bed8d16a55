/*
 * Loads equipment-lottery activities from JSON. Each entry under "acts" becomes an
 * EquipLotteryCfgItem, built together with the equipment block of the same key under "equips", or
 * with block "0" when no key matches. Each item parses its time window, its probability values and
 * its opening costs keyed by count. It also groups equipment keys by a letter-coded type and an
 * attribute id, keeping for each group the keys with the lowest and highest range value.
 * GetActiveActivity returns the first activity whose window strictly contains the given time.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix {
    /// <summary>
    /// 装备抽奖活动配置
    /// </summary>
    public class EquipLotteryCfgItem {

        /// <summary>
        /// 活动ID
        /// </summary>
        public int id;

        /// <summary>
        /// 活动开始时间
        /// </summary>
        public DateTime StartT;

        /// <summary>
        /// 活动结束时间
        /// </summary>
        public DateTime EndT;

        /// <summary>
        /// 开启规定奖品的概率门槛
        /// </summary>
        public int PropOnce;

        /// <summary>
        /// 规定奖品的总概率
        /// </summary>
        public int TotalProp;

        /// <summary>
        /// 开启花费随关键字变动而变动
        /// </summary>
        private Dictionary<int, ResCost> _openCost = new Dictionary<int, ResCost>();

        /// <summary>
        /// 用于kv快速查找对应的固定概率装备
        /// </summary>
        private Dictionary<int, Dictionary< int, List<string>>> equipDic = new Dictionary<int, Dictionary<int, List<string>>>();

        /// <summary>
        /// Every key of equips needs at least four '_'-separated parts: part 0 is a letter code,
        /// part 2 an integer range value and part 3 the attribute id. Shorter keys throw
        /// IndexOutOfRangeException, and non-numeric parts throw FormatException.
        /// </summary>
        public EquipLotteryCfgItem(int _id, Dictionary<string, object> cfgData, Dictionary<string, object> equips) {
            id = _id;
            // A missing "startTime" or "endTime" throws KeyNotFoundException, and DateTime.Parse
            // throws on text it cannot read in the current culture.
            StartT = DateTime.Parse((string)cfgData["startTime"]);
            EndT = DateTime.Parse((string)cfgData["endTime"]);
            PropOnce = DataUtil.TryGetInt(cfgData,"propOnce");
            TotalProp = DataUtil.TryGetInt(cfgData,"propTotal");
            _openCost.Clear();
            // A "types" value that is not a list leaves no opening costs, but a missing "types"
            // key throws.
            var types = cfgData["types"] as List<object>;
            if (types != null) {
                foreach (var item in types) {
                    var typeCfg = item as Dictionary<string, object>;
                    // Two type entries with the same "cnt" make Add throw.
                    _openCost.Add(DataUtil.TryGetInt(typeCfg, "cnt"), new ResCost(DataUtil.TryGetString(typeCfg, "price")));
                }
            }
            equipDic.Clear();
            foreach (var item in equips.Keys) {
                var keyParts = item.Split('_');
                // Letters other than A, E and C all fall into type 3.
                int typeId = EquipLotteryCfgData.GetCodeToInt(keyParts[0]);
                if (!equipDic.ContainsKey(typeId)) {
                    equipDic.Add(typeId, new Dictionary<int, List<string>>());
                }
                var equipsByAttr = equipDic[typeId];
                int attrId = int.Parse(keyParts[3]);
                if (!equipsByAttr.ContainsKey(attrId)) {
                    // The first key seen for an attribute fills both slots: slot 0 tracks the
                    // lowest range value and slot 1 the highest.
                    equipsByAttr.Add(attrId, new List<string> { item, item }); // 第一区间和第二区间，都从1开始取
                } else {
                    int rangeValue = int.Parse(keyParts[2]);
                    var rangeKeys = equipsByAttr[attrId];
                    // For example, keys "A_1_5_2", "A_1_3_2" and "A_1_8_2" in that order end as
                    // ["A_1_3_2", "A_1_8_2"]. A key whose range value equals the current minimum
                    // or maximum does not replace it.
                    if (rangeValue < int.Parse(rangeKeys[0].Split('_')[2])) {
                        rangeKeys[0] = item;
                    }
                    if (rangeValue > int.Parse(rangeKeys[1].Split('_')[2])) {
                        rangeKeys[1] = item;
                    }
                }
            }
        }

        public ResCost GetOpenCost( int cnt) {
            ResCost price;
            // A count with no configured cost returns the default ResCost value.
            _openCost.TryGetValue(cnt, out price);
            return price;
        }

        public Dictionary<int,List<string>> GetDisplayedEquip(int typeId) {
            Dictionary<int, List<string>> result;
            equipDic.TryGetValue(typeId, out result);
            return result;
        }

        public List<string> GetDisplayedEquipByTypeAndAttr(int typeId, int attrId) {
            List<string> result;
            // An unknown typeId makes GetDisplayedEquip return null, so this call throws; only an
            // unknown attrId returns null.
            GetDisplayedEquip(typeId).TryGetValue(attrId, out result);
            return result;
        }
    }

    /// <summary>
    /// 道具转盘抽奖 -- 静态配置
    /// </summary>
    public class EquipLotteryCfgData : TextCfgData {
        /// <summary>
        /// 当前配置中的活动列表
        /// </summary>
        private List<EquipLotteryCfgItem> ActList = new List<EquipLotteryCfgItem>();

        public override string ConfigFileName {
            get {
                return "equipLotteryCfg";
            }
        }

        protected override void Load(string txt) {
            var config = Json.Deserialize(txt) as Dictionary<string, object>;
            if (config == null)
                return;

            // Clearing only after a successful parse keeps the previous activities when the text
            // is not a JSON object.
            ActList.Clear();

            // 第一层，加载活动配置
            var actPool = config["acts"] as Dictionary<string, object>;
            // 第二层，加载装备配置
            var equipPool = config["equips"] as Dictionary<string, object>;
            // Both sections must exist, because config["acts"] and config["equips"] throw
            // KeyNotFoundException when absent. Activity keys must parse as int. If an activity
            // has no block of its own and there is no "0" block, equipPool["0"] throws.
            foreach(var item in actPool) {
                ActList.Add(new EquipLotteryCfgItem(int.Parse(item.Key), item.Value as Dictionary<string, object>,
                    (equipPool.ContainsKey(item.Key) ? equipPool[item.Key] : equipPool["0"]) as Dictionary<string, object>));
            }
            // 没有对应活动的装备配置时，使用0配置块
        }

        /// <summary>
        /// This method and GetIntToCode invert each other for A, E and C. Every other code maps to
        /// 3, and 3 or any other number maps back to "R".
        /// </summary>
        public static int GetCodeToInt(string code) {
            switch (code) {
                case "A": {
                        return 0;
                    }
                case "E": {
                        return 1;
                    }
                case "C": {
                        return 2;
                    }
                default: {
                        return 3;
                    }
            }
        }

        public string GetIntToCode(int code) {
            switch (code) {
                case 0: {
                        return "A";
                    }
                case 1: {
                        return "E";
                    }
                case 2: {
                        return "C";
                    }
                default: {
                        return "R";
                    }
            }
        }

        public EquipLotteryCfgItem GetActiveActivity(DateTime now) {
            foreach (var item in ActList) {
                // Both bounds are exclusive, so a time exactly at StartT or EndT matches nothing.
                // When windows overlap, the activity listed first in the JSON wins.
                if (now > item.StartT && now < item.EndT) {
                    return item;
                }
            }
            return null;
        }
    }
}
