/*
 * Backs a bindable profile page that shows either the local user's profile or another player's
 * profile, and switches between its tab sub-pages. OnBringIn picks the source: a PlayerProfile
 * read from the page parameters (kept when the page is returned to) or, when there is none, the
 * local user's data. ShowPlayerProfile or ShowUserProfile then fills the bound properties, and tab
 * 1 is opened. IsMe, set by those two methods, gates the avatar, rank, team, tag and VIP handlers,
 * and decides whether tab pages receive the viewed profile as a parameter. While the local user is
 * a VIP, a one-second repeating call refreshes the remaining VIP time and redraws the profile once
 * it runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Profile_Person : AbstractPage
    {
        /// <summary>
        /// Tab sub-page names, indexed by the integer OnTapBtn receives. Index 0 is an empty name
        /// and OnBringIn opens index 1, so these positions must match the indices the tab buttons
        /// send.
        /// </summary>
        private readonly List<string> _tabPages = new List<string>
        {
            "",
            "Person_Info",
            "Person_CustomService",
            "Person_Plane",
            "Person_Medal",
            "Person_Reputation",
            "Person_ChampionsLeague",
            "Person_Airbase"
        };

        #region Variable

        /// <summary>
        /// Profile of the other player being viewed; null means the page shows the local user. It
        /// is only read again when the page is brought in fresh, so returning to the page keeps
        /// showing the same player.
        /// </summary>
        private PlayerProfile _profile;

        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateUserAvatarProperty = new UIBinding.Property<string>();
        public string UserAvatar
        {
            get { return _privateUserAvatarProperty.GetValue(); }
            set { _privateUserAvatarProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privatePlayerTagProperty = new UIBinding.Property<string>();
        public string PlayerTag
        {
            get { return _privatePlayerTagProperty.GetValue(); }
            set { _privatePlayerTagProperty.SetValue(value, false); }
        }

        private readonly UIBinding.FloatProperty _privateExpProgressProperty = new UIBinding.FloatProperty();
        public float ExpProgress
        {
            get { return _privateExpProgressProperty.GetValue(); }
            set { _privateExpProgressProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTeamNameProperty = new UIBinding.Property<string>();
        public string TeamName
        {
            get { return _privateTeamNameProperty.GetValue(); }
            set { _privateTeamNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateTeamAvatarProperty = new UIBinding.Property<string>();
        public string TeamAvatar
        {
            get { return _privateTeamAvatarProperty.GetValue(); }
            set { _privateTeamAvatarProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateInTeamProperty = new UIBinding.BoolProperty();
        public bool InTeam
        {
            get { return _privateInTeamProperty.GetValue(); }
            set { _privateInTeamProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateExpDetailProperty = new UIBinding.Property<string>();
        public string ExpDetail
        {
            get { return _privateExpDetailProperty.GetValue(); }
            set { _privateExpDetailProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        public string RankSprite
        {
            get { return _privateRankSpriteProperty.GetValue(); }
            set { _privateRankSpriteProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateRankNameProperty = new UIBinding.Property<string>();
        public string RankName
        {
            get { return _privateRankNameProperty.GetValue(); }
            set { _privateRankNameProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateIsMeProperty = new UIBinding.BoolProperty();
        public bool IsMe
        {
            get { return _privateIsMeProperty.GetValue(); }
            set { _privateIsMeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateCustomServiceProperty = new UIBinding.Property<bool>();
        public bool CustomService
        {
            get { return _privateCustomServiceProperty.GetValue(); }
            set { _privateCustomServiceProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateLevelLabelProperty = new UIBinding.Property<string>();
        public string LevelLabel
        {
            get { return _privateLevelLabelProperty.GetValue(); }
            set { _privateLevelLabelProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateGeneralMedalVisibleProperty = new UIBinding.BoolProperty();
        public bool GeneralMedalVisible
        {
            get { return _privateGeneralMedalVisibleProperty.GetValue(); }
            set { _privateGeneralMedalVisibleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateCommonPlaneVisibleProperty = new UIBinding.BoolProperty();
        public bool CommonPlaneVisible
        {
            get { return _privateCommonPlaneVisibleProperty.GetValue(); }
            set { _privateCommonPlaneVisibleProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Index into _tabPages of the tab last shown. -1 means none, which OnBringIn relies on to
        /// force a tab to open.
        /// </summary>
        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();
        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateIsVipProperty = new UIBinding.BoolProperty();
        public bool IsVip
        {
            get { return _privateIsVipProperty.GetValue(); }
            set { _privateIsVipProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateDisplayVipLeftTimeProperty = new UIBinding.BoolProperty();
        public bool DisplayVipLeftTime
        {
            get { return _privateDisplayVipLeftTimeProperty.GetValue(); }
            set { _privateDisplayVipLeftTimeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateVipLeftTimeProperty = new UIBinding.Property<string>();
        public string VipLeftTime
        {
            get { return _privateVipLeftTimeProperty.GetValue(); }
            set { _privateVipLeftTimeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();
        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateChampionsHonourVisibleProperty = new UIBinding.Property<bool>();
        public bool ChampionsHonourVisible
        {
            get { return _privateChampionsHonourVisibleProperty.GetValue(); }
            set { _privateChampionsHonourVisibleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateAirbaseVisibleProperty = new UIBinding.BoolProperty();
        public bool AirbaseVisible
        {
            get { return _privateAirbaseVisibleProperty.GetValue(); }
            set { _privateAirbaseVisibleProperty.SetValue(value, false); }
        }

        #endregion

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                // Reads the PlayerProfile parameter with a null default, so a fresh open without
                // that parameter falls through to the local user below.
                _profile = Param.TryPopGet("PlayerProfile", (PlayerProfile)null);
            }

            if (_profile != null)
            {
                ShowPlayerProfile(_profile);
            }
            else
            {
                ShowUserProfile(UserProfile.Inst);
            }

            // Resets the active tab first, because the IsMe path in OnTapBtn ignores a tap on the
            // already-active index and would otherwise skip opening tab 1 when the page comes back
            // with ActiveIndex still 1.
            ActiveIndex = -1;
            OnTapBtn(new object[] { 1 });

            // If an airbase rank popup page already exists, its title is switched off.
            var popPage_AirbaseRank =
                PageMgr.GetExistedPage(nameof(PopPage_AirbaseRank)) as PopPage_AirbaseRank;
            if (popPage_AirbaseRank != null)
            {
                popPage_AirbaseRank.ShowTitle = false;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Clears the page parameters before the base dismissal, so a later fresh bring-in does
            // not see leftover values.
            Param.Clear();
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Fills the bindings for the local user. VIP, season privilege and team data come from the
        /// ProfileMgr managers, and alias, avatar, tag, level, exp and medal come from the profile
        /// argument.
        /// </summary>
        private void ShowUserProfile(UserProfile profile)
        {
            IsMe = true;
            // Evaluates to true only for the local user, and only when the work-order channel is
            // open.
            CustomService = IsMe && ProfileMgr.GameFunctionProfile.WorkOrderChannelBeOpen();
            IsVip = ProfileMgr.VipProfile.IsVip();
            DisplayVipLeftTime = IsVip;
            AliasType = PageHepler.GetAliasType(IsVip, ProfileMgr.SeasonManualProfile.HasPrivilege());
            if (IsVip)
            {
                // Starts a call once per second, the first one immediately, that keeps VipLeftTime
                // current; FreshVipTimePerSec stops it once the time string becomes empty.
                InvokeRepeating("FreshVipTimePerSec", 0f, 1f);
            }

            InTeam = UserProfile.Inst.InTeam;
            if (InTeam)
            {
                TeamAvatar = ProfileMgr.TeamProfile.TeamAvatar;
                TeamName = ProfileMgr.TeamProfile.TeamName;
            }

            UserAlias = profile.UserAlias;
            UserAvatar = UIDataUtils.GetAvatarSprite(profile.UserAvatar);
            PlayerTag = profile.PlayerTag;
            // At max level the bar is shown full and the detail shows progress within the last
            // level's span, clamped to it. For example, with min exp 800 for MaxLevel-1 and 1000
            // for MaxLevel, val is 200, and an Exp of 1100 shows 200/200 rather than 300/200.
            if (profile.Level == CfgDataCollection.GetExpCfgData().MaxLevel)
            {
                LevelLabel = LanguageManager.GetValue("FullLevel");
                ExpProgress = 1f;
                var val = CfgDataCollection.GetExpCfgData().GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel) -
                          CfgDataCollection.GetExpCfgData()
                              .GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel - 1);
                ExpDetail = Mathf
                                .Clamp(profile.Exp - CfgDataCollection.GetExpCfgData()
                                    .GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel - 1), 0, val).ToString()
                            + "/" + val;
            }
            else
            {
                LevelLabel = LanguageManager.GetValue("Level");
                ExpProgress = profile.ExpProgress;
                // Shows exp gained inside the current level over the exp that level spans. For
                // example, min exp 500 for level 5 and 700 for level 6 with Exp 560 gives 60/200.
                ExpDetail = (profile.Exp - CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level)).ToString() + "/"
                            + (CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level + 1) -
                               CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level)).ToString();
            }

            Level = profile.Level;
            // Outside a season the rank level is 0; inside a season it is looked up from the
            // profile's Medal value.
            var rankLevel = ProfileMgr.MedalProfile.IsInSeason()
                ? CfgDataCollection.GetRankEtcCfgData().GetRank(profile.Medal)
                : 0;
            RankName = LocalizeUtils.GetMilitaryRank(rankLevel);
            RankSprite = UIDataUtils.GetRankSprite(rankLevel);
            CommonPlaneVisible = true;
            GeneralMedalVisible = ProfileMgr.MedalProfile.IsGeneralMedalOpen();
            // The champions honour shows only when the profile belongs to the local player and
            // that player's champions league reward string is non-empty.
            ChampionsHonourVisible = profile.PlayerId == UserProfile.Inst.PlayerId &&
                                     !string.IsNullOrEmpty(UserProfile.Inst.ChampionsLeaguehRwd);
            AirbaseVisible = GameFuncMgr.IsAirbaseUnlock(profile.Level);
        }

        /// <summary>
        /// Runs once per second while the user is VIP. When the left-time string comes back empty,
        /// it stops itself, broadcasts UserProfileUpdate and redraws the local profile, which
        /// recomputes IsVip and restarts the timer only if VIP still holds.
        /// </summary>
        private void FreshVipTimePerSec()
        {
            VipLeftTime = ProfileMgr.VipProfile.GetLeftTimeStr();
            if (string.IsNullOrEmpty(VipLeftTime))
            {
                CancelInvoke("FreshVipTimePerSec");
                Messenger.Broadcast("UserProfileUpdate");
                ShowUserProfile(UserProfile.Inst);
            }
        }

        /// <summary>
        /// Fills the bindings from another player's PlayerProfile, using that profile's own VIP,
        /// season privilege, rank, team and medal fields instead of the local managers. The exp
        /// label and detail follow the same rules as ShowUserProfile.
        /// </summary>
        public void ShowPlayerProfile(PlayerProfile profile)
        {
            IsMe = false;
            // Always false here, since IsMe was just set to false.
            CustomService = IsMe && ProfileMgr.GameFunctionProfile.WorkOrderChannelBeOpen();
            IsVip = ProfileMgr.VipProfile.IsVip(profile.Vip);
            AliasType = PageHepler.GetAliasType(IsVip, profile.HasSeasonManualPrivilege);
            // Formatted from the player's Vip value but kept hidden: DisplayVipLeftTime is false
            // and no refresh timer runs for other players.
            VipLeftTime = TimeFormatter.FormatTime(profile.Vip);
            DisplayVipLeftTime = false;
            UserAlias = profile.UserAlias;
            UserAvatar = UIDataUtils.GetAvatarSprite(profile.UserAvatar);
            PlayerTag = profile.PlayerTag;
            if (profile.Level == CfgDataCollection.GetExpCfgData().MaxLevel)
            {
                LevelLabel = LanguageManager.GetValue("FullLevel");
                ExpProgress = 1f;
                var val = CfgDataCollection.GetExpCfgData().GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel) -
                          CfgDataCollection.GetExpCfgData()
                              .GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel - 1);
                ExpDetail = Mathf
                                .Clamp(profile.Exp - CfgDataCollection.GetExpCfgData()
                                    .GetMinExp(CfgDataCollection.GetExpCfgData().MaxLevel - 1), 0, val).ToString()
                            + "/" + val;
            }
            else
            {
                LevelLabel = LanguageManager.GetValue("Level");
                ExpProgress = profile.ExpProgress;
                ExpDetail = (profile.Exp - CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level))
                            .ToString() + "/"
                            + (CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level + 1) -
                               CfgDataCollection.GetExpCfgData().GetMinExp(profile.Level)).ToString();
            }

            Level = profile.Level;
            RankName = LocalizeUtils.GetMilitaryRank(profile.RankLevel);
            RankSprite = UIDataUtils.GetRankSprite(profile.RankLevel);
            // A player counts as in a team when TeamId differs from the team profile's null-team
            // id.
            InTeam = profile.TeamId != ProfileMgr.TeamProfile.TEAMID_NULL;
            if (InTeam)
            {
                TeamAvatar = profile.TeamAvatar;
                TeamName = profile.TeamName;
            }

            // The common plane view is turned off for other players; ShowUserProfile turns it on.
            CommonPlaneVisible = false;
            GeneralMedalVisible = profile.IsGeneralMedalOpen;
            ChampionsHonourVisible = profile.id == UserProfile.Inst.PlayerId &&
                                     !string.IsNullOrEmpty(UserProfile.Inst.ChampionsLeaguehRwd);
            AirbaseVisible = GameFuncMgr.IsAirbaseUnlock(profile.Level);
        }

        /// <summary>
        /// Only the local user, with a parent page present, can switch to the avatar tab on the
        /// parent PopPage_Profile. If the custom service tab is being edited, the switch runs in
        /// the callback invoked after leaving it.
        /// </summary>
        public void ChangeAvatar()
        {
            if (IsMe && ParentPage != null)
            {
                if (Person_CustomService.Editing)
                {
                    PageHepler.SwitchAwayFromCustomService((() =>
                    {
                        (ParentPage as PopPage_Profile).ShowTabPage("Person_Avatar");
                    }));
                }
                else
                {
                    (ParentPage as PopPage_Profile).ShowTabPage("Person_Avatar");
                }
            }
        }

        /// <summary>
        /// Shows the rank info dialog, for the local user only.
        /// </summary>
        public void ClickRank()
        {
            if (IsMe)
            {
                DialogPage.Show("RankTitle", "RankInfo");
            }
        }

        /// <summary>
        /// For the local user, a team member gets the already-in-team popup and anyone else gets a
        /// not-in-team dialog. Taps on another player's profile do nothing.
        /// </summary>
        public void ClickTeam()
        {
            if (IsMe)
            {
                if (UserProfile.Inst.InTeam)
                {
                    PageMgr.ShowPopPage("PopPage_AlreadyInTeam");
                }
                else
                {
                    DialogPage.Show("ClickTeamTitle", "NotInTeamMsg");
                }
            }
        }

        /// <summary>
        /// Shows the player tag explanation dialog, for the local user only.
        /// </summary>
        public void ClickPlayerTag()
        {
            if (IsMe)
            {
                DialogPage.Show("PlayerTagTitle", "PlayerTagMsg");
            }
        }

        /// <summary>
        /// Expects param[0] to be a boxed int within the range of _tabPages; an empty array is
        /// ignored. For the local user, a tap on the active tab does nothing. For another player,
        /// there is no such check, so the tab is reopened on each tap with the viewed _profile
        /// passed under the "profile" key.
        /// </summary>
        public void OnTapBtn(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }

            var index = (int)param[0];
            var pageName = _tabPages[index];
            if (IsMe)
            {
                if (index == ActiveIndex)
                {
                    return;
                }

                // While custom service editing is on, showing the tab and updating ActiveIndex are
                // both deferred to the callback run after leaving that tab.
                if (Person_CustomService.Editing)
                {
                    PageHepler.SwitchAwayFromCustomService((() =>
                    {
                        ShowTabPage(pageName);
                        ActiveIndex = index;
                    }));
                    // Returns here so ActiveIndex stays unchanged until the deferred callback sets
                    // it.
                    return;
                }

                ShowTabPage(pageName);
            }
            else
            {
                ShowTabPage(pageName, PageParam.Hash("profile", _profile));
            }

            ActiveIndex = index;
        }

        /// <summary>
        /// Opens the VIP info popup, for the local user only.
        /// </summary>
        public void OnTapVipInfo()
        {
            if (IsMe)
            {
                PageMgr.ShowPopPage("PopPage_VipInfo");
            }
        }
    }
}
