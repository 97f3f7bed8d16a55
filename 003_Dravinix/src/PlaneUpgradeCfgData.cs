// The game's own plane level-up table, written from its callers. File "planeUpgrade":
// { "<PlaneCategory name>": { "maxLv": 10, "exGold": 20, "dntGold": 50, "dntNum": 1,
//     "lv": { "<level>": { "bp": 10, "gold": 1000, "exp": 50, "maxBp": 10 }, ... } }, ...,
//   "plane": { "<planeCode>": <max level>, ... } }   // optional per-plane max level overrides
// A level row holds what going from that level to the next costs; "maxBp" is how many blueprints a plane of that level may hold.
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneUpgradeCfgData : TextCfgData
    {
        private class LevelRow
        {
            public int Blueprint, Gold, Exp, MaxBlueprint;
        }

        private class CategoryRow
        {
            public int MaxLevel, ExchangeGold, DonationGold, DonationEqualNum;
            public readonly Dictionary<int, LevelRow> Levels = new Dictionary<int, LevelRow>();
        }

        private readonly Dictionary<PlaneCategory, CategoryRow> _categories = new Dictionary<PlaneCategory, CategoryRow>();
        private readonly Dictionary<string, int> _planeMaxLevels = new Dictionary<string, int>();

        public override string ConfigFileName => "planeUpgrade";

        protected override void Load(string txt)
        {
            _categories.Clear();
            _planeMaxLevels.Clear();
            var data = string.IsNullOrEmpty(txt) ? null : Json.Deserialize(txt) as Dictionary<string, object>;
            if (data == null) return;
            foreach (var kv in data)
            {
                var value = kv.Value as Dictionary<string, object>;
                if (value == null) continue;
                if (kv.Key == "plane")
                {
                    foreach (var plane in value) _planeMaxLevels[plane.Key] = DataUtil.TryGetInt(value, plane.Key, 1);
                    continue;
                }
                if (!Enum.TryParse(kv.Key, out PlaneCategory category)) continue;
                var row = new CategoryRow
                {
                    MaxLevel = DataUtil.TryGetInt(value, "maxLv", 1),
                    ExchangeGold = DataUtil.TryGetInt(value, "exGold"),
                    DonationGold = DataUtil.TryGetInt(value, "dntGold"),
                    DonationEqualNum = DataUtil.TryGetInt(value, "dntNum", 1),
                };
                var levels = DataUtil.TryGetDictionary(value, "lv");
                if (levels != null)
                {
                    foreach (var lv in levels)
                    {
                        var lvRow = lv.Value as Dictionary<string, object>;
                        if (lvRow == null || !int.TryParse(lv.Key, out var level)) continue;
                        var bp = DataUtil.TryGetInt(lvRow, "bp");
                        row.Levels[level] = new LevelRow
                        {
                            Blueprint = bp,
                            Gold = DataUtil.TryGetInt(lvRow, "gold"),
                            Exp = DataUtil.TryGetInt(lvRow, "exp"),
                            MaxBlueprint = DataUtil.TryGetInt(lvRow, "maxBp", bp),
                        };
                    }
                }
                _categories[category] = row;
            }
        }

        private LevelRow GetLevelRow(PlaneCategory category, int level)
        {
            if (_categories.TryGetValue(category, out var row) && row.Levels.TryGetValue(level, out var lvRow)) return lvRow;
            return null;
        }

        private PlaneCategory CategoryOf(string planeCode)
        {
            return CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
        }

        /// <summary>Highest level of the category; 1 when the category is not configured.</summary>
        public int GetPlaneMaxLevelByPlaneCategory(PlaneCategory category)
        {
            return _categories.TryGetValue(category, out var row) ? Math.Max(1, row.MaxLevel) : 1;
        }

        /// <summary>The plane's own max level when it has one, else its category's.</summary>
        public int GetPlaneMaxLevel(string planeCode)
        {
            if (planeCode != null && _planeMaxLevels.TryGetValue(planeCode, out var maxLevel)) return Math.Max(1, maxLevel);
            return GetPlaneMaxLevelByPlaneCategory(CategoryOf(planeCode));
        }

        /// <summary>Blueprints needed to go from level to level + 1; 0 when not configured.</summary>
        public int GetUpgradeBlueprint(string planeCode, int level)
        {
            return GetLevelRow(CategoryOf(planeCode), level)?.Blueprint ?? 0;
        }

        /// <summary>Blueprints a plane of this category and level may hold.</summary>
        public int GetMaxBlueprint(PlaneCategory category, int level)
        {
            return GetLevelRow(category, level)?.MaxBlueprint ?? 0;
        }

        /// <summary>Gold needed to go from level to level + 1.</summary>
        public int GetUpragdeGold(string planeCode, int level)
        {
            return GetLevelRow(CategoryOf(planeCode), level)?.Gold ?? 0;
        }

        /// <summary>Player exp gained by going from level to level + 1.</summary>
        public int GetUpragdeExp(string planeCode, int level)
        {
            return GetLevelRow(CategoryOf(planeCode), level)?.Exp ?? 0;
        }

        /// <summary>Gold one surplus blueprint of the category converts to.</summary>
        public int GetExchageGold(PlaneCategory category)
        {
            return _categories.TryGetValue(category, out var row) ? row.ExchangeGold : 0;
        }

        /// <summary>Gold a donor gets for donating one blueprint of the category.</summary>
        public int GetDonationGold(PlaneCategory category)
        {
            return _categories.TryGetValue(category, out var row) ? row.DonationGold : 0;
        }

        /// <summary>How many of the daily donations one blueprint of the category counts as.</summary>
        public int GetDonationEqualNum(PlaneCategory category)
        {
            return _categories.TryGetValue(category, out var row) ? row.DonationEqualNum : 1;
        }
    }
}
