/*
 * Runs the team chat sub-page. It binds team details (avatar, name, medal points, online count,
 * gift, chest, territory timer, donation button) to the UI and sends text, emoji, battle-detail
 * and plane-share messages to the team conversation. OnBringIn fills this state and subscribes to
 * "TeamProfileUpdate" and "UpdateConvMsg", and OnDismiss removes the same handlers and marks the
 * conversation read. Update runs every frame: it counts off-screen donation requests for the two
 * jump buttons and checks online members and the territory countdown, and about once per second it
 * refreshes timers and the donation button. UpdateRealyMsg merges stored messages with donation
 * messages, orders them by server time and hands them to FakeChatItemMgr.
 */
#define USE_TALKINGDATA

using System.Collections.Generic;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Common;
using Dravinix.Realtime;
using VelviVo;
using LanviRoClient;
using Dravinix.MiniJSON;

namespace VelviVo
{
    public class Social_Team : Social_Message
    {
        /// <summary>
        /// Resized by UpdateChatScrollSize, which does nothing while this is unassigned.
        /// </summary>
        public RectTransform chatScrollRect;

        /// <summary>
        /// Time.time of the last per-second tick. Starting at 0, the first tick happens once
        /// Time.time passes 1 second.
        /// </summary>
        private float _lastUpdateTime;
        
        private readonly UIBinding.Property<string> _privateTeamAvatarProperty = new UIBinding.Property<string>();

