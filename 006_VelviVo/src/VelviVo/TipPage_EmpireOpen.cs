/*
 * Shows the season-open tip. It records the view, sets the "needSyncEO" flag in game scope, builds
 * the title image name from the current season and language, and formats the season's start and
 * end times in local time. Tapping go hides the page and enters the map.
 */
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class TipPage_EmpireOpen : AbstractPage
    {
        [Property("TitleIcon")] public string TitleIcon { get; set; }
        [Property("SeasonTime")] public string SeasonTime { get; set; }

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            ProfileMgr.PageRecordProfile.SyncEmpireOpenViewTime();
            var curSeasonId = ProfileMgr.SeasonProfile.TerritorySeasonId;
            
            SGData.Put("needSyncEO", true, SGData.DataScope.Game);
            string lang = LanguageManager.IsChineseSimplified() ? "_CN" : "_EN";
            // Season 7 in simplified Chinese gives "GlobalWar_Open_S7_CN", and every other
            // language uses the "_EN" suffix.
            TitleIcon = "GlobalWar_Open_S" + curSeasonId + lang; 

            var starttimestamp =
                TimeUtil.TimestampToLocalTime(ProfileMgr.SeasonProfile.TerritorySeasonStartAt);
            var endtimestamp =
                TimeUtil.TimestampToLocalTime(ProfileMgr.SeasonProfile.TerritorySeasonEndAt);
            // The start and end timestamps are converted to local time before ActivityInfo.GetTime
            // joins them after the colon-suffixed label.
            SeasonTime = LanguageManager.GetAddColonValue("SeasonTime", AppendPos.After) +
                ActivityInfo.GetTime( starttimestamp, endtimestamp,false);
        }

        private void OnTapGo()
        {
            Hide(true);
            MapMgr.EnterMap();
        }

        readonly Property<string> _privateTitleIconProperty = new Property<string>();
        readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
    }

}
