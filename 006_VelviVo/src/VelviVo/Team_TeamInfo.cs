/*
 * Shows a team's profile page: name, tag, description, medal points, join type, members, and the
 * buttons for join, leave, edit, upgrade and mail. All data comes from the TeamProfile stored
 * under "Team" in the page Param. Refresh copies it into bindable properties and then calls
 * RefreshMember, which sorts members by VSPoint, fills reusable list items and sizes the scroll
 * content. Listeners follow the page lifecycle: the user-profile listener lives from OnCreate to
 * OnDestroy, while the team-profile listener, the bubble listener and a once-per-second timer live
 * from OnBringIn to OnDismiss. The join and leave actions send blocked requests to the team logic
 * and switch popup tabs when they succeed.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using VelviVo;
using Color = UnityEngine.Color;
using UIBinding;
using TeamTypeEnum = Dravinix.TeamTypeEnum;
using GameConfigExtensions = Dravinix.GameConfigExtensions;
using TeamProfile = Dravinix.TeamProfile;
using LocalizeUtils = Dravinix.LocalizeUtils;
using UIDataUtils = Dravinix.UIDataUtils;

namespace VelviVo
{
    public class Team_TeamInfo : AbstractPage
    {
        private readonly Property<string> _privateTeamNameProperty = new Property<string>();

        public string TeamName
        {
            get => this._privateTeamNameProperty.GetValue();
            set => this._privateTeamNameProperty.SetValue(value);
        }

        private readonly Property<string> _privateTeamDescProperty = new Property<string>();

        public string TeamDesc
        {
            get => this._privateTeamDescProperty.GetValue();
            set => this._privateTeamDescProperty.SetValue(value);
        }

        private readonly Property<string> _privateTeamAvatarProperty = new Property<string>();

        public string TeamAvatar
        {
            get => this._privateTeamAvatarProperty.GetValue();
            set => this._privateTeamAvatarProperty.SetValue(value);
        }

        private readonly IntProperty _privateTeamMedalProperty = new IntProperty();

        public int TeamMedal
        {
            get => this._privateTeamMedalProperty.GetValue();
            set => this._privateTeamMedalProperty.SetValue(value);
        }

        private readonly Property<string> _privateTeamTagProperty = new Property<string>();

        public string TeamTag
        {
            get => this._privateTeamTagProperty.GetValue();
            set => this._privateTeamTagProperty.SetValue(value);
        }

        private readonly IntProperty _privateTeamMemberRequireProperty = new IntProperty();

        public int TeamMemberRequire
        {
            get => this._privateTeamMemberRequireProperty.GetValue();
            set => this._privateTeamMemberRequireProperty.SetValue(value);
        }

        private readonly Property<string> _privateJoinTypeProperty = new Property<string>();

        public string JoinType
        {
            get => this._privateJoinTypeProperty.GetValue();
            set => this._privateJoinTypeProperty.SetValue(value);
        }

        private readonly Property<string> _privateMemberStrProperty = new Property<string>();

        public string MemberStr
        {
            get => this._privateMemberStrProperty.GetValue();
            set => this._privateMemberStrProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanEditProperty = new BoolProperty();

        public bool CanEdit
        {
            get => this._privateCanEditProperty.GetValue();
            set => this._privateCanEditProperty.SetValue(value);
        }

        private readonly BoolProperty _privateJoinVisibleProperty = new BoolProperty();

        public bool JoinVisible
        {
            get => this._privateJoinVisibleProperty.GetValue();
            set => this._privateJoinVisibleProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanSendMailProperty = new BoolProperty();

        public bool CanSendMail
        {
            get => this._privateCanSendMailProperty.GetValue();
            set => this._privateCanSendMailProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanJoinProperty = new BoolProperty();

        public bool CanJoin
        {
            get => this._privateCanJoinProperty.GetValue();
            set => this._privateCanJoinProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanLeftProperty = new BoolProperty();

        public bool CanLeft
        {
            get => this._privateCanLeftProperty.GetValue();
            set => this._privateCanLeftProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanUpgradeProperty = new BoolProperty();

        public bool CanUpgrade
        {
            get => this._privateCanUpgradeProperty.GetValue();
            set => this._privateCanUpgradeProperty.SetValue(value);
        }

        private readonly BoolProperty _privateUpgradeVisibleProperty = new BoolProperty();

        public bool UpgradeVisible
        {
            get => this._privateUpgradeVisibleProperty.GetValue();
            set => this._privateUpgradeVisibleProperty.SetValue(value);
        }

        /// <summary>
        /// Items are reused between refreshes. Entries beyond the current member count are
        /// deactivated, not removed, so the collection can be longer than the team.
        /// </summary>
        readonly Collection<TeamMemberItemContext> _privateMemberList = new Collection<TeamMemberItemContext>();
        public Collection<TeamMemberItemContext> MemberList => this._privateMemberList;

        private readonly Property<string> _privateTeamJoinTipProperty = new Property<string>();

        public string TeamJoinTip
        {
            get => this._privateTeamJoinTipProperty.GetValue();
            set => this._privateTeamJoinTipProperty.SetValue(value);
        }

        private readonly Vector2Property _privateContentSizeProperty = new Vector2Property();

        public Vector2 ContentSize
        {
            get => this._privateContentSizeProperty.GetValue();
            set => this._privateContentSizeProperty.SetValue(value);
        }

        private readonly Vector2Property _privateMemberSizeProperty = new Vector2Property();

        public Vector2 MemberSize
        {
            get => this._privateMemberSizeProperty.GetValue();
            set => this._privateMemberSizeProperty.SetValue(value);
        }
        
        private readonly Property<bool> _privateIsNewTeamProperty = new Property<bool>();

        public bool IsNewTeam
        {
            get => this._privateIsNewTeamProperty.GetValue();
            set => this._privateIsNewTeamProperty.SetValue(value);
        }

        /// <summary>
        /// Reset to the top each time the page is brought in.
        /// </summary>
        public ScrollRect ScrollRect;
        public RectTransform Content;
        
        /// <summary>
        /// Offset handed to CalcNewAnchorPos when placing a member bubble.
        /// </summary>
        public Vector2 bubblePosToLeftTop = new Vector2(715, -24);

        /// <summary>
        /// teamId and _myTeam are cached by Refresh; _myTeam decides whether online status is shown
        /// and polled.
        /// </summary>
        int teamId = 0;
        bool _myTeam = false;
        TeamProfile _teamProfile;
        /// <summary>
        /// Filled as out parameters by TeamProfile.CanJoin in Refresh and read later by OnTapJoin
        /// to pick the failure tip.
        /// </summary>
        int _cantJoinReason = 0;
        int _forbiddenDay = 0;


        public override void OnCreate()
        {
            // Registered once per page instance and removed in OnDestroy, so user changes refresh
            // the page even between bring-in and dismiss cycles.
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnBringIn()
        {
            Refresh();
            // These two listeners must stay paired with the removals in OnDismiss, or a page
            // brought in again would register them twice.
            Messenger.AddListener("TeamProfileUpdate", Refresh);
            Messenger<Vector2, int, TeamMember>.AddListener("ShowTeamBubble", ShowTeamBubble);
            // A vertical normalized position of 1 is the top of a Unity ScrollRect.
            ScrollRect.verticalNormalizedPosition = 1;
            // Starts immediately and then repeats every second until OnDismiss cancels it by name.
            // The method name string must match RefreshPerSec.
            InvokeRepeating("RefreshPerSec", 0f, 1f);
        }

        void RefreshPerSec()
        {
            if (_teamProfile != null)
            {
                IsNewTeam = _teamProfile.IsNewTeam(0);
            }

            // Only the player's own team shows online status. Members are rebuilt only when the
            // helper reports a change, not on every tick.
            if (_myTeam && OnlineStatusHelper.HasAnyOnlineStatusChanged(MemberList))
            {
                RefreshMember();
            }
        }

        public override void OnRefresh()
        {
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("TeamProfileUpdate", Refresh);
            Messenger<Vector2, int, TeamMember>.RemoveListener("ShowTeamBubble", ShowTeamBubble);
            CancelInvoke("RefreshPerSec");
        }

        public override void OnDestroy()
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.OnDestroy();
        }

        void ShowTeamBubble(Vector2 itemSize, int teamId, TeamMember member)
        {
            // The anchor is derived from the tapped item's size, a centered pivot, the up
            // direction and bubblePosToLeftTop.
            var anchorPos = PageHepler.CalcNewAnchorPos(itemSize, new Vector2(0.5f, 0.5f), Vector2.up, bubblePosToLeftTop);

            // The bubble receives the team id, the parent page name, the member and the computed
            // offset through a PageParam hash.
            MonoSingletonAC<BubbleManager>.Inst.Show("TeamBubble", BubbleDirection.Bottom,
                PageParam.Hash("teamId", teamId, "ppName", this.ParentPage.PageName, "teamMember", member, "posOffset", anchorPos));
        }

        void Refresh()
        {
            // Refresh depends on the caller having put a TeamProfile under "Team". When it is
            // missing, the log shows the teamId left from the previous refresh and every property
            // stays unchanged.
            _teamProfile = Param.TryGet<TeamProfile>("Team");
            if (_teamProfile == null)
            {
                Debug.LogError("_teamProfile is Null : " + teamId);
                return;
            }

            this.teamId = _teamProfile.TeamId;
            _myTeam = teamId == UserProfile.Inst.TeamId;
            
            TeamName = _teamProfile.TeamName;
            TeamDesc = _teamProfile.TeamDesc;
            TeamAvatar = _teamProfile.TeamAvatar;
            TeamMedal = _teamProfile.TeamPoint;
            // Example: tag "ABC" is shown as "#ABC".
            TeamTag = "#" + _teamProfile.TeamTag;
            TeamMemberRequire = _teamProfile.TeamRequire;
            JoinType = LocalizeUtils.GetTeamType((int) _teamProfile.TeamType);

            CanEdit = _teamProfile.CanEditTeam(UserProfile.Inst.id);
            // Mail can be sent only from the player's own team and only when the profile grants
            // the player that permission.
            CanSendMail = teamId == UserProfile.Inst.TeamId && ProfileMgr.TeamProfile.CanSendMail(UserProfile.Inst.id);

            // Editors always see the upgrade button; it is enabled while TeamCount is below the
            // configured maximum. Example: TeamCount 30 against a maximum of 50 enables it.
            if (CanEdit)
            {
                UpgradeVisible = true;
                CanUpgrade = _teamProfile.TeamCount < CfgDataCollection.GetMiscCfgData().MaxTeamMembers;
            }
            else
            {
                UpgradeVisible = false;
                CanUpgrade = false;
            }

            // The join button is hidden for anyone already in a team, and for a pending applicant
            // to a verify-type team. CanJoin and the failure reason are recomputed only when the
            // button is visible.
            if (UserProfile.Inst.InTeam)
            {
                JoinVisible = false;
            }
            else if (_teamProfile.TeamType == TeamTypeEnum.TeamType_Verify && _teamProfile.InPendingList(UserProfile.Inst.id))
            {
                JoinVisible = false;
            }
            else
            {
                JoinVisible = true;

                // CanJoin needs the team feature unlocked, no current team, and the profile's own
                // check on the player's id and medals.
                CanJoin = GameFuncMgr.IsTeamOpened() &&
                    !UserProfile.Inst.InTeam && _teamProfile.CanJoin(UserProfile.Inst.id, UserProfile.Inst.Medal, out _cantJoinReason, out _forbiddenDay);
            }

            CanLeft = _teamProfile.IsInTeam(UserProfile.Inst.id);

            // Pending applicants to a verify-type team see the localized request-sent message;
            // everyone else sees an empty tip.
            TeamJoinTip = _teamProfile.TeamType == TeamTypeEnum.TeamType_Verify && _teamProfile.InPendingList(UserProfile.Inst.id)
                ? LanguageManager.GetValue("RequestJoinTeamSuccessMsg")
                : string.Empty;

            RefreshMember();
        }

        void RefreshMember()
        {
            // Example: 12 members and a TeamCount of 30 show "12/30".
            MemberStr = _teamProfile.TeamMemberCount + "/" + _teamProfile.TeamCount;

            var sortDict = _teamProfile.TeamMembers;
            var memberCount = 0;
            if (sortDict != null)
            {
                var sortList = new List<TeamMember>();
                foreach (var item in sortDict)
                {
                    sortList.Add(item.Value);
                }

                // The comparison subtracts points so that higher VSPoint comes first. List.Sort is
                // not stable, so members with equal points may swap order between refreshes.
                sortList.Sort((TeamMember left, TeamMember right) => { return right.VSPoint - left.VSPoint; });
                var index = 0;
                var length = sortList.Count;
                memberCount = length;
                for (; index < length; ++index)
                {
                    // Fetches the item at this index from MemberList; leftover items are handled
                    // by the deactivation loop below.
                    var item = UIBindingHelper.GetItem<TeamMemberItemContext>(index, MemberList);
                    var member = sortList[index];
                    // Ranks are 1-based, so the top scorer gets 1 and its rank icon.
                    item.Rank = index + 1;
                    item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
                    item.teamId = _teamProfile.TeamId;
                    item.teamMember = member;
                    
                    item.PlayerId = member.id;
                    item.UserAlias = member.UserAlias;
                    item.VSPoint = member.VSPoint;
                    item.Level = member.Level;
                    item.TeamTitle = LocalizeUtils.GetTeamTitle((int) member.TeamTitle);
                    
                    item.StatusVisible = _myTeam;
                    
                    if (_myTeam)
                    {
                        // Online state is fetched only for the player's own team; for other teams
                        // IsOnline keeps its previous value, with StatusVisible false.
                        item.IsOnline = Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(member.id);
                    }
                    
                    var isMyself = member.id == UserProfile.Inst.id;
                    item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(index, isMyself);
                    item.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(member.VSPoint));
                    item.BKGColor = Color.white;
                    
                    // Vip holds an expiry timestamp, and a member counts as VIP while it is later
                    // than the server time.
                    item.IsVip = member.Vip > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    item.AliasType = PageHepler.GetAliasType(item.IsVip, member.HasSeasonManualPrivilege);

                    item.Active = true;
                }

                // index continues from the member count, so every item past the sorted members is
                // hidden.
                for (; index < MemberList.Count; index++)
                {
                    this.MemberList.GetItem(index).Active = false;
                }
            }

            // Each member row is 102 high with 10 between rows plus 20 padding, and the content
            // adds 460 around the list. Example: 5 members give a list height of 570 and a content
            // height of 1030.
            MemberSize = new Vector2(1910, 20 + memberCount * 102 + (memberCount - 1) * 10);
            ContentSize = new Vector2(1910, 360 + MemberSize.y + 100);
        }

        public void OnTapExit()
        {
            var title = LanguageManager.GetValue("LeftTeam");
            var content = LanguageManager.GetValue("ConfirmLeftTeam");
            // LeftTeam runs only when the player picks "Ok" in the red confirmation dialog.
            var onRight = new Action(LeftTeam);

            DialogPage.Show(title, content, string.Empty, "Cancel", null, "Ok", onRight, true, true, null, "H_BTN_Red_S");
        }

        public void LeftTeam()
        {
            if (UserProfile.Inst.InTeam)
            {
                // Captured before the request: when the player is the only member, leaving
                // dismisses the team. On success the local members are cleared and the player's
                // TeamId is set to TEAMID_NULL.
                var isDismiss = (ProfileMgr.TeamProfile.TeamMemberCount == 1);
                var commander = ProfileMgr.TeamProfile.IsCommander;
                Client.BlockedRequest("TeamLogic:LeftTeam")
                    .OnRequestSuccess(task =>
                    {
                        if (isDismiss)
                        {
                            ProfileMgr.TeamProfile.TeamMembers.Clear();
                            UserProfile.Inst.TeamId = ProfileMgr.TeamProfile.TEAMID_NULL;
                        }

                        // After any successful leave, the team popup switches to its Team_Create
                        // tab.
                        PageMgr.ShowPopTabPage("PopPage_Team", "Team_Create");
                    });
            }
            else
            {
                Debug.LogError("you are not in a team");
            }
        }

        public void OnTapSendMail()
        {
            PageMgr.ShowPopPage("PopPage_SendTeamMail");
        }

        public void OnTapUpgrade()
        {
            // A disabled upgrade button still reacts to taps, showing a red "team full" tip
            // instead of opening the upgrade page.
            if (!CanUpgrade)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TeamMemberInMax"), Color.red);
                return;
            }
            PageMgr.ShowPopPage("PopPage_UpgradeTeam");
        }

        public void OnTapEdit()
        {
            PageMgr.ShowPopTabPage("PopPage_Team", "Team_Create");
        }

        public void OnTapJoin()
        {
            if (CanJoin)
            {
                if (!UserProfile.Inst.InTeam)
                {
                    // When the response contains "RequestTeam", its data updates the team info.
                    // Otherwise the popups close, the player's team page opens, achievements
                    // refresh and TeamInfoMgr is notified.
                    Client.BlockedRequest("TeamLogic:RequestJoinTeam", _teamProfile.TeamId)
                        .OnRequestSuccess(task =>
                        {
                            if (task.ContainsKey("RequestTeam"))
                            {
                                Singleton<TeamInfoMgr>.Inst.UpdateTeamInfo(task["RequestTeam"]);
                            }
                            else
                            {
                                PageMgr.HideAllPopPage();
                                PageHepler.ShowMyTeam();
                                ProfileMgr.AchievementProfile.RefreshAchievement();
                                Singleton<TeamInfoMgr>.Inst.NotifyFromPageBackNormal();
                            }
                        });
                }
                else
                {
                    Debug.LogError("you are in a team");
                }
            }
            else
            {
                // Failure tips check the locked feature first, then the reason code stored by
                // Refresh. Example: reason 2 uses key "JoinTeamFailed_2", and reason 4 with
                // _forbiddenDay 2 formats its key with 3.
                if (!GameFuncMgr.IsTeamOpened())
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TeamLockMsg"), Color.red);
                }
                else if (_cantJoinReason == 4)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("JoinTeamFailed_" + _cantJoinReason, _forbiddenDay + 1), Color.red);
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("JoinTeamFailed_" + _cantJoinReason), Color.red);
                }
            }
        }

        void ShowTeamHelp()
        {
            PageMgr.ShowTipPage("PopPage_TeamHelper");
        }

        public void OnTapNewTeam()
        {
            // Shows a general bubble titled "NewTeam" with the "NewTeamTip" text, both read
            // through LanguageManager.
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Bottom,
                PageParam.Hash("title", LanguageManager.GetValue("NewTeam"), "msg", LanguageManager.GetValue("NewTeamTip")));
        }
    }
}
