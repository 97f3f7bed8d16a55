/*
 * Loads festival login reward periods from a JSON array and finds them by time or id. Each period
 * has an id, a tag, a time window built from a start time and an hour count, and a list of reward
 * strings. Lookups return the first match in file order, or null.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FestivalLoginCfgItem : BasicActivityCfgPeriod
    {
        public List<string> rewardList = new List<string>();

        public override string ToString()
        {
            return string.Format("[FestivalLoginCfgItem: id={0}, tag={1}, startTime={2}, endTime={3}, rewardList={4}]",
                id, tag, startTime, endTime, Json.Serialize(rewardList));
        }
    }

    public class FestivalLoginRwdCfgData : TextCfgData
    {
        private List<FestivalLoginCfgItem> allFestivalItems = new List<FestivalLoginCfgItem>();

        public override string ConfigFileName
        {
            get { return "festivalLoginRwd"; }
        }

        /// <summary>
        /// A missing "s", "h" or "rwd" throws KeyNotFoundException, and a reward entry that is not
        /// a string throws at the cast.
        /// </summary>
        protected override void Load(string txt)
        {
            allFestivalItems.Clear();

            var dicList = Json.Deserialize(txt) as List<object>;
            foreach (var dicObj in dicList)
            {
                var dataDic = dicObj as Dictionary<string, object>;
                FestivalLoginCfgItem item = new FestivalLoginCfgItem();
                item.id = DataUtil.TryGetInt(dataDic, "id");
                item.tag = DataUtil.TryGetString(dataDic, "tag");

                item.startTime = DateTime.Parse((string) dataDic["s"]);
                item.endTime = item.startTime.AddHours(Convert.ToSingle(dataDic["h"]));

                var rewardListObj = dataDic["rwd"] as List<object>;

                foreach (var rewardObj in rewardListObj)
                {
                    // Reward strings are kept raw; parsing them is left to whoever reads
                    // rewardList.
                    item.rewardList.Add((string) rewardObj);
                }


                allFestivalItems.Add(item);
            }
        }

        /// <summary>
        /// Start and end are exclusive bounds; with overlapping windows the earliest entry in the
        /// file is returned.
        /// </summary>
        public FestivalLoginCfgItem GetActiveFestival(DateTime dateTime)
        {
            for (var i = 0; i < allFestivalItems.Count; i++)
            {
                FestivalLoginCfgItem p = allFestivalItems[i];
                if (dateTime > p.startTime && dateTime < p.endTime)
                {
                    return p;
                }
            }

            return null;
        }

        public FestivalLoginCfgItem GetFestival(int id)
        {
            foreach (FestivalLoginCfgItem b in allFestivalItems)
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
        public List<FestivalLoginCfgItem> GetAllFestival()
        {
            return allFestivalItems;
        }
    }
}
