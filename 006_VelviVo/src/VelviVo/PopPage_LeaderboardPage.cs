/*
 * Leaderboard popup with three tabs for season rank, top players and top teams; OnCreate binds
 * each tab to its page, sets the localized button labels and fills the three mark strings.
 */
using UnityEngine;
using VelviVo;
using Dravinix;

namespace VelviVo
{
    public class PopPage_LeaderboardPage : PopTabsPage
    {
        readonly UIBinding.Property<string> _privateMark1Property = new UIBinding.Property<string>();
        public string Mark1
        {
            get { return _privateMark1Property.GetValue(); }
            set { _privateMark1Property.SetValue(value, false); }
        }
        readonly UIBinding.Property<string> _privateMark2Property = new UIBinding.Property<string>();
        public string Mark2
        {
            get { return _privateMark2Property.GetValue(); }
            set { _privateMark2Property.SetValue(value, false); }
        }
        readonly UIBinding.Property<string> _privateMark3Property = new UIBinding.Property<string>();
        public string Mark3
        {
            get { return _privateMark3Property.GetValue(); }
            set { _privateMark3Property.SetValue(value, false); }
        }
        public override void OnCreate()
        {
            CloseVisible = true;
            // The tab order here pairs with BtnText1 to BtnText3 and with Mark1 to Mark3.
            SetTapPages("Leaderboard_MyRank", "Leaderboard_TopPlayers", "Leaderboard_TopTeams");
            BtnText1 = LanguageManager.GetValue("Season_Title");
            BtnText2 = LanguageManager.GetValue("TopPlayers_Title");
            BtnText3 = LanguageManager.GetValue("TopTeams_Title");
            // These formats produce "219:0", "225:2" and "225:3".
            Mark1 = string.Format("{0}:0", 219);
            Mark2 = string.Format("{0}:2", 225);
            Mark3 = string.Format("{0}:3", 225);

        }



        public override void OnBringIn()
        {

        }
    }

}
