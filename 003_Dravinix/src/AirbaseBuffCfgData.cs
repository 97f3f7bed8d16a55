/*
 * Loads a JSON object of buff ids, keeping each buff's Icon and IconAttr strings. The two getters
 * look them up by id.
 */
using System.Collections.Generic;

using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AirbaseBuffCfgData : TextCfgData
    {
        public override string ConfigFileName {
            get {
                return "airbaseBuff";
            }
        }

        protected override void Load(string data)
        {
            // Both maps are cleared before parsing so that buffs removed from the data vanish on
            // reload.
            _iconDic.Clear();
            _iconAttrDic.Clear();

            var dict = Json.Deserialize<Dictionary<string, object>>(data);

            foreach (var kv in dict)
            {
                var id = int.Parse(kv.Key);
                var detailDict = (Dictionary<string, object>)kv.Value;               
                _iconDic[id] = detailDict.TryGetString("Icon");
                _iconAttrDic[id] = detailDict.TryGetString("IconAttr");
            }
        }
        private readonly Dictionary<int, string> _iconDic = new Dictionary<int, string>();
        private readonly Dictionary<int, string> _iconAttrDic = new Dictionary<int, string>();

        /// <summary>
        /// An unknown buff id returns null; GetBuffAttrIcon behaves the same.
        /// </summary>
        public string GetBuffIcon(int buffId)
        {
            string icon;
            _iconDic.TryGetValue(buffId, out icon);
            return icon;
        }

        public string GetBuffAttrIcon(int buffId)
        {
            string icon;
            _iconAttrDic.TryGetValue(buffId, out icon);
            return icon;
        }
    }
}
