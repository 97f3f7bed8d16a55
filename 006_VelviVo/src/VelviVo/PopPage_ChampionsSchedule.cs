using UnityEngine;
using UnityEngine.Assertions;
using Dravinix;
using DG.Tweening;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace VelviVo
{
  public class PopPage_ChampionsSchedule : AbstractPage
  {
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string StartMon { get { return _privateStartMonProperty.GetValue(); } set { _privateStartMonProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateStartMonProperty = new UIBinding.Property<string>();

        public string EndMon { get { return _privateEndMonProperty.GetValue(); } set { _privateEndMonProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateEndMonProperty = new UIBinding.Property<string>();

        public bool IsGlobal { get { return _privateIsGlobalProperty.GetValue(); } set { _privateIsGlobalProperty.SetValue(value); } }
        private readonly UIBinding.Property<bool> _privateIsGlobalProperty = new UIBinding.Property<bool>();

        public string SeasonSchedule { get { return _privateSeasonScheduleProperty.GetValue(); } set { _privateSeasonScheduleProperty.SetValue(value); } }
        private readonly UIBinding.Property<string> _privateSeasonScheduleProperty = new UIBinding.Property<string>();

        List<string> MonDesList = new List<string>()
        {
            "",
            "January","February","March","April","May","June",
            "July","August","September","October","November","December"
        };

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            Dravinix.ChampionsLeagueCfgItem activeCfgItem = Param.Get("cfgItem", (Dravinix.ChampionsLeagueCfgItem)null);
            if (activeCfgItem == null)
            {
                activeCfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            if (activeCfgItem == null)
            {
                Hide(true);
                return;
            }

            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ScheduleCalendar", activeCfgItem.SeasonId));
            if (GameConfigExtensions.IsChinaVersion())
            {
                StartMon = LanguageManager.GetValue(MonDesList[activeCfgItem.StartTime.Month]);
                EndMon = LanguageManager.GetValue(MonDesList[activeCfgItem.EndTime.Month]);
            }
            else
            {
                double logicZoneOffset = TimeUtil.GetServerLogicZoneOffset();
                StartMon = LanguageManager.GetValue(MonDesList[activeCfgItem.StartTime.AddSeconds(-logicZoneOffset).Month]);
                EndMon = LanguageManager.GetValue(MonDesList[activeCfgItem.EndTime.AddSeconds(-logicZoneOffset).Month]);
            }
            IsGlobal = !GameConfigExtensions.IsChinaVersion();
            SeasonSchedule = "Calendar_S" + activeCfgItem.SeasonId;
        }
    }
}
