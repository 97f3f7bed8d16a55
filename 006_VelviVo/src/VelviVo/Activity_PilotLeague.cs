/*
 * Runs an invite-friends page with three tabs: invite tasks, league tasks and a list of invited
 * players. OnBringIn wires the profile update message and the selection events of the three
 * collections, which OnDismiss unhooks. Refresh then rebuilds the tab buttons, avatars, bind state
 * and invite counter, and the remembered tab is clicked to load its content. Tapping a task claims
 * its reward through a blocked server request. Binding a friend's code runs local checks, asks the
 * server for the inviter, confirms in a dialog and then binds through the invite profile, with
 * server failures turned into tips by HandleCode.
 */
using System;
using UnityEngine;
using Dravinix;

namespace VelviVo{
    public class Activity_PilotLeague : AbstractPage{
        private readonly UIBinding.Property<string> _privateInviteCodeProperty = new UIBinding.Property<string>();
        public string InviteCode { get => _privateInviteCodeProperty.GetValue(); set=> _privateInviteCodeProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateInviteInfoProperty = new UIBinding.Property<string>();
        public string InviteInfo { get => _privateInviteInfoProperty.GetValue(); set=> _privateInviteInfoProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateIconMyAvatarProperty = new UIBinding.Property<string>();
        public string IconMyAvatar { get => _privateIconMyAvatarProperty.GetValue(); set=> _privateIconMyAvatarProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateIconFriendAvatarProperty = new UIBinding.Property<string>();
        public string IconFriendAvatar { get => _privateIconFriendAvatarProperty.GetValue(); set=> _privateIconFriendAvatarProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateCanBindProperty = new UIBinding.BoolProperty();
        public bool CanBind { get => _privateCanBindProperty.GetValue(); set=> _privateCanBindProperty.SetValue(value); }
        private readonly UIBinding.IntProperty _privateTabIndexProperty = new UIBinding.IntProperty();
        /// <summary>
        /// The shown tab: 0 is invite tasks, 1 is league tasks and 2 is invited players. It is kept
        /// across returns to the page.
        /// </summary>
        public int TabIndex { get => _privateTabIndexProperty.GetValue(); set=> _privateTabIndexProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateHasPlayerProperty = new UIBinding.BoolProperty();
        public bool HasPlayer { get => _privateHasPlayerProperty.GetValue(); set=> _privateHasPlayerProperty.SetValue(value); }
        private readonly UIBinding.BoolProperty _privateIsChineseProperty = new UIBinding.BoolProperty();
        /// <summary>
        /// Set once in OnCreate from the current language.
        /// </summary>
        public bool IsChinese { get => _privateIsChineseProperty.GetValue(); set=> _privateIsChineseProperty.SetValue(value); }
        public UIBinding.Collection<PilotAcademyTopBtn> TabList { get; } = new UIBinding.Collection<PilotAcademyTopBtn>();
        public UIBinding.Collection<PilotAcademyItem> TaskList { get; } = new UIBinding.Collection<PilotAcademyItem>();
        public UIBinding.Collection<LeaderboardItemContext> PlayerList { get; } = new UIBinding.Collection<LeaderboardItemContext>();
        /// <summary>
        /// Localization keys for the three tab labels, indexed by tab position; Refresh always
        /// builds exactly three tabs.
        /// </summary>
        readonly string[] _tabNames = new string[] { "PilotLeagueTab1", "PilotLeagueTab2", "PilotLeagueTab3" };
        public override void OnCreate()
        {
            IsChinese = LanguageManager.IsChinese();
        }
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            TabList.OnItemSelect += OnTapTabBtn;
            TaskList.OnItemSelect += OnTapTaskItem;
            PlayerList.OnItemSelect += OnTapPlayerItem;
            // A fresh visit starts on the first tab, while a return keeps the last TabIndex.
            if (!IsReturning)
            {
                TabIndex = 0;
            } 
            Refresh();
            // The click goes through OnTapTabBtn, which marks the tab selected and loads its
            // content. This is the only place the player tab loads on entry, because Refresh
            // redraws task tabs only.
            TabList.GetItem(TabIndex).ClickItem();
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            TabList.OnItemSelect -= OnTapTabBtn;
            TaskList.OnItemSelect -= OnTapTaskItem;
            PlayerList.OnItemSelect -= OnTapPlayerItem;
        }
        /// <summary>
        /// Tapping your own row does nothing. Tapping another player opens a leaderboard bubble
        /// carrying that player's alias and ids, plus the chat-info page to open from it. The
        /// selection is cleared in both cases.
        /// </summary>
        private void OnTapPlayerItem(UIBinding.ItemContext item)
        {
            var target = item as LeaderboardItemContext;
            if (target != null && target.PlayerId == Singleton<Dravinix.UserProfile>.Inst.id)
            {
                PlayerList.SelectedItem = null;
                return;
            }
            if (target != null)
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.Right, PageParam.Hash(
                    "alias", target.UserAlias,
                    "playerId", target.PlayerId,
                    "teamId", target.teamId,
                    "ppName", "PopPage_ChatInfo",
                    "posOffset", Vector2.zero));
            }
            PlayerList.SelectedItem = null;
        }
        void OnTapTabBtn(UIBinding.ItemContext item)
        {
            // Moves the highlight from the previously selected tab to the tapped one before
            // switching content.
            var lastSelectTabBtn = TabList.LastSelectedItem as PilotAcademyTopBtn;
            if (lastSelectTabBtn != null)
            {
                lastSelectTabBtn.IsSelect = false;
            }
            var seletTabBtn = item as PilotAcademyTopBtn;
            if (seletTabBtn != null)
            {
                seletTabBtn.IsSelect = true;
            }
            // PositionIndex picks the content; an index beyond 2 only changes TabIndex.
            TabIndex = item.PositionIndex;
            switch (TabIndex)
            {
                case 0:
                    RefreshTask(true);
                    return;
                case 1:
                    RefreshTask(false);
                    return;
                case 2:
                    RefreshInvitePlayers();
                    return;
            }
        }
        /// <summary>
        /// Re-renders the current tab only when it is a task tab. The player tab changes only on a
        /// tab click, which requests the list from the server.
        /// </summary>
        private void RefreshTaskTab() {
            switch (TabIndex)
            {
                case 0:
                    RefreshTask(true);
                    break;
                case 1:
                    RefreshTask(false);
                    break;
            }
        }
        void OnTapTaskItem(UIBinding.ItemContext item)
        {
            // The tab comes from the last selected tab button, so passing tabIndex == 0 to
            // GetTaskState selects invite tasks and any other tab selects league tasks.
            var tabIndex = TabList.LastSelectedItem.PositionIndex;
            var taskIndex = item.PositionIndex;
            var state = Dravinix.ProfileMgr.InviteProfile.GetTaskState(tabIndex == 0,item.PositionIndex, out var finishNum);
            switch (state)
            {
                case Dravinix.RewardTaskState.Received:
                    MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
                    break;
                case Dravinix.RewardTaskState.Unfinished:
                    MonoSingletonAC<TipsMgr>.Inst.Create("Unfinished");
                    break;
                case Dravinix.RewardTaskState.Receivable:
                    // The claim request carries the tab and task indices. Its success callback
                    // only logs analytics with the finished count read before the request, and it
                    // updates no UI itself.
                    Client.BlockedRequest("InviteLogic:ReceiveTask", tabIndex, taskIndex)
                        .OnRequestSuccess(result =>
                        {
                            GA.GameAnalysis.GA_PilotLeague_ReceiveTask(tabIndex, taskIndex, finishNum);
                        });
                    break;
            }
            TaskList.SelectedItem = null;
        }
        /// <summary>
        /// Builds one item per configured task of the chosen list, reusing entries by index and
        /// trimming the rest. Invite tasks show TargetAmount in their description, while league
        /// tasks show Data. A rank-point task shows that amount as a military rank name instead of
        /// a number.
        /// </summary>
        void RefreshTask(bool isInvite)
        {
            var tasks = isInvite ? CfgDataCollection.GetInviteCfgData().InviteTaskList : CfgDataCollection.GetInviteCfgData().LeagueTaskList;
            for (var i = 0; i < tasks.Count; i++)
            {
                var task = tasks[i];
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademyItem>(i, TaskList);
                var state = Dravinix.ProfileMgr.InviteProfile.GetTaskState(isInvite,i, out var finishNum);
                var taskAmount = isInvite ? task.TargetAmount : task.Data;
                var rankUp = task.Type == Dravinix.InviteTaskType.AccumulatedRankPointInc;
                var amountStr = rankUp ? LocalizeUtils.GetMilitaryRank(taskAmount) : taskAmount.ToString();
                // The key is InviteTask_ followed by the task type's enum name, and a null lookup
                // becomes an empty string.
                item.Des = LanguageManager.GetValue($"InviteTask_{task.Type}", amountStr) ?? "";
                // Clamps progress to the target so the bar and text never pass full. For example,
                // 7 finished against a target of 5 shows 5/5 and a progress of 1.0.
                finishNum = Mathf.Min(finishNum, task.TargetAmount);
                item.TextColor = Color.white;
                item.ProgressNum = finishNum * 1f / task.TargetAmount;
                item.ProgressStr = string.Format("{0}/{1}", finishNum, task.TargetAmount);
                item.SetUpRwdList(task.Rewards);
                // Any state other than Receivable or Received falls to the gray Unfinished button.
                switch (state)
                {
                    case Dravinix.RewardTaskState.Receivable:
                        item.BtnText = LanguageManager.GetValue("Receive");
                        item.BtnIcon = "H_BTN_Orange_S";
                        break;
                    case Dravinix.RewardTaskState.Received:
                        item.BtnText = LanguageManager.GetValue("Received");
                        item.BtnIcon = "Icon_Box_2";
                        break;
                    default:
                        item.BtnText = LanguageManager.GetValue("Unfinished");
                        item.BtnIcon = "H_BTN_Gray_S";
                        break;
                }
            }
            PageHepler.RemoveMoreoutItem(tasks.Count, TaskList);
        }

        /// <summary>
        /// Asks the invite profile to reload the invited players and fills the list only in the
        /// success callback, so a failed request leaves the list as it was. At most the config's
        /// Num players are shown, ranked by their order in the returned list; with a Num of 10 and
        /// 12 players, the first 10 appear.
        /// </summary>
        private void RefreshInvitePlayers()
        {
            Dravinix.ProfileMgr.InviteProfile.RefreshPlayers().OnRequestSuccess(result =>
            {
                var playerList = Dravinix.ProfileMgr.InviteProfile.InvitePlayers;
                var count = Mathf.Min(CfgDataCollection.GetInviteCfgData().Num, playerList.Count);
                for (int i = 0; i < count; i++)
                {
                    var player = playerList[i];
                    var item = UIBinding.UIBindingHelper.GetItem<LeaderboardItemContext>(i, PlayerList);
                    item.Rank = i + 1;
                    item.RankSprite = UIDataUtils.GetRankIcon(item.Rank);
                    item.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(player.Medal));
                    item.UserAlias = player.UserAlias;
                    item.VSPoint = player.Medal;
                    item.Level = player.Level;
                    item.BKGColor = Color.white;
                    item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(i,false);
                    item.PlayerId = player.Id;
                    item.teamId = player.TeamId;
                    // Vip is compared with the server timestamp, so a player counts as VIP while
                    // that value is later than the server time.
                    item.IsVip = player.Vip > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    // The alias style depends on the VIP flag and on whether SMTicket equals 1.
                    item.AliasType = PageHepler.GetAliasType(item.IsVip, player.SMTicket == 1);
                    item.Active = true;
                }

                PageHepler.RemoveMoreoutItem(count, PlayerList);
            });
        }
        /// <summary>
        /// Rebuilds the header state shared by all tabs. Each task tab's badge shows its claimable
        /// reward count from the invite profile, and the player tab's badge is always zero.
        /// </summary>
        void Refresh()
        {
            for (int i = 0; i < 3; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademyTopBtn>(i, TabList);
                item.BtnName = LanguageManager.GetValue(_tabNames[i]);
                item.MarkKey = i == 2 ? 0 : Dravinix.ProfileMgr.InviteProfile.GetRewardCount(i == 0);
            }
            PageHepler.RemoveMoreoutItem(3, TabList);
            IconMyAvatar = UIDataUtils.GetAvatarSprite(Dravinix.Singleton<Dravinix.UserProfile>.Inst.UserAvatar);
            HasPlayer = Dravinix.ProfileMgr.InviteProfile.InviteCnt > 0;
            var friendAvatar = Dravinix.ProfileMgr.InviteProfile.InviterAvatar;
            var isBound = Dravinix.ProfileMgr.InviteProfile.IsBound;
            var checkLevel = CheckLevel();
            var checkTime = CheckTime();
            // Binding is offered while the account is still new by either time or level, and only
            // if no inviter is bound yet. For example, a player above the level limit but created
            // fewer than Day days ago can still bind.
            var canBind = (checkTime || checkLevel) && !isBound;
            CanBind = canBind;
            IconFriendAvatar = isBound ? UIDataUtils.GetAvatarSprite(friendAvatar) : string.Empty;
            TabList.SelectedItem = null;
            var inviteCnt = Dravinix.ProfileMgr.InviteProfile.InviteCnt;
            var maxPlayerCnt = CfgDataCollection.GetInviteCfgData().Num;
            // The counter caps the invite count at the configured maximum; 12 invites with a Num
            // of 10 reads 10/10.
            if (inviteCnt > maxPlayerCnt)
            {
                inviteCnt = maxPlayerCnt;
            }
            InviteInfo = $"{LanguageManager.GetAddColonValue("InviteFriends")}{inviteCnt}/{maxPlayerCnt}";
            // Redraws the open task tab, so a profile update refreshes its progress and buttons.
            RefreshTaskTab();
        }

        /// <summary>
        /// True while the trusted client time is earlier than the account creation time plus the
        /// configured Day days. An unparsable creation time also returns true.
        /// </summary>
        private bool CheckTime()
        {
            if (!DateTime.TryParse(Dravinix.Singleton<Dravinix.UserProfile>.Inst.CreateAt,out var createTime))
            {
                return true;
            }
            var day = CfgDataCollection.GetInviteCfgData().Day;
            return MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime < createTime.AddDays(day);
        }
        /// <summary>
        /// True while the player's level is below the configured Level limit.
        /// </summary>
        private bool CheckLevel()
        {
            return Dravinix.Singleton<Dravinix.UserProfile>.Inst.Level < CfgDataCollection.GetInviteCfgData().Level;
        }
        /// <summary>
        /// Local checks run in order: eligibility window, empty code, then the player's own code,
        /// each stopping with a tip. The own-code check compares the decoded input with the value
        /// InviteProfile derives from the player's id. The server then resolves the code to the
        /// inviter, and Okay in the confirmation dialog binds the typed code; on success the page
        /// refreshes, the success pop page opens and analytics are logged.
        /// </summary>
        public void OnTapBind()
        {
            if (!CheckTime() && !CheckLevel())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_7");
                return;
            }
            if (string.IsNullOrEmpty(InviteCode))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_1");
                return;
            }

