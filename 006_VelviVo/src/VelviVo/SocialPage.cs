/*
 * Hosts the social screen: a row of four tab buttons and one sub-page at a time. The tab is chosen
 * from page arguments, tutorial state, group state and the last tab used. OnCreate builds the
 * buttons once. OnBringIn adds listeners, picks and shows a tab and starts a five-second report
 * data poll, and OnDismiss undoes all of this. DoShowTabPage turns a requested tab into a real
 * sub-page or the lock page and keeps the button highlights and _lastPageBtnItem in step.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    /// <summary>
    /// Bound data for one tab button. SubPageType is the tab it opens, and DoShowTabPage and
    /// OnlyShowSubPage match against it.
    /// </summary>
    public class SocialPageBtnItem : ItemContext
    {
        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();

        private readonly BoolProperty _privateHiddenProperty = new BoolProperty();

        private readonly Property<string> _privateIconProperty = new Property<string>();

        private readonly Property<string> _privateBtnTxtProperty = new Property<string>();

        private readonly Property<string> _privateMarkTxtProperty = new Property<string>();

        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value, false);
        }

        public bool Hidden
        {
            get => _privateHiddenProperty.GetValue();
            set => _privateHiddenProperty.SetValue(value, false);
        }

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value, false);
        }

        public string BtnTxt
        {
            get => _privateBtnTxtProperty.GetValue();
            set => _privateBtnTxtProperty.SetValue(value, false);
        }

        public string MarkTxt
        {
            get => _privateMarkTxtProperty.GetValue();
            set => _privateMarkTxtProperty.SetValue(value, false);
        }

        public SocialPage.SocialSubPageTyp SubPageType { get; set; }
    }

    public class SocialPage : AbstractPage
    {
        /// <summary>
        /// The numeric order matters: the first five values index _tabPages, and the buttons take
        /// values 1 to 4 from their position. None marks a tab whose feature is closed and has no
        /// page entry.
        /// </summary>
        public enum SocialSubPageTyp
        {
            NoTeamPage,
            TeamPage,
            GlobalChatPage,
            FriendPage,
            GroupPage,
            None,
        }

        /// <summary>
        /// Reset to false when the page is created and when it is dismissed.
        /// </summary>
        public static bool StopMove;

        private readonly Property<string> _privateFriendTipProperty = new Property<string>();

        private readonly Property<bool> _privateLockedProperty = new Property<bool>();

        private readonly Collection<SocialPageBtnItem> _privateBtnList = new Collection<SocialPageBtnItem>();

        private readonly List<string> _tabPages = new List<string>
        {
            "Social_NoTeam",
            "Social_Team",
            "Social_Global",
            "Social_Friend",
            "Social_Group"
        };


        /// <summary>
        /// The two button arrays are parallel: index i gives button i its text key and icon, and i
        /// + 1 gives its sub-page type.
        /// </summary>
        private readonly string[] _tabPageBtnKeys = new[] { "TeamChat","GlobalChat", "Friends_Title","GroupBattle" };

        private readonly string[] _tabPageBtnIconNames = new[] { "Icon_Team","Icon_Chat_World", "Friends_Icon_Friend", "Friends_Icon_Team",  };

        private bool _onlyShowTeam;

        /// <summary>
        /// The button of the tab last shown. GetArgsAndShow also uses it to pick the default tab
        /// when no earlier rule applies.
        /// </summary>
        private SocialPageBtnItem _lastPageBtnItem;

        public string FriendTip
        {
            get => _privateFriendTipProperty.GetValue();
            set => _privateFriendTipProperty.SetValue(value, false);
        }

        public bool Locked
        {
            get => _privateLockedProperty.GetValue();
            set => _privateLockedProperty.SetValue(value, false);
        }

        public Collection<SocialPageBtnItem> BtnList => _privateBtnList;

        public override void OnCreate()
        {
            StopMove = false;
            RefreshPageBtns();
        }

        private void AddEventListener()
        {
            BtnList.OnItemSelect += OnPageBtnSelect;
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Messenger.AddListener("TeamProfileUpdate", Refresh);
            Messenger<Vector2, string, int, int, bool, string>.AddListener("ShowChatBubble", ShowChatBubble);
        }

        /// <summary>
        /// Chooses the tab from the first rule that matches. A share type at or above Member, or
        /// BattleDetail, uses the index argument. Any other index argument also reads onlyShowTeam.
        /// With no index, tutorial stages come first, then the invite bubble flag, an existing
        /// group, the last tab, and global chat when the team feature is closed; otherwise the team
        /// tab is used.
        /// </summary>
        private void GetArgsAndShow()
        {
            if(Han.Exist())
            {
                Han.Inst.Active3DCamera(false);
            }
            SocialShareType shareType = (SocialShareType)Param.GetInt("shareType");
            if (shareType >= SocialShareType.Member)
            {
                SocialSubPageTyp typ = (SocialSubPageTyp)Param.GetInt("index");
                DoShowTabPage(typ);
            }
            else if (shareType == SocialShareType.BattleDetail)
            {
                SocialSubPageTyp typ = (SocialSubPageTyp)Param.GetInt("index");
                DoShowTabPage(typ);
            }
            else if (Param.ContainsKey("index"))
            {
                SocialSubPageTyp typ = (SocialSubPageTyp)Param.GetInt("index");
                _onlyShowTeam = Param.Get<bool>("onlyShowTeam");
                DoShowTabPage(typ);
            }
            else
            {
                bool FromInviteBubble = Param.TryPopGet("fromInviteBubble",false);
                SocialSubPageTyp typ = SocialSubPageTyp.TeamPage;
                if (TutorialUtils.CanStart(TutorialStage.FRIEND_ROOM_OPEN, false))
                {
                    typ = SocialSubPageTyp.GroupPage;
                }
                else if (TutorialUtils.CanStart(TutorialStage.FRIEND_ADD, false))
                {
                    typ = SocialSubPageTyp.FriendPage;
                }
                else if (TutorialUtils.CanStart(TutorialStage.JOIN_TEAM, false))
                {
                    typ = SocialSubPageTyp.TeamPage;                    
                }
                else if(FromInviteBubble )
                {
                    typ = SocialSubPageTyp.GroupPage;
                }              
                else if (GroupMgr.Inst.CurrentGroup != null)
                {
                    typ = SocialSubPageTyp.GroupPage;
                }
                else if (_lastPageBtnItem != null)
                {
                    typ = _lastPageBtnItem.SubPageType;
                }
                else if(!GameFuncMgr.IsTeamOpened())
                {
                    typ = SocialSubPageTyp.GlobalChatPage;
                }
                DoShowTabPage(typ);
            }
            // _onlyShowTeam changes only in the index branch, MarkOnlyShowTeam and Return, so it
            // carries over into refreshes that take the other branches.
            if (_onlyShowTeam)
            {
                OnlyShowSubPage(SocialSubPageTyp.TeamPage);
            }
            else
            {
                OnlyShowSubPage(SocialSubPageTyp.None);
            }
            UnitsAudioHelper.SetGarageEnvVolumeScale(0.5f);
            
        }    

        private void RemoveEventListener()
        {
            BtnList.OnItemSelect -= OnPageBtnSelect;
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            Messenger.RemoveListener("TeamProfileUpdate", Refresh);
            Messenger<Vector2, string, int, int,bool, string>.RemoveListener("ShowChatBubble", ShowChatBubble);
        }

        /// <summary>
        /// Listeners are added here and removed in OnDismiss, so showings and dismissals must stay
        /// paired. RefreshReportData runs at once and then every five seconds, until it cancels
        /// itself or the page is dismissed.
        /// </summary>
        public override void OnBringIn()
        {
            Level2.Inst.SetMapUIActive(false);
            AddEventListener();
            GetArgsAndShow();
            InvokeRepeating(nameof(RefreshReportData),0,5);
        }

        public override void OnRefresh()
        {
            GetArgsAndShow();
        }

        public override void OnDismiss(bool destroyed)
        {
            StopMove = false;
            RemoveEventListener();
            TutorialUtils.GroupRoomState= 1;
            CancelInvoke(nameof(RefreshReportData));
        }

        private void ShowChatBubble(Vector2 posOffset, string alias, int id, int teamId,bool isGlobal, string reportData)
        {
            BubbleManager.Inst.Show("SocialBubble", BubbleDirection.Down, PageParam.Hash(
                "alias", alias,
                "playerId", id,
                "teamId", teamId,
                "isGlobal", isGlobal,
                "posOffset", posOffset,
                "ReportData", reportData));
        }

        /// <summary>
        /// Runs after a user or team profile update but re-shows the team tab only if it is the
        /// current tab, so joining or leaving a team switches between the team and no-team pages.
        /// </summary>
        private void Refresh()
        {
            if (_lastPageBtnItem?.SubPageType == SocialSubPageTyp.TeamPage)
            {
                DoShowTabPage(SocialSubPageTyp.TeamPage);
            }
        }

        /// <summary>
        /// Resolves the request against feature gates. The team tab becomes the no-team page when
        /// the user is in no team, and None when the team feature is closed. The friend and group
        /// tabs become None when their features are closed. A NoTeamPage request matches no case,
        /// so it stays as it is with an empty feature name.
        /// </summary>
        private void DoShowTabPage(SocialSubPageTyp subPageTyp)
        {
            string funcStr = string.Empty;
            switch (subPageTyp)
            {
                case SocialSubPageTyp.TeamPage:
                    subPageTyp = GameFuncMgr.IsTeamOpened() ? (UserProfile.Inst.InTeam ? SocialSubPageTyp.TeamPage : SocialSubPageTyp.NoTeamPage) : SocialSubPageTyp.None;
                    funcStr = "Team";
                    break;
                case SocialSubPageTyp.GlobalChatPage:
                    subPageTyp = SocialSubPageTyp.GlobalChatPage;
                    funcStr = "World";
                    break;
                case SocialSubPageTyp.FriendPage:
                    subPageTyp = GameFuncMgr.IsFriendOpen() ? SocialSubPageTyp.FriendPage : SocialSubPageTyp.None;
                    funcStr = "Friend";
                    break;
                case SocialSubPageTyp.GroupPage:
                    subPageTyp = GameFuncMgr.IsGroupOpened() ? SocialSubPageTyp.GroupPage : SocialSubPageTyp.None;
                    funcStr = "Group";
                    break;
            }
            // The no-team page shares the team button. For None, no button has that type, so every
            // button is deselected.
            var tab = subPageTyp == SocialSubPageTyp.NoTeamPage ? SocialSubPageTyp.TeamPage : subPageTyp;
            for (int i = 0; i < BtnList.Count; i++)
            {
                var btnItem = BtnList.GetItem(i);
                btnItem.Selected = btnItem.SubPageType == tab;
                if (btnItem.Selected && _lastPageBtnItem != btnItem)
                {
                    _lastPageBtnItem = btnItem;
                }
            }
            if (subPageTyp != SocialSubPageTyp.None)
            {
                ShowTabPage(_tabPages[(int)subPageTyp], Param);
                // Param is cleared after being passed on, so a later GetArgsAndShow does not apply
                // the same arguments again.
                Param.Clear();
            }
            else
            {
                // Closed features show the lock page, which learns the feature through Func.
                ShowTabPage("LockPage",PageParam.Hash("Func", funcStr));
            }
            // When a non-master member of a ready group moves to any tab other than the group tab,
            // the ready state is withdrawn and a tip is shown.
            if (subPageTyp != SocialSubPageTyp.GroupPage && GroupMgr.Inst.CurrentGroup != null && !GroupMgr.Inst.IsMasterUser()&& GroupMgr.Inst.CurrentGroup.IsReady())
            {
                GroupMgr.Inst.ChangeOpinion(false);
                TipsMgr.Inst.Create("PreparationCancelTip",UnityEngine.Color.white);
            }

        }

        /// <summary>
        /// Inside a group, the user must confirm first. The master closes the group and returns
        /// only when the command succeeds; a member leaves the group and returns from the success
        /// callback.
        /// </summary>
        public void OnTapReturn()
        {
            if (GroupMgr.Inst.CurrentGroup != null)
            {
                string content = GroupMgr.Inst.CurrentGroup.IsMaster() ? "CreatorQuitChatConfirmMsg" : "ParticipatorQuitChatConfirmMsg";
                DialogPage.Show("Tip", content, string.Empty, "Cancel", null, "Ok", () =>
                {
                    if (GroupMgr.Inst.CurrentGroup.IsMaster())
                    {
                        GroupMgr.Inst.CloseGroup().OnCommandComplete(t =>
                        {
                            if (t.Success)
                            {
                                Return();
                            }
                        });
                    }
                    else
                    {
                        GroupMgr.Inst.LeaveGroup(false).OnCommandSuccess(t =>
                        {
                            Return();
                        });
                    }
                }, true, true, null, "H_BTN_Red_S");
                return;
            }
            Return();
        }

        public void MarkOnlyShowTeam(bool onlyShow)
        {
            _onlyShowTeam = onlyShow;
        }

        /// <summary>
        /// A page opened with onlyShowTeam clears the flag and goes back to the previous page;
        /// otherwise it goes to the main page.
        /// </summary>
        private void Return()
        {
            if (_onlyShowTeam)
            {
                MarkOnlyShowTeam(false);
                PageMgr.ReturnPage();
            }
            else
            {
                PageMgr.ShowBasePage("MainPage");
            }
        }
        /// <summary>
        /// Broadcasts world and friend message updates when TryRefreshReportData returns true. It
        /// stops the five-second repeat once ReportDataCount is 0, and the next OnBringIn starts it
        /// again.
        /// </summary>
        private void RefreshReportData()
        {
            if (ProfileMgr.LocalUserProfile.TryRefreshReportData())
            {
                Messenger<bool>.Broadcast("UpdateWorldMsg", false);
                Messenger.Broadcast("UpdateFriendMsg");
            }
            if (ProfileMgr.LocalUserProfile.ReportDataCount == 0)
            {
                this.CancelInvoke(nameof(RefreshReportData));
            }
        }

        /// <summary>
        /// Clears the collection's own selection and tracks the choice through the Selected flags
        /// and _lastPageBtnItem instead, then shows the tab. DoShowTabPage may still show the lock
        /// page or the no-team page for that tab.
        /// </summary>
        private void OnPageBtnSelect(ItemContext btnItem)
        {
            BtnList.SelectedItem = null;
            if (btnItem is SocialPageBtnItem socialPageBtnItem)
            {
                if (_lastPageBtnItem != null)
                {
                    _lastPageBtnItem.Selected = false;
                }
                socialPageBtnItem.Selected = true;
                _lastPageBtnItem = socialPageBtnItem;
                DoShowTabPage(socialPageBtnItem.SubPageType);
            }

        }

        /// <summary>
        /// Creates or reuses one button per key and makes them all visible. Buttons 0 and 2 get a
        /// fixed MarkTxt value; the others get an empty one.
        /// </summary>
        private void RefreshPageBtns()
        {
            for (int i = 0; i < _tabPageBtnKeys.Length; i++)
            {
                var btnItem = UIBindingHelper.GetItem<SocialPageBtnItem>(i, BtnList);
                btnItem.Icon = _tabPageBtnIconNames[i];
                btnItem.BtnTxt = LanguageManager.GetValue(_tabPageBtnKeys[i]);
                btnItem.MarkTxt = (i == 2 ? "128:0" : (i == 0 ? "127:0" : string.Empty));
                btnItem.SubPageType = (SocialSubPageTyp)(i + 1);//按顺序对应SocialSubPageTyp
                btnItem.Hidden = false;
            }
        }

        /// <summary>
        /// None shows every button. Any other type hides every button except the one with that
        /// type; for example, TeamPage leaves only the team button.
        /// </summary>
        private void OnlyShowSubPage(SocialSubPageTyp subPageTyp)
        {
            bool show = subPageTyp == SocialSubPageTyp.None;
            for (int i = 0; i < BtnList.Count; i++)
            {
                var btnItem = BtnList.GetItem(i);
                btnItem.Hidden = !show && (btnItem.SubPageType != subPageTyp);
            }
        }
    }
}
