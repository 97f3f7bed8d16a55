// The game's own radar unit table, written from its callers; laid out like the other etcUnit tables. File "etcUnit_RadarAttr":
// { "<level>": { "hp": 100, "lkRng": 0.1, "lkSpd": 0.1, "ta": 0.1, "gold": 10 }, ... }
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class RadarAttrCfgData : TextCfgData
    {
        private RadarUnitAttr[] _radarAttrList = new RadarUnitAttr[0];

        public override string ConfigFileName { get { return "etcUnit_RadarAttr"; } }

        protected override void Load(string txt)
        {
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null)
            {
                _radarAttrList = new RadarUnitAttr[0];
                return;
            }
            _radarAttrList = data.Select(it =>
            {
                var info = new RadarUnitAttr { level = int.Parse(it.Key) };
                var value = it.Value as Dictionary<string, object>;
                info.hp = DataUtil.TryGetInt(value, "hp");
                info.iMissileLockRange = DataUtil.TryGetFloat(value, "lkRng");
                info.iMissileLockSpeed = DataUtil.TryGetFloat(value, "lkSpd");
                info.iMissileTraceAbility = DataUtil.TryGetFloat(value, "ta");
                info.gold = DataUtil.TryGetInt(value, "gold");
                return info;
            }).ToArray();
        }

        /// <summary>Null when no row has the level.</summary>
        public RadarUnitAttr GetRadarUnitAttr(int level)
        {
            return _radarAttrList.FirstOrDefault(item => item.level == level);
        }
    }
}
