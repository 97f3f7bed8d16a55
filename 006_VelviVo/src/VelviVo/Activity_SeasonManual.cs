/*
 * Fills the season-manual activity page when it is shown and decides whether its Go button may
 * open the season manual. OnBringIn reads the active SeasonManual activity from ActivityManager
 * and pushes its duration, description, season id, title icon name and two plane names into
 * bindable properties. Each public property wraps one private Property field, and its setter
 * passes false as the second argument to SetValue. OnTapGo does not use the stored activity data.
 * It checks the unlock state and the season config against the server clock before opening
 * SeasonManualPage.
 */
using Cysharp.Threading.Tasks;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    /// <summary>
    /// 新赛季图鉴
    /// </summary>
    [Continent(GameContinent.Prefeture)][ActivityType(ActivityType.SeasonManual)]
    public class Activity_SeasonManual : AbstractPage
    {
        /// <summary>
        /// Backing values for the bound properties below, created once per page instance and only
        /// changed through the property setters.
        /// </summary>
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();
        private readonly IntProperty _privateSeasonIdProperty = new IntProperty();
        private readonly Property<string> _privateTopicIconProperty = new Property<string>();
        private readonly Property<string> _privateLeftPlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateRightPlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateLeftNameProperty = new Property<string>();
        private readonly Property<string> _privateRightNameProperty = new Property<string>();

        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return _privateDesProperty.GetValue();
            }
            set
            {
                _privateDesProperty.SetValue(value, false);
            }
        }

        public int SeasonId
        {
            get
            {
                return _privateSeasonIdProperty.GetValue();
            }
            set
            {
                _privateSeasonIdProperty.SetValue(value, false);
            }
        }

        public string TopicIcon
        {
            get
            {
                return _privateTopicIconProperty.GetValue();
            }
            set
            {
                _privateTopicIconProperty.SetValue(value, false);
            }
        }

        public string LeftPlaneName
        {
            get
            {
                return _privateLeftPlaneNameProperty.GetValue();
            }
            set
            {
                _privateLeftPlaneNameProperty.SetValue(value, false);
            }
        }

        public string RightPlaneName
        {
            get
            {
                return _privateRightPlaneNameProperty.GetValue();
            }
            set
            {
                _privateRightPlaneNameProperty.SetValue(value, false);
            }
        }

        public string LeftName
        {
            get
            {
                return _privateLeftNameProperty.GetValue();
            }
            set
            {
                _privateLeftNameProperty.SetValue(value, false);
            }
        }

        public string RightName
        {
            get
            {
                return _privateRightNameProperty.GetValue();
            }
            set
            {
                _privateRightNameProperty.SetValue(value, false);
            }
        }

        public override void OnCreate()
        {
        }

        /// <summary>
        /// Runs each time the page is brought in. SeasonId must be assigned before the config
        /// lookup and the icon name, because both read it back through the property. The season's
        /// planeList needs at least two entries: entry 0 fills the left names and entry 1 fills the
        /// right names.
        /// </summary>
        public override void OnBringIn()
        {
            var info = MonoSingletonAC<ActivityManager>.Inst.GetActivity(ActivityType.SeasonManual);
            string activityTag = info.tag;
            Time = info.duration;
            Des = LocalizeUtils.GetActivityDes(activityTag);
            SeasonId = info.id;
            var season = CfgDataCollection.GetSeasonManualCfgData().GetSeasonById(SeasonId);
            // For example, SeasonId 3 gives "S3_Title_CN" in simplified Chinese and "S3_Title_EN"
            // in every other language.
            TopicIcon = "S" + SeasonId.ToString() + "_Title_" + (LanguageManager.IsChineseSimplified() ? "CN" : "EN");
            var plane = season.planeList[0];
            LeftPlaneName = LocalizeUtils.GetPlaneShortName(plane);
            LeftName = LocalizeUtils.GetPlaneName(plane);
            plane = season.planeList[1];
            RightPlaneName = LocalizeUtils.GetPlaneShortName(plane);
            RightName = LocalizeUtils.GetPlaneName(plane);
        }


        /// <summary>
        /// The gates run in order, first the unlock, then a season active at the current server
        /// timestamp. A failed gate shows the named tip and returns without opening the page.
        /// </summary>
        private void OnTapGo()
        {
            if (!GameFuncMgr.IsSeasonManualUnlock())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideUnlockTip");
                return;
            }
            double now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var activeSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(now);

            if (activeSeason == null)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideNotOpenYet");
                return;
            }

            PageMgr.ShowBasePage("SeasonManualPage");
        }
    }
}
