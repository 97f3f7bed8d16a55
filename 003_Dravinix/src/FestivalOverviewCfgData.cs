/*
 * Loads festival overview periods, each holding only an id, a tag and a time window, from a JSON
 * array. It finds the period active at a given time or the one with a given id. The window ends
 * "h" hours after the start "s", fractional hours included; lookups return the first match in file
 * order or null.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FestivalOverviewCfgItem : BasicActivityCfgPeriod
    {
        public override string ToString()
        {
            return string.Format("[FestivalOverviewCfgItem: id={0}, tag={1}, startTime={2}, endTime={3}]", id, tag,
                startTime, endTime);
        }
    }

    public class FestivalOverviewCfgData : TextCfgData
    {
        private List<FestivalOverviewCfgItem> allFestivalItems = new List<FestivalOverviewCfgItem>();

        public override string ConfigFileName
        {
            get { return "festivalOverview"; }
        }

        /// <summary>
        /// A missing "s" or "h" throws KeyNotFoundException, while id and tag are read through the
        /// DataUtil helpers.
        /// </summary>
        protected override void Load(string txt)
        {
            allFestivalItems.Clear();

            var dicList = Json.Deserialize(txt) as List<object>;
            foreach (var dicObj in dicList)
            {
                var dataDic = dicObj as Dictionary<string, object>;
                FestivalOverviewCfgItem item = new FestivalOverviewCfgItem();

                item.id = DataUtil.TryGetInt(dataDic, "id");
                item.tag = DataUtil.TryGetString(dataDic, "tag");

                item.startTime = DateTime.Parse((string) dataDic["s"]);
                item.endTime = item.startTime.AddHours(Convert.ToSingle(dataDic["h"]));

                allFestivalItems.Add(item);
            }
        }

        /// <summary>
        /// Exclusive on both ends: a time equal to startTime or endTime matches nothing.
        /// </summary>
        public FestivalOverviewCfgItem GetActiveFestival(DateTime dateTime)
        {
            for (var i = 0; i < allFestivalItems.Count; i++)
            {
                FestivalOverviewCfgItem p = allFestivalItems[i];
                if (dateTime > p.startTime && dateTime < p.endTime)
                {
                    return p;
                }
            }

            return null;
        }

        public FestivalOverviewCfgItem GetFestival(int id)
        {
            foreach (FestivalOverviewCfgItem b in allFestivalItems)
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
        public List<FestivalOverviewCfgItem> GetAllFestival()
        {
            return allFestivalItems;
        }
    }
}
