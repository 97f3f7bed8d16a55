/*
 * Builds the team-city panel. ParseData walks every territory id, sorted by configured level from
 * high to low and then by id. It keeps the ids whose region record is owned by the current user's
 * team and buckets them by config tag into east (3), middle (2) and west (1). It then writes
 * per-zone count labels and a title with the total. DisplayItems fills each zone's bound
 * collection with TerritoryCityItem rows, each holding an OutputItem list of that territory's
 * parsed rewards. Rows are fetched by index and the filled count is passed to RemoveMoreoutItem,
 * so calling ParseData again refreshes the same collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIBinding;
using UnityEngine.UI;
using UIBindingExtend;
using Math = System.Math;

namespace VelviVo
{
    /// <summary>
    /// One owned territory in a zone list; tapping it centers the map on that territory.
    /// </summary>
    public class TerritoryCityItem : ItemContext
    {
        /// <summary>
        /// Copied from the config item's id by DisplayItems; Click passes it to the map manager, so
        /// a row that was never filled passes 0.
        /// </summary>
        public int regionId;

        public String Name
        {
            get { return _privateNameProperty.GetValue(); }
            set { _privateNameProperty.SetValue(value); }
        }
        public string Type
        {
            get { return _privateTypeProperty.GetValue(); }
            set { _privateTypeProperty.SetValue(value); }
        }
        public String Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }
        /// <summary>
        /// Reward rows for this territory, refilled by index on every DisplayItems pass.
        /// </summary>
        public UIBinding.Collection<OutputItem> ItemList => _privateItemList;

        readonly UIBinding.Property<String> _privateNameProperty = new UIBinding.Property<String>();
        readonly UIBinding.Property<string> _privateTypeProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<String> _privateIconProperty = new UIBinding.Property<String>();
        readonly UIBinding.Collection<OutputItem> _privateItemList = new UIBinding.Collection<OutputItem>();
        public override void Click()
        {
             // The stored region id and the constant 1 are passed as they are; nothing else on the
             // row is read.
             Dravinix.MonoSingleton<Dravinix.MapMgr>.Inst.CenterCountry(regionId, 1);
            
        }
      
    }

    public class TerritoryCityPage : UGUIMonoContext
    {
        public String Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        public Vector2 PanelPosition
        {
            get { return _privatePanelPositionProperty.GetValue(); }
            set { _privatePanelPositionProperty.SetValue(value); }
        }
        public bool HasCity
        {
            get { return _privateHasCityProperty.GetValue(); }
            set { _privateHasCityProperty.SetValue(value); }
        }
        public String EastNum
        {
            get { return _privateEastNumProperty.GetValue(); }
            set { _privateEastNumProperty.SetValue(value); }
        }
        public UIBinding.Collection<TerritoryCityItem> EastList => _privateEastList;
        public String MidNum
        {
            get { return _privateMidNumProperty.GetValue(); }
            set { _privateMidNumProperty.SetValue(value); }
        }
        public UIBinding.Collection<TerritoryCityItem> MidList => _privateMidList;
        public String WestNum
        {
            get { return _privateWestNumProperty.GetValue(); }
            set { _privateWestNumProperty.SetValue(value); }
        }
        public UIBinding.Collection<TerritoryCityItem> WestList => _privateWestList;

        readonly UIBinding.Property<String> _privateTitleProperty = new UIBinding.Property<String>();
        readonly UIBinding.Vector3Property _privatePanelPositionProperty = new UIBinding.Vector3Property();
        readonly UIBinding.BoolProperty _privateHasCityProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<String> _privateEastNumProperty = new UIBinding.Property<String>();
        readonly UIBinding.Collection<TerritoryCityItem> _privateEastList = new UIBinding.Collection<TerritoryCityItem>();
        readonly UIBinding.Property<String> _privateMidNumProperty = new UIBinding.Property<String>();
        readonly UIBinding.Collection<TerritoryCityItem> _privateMidList = new UIBinding.Collection<TerritoryCityItem>();
        readonly UIBinding.Property<String> _privateWestNumProperty = new UIBinding.Property<String>();
        readonly UIBinding.Collection<TerritoryCityItem> _privateWestList = new UIBinding.Collection<TerritoryCityItem>();

        /// <summary>
        /// Recomputes all three zones and the header from profile and config data; nothing is
        /// cached between calls, so each call reflects the current ownership records.
        /// </summary>
        public void ParseData()
        {
            var allId = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId();

            var itemList = new List<Dravinix.TerritoryCfgItem>();
            var itemList2 = new List<Dravinix.TerritoryCfgItem>();
            var itemList3 = new List<Dravinix.TerritoryCfgItem>();
            // Read once; every region record's owner is compared against this value.
            var teamId = Dravinix.Singleton<Dravinix.UserProfile>.Inst.TeamId;

            // GetTerritoryLevel is called for each id while sorting. For example, ids 12, 7 and 4
            // with levels 5, 5 and 3 come out as 7, 12, 4, and ids with no config sort last as
            // level 0.
            foreach (var regionId in allId.OrderByDescending(x => GetTerritoryLevel(x)).ThenBy(x => x))
            {
                var regionData = Dravinix.ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(regionId);
                // Regions with no record, or owned by another team, are skipped before any config
                // lookup.
                if (regionData != null && regionData.owner == teamId)
                {
                    var territory = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
                    if (territory != null)
                    {
                        // Tags other than 1, 2 and 3 match no case, so those territories are
                        // neither shown nor counted.
                        switch (territory.tag)
                        {
                            case 3:
                                itemList.Add(territory);
                                break;
                            case 2:
                                itemList2.Add(territory);
                                break;
                            case 1:
                                itemList3.Add(territory);
                                break;
                        }
                    }
                }
            }

            // Each label is the localized key text with a colon, followed by the bucket size; for
            // example, 4 west cities give the west text followed by 4.
            WestNum = LanguageManager.GetAddColonValue("WestZone") + itemList3.Count;
            MidNum = LanguageManager.GetAddColonValue("MiddleZone") + itemList2.Count;
            EastNum = LanguageManager.GetAddColonValue("EastZone") + itemList.Count;
            // The total is the sum of the three buckets only, so it matches the rows shown and
            // drives both the title and HasCity.
            var iCount = itemList3.Count + itemList2.Count + itemList.Count;
            Title = LanguageManager.GetAddColonValue("TeamCity") + iCount;
            // The type numbers here (1 west, 2 middle, 3 east) are reversed from the config tags
            // used above, where tag 3 goes to east.
            DisplayItems(itemList3, 1);
            DisplayItems(itemList2, 2);
            DisplayItems(itemList, 3);
            // Set after the lists are filled, and true as soon as any zone has one city.
            HasCity = iCount > 0;



        }

        /// <summary>
        /// Used only as the sort key; a missing config gives 0, which places that id after every
        /// configured level in the descending order.
        /// </summary>
        int GetTerritoryLevel(int regionId)
        {
            var cfg = Dravinix.CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            if (cfg != null)
                return cfg.level;
            return 0;
        }

        /// <summary>
        /// type picks the target collection; any value other than 1, 2 or 3 falls back to EastList.
        /// </summary>
        void DisplayItems(List<Dravinix.TerritoryCfgItem> dataList, int type)
        {
            Collection<TerritoryCityItem> Lists;
            switch (type)
            {
                case 1:
                    Lists = WestList;
                    break;
                case 2:
                    Lists = MidList;
                    break;
                case 3:
                    Lists = EastList;
                    break;
                default:
                    Lists = EastList;
                    break;
            }

            var iCount = dataList.Count;
            for (var i = 0; i < iCount; i++)
            {
                // Row i of the chosen collection is fetched by index, so rows are filled in
                // dataList order.
                var item = i.GetItem<TerritoryCityItem>(Lists);
                Dravinix.TerritoryCfgItem territoryCfgItem = dataList[i];
                item.regionId = territoryCfgItem.id;
                item.Name = Dravinix.LocalizeUtils.GetTerritoryRegionName(territoryCfgItem.id);
                item.Icon = Dravinix.UIDataUtils.GetCityHouseIconWithShade(territoryCfgItem.level);
                // The type text is the level's localized name, passed together with the level to
                // FormatRegionDeepClr.
                item.Type = Dravinix.UIDataUtils.FormatRegionDeepClr(territoryCfgItem.level, Dravinix.LocalizeUtils.GetTerritoryRegionLev(territoryCfgItem.level));
                var rewardCount = 0;
                // The config's rwd value is parsed into reward entries, and rewardCount indexes
                // this city's own reward rows from 0 each time.
                foreach (var output in Dravinix.CfgDataUtils.ParseRewardList(territoryCfgItem.rwd))
                {
                    var rewardItem = rewardCount.GetItem<OutputItem>(item.ItemList);
                    rewardItem.rewardItem = output;
                    rewardItem.Icon = Dravinix.UIDataUtils.GetRewardIcon(output);
                    rewardItem.Amount = output.amount;
                    // City rows open their bubbles to the right, while the reward page sets Left
                    // for the same kind of row.
                    rewardItem.direction = BubbleDirection.Right;
                    rewardCount++;

                }
                // Called once for each city, with the number of rewards just written into that
                // city's list.
                rewardCount.RemoveMoreoutItem(item.ItemList);
            }



            // Called with dataList.Count, which is 0 for an empty zone.
            iCount.RemoveMoreoutItem(Lists);
        }
    }
}
