/*
 * Builds two indexes from a JSON object keyed by egg plane code. One maps each code to an item
 * with its attribute additions; the other maps each suit plane code to all egg items for that
 * suit. Load replaces both dictionaries, and every lookup reads from them, so Load must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class EggPlaneAttrAddCfgData : TextCfgData
    {
        public override string ConfigFileName => "eggPlaneAttrAdd";

        private Dictionary<string, EggPlaneAttrAddCfgItem> _dataDictionary;
        private Dictionary<string, List<EggPlaneAttrAddCfgItem>> _planeEggPlaneDict;


        protected override void Load(string cfgDataContent)
        {
            _dataDictionary = new Dictionary<string, EggPlaneAttrAddCfgItem>();
            _planeEggPlaneDict = new Dictionary<string, List<EggPlaneAttrAddCfgItem>>();
            var cfgObjDic = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;

            foreach (var planeInfoData in cfgObjDic)
            {
                var eggPlaneCode = planeInfoData.Key;
                var dataDic = planeInfoData.Value as Dictionary<string, object>;
                var attrDictDic = dataDic["attrDict"] as Dictionary<string, object>;
                var item = new EggPlaneAttrAddCfgItem()
                {
                    EggPlaneCode = eggPlaneCode,
                    SuitPlaneCode = dataDic["suitPlaneCode"].ToString(),
                    Icon = dataDic["icon"].ToString(),
                    BluePrint = dataDic["bp"].ToString(),
                    BluePrintPrice = int.Parse(dataDic["bpPrice"].ToString()),
                };
                foreach (var attrData in attrDictDic)
                {
                    var attr = attrData.Value as Dictionary<string, object>;
                    // The attribute key is parsed as a PlaneAttrType name or number. An unknown
                    // name throws and aborts the load.
                    var PlaneAttrType = (PlaneAttrType)System.Enum.Parse(typeof(PlaneAttrType), attrData.Key);
                    // Type 1 adds val to the base value, while any other type scales the base by 1
                    // + val; for example, val 0.2 turns 100 into 120, as computed in
                    // EggPlaneAttrAdd.GetAttrVal.
                    item.AttrAdds.Add(PlaneAttrType, new EggPlaneAttrAdd()
                    {
                        PlaneAttrType = PlaneAttrType,
                        AddType = int.Parse(attr["type"].ToString()),
                        AttrVal = float.Parse(attr["val"].ToString())
                    });
                }

                _dataDictionary.Add(eggPlaneCode, item);
                // Groups egg planes by their suit plane. Each list keeps the order in which the
                // items were enumerated.
                if (!_planeEggPlaneDict.ContainsKey(item.SuitPlaneCode))
                {
                    _planeEggPlaneDict[item.SuitPlaneCode] = new List<EggPlaneAttrAddCfgItem>();
                }
                _planeEggPlaneDict[item.SuitPlaneCode].Add(item);
            }
        }

        public EggPlaneAttrAddCfgItem GetEggPlaneAttrAdd(string eggPlaneCode)
        {
            // Null or empty codes return null before the lookup, because Dictionary.TryGetValue
            // throws on a null key.
            if (string.IsNullOrEmpty(eggPlaneCode))
            {
                return null;
            }

            if (!_dataDictionary.TryGetValue(eggPlaneCode, out var addCfgItem))
            {
                return null;
            }

            return addCfgItem;
        }

        /// <summary>
        /// 是不是该套装飞机的彩蛋飞船
        /// </summary>
        /// <param name="eggPlaneCode"></param>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public bool EggPlaneCodeIsSuitPlane(string eggPlaneCode, string planeCode)
        {
            // An unknown egg plane code gives false.
            if (!_dataDictionary.TryGetValue(eggPlaneCode, out var eggPlaneInfoCfg))
                return false;

            return eggPlaneInfoCfg.SuitPlaneCode == planeCode;
        }

        public List<EggPlaneAttrAddCfgItem> GetEggPlaneCodeList(string planeCode)
        {
            if (_planeEggPlaneDict.ContainsKey(planeCode))
            {
                // Returns the stored list itself, not a copy. An unknown suit gives null rather
                // than an empty list.
                return _planeEggPlaneDict[planeCode];
            }

            return null;
        }

        /// <summary>
        /// 获得所有彩蛋飞机的code
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllEggPlaneCode()
        {
            // Builds a new list of keys on each call.
            return _dataDictionary.Keys.ToList();
        }
    }
}
