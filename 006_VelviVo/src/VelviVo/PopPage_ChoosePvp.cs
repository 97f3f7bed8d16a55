/*
 * Presents the PvP mode picker with 1v1, 2v2 and 4v4 entries alongside the player's season rank.
 * On bring-in it fills the rank, medal and league bindings, and picks coloured or grey button
 * sprites and lock hints from GameFuncMgr. It also marks each opened mode as checked in the local
 * profile. Once the page has finished appearing, it compares the stored season rank with the
 * current one and may show a rank-change tip. Tapping an opened mode stops tutorials and starts
 * group auto-matching, which opens the versus page on success or a connection-failed dialog
 * otherwise. Tapping a locked mode shows a lock popup with its unlock level.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UIBinding;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_ChoosePvp : AbstractPage
    {
        #region ui_binding

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        
        private readonly Property<string> _privateBtnSprite_2v2Property = new Property<string>();

        public string BtnSprite_2v2
        {
            get => _privateBtnSprite_2v2Property.GetValue();
            set => _privateBtnSprite_2v2Property.SetValue(value);
        }
        
        private readonly Property<string> _privateBtnSprite_4v4Property = new Property<string>();

        public string BtnSprite_4v4
        {
            get => _privateBtnSprite_4v4Property.GetValue();
            set => _privateBtnSprite_4v4Property.SetValue(value);
        }
        
        private readonly Property<string> _privateLockedHint_2v2Property = new Property<string>();

        public string LockedHint_2v2
        {
            get => _privateLockedHint_2v2Property.GetValue();
            set => _privateLockedHint_2v2Property.SetValue(value);
        }
        
        private readonly Property<string> _privateLockedHint_4v4Property = new Property<string>();

        public string LockedHint_4v4
        {
            get => _privateLockedHint_4v4Property.GetValue();
            set => _privateLockedHint_4v4Property.SetValue(value);
        }
        
        private readonly Property<string> _privateRankIconProperty = new Property<string>();

        public string RankIcon
        {
            get => _privateRankIconProperty.GetValue();
            set => _privateRankIconProperty.SetValue(value);
        }
        
        private readonly Property<string> _privateMilitaryStrProperty = new Property<string>();

        public string MilitaryStr
        {
            get => _privateMilitaryStrProperty.GetValue();
            set => _privateMilitaryStrProperty.SetValue(value);
        }
        
        private readonly Property<string> _privateLeagueNameProperty = new Property<string>();

        public string LeagueName
        {
            get => _privateLeagueNameProperty.GetValue();
            set => _privateLeagueNameProperty.SetValue(value);
        }
        
        private readonly IntProperty _privateMedalProperty = new IntProperty();

        public int Medal
        {
            get => _privateMedalProperty.GetValue();
            set => _privateMedalProperty.SetValue(value);
        }
        
        private readonly BoolProperty _privateHasMilitaryProperty = new BoolProperty();

        public bool HasMilitary
        {
            get => _privateHasMilitaryProperty.GetValue();
            set => _privateHasMilitaryProperty.SetValue(value);
        }

        #endregion

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("PVP"));
        }

        public override void OnBringIn()
        {
            Refresh();
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // This runs after the bring-in transition, and CheckRankChange is async void, so this
            // call returns without waiting for the delayed tip.
            CheckRankChange();
        }

        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            // Leaving the page sets IsPVP4Unlock the first time, whether or not 4v4 is actually
            // open.
            if (!ProfileMgr.LocalUserProfile.IsPVP4Unlock)
            {
                ProfileMgr.LocalUserProfile.IsPVP4Unlock = true;
            }
        }

        private void Refresh()
        {
            RefreshRankInfo();
            // Each grey sprite and lock hint uses the same IsPvp*Opened check as the tap handlers,
            // so a grey button always leads to the lock popup.
            BtnSprite_2v2 = GameFuncMgr.IsPvp2Opened() ? "Icon_2v2" : "Icon_2v2_gray";
            BtnSprite_4v4 = GameFuncMgr.IsPvp4Opened() ? "Icon_4v4" : "Icon_4v4_gray";
            LockedHint_2v2 = GameFuncMgr.IsPvp2Opened() ? string.Empty : LanguageManager.GetValue("Lockhint_2V2", GameFuncMgr.Pvp2Limit);
            LockedHint_4v4 = GameFuncMgr.IsPvp4Opened() ? string.Empty : LanguageManager.GetValue("Lockhint_2V2", GameFuncMgr.Pvp4Limit);
            
            // These seen flags are only set to true here and never cleared, so a mode stays marked
            // once it has been open during a refresh.
            if (GameFuncMgr.IsPvp1Opened())
            {
                ProfileMgr.LocalUserProfile.IsChecked1v1 = true;
            }

            if (GameFuncMgr.IsPvp2Opened())
            {
                ProfileMgr.LocalUserProfile.IsChecked2v2 = true;
            }
            if (GameFuncMgr.IsPvp4Opened())
            {
                ProfileMgr.LocalUserProfile.IsChecked4v4 = true;
            }
        }

        private void RefreshRankInfo()
        {
            // HasMilitary reflects whether a season is running; the medal and rank are still read
            // and bound when it is false.
            HasMilitary = ProfileMgr.MedalProfile.IsInSeason();
            Medal = ProfileMgr.MedalProfile.GetCurrentSeasonMedal();
            var rank = ProfileMgr.MedalProfile.GetMilitaryRank();
            RankIcon = UIDataUtils.GetRankSprite(rank);
            MilitaryStr = LocalizeUtils.GetMilitaryRank(rank);
            LeagueName = LocalizeUtils.GetLeagueTitle(rank);
        }

        #region button event

        public void OnTap1v1()
        {
            if (GameFuncMgr.IsPvp1Opened())
            {
                // The page is hidden with false as soon as the mode is chosen, and EnterPvpGame
                // hides it again with true when matching completes.
                Hide(false);
                OnTapVersus1V1();
            }
            else
            {
                // The lock popup combines the level requirement for this mode with that mode's
                // introduction text.
                PageMgr.ShowPopPage("PopPage_Lock", PageParam.Hash("title", LanguageManager.GetValue("PVP"),
                    "msg", LanguageManager.GetValue("UnlockAtPlayerLevel", GameFuncMgr.Pvp1Limit),
                    "icon", "Bottom_Icon_Fight",
                    "hint", LanguageManager.GetValue("Intro1v1Func")));
            }
        }

        public void OnTap2v2()
        {
            if (GameFuncMgr.IsPvp2Opened())
            {
                Hide(false);
                OnTapVersus2V2();
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_Lock", PageParam.Hash("title", LanguageManager.GetValue("PVP"),
                    "msg", LanguageManager.GetValue("UnlockAtPlayerLevel", GameFuncMgr.Pvp2Limit),
                    "icon", "Bottom_Icon_Fight", 
                    "hint", LanguageManager.GetValue("Intro2v2Func")));
            }
        }
        
        public void OnTap4v4()
        {
            if (GameFuncMgr.IsPvp4Opened())
            {
                Hide(false);
                OnTapVersus4V4();
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_Lock", PageParam.Hash("title", LanguageManager.GetValue("PVP"),
                    "msg", LanguageManager.GetValue("UnlockAtPlayerLevel", GameFuncMgr.Pvp4Limit),
                    "icon", "Bottom_Icon_Fight", 
                    "hint", LanguageManager.GetValue("Intro4v4Func")));
            }
        }

        private void OnTapVersus1V1()
        {
            EnterPvpGame(GameMode.PHOTON_VER_1V1);
        }

        private void OnTapVersus2V2()
        {
            EnterPvpGame(GameMode.PHOTON_VER_2V2);
        }
        
        private void OnTapVersus4V4()
        {
            EnterPvpGame(GameMode.PHOTON_VER_4V4);
        }

        private void EnterPvpGame(GameMode pvpMode)
        {
            MonoSingletonAC<TutorialMgr>.Inst.StopWork(true);
            // The completion handler runs for both outcomes and hides the page with true before
            // choosing between the versus page and the failure dialog.
            GroupMgr.GroupAutoMatch(pvpMode, ActMode.normal, 0, false, true).OnCommandComplete((t) =>
            {
                Hide(true);
                if (t.Success)
                {
                    // Success opens the versus page as a base page with AutoStart set.
                    PageMgr.ShowBasePage("PopPage_Versus", PageParam.Hash("AutoStart", true));
                }
                else
                {
                    DialogPage.Show(LanguageManager.GetValue("ConnectFailed"), LanguageManager.GetValue("ConnectFailedMsg"), string.Empty, LanguageManager.GetValue("Ok"));
                }
            }); 
        }

        public void OnTapTipMedal()
        {
            string title = LanguageManager.GetValue("Medal");
            string msg = LanguageManager.GetValue("TapTipMedal", ProfileMgr.MedalProfile.GetCurrentSeasonMaxMedal());
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right, PageParam.Hash("title", title, "msg", msg));
        }

        public void OnTapRank()
        {
            // The team leaderboard opens only when TeamProfile reports a season reward for this
            // user and MedalProfile reports no medal reward; every other combination opens the
            // players board.
            if (ProfileMgr.TeamProfile.HasSeasonReward(Dravinix.Singleton<UserProfile>.Inst.id) &&
                !ProfileMgr.MedalProfile.HasMedalReward())
            {
                PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_TopTeams");
            }
            else
            {
                PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_TopPlayers");
            }

        }

        private void OnTapMilitary()
        {
            PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_MyRank");
        }
        
        #endregion

        /// <summary>
        /// The stored rank is keyed by the season start, so a tip appears only when the stored
        /// season matches the current one and the rank differs. Example: stored (S, 5) with current
        /// (S, 6) shows lastLevel 5 and curLevel 6, while a rank stored from an older season shows
        /// nothing.
        /// </summary>
        private async void CheckRankChange()
        {
            int curRank = ProfileMgr.MedalProfile.GetMilitaryRank();
            string curSeasonStartAt = ProfileMgr.SeasonProfile.StartAt;
            var (seasonStartAt, lastRank) = ProfileMgr.LocalUserProfile.GetSeasonRank();

            if (seasonStartAt == curSeasonStartAt && curRank != lastRank)
            {
                await UniTask.WaitForSeconds(0.3f);
                PageMgr.ShowTipPage("PopPage_RankChange", PageParam.Hash("lastLevel", lastRank, "curLevel", curRank));

            }
            // The current pair is saved in every case, so each rank change produces one tip; on
            // the changed path the save happens only after the 0.3 second wait and the tip.
            ProfileMgr.LocalUserProfile.SetSeasonRank(curSeasonStartAt, curRank);
        }
    }
}
