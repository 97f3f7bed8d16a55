/*
 * Shows the team popup, whose tabs depend on whether the user is in a team. In a team, the tabs
 * are team info, chest and search; otherwise they are search and create, and the third slot is
 * empty. OnBringIn either shows the previously active tab again, when the page is returning, or
 * rebuilds the tabs. It subscribes to "UserProfileUpdate", and OnDismiss removes that
 * subscription. On each profile update, ProfileUpdate rebuilds the tabs and reopens the active
 * tab.
 */
namespace VelviVo
{
    public class PopPage_Team : PopTabsPage
    {
        public override void OnCreate()
        {
            CloseVisible = true;
        }

        public override void OnBringIn()
        {
            if(IsReturning)
            {
                // A returning page keeps its existing tab set and only shows the tab at
                // PreActiveIndex again, without a parameter.
                ShowTabPage(_tabPages[PreActiveIndex], null);
            }
            else
            {
                Refresh();
            }
            // The listener is added on every OnBringIn, and OnDismiss removes it, so the two calls
            // stay paired.
            Messenger.AddListener("UserProfileUpdate", ProfileUpdate);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", ProfileUpdate);
        }

        public override void OnRefresh()
        {
            Refresh();
        }

        private void Refresh()
        {
            if (Dravinix.Singleton<Dravinix.UserProfile>.Inst.InTeam)
            {
                SetTapPages("Team_TeamInfo", "Team_Chest", "Team_Search");
                BtnText1 = LanguageManager.GetValue("Team_Title");
                BtnText2 = LanguageManager.GetValue("TeamBounds_Title");
                BtnText3 = LanguageManager.GetValue("SearchTeam_Title");
            }
            else
            {
                // When the user is not in a team, the third tab and its label are set to null.
                SetTapPages("Team_Search", "Team_Create", null);
                BtnText1 = LanguageManager.GetValue("SearchTeam_Title");
                BtnText2 = LanguageManager.GetValue("CreateTeam_Title");
                BtnText3 = null;
            }
        }

        private void ProfileUpdate()
        {
            // If the user is no longer in a team while the Team_TeamInfo page is still active, the
            // tabs are left as they are.
            if (!Dravinix.Singleton<Dravinix.UserProfile>.Inst.InTeam && PageMgr.IsPageActive("Team_TeamInfo"))
            {
                return;
            }
            Refresh();
            // The bounds check covers a negative ActiveIndex and a tab list whose length differs
            // from before.
            if (ActiveIndex >= 0 && ActiveIndex < _tabPages.Length)
            {
                OnTapBtn(ActiveIndex);
            }
        }
        
        public override void OnTapBtn(params object[] param)
        {
            if (param.Length > 0)
            {
                // param[0] must be a boxed int, and the index is not range-checked here.
                var index = (int)param[0];
                var page = _tabPages[index];
                if (page == "Team_TeamInfo")
                {
                    // Only the team info tab gets a parameter: the TeamProfile, under the key
                    // "Team".
                    ShowTabPage(page, PageParam.Hash("Team", Dravinix.ProfileMgr.TeamProfile));
                }
                else
                {
                    ShowTabPage(page, null);
                }
                ActiveIndex = index;
            }
        }
    }
}