            if (Dravinix.TagUtils.Decode(InviteCode) == Dravinix.InviteProfile.CalcConfusePlayerId(Dravinix.Singleton<Dravinix.UserProfile>.Inst.id))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_3");
                return;
            }
            
            Client.BlockedRequest("InviteLogic:GetInviterInfo", InviteCode)
                .OnRequestCompleted(result =>
                {
                    if (!result.Success)
                    {
                        HandleCode(result.Code);
                        return;
                    }
                    // A successful reply with no InviterInfo dictionary ends silently.
                    var inviterInfo = Dravinix.DataUtil.TryGetDictionary(result, "InviterInfo");
                    if (inviterInfo == null)
                    {
                        return;
                    }
                    var inviterId = int.Parse(inviterInfo["id"].ToString());
                    var userAlias = (string)inviterInfo["UserAlias"];
                    // Rebuilds a code string from the inviter's numeric id for the confirmation
                    // text, instead of echoing the typed code.
                    var inviteCodeStr = Dravinix.TagUtils.Encode(inviterId, 9);
                    DialogPage.Show("Tip", LanguageManager.GetValue("BindFriendConfirmMsg",
                        LocalizeUtils.FormatStringHighlight(userAlias, "#4E658C"),LocalizeUtils.FormatStringHighlight(inviteCodeStr, "#4E658C")), "", "Cancel", null, "Okay", () =>
                    {
                        Dravinix.ProfileMgr.InviteProfile.Bind(InviteCode)
                            .OnRequestCompleted(a =>
                            {
                                if (a.Success)
                                {
                                    Refresh();
                                    PageMgr.ShowPopPage("PopPage_InvitePilotSuccess", PageParam.Hash("userAlias", userAlias));
                                    GA.GameAnalysis.GA_PilotLeague_Bind();
                                }
                                else
                                {
                                    HandleCode(a.Code);
                                }
                            });
                    }, true, true, leftBtnImage:"H_BTN_Red_S");
                });
        }
        /// <summary>
        /// Maps server result codes to tip keys. Two codes share InvitationCodeTip_2, one shares
        /// the tip of the local own-code check, and any unlisted code shows nothing.
        /// </summary>
        void HandleCode(int code)
        {
            switch (code)
            {
                case -50410:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_3");
                    break;
                case -50412:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_4");
                    break;
                case -50413:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_6");
                    break;
                case -50416:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_7");
                    break;
                case -50414:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_10");
                    break;
                case -50411:
                case -50004:
                    MonoSingletonAC<TipsMgr>.Inst.Create("InvitationCodeTip_2");
                    break;
            }
        }
        public void OnTapInvite()
        {
            // Passes the share type constant defined on PopPage_InvitePilot to the invite pop
            // page.
            PageMgr.ShowPopPage("PopPage_InvitePilot", PageParam.Hash("shareType",PopPage_InvitePilot.EF5ShareType));
        }
        public void OnTapFriend()
        {
            // Shows the bound inviter's profile from InviterId, opened with the chat-info page.
            Dravinix.MonoSingletonAC<Dravinix.PlayerProfilePool>.Inst.ShowPlayerInfo(Dravinix.ProfileMgr.InviteProfile.InviterId, "PopPage_ChatInfo");
        }
        public void OnTapInfo()
        {
            // Passes four title and rule-text key pairs, one per info section.
            PageHepler.ShowInfoPage("BindFriend", "BindFriendRuleMsg",
                "InviteFriends", "InviteFriendsRuleMsg",
                "LeagueTask", "LeagueTaskRuleMsg",
                "InvitedFriendList", "InvitedFriendListRuleMsg");
        }
    }   
}
