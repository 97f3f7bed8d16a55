/*
 * Loads share reward periods from a JSON array and finds the one active at a given time or with a
 * given id. Each period has an id, a tag, a time window, a target count from "amt" and a reward
 * string from "rwd". A top-level value that is not a JSON array leaves the list empty instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class RewardSharePeriod : BasicActivityCfgPeriod
    {
        public int targetCount;
        public string reward;

        public override string ToString()
        {
            return CfgDataUtils.ToSimpleString(this);
        }
    }

    public class FestivalShareCfgData : TextCfgData, IShareRwdCfg
    {
        private List<RewardSharePeriod> allItems = new List<RewardSharePeriod>();

        public override string ConfigFileName
        {
            get { return "festivalShareRwd"; }
        }

        protected override void Load(string txt)
        {
            allItems.Clear();

            var dicList = Json.Deserialize(txt) as List<object>;
            if (dicList != null)
                foreach (var dicObj in dicList)
                {
                    var dataDic = dicObj as Dictionary<string, object>;
                    var item = new RewardSharePeriod();

                    item.id = DataUtil.TryGetInt(dataDic, "id");
                    item.tag = DataUtil.TryGetString(dataDic, "tag");

                    // The window runs "h" hours from "s"; a missing "s" or "h" throws
                    // KeyNotFoundException.
                    item.startTime = DateTime.Parse((string)dataDic["s"]);
                    item.endTime = item.startTime.AddHours(Convert.ToSingle(dataDic["h"]));

                    item.targetCount = DataUtil.TryGetInt(dataDic, "amt");
                    item.reward = DataUtil.TryGetString(dataDic, "rwd");
                    allItems.Add(item);
                }
        }

        /// <summary>
        /// Bounds are exclusive, and the first matching period in file order is returned, or null.
        /// </summary>
        public RewardSharePeriod GetActivePeriod(DateTime dateTime)
        {
            for (var i = 0; i < allItems.Count; i++)
            {
                var p = allItems[i];
                if (dateTime > p.startTime && dateTime < p.endTime)
                {
                    return p;
                }
            }

            return null;
        }

        public RewardSharePeriod GetPeriod(int id)
        {
            foreach (var b in allItems)
            {
                if (b.id == id)
                {
                    return b;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<RewardSharePeriod> GetAllPeriod()
        {
            return allItems;
        }
    }
}
