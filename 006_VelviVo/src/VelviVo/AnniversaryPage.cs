/*
 * Shows an anniversary page with a gold and diamond bar and tab sub-pages. ActiveIndex indexes
 * into subPageNames, whose entry 0 is empty. OnTapBtn picks a tab, moves tabs 1 and 4 to tab 2
 * when the party config is closed, shows the sub-page and places a particle effect relative to the
 * background size. The currency entries refresh on bring-in and on every UserProfileUpdate while
 * the listener added in OnBringIn is registered; OnDismiss removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AnniversaryPage : AbstractPage
    {
        public RectTransform BgTransform;
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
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
                _privateActiveIndexProperty.SetValue(value);
            }
        }
        public UIBinding.Collection<EconomyModel> EconomyList
        {
            get
            {
                return _privateEconomyList;
            }
        }
        public bool HideExchange
        {
            get
            {
                return _privateHideExchangeProperty.GetValue();
            }
            set
            {
                _privateHideExchangeProperty.SetValue(value);
            }
        }
        public Vector3 ParticlePos
        {
            get
            {
                return _privateParticlePosProperty.GetValue();
            }
            set
            {
                _privateParticlePosProperty.SetValue(value);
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
                _privateParticleScaleProperty.SetValue(value);
            }
        }
        public override void OnCreate()
        {
            // Builds the currency entries, one for "gold" and one for "diamond", once per page
            // creation.
            PageHepler.Init(EconomyList, new string[] { "gold", "diamond" });
        }
        public override void OnBringIn()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("9AnniversaryScrollTitle"));
            RefreshEconomy();
            // On return the previously chosen tab is kept; otherwise the page opens on tab 1.
            ActiveIndex = IsReturning ? ActiveIndex : 1;
            OnTapBtn(new object[] { ActiveIndex });
            // Paired with the RemoveListener in OnDismiss, so refreshes stop once the page is
            // dismissed.
            Messenger.AddListener("UserProfileUpdate", RefreshEconomy);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshEconomy);
        }

        private void RefreshEconomy()
        {
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal(null);
            }
        }
        /// <summary>
        /// Position is the tab number. Entry 0 is "", so tab 0 shows nothing, and any index above 4
        /// throws in ShowSubPage.
        /// </summary>
        private List<string> subPageNames = new List<string>()
        {
            "", "Anniversary_Rank", "Anniversary_Manual","Anniversary_Squad","Anniversary_Party"
        };
        // Tab numbers as other pages name them; the manual's team button opens tab 3, the squad page.
        public enum TabType { Anniversary_Week = 3 }
        public void OnTapBtn(params object[] index)
        {
            if (index.Length == 0) return;
            // The first argument must be a boxed int, or the cast throws; an empty call is
            // ignored.
            ActiveIndex = (int)index[0];
            RefreshExchangeVisible();
            // With the party config closed, Rank (1) and Party (4) are swapped for Manual (2)
            // before the sub-page is shown.
            if (HideExchange)
            {
                if (ActiveIndex == 1 || ActiveIndex == 4)
                {
                    ActiveIndex = 2;
                }
            }
            ShowSubPage();
            // Tabs 3 and 4 get a different particle offset from tabs 1 and 2. In both cases the
            // scale is the background width over 2436, so a 1218-wide background gives 0.5.
            if (ActiveIndex > 2)
            {
                ParticlePos = new Vector3(BgTransform.Width() * -0.193f, BgTransform.Height() * 0.09f, 0);
                ParticleScale = Vector3.one * (BgTransform.Width() / 2436);
            }
            else
            {
                ParticlePos = new Vector3(BgTransform.Width() * 0.002f, BgTransform.Height() * 0.025f, 0);
                ParticleScale = Vector3.one * (BgTransform.Width() / 2436);
            }
        }

        private void ShowSubPage()
        {
            if (!string.IsNullOrEmpty(subPageNames[ActiveIndex]))
            {
                ShowTabPage(subPageNames[ActiveIndex]);
            }
        }
        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }

        private void RefreshExchangeVisible()
        {
            // HideExchange is true exactly when the party config reports that it is not open.
            HideExchange = !Dravinix.CfgDataCollection.GetAnniversaryPartyCfgData().IsOpen();
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        private readonly UIBinding.Property<bool> _privateHideExchangeProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<Vector3> _privateParticlePosProperty = new UIBinding.Property<Vector3>();
        private readonly UIBinding.Property<Vector3> _privateParticleScaleProperty = new UIBinding.Property<Vector3>();
    }
}
