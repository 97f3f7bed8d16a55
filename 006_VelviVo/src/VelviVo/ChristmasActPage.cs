/*
 * Hosts the Christmas activity and switches between its four tab sub-pages. It shows gold and
 * diamond balances, which are refreshed on profile updates. Each tab change also swaps a
 * background particle effect. A once-per-second check closes the page when the activity is no
 * longer active, and OnDismiss stops that timer and the balance listener.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UIBinding.Attr;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActPage : AbstractPage
    {
        public RectTransform BgTransform;
        [PropertyGen] public string Title { get; set; }
        [PropertyGen] public int ActiveIndex { get; set; }
        [PropertyGen] public readonly Collection<EconomyModel> EconomyList = new Collection<EconomyModel>();
        [PropertyGen] public Vector3 ParticlePos { get; set; }
        [PropertyGen] public Vector3 ParticleScale { get; set; }
        [PropertyGen] public string EffectName { get; set; }

        /// <summary>
        /// Indexed by ActiveIndex. Entry 0 is empty so that tabs 1 to 4 line up with their index,
        /// and an empty name shows no sub-page.
        /// </summary>
        private readonly List<string> _subPageNames = new List<string>
            {"", "ChristmasAct_Login", "ChristmasAct_Contribution", "ChristmasAct_Tree", "ChristmasAct_Exchange"};

        public override void OnCreate()
        {
            PageHepler.Init(EconomyList, new[] {"gold", "diamond"});
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChristmasActScrollTitle"));
            RefreshEconomy();
            // Keeps the previous tab when coming back to this page; a fresh open starts on tab 1.
            ActiveIndex = IsReturning ? ActiveIndex : 1;
            OnTapBtn(new object[] {ActiveIndex});
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
            // The first run happens immediately, so an already-ended activity closes at once.
            InvokeRepeating(nameof(RefreshPerSec) , 0 , 1f);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
            CancelInvoke();
        }

        private void RefreshEconomy()
        {
            for (var i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        public void OnTapBtn(object[] index)
        {
            if (index.Length == 0) return;
            // Expects a boxed int in the first argument; an empty array leaves the current tab
            // untouched.
            ActiveIndex = (int) index[0];
            ShowSubPage();
            EffectName = ActiveIndex switch
            {
                1 => "UIEfx_EggPlaneLogin_Christmas",
                2 => "UIEfx_eightTHplaneSmoke",
                3 => "UIEfx_ChristmastreeScreen",
                4 => "UIEfx_huandu2025shengdan",
                _ => String.Empty
            };

            // Scales the particles relative to a 2436-wide background. For example, a 1218-wide
            // background gives scale 0.5.
            ParticleScale = Vector3.one * (BgTransform.Width() / 2436f);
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
            // The activity period text follows the "ActivityTime" key, and the remaining arguments
            // are heading and intro key pairs, one for each section.
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("ActTitle_ChristmasAct") , 
                "ActivityTime" , CfgDataCollection.GetChristmasActCfgData().GetActivePeriod().GetTimeString(),
                "LoginAct" , "LoginActIntro" ,
                "ActTitle_Contribution" , "ContributionIntro" ,
                "ActTitle_ChristmasTree" , "ChristmasTreeIntro" ,
                "ActTitle_ChristmasExchange" , "ChristmasActIntro");
        }

        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }

        private void RefreshPerSec()
        {
            // Shows the end tip and leaves the page through the same return path as the close
            // button.
            if (!CfgDataCollection.GetChristmasActCfgData().IsActive())
            {
                TipsMgr.Inst.Create("ActivityEnds");
                OnTapClose();
            }
        }
    }
}
