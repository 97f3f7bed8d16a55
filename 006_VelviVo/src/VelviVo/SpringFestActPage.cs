/*
 * Runs a festival activity as a tabbed container with a coin bar, a particle effect for each tab
 * and a check that closes the page when the activity is over. OnCreate binds EconomyList to gold
 * and diamond. OnBringIn sets the title, refreshes the coins, selects a tab, subscribes the coin
 * refresh to user profile updates and starts a one-second activity check; OnDismiss undoes the
 * listener and the repeating call. OnTapBtn is the single path for tab changes. It records
 * ActiveIndex, shows the matching sub-page from _subPageNames, and picks the effect name and its
 * scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class SpringFestActPage : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();

        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value); }
        }
        
        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();

        public UIBinding.Collection<EconomyModel> EconomyList
        {
            get { return _privateEconomyList; }
        }
        
        private readonly UIBinding.Property<Vector3> _privateParticlePosProperty = new UIBinding.Property<Vector3>();

        public Vector3 ParticlePos
        {
            get { return _privateParticlePosProperty.GetValue(); }
            set { _privateParticlePosProperty.SetValue(value); }
        }
        
        
        private readonly UIBinding.Property<Vector3> _privateParticleScaleProperty = new UIBinding.Property<Vector3>();

        public Vector3 ParticleScale
        {
            get { return _privateParticleScaleProperty.GetValue(); }
            set { _privateParticleScaleProperty.SetValue(value); }
        }
        
        private readonly UIBinding.Property<string> _privateEffectNameProperty = new UIBinding.Property<string>();

        public string EffectName
        {
            get { return _privateEffectNameProperty.GetValue(); }
            set { _privateEffectNameProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Indexed by ActiveIndex. Slot 0 is empty, so the sub-page tabs start at 1, and
        /// ShowSubPage skips an empty entry.
        /// </summary>
        List<string> _subPageNames = new List<string>
        {
            "",
            PageKey.SpringFestAct_Login,
            PageKey.SpringFestAct_Turntable,
            PageKey.SpringFestAct_Firework,
            PageKey.SpringFestAct_Exchange,
        };

        public RectTransform BgTransform;


        public override void OnCreate()
        {
            PageHepler.Init(EconomyList, CoinKey.Gold, CoinKey.Diamond);
        }

        public override void OnBringIn()
        {
            Title = LanguageManager.GetValue(LanguageKey.SpringFestScrollTitle).ToTitleUpper();
            RefreshEconomy();
            // Returning to this page keeps the last tab, while a fresh open starts at tab 1.
            ActiveIndex = IsReturning ? ActiveIndex : 1;
            OnTapBtn(new object[] {ActiveIndex});
            
            Messenger.AddListener(Messegers.Update.UserProfile, RefreshEconomy);
            InvokeRepeating(nameof(RefreshPerSec), 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener(Messegers.Update.UserProfile, RefreshEconomy);
            // CancelInvoke with no name stops every pending Invoke on this component, including
            // RefreshPerSec.
            CancelInvoke();
        }

        private void RefreshEconomy()
        {
            for (var i = 0; i < EconomyList.Count; i++)
            {
                // Each coin model rereads its own value.
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        public void OnTapBtn(object[] index)
        {
            // An empty argument array leaves the tab, the effect and the scale unchanged.
            if (index.Length>0)
            {
                ActiveIndex = (int) index[0];
                ShowSubPage();

                // Tabs 0 and 2 fall to the default and get an empty effect name.
                switch (ActiveIndex)
                {
                    case 1:
                        EffectName = "UIEfx_EggPlaneLogin_Christmas";
                        break;
                    case 3:
                        EffectName = "UIEfx_yanhuapaidui";
                        break;
                    case 4:
                        EffectName = "UIEfx_SpringExchange";
                        break;
                    default:
                        EffectName = "";
                        break;
                }
                // The effect scales uniformly with the background width. A width of 1218 gives 0.5
                // on each axis, and a width of 2436 gives 1.
                ParticleScale = Vector3.one * (BgTransform.Width() / 2436f);
            }
        }

        private void ShowSubPage()
        {
            if (!string.IsNullOrEmpty(_subPageNames[ActiveIndex]))
            {
                ShowTabPage(_subPageNames[ActiveIndex]);
            }
        }

        void OnTapInfo()
        {
             // The title and the active-period text come first, followed by language key strings
             // passed through unchanged.
             PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue(LanguageKey.ActTitle_SpringFestActAct), "ActivityTime",
                CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod().GetTimeString(),
                "LoginAct", "LoginActIntro", 
                "ActTitle_LuckyRoulette", "LuckyRouletteIntro",
                "ActTitle_FireworksParty", "FireworksPartyIntro",
                "SpringFestivalExchange", "SpringFestivalExchangeIntro");
        }
        
        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }

        void RefreshPerSec()
        {
            // This check runs every second, so an open page shows a tip and returns once the
            // activity period is no longer active.
            if (!CfgDataCollection.GetSpringFestActCfgData().IsActive())
            {
                TipsMgr.Inst.Create(LanguageKey.ActivityEnds);
                OnTapClose();
            }
        }
    }
}
