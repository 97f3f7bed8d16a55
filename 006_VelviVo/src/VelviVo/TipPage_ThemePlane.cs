/*
 * Shows the featured planes of a season with an intro tip, a title and a countdown to the season's
 * close. OnBringIn picks the season active at the server time, falling back to the profile's
 * season id. It then fills the plane list, starts or resumes a one-second timer for the countdown,
 * and subscribes to UserProfileUpdate. OnDismiss pauses the timer and removes the listener, so
 * each bring-in is balanced by a dismiss.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class TipPage_ThemePlane : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsSpecialSeasonProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<PushPlaneItem> _privatePlaneList = new UIBinding.Collection<PushPlaneItem>();

        private readonly string colorFormat = "<color=#ffff38>{0}</color>";
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value);
        }
        public int SeasonId
        {
            get => _privateSeasonIdProperty.GetValue();
            set => _privateSeasonIdProperty.SetValue(value);
        }
        public string LeftTime
        {
            get => _privateLeftTimeProperty.GetValue();
            set => _privateLeftTimeProperty.SetValue(value);
        }
        public bool IsSpecialSeason
        {
            get => this._privateIsSpecialSeasonProperty.GetValue();
            set => this._privateIsSpecialSeasonProperty.SetValue(value);
        }
        public UIBinding.Collection<PushPlaneItem> PlaneList => this._privatePlaneList;
       
        private SeasonManualCfgSeason season;
        private SeasonManualCfgData sznManCfg;
        private Dravinix.UnityTimer.Timer perSecTimer;
        /// <summary>
        /// Caches the season manual config that OnBringIn reads, so OnCreate must run before the
        /// first bring-in.
        /// </summary>
        public override void OnCreate()
        {
            sznManCfg = CfgDataCollection.GetSeasonManualCfgData();
            string addToggleColor = string.Format(colorFormat, CfgDataCollection.GetMiscCfgData().SznManPlnAddLv);
            string expDaysColor = string.Format(colorFormat, sznManCfg.ExpPlaneDay);
            Tip = LanguageManager.GetValue("SeasonFeaturedPlaneIntro", addToggleColor, expDaysColor);
        }
        public override void OnBringIn()
        {
            var server = MonoSingleton<TimeManager>.Inst;
            double serverTime = server.ServerTimestamp;
            season = sznManCfg.GetSeasonAtGivenTime(serverTime);
            if (season is null)
            {
                season = sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            }
            SeasonId = season.id;
            IsSpecialSeason = SeasonId == 5;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("FeaturedPlaneLabel", SeasonId));
            RefreshPlane();
            // The timer is registered on the first bring-in only; later bring-ins resume it and
            // dismissals pause it, rather than registering a new one.
            if (this.perSecTimer != null)
            {
                perSecTimer.Resume();
            }
            else
            {
                this.perSecTimer = Dravinix.UnityTimer.Timer.Register(1, RefreshLeftTime, null, true);
            }
            // Rebuilds the plane list whenever UserProfileUpdate is sent while the page is shown;
            // OnDismiss removes the same handler.
            Messenger.AddListener("UserProfileUpdate", RefreshPlane);
        }
        public override void OnDismiss(bool destroyed)
        {
            if (this.perSecTimer != null)
            {
                this.perSecTimer.Pause();
            }
            Messenger.RemoveListener("UserProfileUpdate", RefreshPlane);
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Counts down to the season's closeTimestamp in server time. For example, closeTimestamp
        /// 1000 and server time 400 leave 600 seconds, formatted as days, hours, minutes and
        /// seconds after the SeasonEndsAfter label. A value of 0 or less shows EventEnd.
        /// </summary>
        private void RefreshLeftTime()
        {
            if (season != null)
        {
                double leftTime = season.closeTimestamp - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                if (leftTime <= 0)
                {
                    LeftTime = LanguageManager.GetValue("EventEnd");
                }
                else
                {
                    LeftTime = LanguageManager.GetAddColonValue("SeasonEndsAfter", AppendPos.after) + TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.DHMS);
                }
            }
        }
        /// <summary>
        /// cnt grows only for plane codes that have PlaneEtcInfo config, so the bound items fill
        /// indices 0, 1, 2 and so on without gaps. For example, codes A, B and C with no config for
        /// B fill items 0 and 1.
        /// </summary>
        private void RefreshPlane()
        {
            List<string> planes = season.planeList;
            int cnt = 0;
            foreach (string planeCode in planes)
            {
                PlaneEtcInfo etc = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                if (etc != null)
                {
                    PushPlaneItem item = UIBinding.UIBindingHelper.GetItem<PushPlaneItem>(cnt++, this.PlaneList);
                    item.SetUp(etc, false);
                }
            }
        }
        


    }
}
