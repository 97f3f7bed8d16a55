/*
 * Turns a JSON object keyed by level number into an array of anti-aircraft gun attribute records,
 * then serves lookups by level. The Load override hands the raw text to LoadAAGunAttr, which
 * replaces the whole array on each call, so records from an earlier load do not survive.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using System.Linq;

namespace Dravinix
{
    public class AAGunAttrCfgData : TextCfgData
    {
        private AAGunAttr[] _aaGunAttrList;

        public override string ConfigFileName { get { return "etcUnit_AAGunAttr"; } }

        protected override void Load(string txt)
        {
            LoadAAGunAttr(txt);
        }

        private void LoadAAGunAttr(string txt)
        {
            Dictionary<string, object> data = Json.Deserialize(txt) as Dictionary<string, object>;
            _aaGunAttrList = data.Select(it =>
            {
                // Keys must be integer strings; int.Parse throws FormatException on anything else,
                // such as "3a", which aborts the whole load.
                var info = new AAGunAttr { level = int.Parse(it.Key) };
                var value = it.Value as Dictionary<string, object>;
                info.hp = DataUtil.TryGetInt(value, "hp");
                info.damage = DataUtil.TryGetFloat(value, "dmg");
                info.fireRange = DataUtil.TryGetFloat(value, "rng");
                info.hotThreshold = DataUtil.TryGetFloat(value, "hot");
                info.frequency = DataUtil.TryGetFloat(value, "frq");
                info.speed = DataUtil.TryGetFloat(value, "spd");
                info.precision = DataUtil.TryGetFloat(value, "prs");
                info.minInterval = DataUtil.TryGetFloat(value, "mItv");
                info.maxInterval = DataUtil.TryGetFloat(value, "xItv");
                info.gold = DataUtil.TryGetInt(value, "gold");
                return info;
            }).ToArray();
        }

        public AAGunAttr GetAAGunAttr(int level)
        {
            // Linear search over the array; when no record has the level, FirstOrDefault yields
            // the default value of AAGunAttr.
            return _aaGunAttrList.FirstOrDefault(item => item.level == level);
        }
    }
}
