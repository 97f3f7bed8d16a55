/*
 * Reads a JSON object whose keys are levels and whose values hold anti-aircraft missile stats,
 * storing one record per key in an array that Load rebuilds from scratch; GetAAMissileAttr then
 * finds a record by level.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using System.Linq;

namespace Dravinix
{
    public class AAMissileAttrCfgData : TextCfgData
    {
        private AAMissileAttr[] _aaMissileAttrList;

        public override string ConfigFileName { get { return "etcUnit_AAMissileAttr"; } }

        protected override void Load(string txt)
        {
            LoadAAMissileAttr(txt);
        }

        private void LoadAAMissileAttr(string txt)
        {
            Dictionary<string, object> data = Json.Deserialize(txt) as Dictionary<string, object>;
            _aaMissileAttrList = data.Select(it =>
            {
                // Each key becomes the level through int.Parse, so a non-numeric key aborts the
                // whole load with FormatException.
                var info = new AAMissileAttr { level = int.Parse(it.Key) };
                var value = it.Value as Dictionary<string, object>;
                info.hp = DataUtil.TryGetInt(value, "hp");
                info.damage = DataUtil.TryGetFloat(value, "dmg");
                info.lockSpeed = DataUtil.TryGetFloat(value, "lkSpd");
                info.lockRange = DataUtil.TryGetFloat(value, "lkRng");
                info.traceAbility = DataUtil.TryGetFloat(value, "ta");
                info.speed = DataUtil.TryGetFloat(value, "spd");
                info.acc = DataUtil.TryGetFloat(value, "acc");
                info.traceAngMax = DataUtil.TryGetFloat(value, "xAn");
                // Unlike the other fields, rldSpd is read with the dictionary indexer, so an entry
                // without that key throws KeyNotFoundException; its value is turned into a string
                // and split on commas by DataUtil.ParseFloatList into an array.
                info.reloadSpd = DataUtil.ParseFloatList(value["rldSpd"].ToString(), ',').ToArray();
                info.precision = DataUtil.TryGetFloat(value, "prs");
                info.fireProb = DataUtil.TryGetFloat(value, "prb");
                info.doubleFireProb = DataUtil.TryGetFloat(value, "prb2");
                info.gold = DataUtil.TryGetInt(value, "gold");
                return info;
            }).ToArray();
        }

        public AAMissileAttr GetAAMissileAttr(int level)
        {
            // Returns the default value of AAMissileAttr when no stored level matches.
            return _aaMissileAttrList.FirstOrDefault(item => item.level == level);
        }
    }
}