        public string TeamAvatar
        {
            get => _privateTeamAvatarProperty.GetValue();
            set => _privateTeamAvatarProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateTeamNameProperty = new UIBinding.Property<string>();

        public string TeamName
        {
            get => _privateTeamNameProperty.GetValue();
            set => _privateTeamNameProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateOnlineStatusProperty = new UIBinding.Property<string>();

        public string OnlineStatus
        {
            get => _privateOnlineStatusProperty.GetValue();
            set => _privateOnlineStatusProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateTeamMedalProperty = new UIBinding.IntProperty();

        public int TeamMedal
        {
            get => _privateTeamMedalProperty.GetValue();
            set => _privateTeamMedalProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateCanRequestDonationProperty = new UIBinding.BoolProperty();

        public bool CanRequestDonation
        {
            get => _privateCanRequestDonationProperty.GetValue();
            set => _privateCanRequestDonationProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateTopOneClickNumProperty = new UIBinding.IntProperty();

        public int TopOneClickNum
        {
            get => _privateTopOneClickNumProperty.GetValue();
            set => _privateTopOneClickNumProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateBottomOneClickNumProperty = new UIBinding.IntProperty();

        public int BottomOneClickNum
        {
            get => _privateBottomOneClickNumProperty.GetValue();
            set => _privateBottomOneClickNumProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateDonationButtonTextProperty = new UIBinding.Property<string>();

        public string DonationButtonText
        {
            get => _privateDonationButtonTextProperty.GetValue();
            set => _privateDonationButtonTextProperty.SetValue(value);
        }
        
        /// <summary>
        /// Besides showing the gift, Gift.Visible decides how far UpdateChatScrollSize pulls the
        /// chat area down.
        /// </summary>
        public GiftModel Gift { get; set; } = new GiftModel();

        public TeamChestModel TeamChest { get; set; } = new TeamChestModel();
        
        private readonly UIBinding.Property<string> _privateWorldChestLeftTimeProperty = new UIBinding.Property<string>();

        public string WorldChestLeftTime
        {
            get => _privateWorldChestLeftTimeProperty.GetValue();
            set => _privateWorldChestLeftTimeProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateHasTerritoryRewardProperty = new UIBinding.BoolProperty();

        public bool HasTerritoryReward
        {
            get => _privateHasTerritoryRewardProperty.GetValue();
            set => _privateHasTerritoryRewardProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<bool> _privateHasPrivilegeProperty = new UIBinding.Property<bool>();

        public bool HasPrivilege
        {
            get => _privateHasPrivilegeProperty.GetValue();
            set => _privateHasPrivilegeProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateSeasonNameProperty = new UIBinding.Property<string>();

        public string SeasonName
        {
            get => _privateSeasonNameProperty.GetValue();
            set => _privateSeasonNameProperty.SetValue(value);
        }
        
        /// <summary>
        /// When true, the chat area reaches the top edge and CheckTerritoryCountdown is allowed to
        /// run.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateOnlyChatProperty = new UIBinding.BoolProperty();

        public bool OnlyChat
        {
            get => _privateOnlyChatProperty.GetValue();
            set => _privateOnlyChatProperty.SetValue(value);
        }

        /// <summary>
        /// Returns false without any request while team chat is forbidden. Otherwise it returns
        /// true once the request finishes, whatever the request's result. For emoji the text is
        /// parsed as a numeric emoji id, so non-numeric text would throw in int.Parse.
        /// </summary>
        public override async UniTask<bool> SendMsg(string text, bool containFilterWorld)
        {
            if (ProfileMgr.ChatProfile.IsForbidden(SocialChatType.TEAM_CHAT))
            {
                return false;
            }
            // IsEmoji is captured before the await so that the analytics branch matches the
            // message that was actually sent.
            var isSendEmoji = IsEmoji;
            await Client.BlockedRequest("ChatLogic:SendTeamMsg", Json.Serialize(MessageUtils.GetChatMsg(text, containFilterWorld, IsEmoji)),
                ProfileMgr.TeamProfile.ConvId);
            if (isSendEmoji)
            {
                GA.GameAnalysis.GA_Emoji(CfgDataCollection.GetEmojiCfgData()
                    .GetEmojiDataById(int.Parse(text)).Type, text); 
            }

            return true;
        }

        /// <summary>
        /// Unlike SendMsg, the return value follows the server result, and OneClickDirect runs only
        /// when the request succeeds.
        /// </summary>
        protected override async UniTask<bool> SendBattleDetailMsg(string text)
        {
            if (ProfileMgr.ChatProfile.IsForbidden(SocialChatType.TEAM_CHAT))
            {
                return false;
            }

            var isSuccess = false;
            var result = await Client.BlockedRequest("ChatLogic:SendTeamMsg",
                Json.Serialize(MessageUtils.GetBattleDetailMsg(text)),
                ProfileMgr.TeamProfile.ConvId);
            if (result.Success)
            {
                OneClickDirect();
                isSuccess = true;
            }

            return isSuccess;
        }

        protected override async UniTask<bool> SendSharePlaneMsg()
        {
            if (ProfileMgr.ChatProfile.IsForbidden(SocialChatType.TEAM_CHAT))
            {
                return false;
            }

            var result = await Client.BlockedRequest("ChatLogic:SendTeamMsg",
                Json.Serialize(MessageUtils.GetPlaneShareMsg()),
                ProfileMgr.TeamProfile.ConvId);
            return result.Success;
        }
        
        public override void OnBringIn()
        {
            base.OnBringIn();
            // TryPopGet reads and removes the "onlyShowTeam" parameter. Without it, the previous
            // OnlyChat is kept only when returning to the page, and otherwise it becomes false.
            OnlyChat = Param.TryPopGet("onlyShowTeam", IsReturning && OnlyChat);
            // Must run before HasPrivilege is computed below, because when in a team it sets
            // CanRequestDonation, which that line reads.
            UpdateTeamInfo();
            // Paired with RemoveListener in OnDismiss using the same method groups. Without that
            // pairing, each bring-in would stack another handler.
            Messenger.AddListener("TeamProfileUpdate", UpdateTeamInfo);
            Messenger<int, bool>.AddListener("UpdateConvMsg", UpdateConvMsg);
            ProfileMgr.LocalUserProfile.CheckedTeamChatPageThisWeek = true;
            HasTerritoryReward = ProfileMgr.TerritoryProfile.GetCanReceiveReward() > 0;
            HasPrivilege = ProfileMgr.SeasonManualProfile.HasPrivilege() && !CanRequestDonation; //优先级比旗帜代币低，所以有申请货币按钮的时候，就有旗帜代币按钮了
            if (HasPrivilege)
            {
                SeasonName = "S" + ProfileMgr.SeasonManualProfile.GetSeasonId();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("TeamProfileUpdate", UpdateTeamInfo);
            Messenger<int, bool>.RemoveListener("UpdateConvMsg", UpdateConvMsg);
            // The conversation is marked read only while the page object is still active in the
            // hierarchy.
            if (gameObject.activeInHierarchy)
            {
                IMMgr.Inst.ReadConv(ProfileMgr.TeamProfile.ConvId);
            }
            base.OnDismiss(destroyed);
        }

        public override void Update()
        {
            base.Update();
            // The counters are rebuilt from zero every frame, so they always match the current
            // scroll state.
            BottomOneClickNum = 0;
            TopOneClickNum = 0;
            for (var i = 0; i < FakeChatItemMgr.Length; i++)
            {
                var item = FakeChatItemMgr.FakeChatItems[i];
                // A positive VisibleIndex counts toward the top button and a negative one toward
                // the bottom button. Zero counts toward neither.
                if (item.IsDonationMsg && item.VisibleIndex != 0)
                {
                    if (item.VisibleIndex > 0)
                    {
                        TopOneClickNum++;
                    }
                    else
                    {
                        BottomOneClickNum++;
                    }
                }
            }

            // Throttles the heavier refreshes to about once per second. For example, with the last
            // tick at 4.2 and Time.time at 5.3, the gap of 1.1 is over 1, so the tick runs and
            // stores 5.3.
            if (Time.time - _lastUpdateTime > 1f)
            {
                _lastUpdateTime = Time.time;
                UpdatePerSec();
                TerritoryStatePerSec();
            }
            // These two checks run on every frame, not just on the per-second tick.
            CheckOnline();
            CheckTerritoryCountdown();
        }

        void UpdateConvMsg(int convId, bool isNewMsg)
        {
            if (convId == ProfileMgr.TeamProfile.ConvId)
            {
                UpdateMsg();
            }
        }

        /// <summary>
        /// realyIndex is advanced once for each item added, so the caller gets back the next free
        /// slot.
        /// </summary>
        protected override void UpdateRealyMsg(ref int realyIndex)
        {
            TextInterceptionMgr.Init(true);
            BubbleManager.Inst.HideCurrentBubble();
            var messages = IMMgr.Inst.GetMsgs(ProfileMgr.TeamProfile.ConvId);
            var dicts = new List<Dictionary<string, object>>(messages?.Count ?? ProfileMgr.TeamProfile.DonationMessages.Count);
            if (messages != null)
            {
                foreach (var message in messages)
                {
                    dicts.Add(message.MsgDict);
                }
            }
            // Donation messages are appended after the conversation messages, and the sort below
            // interleaves them by time.
            dicts.AddRange(ProfileMgr.TeamProfile.DonationMessages);
            if (dicts.Count > 0)
            {
                // Sorts by ServerTimestamp in ascending order, and a missing timestamp counts as
                // 0, so such entries come first. List.Sort is not stable, so entries with equal
                // timestamps may swap.
                dicts.Sort((x, y) => x.GetMessageContent("ServerTimestamp", 0L).CompareTo(y.GetMessageContent("ServerTimestamp", 0L)));
            
                foreach (var message in dicts)
                {
                    // Items taken as custom items still use an index but skip the text height
                    // measurement.
                    if (FakeChatItemMgr.TryAddCustomItem(realyIndex,message,SocialPage.SocialSubPageTyp.TeamPage))
                    {
                        realyIndex++;
                        continue;
                    }
                    
                    var text = message.GetMessageContent("TextContent", null as string);
                    // Height depends only on the text, so each distinct text is measured once. The
                    // "Team:" prefix separates these keys from keys with other prefixes in the
                    // shared Social_Chat.CachedMsgHeight dictionary.
                    var cacheKey = $"Team:{text}";
                    if (!Social_Chat.CachedMsgHeight.ContainsKey(cacheKey))
                    {
                        // The cached height is the preferred text height at the component's width
                        // plus OffsetY. For example, 60 plus an OffsetY of 40 stores 100.
                        MsgTextComponent.text = text;
                        TextInterceptionMgr.Init(true);
                        var height = TextInterceptionMgr.Inst.GetTextPreferredRectSize(MsgTextComponent.text,
                                         MsgTextComponent.rectTransform.rect.size.x).y + OffsetY;
                        Social_Chat.CachedMsgHeight.Add(cacheKey, height);
                    }

                    FakeChatItemMgr.AddFakeItem(realyIndex, Social_Chat.CachedMsgHeight[cacheKey], message);
                    realyIndex++;
                }

                // Runs only when at least one message exists, so an empty conversation is not
                // marked read here.
                if (gameObject.activeInHierarchy)
                {
                    IMMgr.Inst.ReadConv(ProfileMgr.TeamProfile.ConvId);
                }
            }
        }

        /// <summary>
        /// Starts at 1. UpdateTeamInfo reuses it to redraw the label without recounting.
        /// </summary>
        private int _lastOnlineCount = 1;

        /// <summary>
        /// Returns early when there is no internet, the user is not in a team, or the team has one
        /// member or fewer. In those cases the label keeps its previous value.
        /// </summary>
        private void CheckOnline()
        {
            if (!Utility.InternetReachabe)
            {
                return;
            }

            if (!UserProfile.Inst.InTeam)
            {
                return;
            }

            if (ProfileMgr.TeamProfile.TeamMemberCount <= 1)
            {
                return;
            }

            var members = ProfileMgr.TeamProfile.TeamMembers;
            var count = 0;
            foreach (var keyPair in members)
            {
                if (OnlineStateMgr.IsOnline(keyPair.Key))
                {
                    count++;
                }
            }

            UpdateOnlineState(count);
        }

        private void UpdateOnlineState(int count)
        {
            // The count is clamped to between 1 and TeamMemberCount, while the label's denominator
            // is TeamCount. For example, a count of 0 in a 5-member team shows 1.
            _lastOnlineCount = Mathf.Clamp(count, 1, ProfileMgr.TeamProfile.TeamMemberCount);
            OnlineStatus = LanguageManager.GetValue("OnlineNumber") + _lastOnlineCount + "/" +
                           ProfileMgr.TeamProfile.TeamCount;
        }

        /// <summary>
        /// Does nothing when the user is not in a team, so the bound team fields keep their
        /// previous values.
        /// </summary>
        void UpdateTeamInfo()
        {
            if (UserProfile.Inst.InTeam)
            {
                UpdateButtonState();
                UpdateTeamGift();
                UpdateOnlineState(_lastOnlineCount);
                UpdateMsg();
            }
        }

        private void UpdateTeamGift()
        {
            // If the list is null, Gift is left unchanged but the chat size is still recomputed.
            // Only the first gift is set up, while the count shows all of them.
            var gifts = ProfileMgr.TeamProfile.GetTeamGifts();
            if (gifts != null)
            {
                Gift.Visible = gifts.Count > 0;
                Gift.GiftCount = gifts.Count;

                if (gifts.Count > 0)
                {
                    var data = gifts[0];
                    Gift.SetUp(data);
                }
            }
            UpdateChatScrollSize();
        }

        private void UpdateChatScrollSize()
        {
            if (!chatScrollRect)
            {
                return;
            }
            // The bottom inset is fixed, and the top depends on OnlyChat and the gift. For
            // example, with OnlyChat false and the gift visible, offsetMax.y is -150 - 170 = -320.
            var offsetMin = new Vector2(0f, 145f);
            var offsetMax = OnlyChat ? Vector2.zero : new Vector2(0f, -150f);
            if (Gift.Visible)
            {
                offsetMax.y -= 170f;
            }
            chatScrollRect.offsetMin = offsetMin;
            chatScrollRect.offsetMax = offsetMax;
        }

        void UpdateButtonState()
        {
            // Only the boolean from CanRequest is used here, and its out code is discarded.
            var yetRequest = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationRequestProfile
                .CanRequest(out _);
            CanRequestDonation = yetRequest;
            //Avatar
            TeamAvatar = ProfileMgr.TeamProfile.TeamAvatar;
            TeamName = ProfileMgr.TeamProfile.TeamName;
            TeamMedal = ProfileMgr.TeamProfile.TeamPoint;
        }

        private void TerritoryStatePerSec()
        {
            var time = TimeManager.Inst.ServerTimestamp;
            // The period is the number of seconds since the Monday of the current week, using the
            // PRC zone offset. For example, 1.5 days into the week gives 129600.
            var first = TimeUtil.GetMondayTimestamp(time, TimeManager.PRCZoneOffsetSeconds);
            var period = (float)(time - first); 
            var region = ProfileUtils.GetServerRegion();
            TerritoryUtils.GetTerritoryDisplayState_UI(region, period, false, out var stateStr, out var timeStr, out _);
            WorldChestLeftTime = stateStr + timeStr;
        }
        
        /// <summary>
        /// The per-second tick, which does nothing while the user is not in a team.
        /// </summary>
        private void UpdatePerSec()
        {
            if (!UserProfile.Inst.InTeam)
            {
                return;
            }
            TeamChest.UpdateTeamChest();

            Gift.UpdatePerSec();

            if (!CanRequestDonation)
            {
                // If the cooling time is at or below zero, requests are enabled again. Otherwise
                // the button shows the remaining time, formatted.
                var coolingTime = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id)?.DonationRequestProfile.RequestCoolingTime;
                if (coolingTime <= 0)
                {
                    CanRequestDonation = true;
                }
                else
                {
                    DonationButtonText = TimeFormatter
                        .FormatTime(ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationRequestProfile.RequestCoolingTime);
                }
            }

            // When requests were just re-enabled above, the button gets the request text in the
            // same tick.
            if (CanRequestDonation)
            {
                DonationButtonText = LanguageManager.GetValue("RequestMsg");
            }

            // Recomputed every second because CanRequestDonation can change during the tick.
            HasPrivilege = ProfileMgr.SeasonManualProfile.HasPrivilege() && !CanRequestDonation; //优先级比旗帜代币低，所以有申请货币按钮的时候，就有旗帜代币按钮了
            if (HasPrivilege)
            {
                SeasonName = "S" + ProfileMgr.SeasonManualProfile.GetSeasonId();
            }

            ProfileMgr.TeamProfile.TryRefreshTeamAvatar();
        }

        #region 按钮回调

        public void OnTapMyTeam()
        {
            PageMgr.ShowPopTabPage("PopPage_Team", "Team_TeamInfo", PageParam.Hash("Team", ProfileMgr.TeamProfile));
        }

        /// <summary>
        /// While the user is in a group, it shows a tip and stays on this page. Otherwise it clears
        /// the parent SocialPage's only-team flag before switching to TerritoryPage.
        /// </summary>
        public void OnTapWorldBattle()
        {
            if (GroupMgr.Inst.CurrentGroup != null)
            {
                TipsMgr.Inst.Create("JoinEmpireWarFailedTip", Color.white);
                return;
            }

            var socialPage = ParentPage as SocialPage;
            if (socialPage != null)
            {
                socialPage.MarkOnlyShowTeam(false);
            }
            PageMgr.ShowBasePage("TerritoryPage");
        }

        public void OnTapReward()
        {
            PageMgr.ShowPopPage("PopPage_TerritoryReward");
        }

        /// <summary>
        /// Code 1 and code 2 each show their own tip, and any other refusal code shows nothing.
        /// </summary>
        public void OnTapDonateRequest()
        {
            var yetRequest = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationRequestProfile
                .CanRequest(out var code);
            if (yetRequest)
            {
                PageMgr.ShowPopPage("PopPage_DonateRequest");
              
            }
            else if (code == 1)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("NewerCanotRequest"));
            }
            else if (code == 2)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("DonationRequestLater"));
            }
        }

        public void OnTapJoinRequest()
        {
            PageMgr.ShowPopPage("PopPage_JoinTeamRequest");
        }

        public void OnTapTeamLog()
        {
            PageMgr.ShowPopPage("PopPage_TeamLog");
        }

        /// <summary>
        /// Collects the bottom normalized positions of donation items below the view and sorts them
        /// with QuikSort. It then tweens over 0.5 s to the first one below the current position,
        /// where 0 is the bottom of a ScrollRect. If no item qualifies, nothing moves.
        /// </summary>
        public void BottomOneClickDirect()
        {
            var height = new List<float>();;
            for (var i = 0; i < FakeChatItemMgr.Length; i++)
            {
                var item = FakeChatItemMgr.FakeChatItems[i];
                if (item.IsDonationMsg && item.VisibleIndex != 0 && item.VisibleIndex < 0)
                {
                    height.Add(item.BottomVerticalNormalizedPos);    
                }
            }

            height.QuikSort((left, right) => left < right);

            foreach (var target in height)
            {
                if (target < ScrollRect.verticalNormalizedPosition)
                {
                    ScrollRect.DOVerticalNormalizedPos(target, 0.5f);
                    // The break ensures only one tween is started for each tap.
                    break;
                }
            }
        }
        
        public void TopOneClickDirect()
        {
            var height = new List<float>();;
            for (var i = 0; i < FakeChatItemMgr.Length; i++)
            {
                var item = FakeChatItemMgr.FakeChatItems[i];
                // Like the bottom version, only donation requests above the viewport can be
                // targets. Sorted descending, the first one above the current
                // position is the nearest.
                if (item.IsDonationMsg && item.VisibleIndex != 0 && item.VisibleIndex > 0)
                {
                    height.Add(item.TopVerticalNormalizedPos);    
                }
            }

            // Mirrors the bottom version: it uses top positions and the reversed comparison, and
            // the target must lie above the current position.
            height.QuikSort((left, right) => left > right);

            foreach (var target in height)
            {
                if (target > ScrollRect.verticalNormalizedPosition)
                {
                    ScrollRect.DOVerticalNormalizedPos(target, 0.5f);
                    break;
                }
            }
        }

        #endregion
        

        /// <summary>
        /// Runs when the user scrolls to the top. If the first loaded message already has the
        /// conversation's minimum id, it stops. Otherwise it asks IMMgr to load local messages from
        /// that message's id.
        /// </summary>
        public override void OnScrollRefresh()
        {
            var convId = ProfileMgr.TeamProfile.ConvId;
            var messages = IMMgr.Inst.GetMsgs(convId);
            if (messages != null)
            {
                var fist = messages[0];
                if (fist.id == IMMgr.Inst.GetMinMsgId(convId))
                {
                    return;
                }
                IMMgr.Inst.LoadLocalMsg(convId, fist.id);
            }
        }

        /// <summary>
        /// Keeps the countdown popup so that it is opened once and then updated while it remains
        /// shown.
        /// </summary>
        private PopPage_TerritoryCountTime _countTmPage;

        /// <summary>
        /// Acts only in OnlyChat mode with an existing group and no more than 10 seconds left. For
        /// example, 7 left shows 7, and -2 left shows 0 because of the Mathf.Max.
        /// </summary>
        private void CheckTerritoryCountdown()
        {
            if (!OnlyChat)
            {
                return;
            }

            if (!TBGroupMgr.Exist())
            {
                return;
            }
            var group = TBGroupMgr.Inst.GetMyGroup();
            if (group == null)
            {
                return;
            }

            var timeLeft = group.GetLeftTime();
            if (timeLeft > 10)
            {
                return;
            }
            if (_countTmPage == null || !_countTmPage.Shown)
            {
                _countTmPage = PageMgr.ShowBlockPage("PopPage_TerritoryCountTime") as PopPage_TerritoryCountTime;
            }

            if (_countTmPage != null)
            {
                _countTmPage.SetTime(Mathf.Max(0, timeLeft));
            }
        }
    }
}
