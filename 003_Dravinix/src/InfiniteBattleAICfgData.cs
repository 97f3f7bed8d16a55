/*
 * Loads anti-air missile settings from the "AAMissile" object, whose keys are PlaneCategory names
 * and whose values hold missile stats under short keys, and serves them by category with Old1 as
 * the fallback.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
	public class InfiniteBattleAICfgData : TextCfgData
	{
        /// <summary>
        /// Null until Load runs; each Load builds it anew.
        /// </summary>
        private Dictionary<PlaneCategory, AAMissileAttr> _aaMissileAttrDict;

        public override string ConfigFileName
        {
            get { return "infiniteBattleAI"; }
        }

        protected override void Load(string txt)
        {
            var dict = Json.Deserialize(txt) as Dictionary<string, object>;
            LoadAAMissileAttr(dict);
        }

        private void LoadAAMissileAttr(Dictionary<string, object> dict)
        {
            var ssAAMissile = dict["AAMissile"] as Dictionary<string, object>;
            _aaMissileAttrDict = new Dictionary<PlaneCategory, AAMissileAttr>();
            foreach (var chapterKv in ssAAMissile)
            {
                var attr = new AAMissileAttr();
                attr.level = 0;//总为0
                Dictionary<string, object> parameter = chapterKv.Value as Dictionary<string, object>;
                attr.hp = DataUtil.TryGetInt(parameter, "hp", 0);
                attr.damage = DataUtil.TryGetFloat(parameter, "dmg", 0);
                attr.lockSpeed = DataUtil.TryGetFloat(parameter, "lkSpd", 0);
                attr.lockRange = DataUtil.TryGetFloat(parameter, "lkRng", 0);
                attr.traceAbility = DataUtil.TryGetFloat(parameter, "ta", 0);
                attr.speed = DataUtil.TryGetFloat(parameter, "spd", 0);
                attr.acc = DataUtil.TryGetFloat(parameter, "acc", 0);
                attr.traceAngMax = DataUtil.TryGetFloat(parameter, "xAn", 0);
                // "rldSpd" is required and read as a comma-separated list of floats; a missing key
                // throws KeyNotFoundException.
                attr.reloadSpd = DataUtil.ParseFloatList(parameter["rldSpd"].ToString(), ',').ToArray();
                attr.precision = DataUtil.TryGetFloat(parameter, "prs", 0);
                attr.fireProb = DataUtil.TryGetFloat(parameter, "prb", 0);
                attr.doubleFireProb = DataUtil.TryGetFloat(parameter, "prb2", 0);
                attr.gold = 0;
                // Enum.Parse throws on a key that names no category, and Add throws if two keys
                // resolve to the same category, such as a name and its numeric value.
                _aaMissileAttrDict.Add((PlaneCategory)(System.Enum.Parse(typeof(PlaneCategory), chapterKv.Key.ToString())), attr);
            }
        }

        public AAMissileAttr GetAAMissileAttr(PlaneCategory category)
        {
            if (!_aaMissileAttrDict.ContainsKey(category)) {
                // Unknown categories fall back to Old1, which must itself be configured or the
                // indexer throws.
                return _aaMissileAttrDict[PlaneCategory.Old1];
            }

            return _aaMissileAttrDict[category];
        }
	}
}
