/*
 * Fills a season popup from configuration when the page is shown. OnBringIn first syncs the page
 * record on the profile, then picks a season in order of preference: the one active at the
 * TimeManager's server timestamp, then the id stored in the season profile, then id 1. It writes
 * that season's id, title icon key, localized time range and the names of its first two planes
 * into bound properties. Each public property only reads or writes its UIBinding property, passing
 * false as the second SetValue argument. OnTapGo opens the season page by name.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SeasonManualOpen : AbstractPage
    {
        //自动生成部分
        public string SeasonTime
        {
            get { return _privateSeasonTimeProperty.GetValue(); }
            set { _privateSeasonTimeProperty.SetValue(value, false); }
        }

        /// <summary>
        /// The backing field is declared as IntProperty, and each access casts it to
        /// UIBinding.Property&lt;int&gt;. The cast only succeeds because IntProperty is usable as
        /// that type; it would throw if it were not.
        /// </summary>
        public int SeasonId
        {
            get { return ((UIBinding.Property<int>)_privateSeasonIdProperty).GetValue(); }
            set { ((UIBinding.Property<int>)_privateSeasonIdProperty).SetValue(value, false); }
        }

        public string LeftPlaneName
        {
            get { return _privateLeftPlaneNameProperty.GetValue(); }
            set { _privateLeftPlaneNameProperty.SetValue(value, false); }
        }

        public string RightPlaneName
        {
            get { return _privateRightPlaneNameProperty.GetValue(); }
            set { _privateRightPlaneNameProperty.SetValue(value, false); }
        }

        public string TitleIcon
        {
            get { return _privateTitleIconProperty.GetValue(); }
            set { _privateTitleIconProperty.SetValue(value, false); }
        }

        public bool IsSpecialSeason
        {
            get { return ((UIBinding.Property<bool>)_privateIsSpecialSeasonProperty).GetValue(); }
            set { ((UIBinding.Property<bool>)_privateIsSpecialSeasonProperty).SetValue(value, false); }
        }

        public string LeftName
        {
            get { return _privateLeftNameProperty.GetValue(); }
            set { _privateLeftNameProperty.SetValue(value, false); }
        }

        public string RightName
        {
            get { return _privateRightNameProperty.GetValue(); }
            set { _privateRightNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateLeftPlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRightPlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsSpecialSeasonProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateLeftNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRightNameProperty = new UIBinding.Property<string>();


        public override void OnCreate()
        {
           
        }

        public override void OnBringIn()
        {
            ProfileMgr.PageRecordProfile.SyncSeasonManualOpenRecord();
            // The active season is found by server time, not device time, so the first lookup
            // depends only on the server timestamp.
            var curSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            if (curSeason == null)
            {
                // Second choice: the season id the profile has stored. This is used when no
                // configured season covers the current server time.
                curSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            }

            if (curSeason == null)
            {
                curSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(1);
            }

            // Falls back to id 1 when neither lookup finds a season; the lines below read
            // curSeason directly, so they are skipped when even that lookup finds nothing.
            SeasonId = curSeason != null ? curSeason.id : 1;
            // The flag is computed from the id chosen above. If no season was found, the id is the
            // fallback 1, so the flag is false.
            IsSpecialSeason = SeasonId == 5;
            if (curSeason == null)
            {
                return;
            }
            // Both timestamps are converted to the user's time zone before they are formatted into
            // the time range.
            var beginTime = TimeUtil.GetDateTimeAtUserZone(curSeason.startTimestamp);
            var endTime = TimeUtil.GetDateTimeAtUserZone(curSeason.closeTimestamp);
            string seasonIconfix = "S" + curSeason.id;
            // Example: season id 3 in Simplified Chinese gives "S3_Title_CN". Any other language
            // gives "S3_Title_EN".
            TitleIcon = seasonIconfix + "_Title_" + (LanguageManager.IsChineseSimplified() ? "CN" : "EN");

            //时间
            SeasonTime =
                LanguageManager.GetAddColonValue("SeasonTime") + LocalizeUtils.FormatTimeScope(beginTime, endTime);

            // Indexes 0 and 1 are read without a length check, so each configured season needs at
            // least two planes. Short names fill the plane-name properties and full names fill
            // LeftName and RightName.
            LeftPlaneName = LocalizeUtils.GetPlaneShortName(curSeason.planeList[0]);
            RightPlaneName =LocalizeUtils.GetPlaneShortName(curSeason.planeList[1]);
            LeftName = LocalizeUtils.GetPlaneName(curSeason.planeList[0]);
            RightName = LocalizeUtils.GetPlaneName(curSeason.planeList[1]);
        }

        private void OnTapGo()
        {
            PageMgr.ShowBasePage("SeasonManualPage");
            
        }

    }
}
