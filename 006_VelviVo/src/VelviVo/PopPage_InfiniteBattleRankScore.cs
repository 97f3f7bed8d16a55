/*
 * Tab container that switches between the leaderboard page and the season score page, passing both
 * pages the same season config. OnCreate sets the two tab labels and hides the back button.
 * OnBringIn reads a 1-based "index" page parameter (default 1) and turns it into the 0-based tab
 * passed to OnTapBtn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Layer = Dravinix.E5LayerMask.Type;
namespace VelviVo
{
    public class PopPage_InfiniteBattleRankScore : AbstractPage
    {
        private InfiniteBattleSeasonCfgItem cfgItem;

        private readonly UIBinding.Property<string> _privateBtnText1Property = new UIBinding.Property<string>();
        public string BtnText1
        {
            get { return _privateBtnText1Property.GetValue(); }
            set { _privateBtnText1Property.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateBtnText2Property = new UIBinding.Property<string>();
        public string BtnText2
        {
            get { return _privateBtnText2Property.GetValue(); }
            set { _privateBtnText2Property.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();
        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateBackVisibleProperty = new UIBinding.Property<bool>();
        public bool BackVisible
        {
            get { return _privateBackVisibleProperty.GetValue(); }
            set { _privateBackVisibleProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            BackVisible = false;
            BtnText1 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("LeaderboardTitle"));
            BtnText2 = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AirSupSeasonScore"));
        }

        public override void OnBringIn()
        {
            cfgItem = Param.Get<InfiniteBattleSeasonCfgItem>("curSeason", null);

            // Tab indexes are 1-based here, so index 2 opens subPages[1], the season score page.
            var idx = Param.Get("index", 1);
            OnTapBtn(new object[] { idx -1 });
        }

        /// <summary>
        /// The order matches BtnText1 and BtnText2, so tab 0 is the leaderboard and tab 1 the
        /// season score page.
        /// </summary>
        List<string> subPages = new List<string> { "PopPage_InfiniteBattleRank", "PopPage_InfiniteBattleSeasonScore" };
        
        /// <summary>
        /// param[0] must be a boxed int of 0 or 1. Any other value makes the subPages indexer throw
        /// after ActiveIndex has already been set.
        /// </summary>
        public void OnTapBtn(object[] param)
        {
            ActiveIndex = (int)param[0];
            // The sub page receives the config under "curSeason", the key
            // PopPage_InfiniteBattleRank reads in OnBringIn.
            ShowTabPage(subPages[ActiveIndex], PageParam.Hash("curSeason", cfgItem));
        }
    }
}
