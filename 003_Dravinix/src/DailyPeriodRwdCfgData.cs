/*
 * Parses a JSON list of daily time windows. The windows are given in hours and stored as seconds
 * from midnight. Lookups can find the window that a time of day falls in, find one by id, or
 * return all of them. The item array is null until Load runs, so every lookup needs Load first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class DailyPeriodRwdCfgItem
    {
        public int id;
        public string tag;
        public float startOffset;
        public float sustain;
        public string reward;

        public override string ToString()
        {
            return string.Format("[DailyPeriodRwdCfgItem: id={0}, tag={1}, startOffset={2}, sustain={3}, reward={4}]", id, tag, startOffset, sustain, reward);
        }
    }

    /// <summary>  
    /// 双倍奖励时段配置数据  
    /// </summary>  
    public class DailyPeriodRwdCfgData : TextCfgData
    {
        private DailyPeriodRwdCfgItem[] _allItems = null;

        public override string ConfigFileName
        {
            get
            {
                return "dailyPeriodRwd";
            }
        }

        protected override void Load(string txt)
        {
            var data = Json.Deserialize(txt) as List<object>;
            var listItem = new List<DailyPeriodRwdCfgItem>();
            foreach (var obj in data)
            {
                var dict = obj as Dictionary<string, object>;

                var cfgItem = new DailyPeriodRwdCfgItem();
                cfgItem.id = DataUtil.TryGetInt(dict, "id");
                // Entries with a negative id are skipped entirely and can never be found.
                if (cfgItem.id >= 0)
                {
                    cfgItem.tag = DataUtil.TryGetString(dict, "tag");
                    // Hours become seconds; for example, "s" = 20.5 gives 73800, and "h" = 2 gives
                    // a sustain of 7200.
                    cfgItem.startOffset = Convert.ToSingle(dict["s"]) * 60 * 60;
                    cfgItem.sustain = Convert.ToSingle(dict["h"]) * 60 * 60;
                    cfgItem.reward = DataUtil.TryGetString(dict, "rwd");

                    listItem.Add(cfgItem);
                }
            }

            _allItems = listItem.ToArray();
        }

        public DailyPeriodRwdCfgItem GetActivePeriod(DateTime dateTime)
        {
            for (int i = 0; i < _allItems.Length; i++)
            {
                var cfgData = _allItems[i];
                // Only the time of day is used and the date is ignored; for example, 20:30:15
                // gives 73815.
                var timeSpan = dateTime.Hour * 60 * 60 + dateTime.Minute * 60 + dateTime.Second;
                // Both bounds are exclusive, so the exact start second and end second do not
                // match. When windows overlap, the first entry in list order wins.
                if (timeSpan > cfgData.startOffset && timeSpan < (cfgData.startOffset + cfgData.sustain))
                {
                    return cfgData;
                }
            }

            return null;
        }

        public DailyPeriodRwdCfgItem GetPeriod(int id)
        {
            foreach (var period in _allItems)
            {
                if (period.id == id)
                {
                    return period;
                }
            }
            return null;
        }

        public DailyPeriodRwdCfgItem[] GetAllPeriod()
        {
            // Returns the internal array itself, so changes a caller makes to it are seen by later
            // lookups.
            return _allItems;
        }
    }
}
