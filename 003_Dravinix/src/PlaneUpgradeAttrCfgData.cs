// The game's own plane level attribute table, written from its callers. File "planeUpgradeAttr":
// { "<PlaneCategory name>": { "<level>": { "<PlaneAttrType name>": gain, ... }, ... }, ... }
// A level's row holds what reaching that level adds; the total at a level sums the rows of every level up to it.
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneUpgradeAttrCfgData : TextCfgData
    {
        private readonly Dictionary<PlaneCategory, SortedDictionary<int, Dictionary<PlaneAttrType, float>>> _data =
            new Dictionary<PlaneCategory, SortedDictionary<int, Dictionary<PlaneAttrType, float>>>();

        public override string ConfigFileName => "planeUpgradeAttr";

        protected override void Load(string txt)
        {
            _data.Clear();
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null) return;
            foreach (var cat in data)
            {
                var levels = cat.Value as Dictionary<string, object>;
                if (levels == null || !Enum.TryParse(cat.Key, out PlaneCategory category)) continue;
                var rows = new SortedDictionary<int, Dictionary<PlaneAttrType, float>>();
                foreach (var lv in levels)
                {
                    var row = lv.Value as Dictionary<string, object>;
                    if (row == null || !int.TryParse(lv.Key, out var level)) continue;
                    var attrs = new Dictionary<PlaneAttrType, float>(new PlaneAttrTypeComparer());
                    foreach (var kv in row)
                    {
                        if (Enum.TryParse(kv.Key, out PlaneAttrType attrType)) attrs[attrType] = DataUtil.TryGetFloat(row, kv.Key);
                    }
                    rows[level] = attrs;
                }
                _data[category] = rows;
            }
        }

        /// <summary>What reaching the level adds; empty (never null) when not configured.</summary>
        public Dictionary<PlaneAttrType, float> GetAddAttrDic(PlaneCategory category, int level)
        {
            if (_data.TryGetValue(category, out var rows) && rows.TryGetValue(level, out var attrs)) return attrs;
            return new Dictionary<PlaneAttrType, float>(new PlaneAttrTypeComparer());
        }

        /// <summary>Sum of the attribute's gains over every level up to and including level.</summary>
        public float GetTotalAddAttr(PlaneCategory category, PlaneAttrType attrType, int level)
        {
            float total = 0;
            if (!_data.TryGetValue(category, out var rows)) return total;
            foreach (var row in rows)
            {
                if (row.Key > level) break;
                if (row.Value.TryGetValue(attrType, out var val)) total += val;
            }
            return total;
        }
    }
}
