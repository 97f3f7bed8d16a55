/*
 * Shows the active egg-plane event's exchange list with a countdown to its end. Refresh binds one
 * EggPlaneExchangeItem per configured exchange entry, passing the index, the entry and Refresh
 * itself so an item can have the whole list rebound, then sets the tip and plane icon.
 * RefreshPerSec runs every second while the page is shown, updating the countdown and calling the
 * profile's TryRefreshNewDay, and OnDismiss cancels it. Both methods return without changes when
 * there is no active config.
 */
using DG.Tweening;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class EggPlane_Exchange : AbstractPage
    {
        public string IconPlane
        {
            get => _privateIconPlaneProperty.GetValue();
            set => _privateIconPlaneProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateIconPlaneProperty = new UIBinding.Property<string>();

        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value, false);
        }
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        public UIBinding.Collection<EggPlaneExchangeItem> ExchangeList => _privateExchangeList;
        private readonly UIBinding.Collection<EggPlaneExchangeItem> _privateExchangeList = new UIBinding.Collection<EggPlaneExchangeItem>();


        public DOTweenAnimation planeAnimation;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                planeAnimation.DORestart();
            }

            var cfg = CfgDataCollection.GetEggPlaneCfgData();
            var activeConfig = cfg.GetActiveConfig();
            Refresh();
            // The first tick runs immediately, then once per second until CancelInvoke in
            // OnDismiss.
            InvokeRepeating(nameof(RefreshPerSec), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
        }

        private void Refresh()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData();
            var activeConfig = cfg.GetActiveConfig();
            if (activeConfig == null)
            {
                return;
            }
            var exchangeList = activeConfig.ExchangeList;
            for (int i = 0; i < exchangeList.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<EggPlaneExchangeItem>(i, ExchangeList);
                item.SetData(i, exchangeList[i], Refresh);
            }
            Tip = LanguageManager.GetValue("EggPlaneExchangeTip_" + activeConfig.Id, LocalizeUtils.GetPlaneShortName(activeConfig.EggPlaneCode));
            IconPlane = activeConfig.ImgPrefix + "_Plane";
        }

        private void RefreshPerSec()
        {
            var cfg = CfgDataCollection.GetEggPlaneCfgData();
            var activeConfig = cfg.GetActiveConfig();
            if (activeConfig == null)
            {
                return;
            }

            // Remaining seconds from server time to EndTime, formatted as hours, minutes and
            // seconds.
            var sec = (activeConfig.EndTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
            Time = $"{LanguageManager.GetValue("ExchangeEndsIn")}: {TimeFormatter.FormatTime(sec, TimeFormatter.TimeUnitType.HourMinSec)}";
            ProfileMgr.EggPlaneProfile.TryRefreshNewDay();
        }
    }

}
