/*
 * Hosts the themed event's tabbed container page. It shows gold and diamond balances, switches
 * among the login, task and exchange sub-pages by ActiveIndex, and closes itself once the event
 * stops being active. OnBringIn sets the title, refreshes balances, picks the tab, and starts a
 * once-per-second check plus a profile-update listener. OnDismiss removes both, so the two methods
 * must stay paired.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ThemedEventPage : AbstractPage
    {
        readonly Property<string> _privateTitleProperty = new Property<string>();
        readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();
        readonly Collection<EconomyModel> _privateEconomyList = new Collection<EconomyModel>();
        readonly Property<Vector3> _privateParticlePosProperty = new Property<Vector3>();
        readonly Property<Vector3> _privateParticleScaleProperty = new Property<Vector3>();
        /// <summary>
        /// Indexed by ActiveIndex. Entry 0 is empty, so index 0 opens no sub-page, and indices 1 to
        /// 3 open the login, task and exchange tabs.
        /// </summary>
        readonly List<string> _subPageNames = new List<string>() { "", "ThemedEvent_Login", "ThemedEvent_Task", "ThemedEvent_Exchange" };
        public RectTransform BgTransform;
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value, false);
            }
        }
        public int ActiveIndex
        {
            get
            {
                return _privateActiveIndexProperty.GetValue();
            }
            set
            {
                _privateActiveIndexProperty.SetValue(value, false);
            }
        }
        public Collection<EconomyModel> EconomyList => _privateEconomyList;
        public Vector3 ParticlePos
        {
            get
            {
                return _privateParticlePosProperty.GetValue();
            }
            set
            {
                _privateParticlePosProperty.SetValue(value, false);
            }
        }
        public Vector3 ParticleScale
        {
            get
            {
                return _privateParticleScaleProperty.GetValue();
            }
            set
            {
                _privateParticleScaleProperty.SetValue(value, false);
            }
        }

        public override void OnCreate()
        {
            PageHepler.Init(EconomyList, "gold", "diamond");
        }

        public override void OnBringIn()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("NewVersionScrollTitle"));
            RefreshEconomy();
            // A fresh entry always opens tab 1, while returning from another page keeps the last
            // tab.
            ActiveIndex = IsReturning ? ActiveIndex : 1;
            // Routed through the tap handler so the tab and particle scale are set the same way as
            // on a user tap.
            OnTapBtn(new object[] { ActiveIndex });
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
            // Unity calls RefreshPerSec by name, at once and then every second, so renaming that
            // method stops the check without any error.
            InvokeRepeating("RefreshPerSec", 0f, 1.0f);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
            CancelInvoke();
        }

        void RefreshEconomy()
        {
            // Rebuilds every balance entry that OnCreate set up.
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal(null);
            }
        }

        public void OnTapBtn(object[] index)
        {
            if (index.Length > 0)
            {
                // The tab index arrives boxed in the first argument and must be an int, or the
                // cast throws.
                ActiveIndex = (int)index[0];
                ShowSubPage();

                // Scales the particles with the background width. For example, a width of 1218
                // gives 1218 / 2436 = 0.5 on all three axes.
                ParticleScale = Vector3.one * (BgTransform.Width() / 2436f);
            }
        }

        void ShowSubPage()
        {
            if (!string.IsNullOrEmpty(_subPageNames[ActiveIndex]))
            {
                ShowTabPage(_subPageNames[ActiveIndex], null);
            }
        }

        void OnTapInfo()
        {
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("ActTitle_NewVersion"),
                "ActivityTime", CfgDataCollection.GetThemedEventCfgData().GetActivePeriod().GetActiveTimeString(),
                "LoginRewards", "NewVersionLoginTip",
                "AirBaseBattle", "AirBaseBattleTip",
                "EggPlaneExchange", "NewVersionExchangeIntro");
        }

        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }

        void RefreshPerSec()
        {
            // Once the event ends, a tip is shown and the page returns. This can already happen on
            // the first tick right after OnBringIn.
            if (!CfgDataCollection.GetThemedEventCfgData().IsActive())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                OnTapClose();
            }
        }
    }
}
