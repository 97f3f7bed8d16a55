/*
 * Drives the anniversary squad event page. On bring-in it reads the squad and event profiles and
 * shows one of two views. If the player has a squad, it shows the four member slots, the player
 * and squad levels, and two reward tracks. Otherwise it shows preview rewards and a lobby of
 * joinable squads fetched from the server. Two messenger events rerun InitPage while the page is
 * shown, and a once-per-second timer shows the remaining time; OnDismiss removes both listeners
 * and cancels the timer. Most tap handlers do nothing unless isActOpen is true, and that flag is
 * set on bring-in and cleared once the timer finds no time left.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

namespace VelviVo
{
    public class Anniversary_Squad : AbstractPage
    {
        [Bindable] public bool HasSquad { get; set; }

        [Bindable] public string SquadId { get; set; }

        [Bindable] public string SquadCount { get; set; }

        [Bindable] public int MyLevel { get; set; }

        [Bindable] public int SquadLevel { get; set; }

        [Bindable] public string UpgradeTip { get; set; }

        [Bindable] public bool CanReceiveAll { get; set; }

        [Bindable] public bool IsRandomMax { get; set; }

        [Bindable] public bool IsCaptain { get; set; }

        [Bindable] public bool UpgradeVisible { get; set; }

        [Bindable] public string RandomJoinTxt { get; set; }

        [Bindable] public bool IsLockQuit { get; set; }

        [Bindable] public bool NoItem { get; set; }

        [Bindable] public string LeftTime { get; set; }

        [Bindable] public int ApplyCnt { get; set; }

        [Bindable] public string NoSquadTip { get; set; }
        [Bindable] public string UpgradeNeed { get; set; }

        [Bindable] public Collection<PreviewSquadReward> SingleRwds { get; } = new Collection<PreviewSquadReward>();

        [Bindable] public Collection<PreviewSquadReward> SquadRwds { get; } = new Collection<PreviewSquadReward>();

        [Bindable] public Collection<AnniversaryRewardItem> SingleRwdList { get; } = new Collection<AnniversaryRewardItem>();

        [Bindable] public Collection<AnniversaryRewardItem> SquadRwdList { get; } = new Collection<AnniversaryRewardItem>();

        [Bindable] public Collection<AnniversarySquadItem> SquadList { get; } = new Collection<AnniversarySquadItem>();

        [Bindable] public Collection<AnniversarySquadMemberItem> MemberList { get; } = new Collection<AnniversarySquadMemberItem>();

        public InputField InputField;

        public override void OnCreate()
        {
            // Cached once per page instance; InitMySquad divides each member's exp by it, so a
            // zero value here would make that division throw.
            expPerLv = CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv;
        }
        public override void OnBringIn()
        {
            // Makes the first no-squad InitPage after each bring-in fetch the lobby from the
            // server; later message-driven calls only refresh the apply flags of the squads
            // already shown.
            initFirst = true;
            isActOpen = CfgDataCollection.GetAnniversaryManualCfgData().IsOpen();
            InitPage();
            // Added on every bring-in and removed in OnDismiss; the add/remove pairs must stay
            // balanced, or InitPage would run more than once per message.
            Messenger.AddListener("MSG_AnniversarySquad", InitPage);
            Messenger.AddListener("UserProfileUpdate", InitPage);
            UpgradeTip = LanguageManager.GetValue("AdvanceGuideBookTip", CfgDataCollection.GetMiscCfgData().AnniversaryAdvExp);
            // The first call runs immediately, then once a second until RefreshPerSec cancels
            // itself at expiry or OnDismiss cancels it.
            InvokeRepeating("RefreshPerSec", 0, 1);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("MSG_AnniversarySquad", InitPage);
            Messenger.RemoveListener("UserProfileUpdate", InitPage);
            CancelInvoke("RefreshPerSec");
        }

        void RefreshPerSec()
        {
            double leftTime = CfgDataCollection.GetAnniversaryManualCfgData().GetLeftTime();
            if (leftTime > 0)
            {
                LeftTime = LanguageManager.GetValue("SquadEventEndsIn") + TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.Default);
                return;
            }

            // Clearing isActOpen here makes the gated tap handlers stop acting without reopening
            // the page.
            isActOpen = false;
            LeftTime = LanguageManager.GetValue("ActivityEnds");
            CancelInvoke("RefreshPerSec");
        }

        void InitPage()
        {
            HasSquad = ProfileMgr.AnniversarySquadProfile.HasSquad;
            // A SquadAdvanced value of 1 hides the upgrade; DisplayMyRewards copies UpgradeVisible
            // into IsAdvancedLock, so it must be set before InitMySquad runs.
            UpgradeVisible = ProfileMgr.AnniversaryEventProfile.SquadAdvanced != 1;
            if (HasSquad)
            {
                InitMySquad();
            }
            else
            {
                InitPreviewInfo();
            }
        }
        void InitPreviewInfo()
        {
            // At five or more random joins, OnTapRandomJoin shows a tip instead of sending a
            // request.
            IsRandomMax = ProfileMgr.AnniversaryEventProfile.RandomJoinCnt >= 5;
            RandomJoinTxt = LanguageManager.GetValue("RandomJoin", ProfileMgr.AnniversaryEventProfile.RandomJoinCnt);
            var previewSingleRwdList = CfgDataCollection.GetAnniversaryEventCfgData().PreviewSingleRwdList;
            DisplayPreviewRewards(previewSingleRwdList, SingleRwds);
            previewSingleRwdList = CfgDataCollection.GetAnniversaryEventCfgData().PreviewSquadRwdList;
            DisplayPreviewRewards(previewSingleRwdList, SquadRwds);
            // The server fetch happens only on the first pass while the event is open, and
            // initFirst is then set to false. Every other pass only re-evaluates IsAlreadyApply on
            // the lobby items already shown, so a closed event never loads the lobby on bring-in.
            if (initFirst && isActOpen)
            {
                NoItem = false;
                NoSquadTip = LanguageManager.GetValue("NoSquad");
                GetCanJoinSquadInfo();
                initFirst = !initFirst;
            }
            else
            {
                RefreshLobbyList();
            }
        }

        void DisplayPreviewRewards(List<RewardContentItem> cfgInfoList, Collection<PreviewSquadReward> displayList)
        {
            // Items are reused by index; IsFree is true for config rows 0, 1 and 2 and false from
            // row 3 on.
            for (var i = 0; i < cfgInfoList.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, displayList);
                var data = cfgInfoList[i];
                item.rewardItem = data;
                item.Icon = UIDataUtils.GetRewardIcon(data);
                item.Amount = $"x{data.amount}";
                item.Dir = BubbleDirection.Down;
                item.IsFree = i < 3;
            }
        }
        void GetCanJoinSquadInfo()
        {
            // The lobby changes only when the request succeeds and the reply has the CanJoinSquad
            // key; otherwise the current list stays.
            Client.BlockedRequest("AnniversaryEventLogic:GetCanJoinSquad").OnRequestSuccess(t =>
            {
                if (t.ContainsKey("CanJoinSquad"))
                {
                    var dataList = t["CanJoinSquad"] as List<object>;
                    DisplayLobbyList(dataList);
                }
            });
        }

        void DisplayLobbyList(List<object> squadList)
        {
            // NoItem switches the view to NoSquadTip, whose text the caller sets before the
            // request.
            NoItem = squadList.Count == 0;
            for (var i = 0; i < squadList.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, SquadList);
                var group = squadList[i] as Dictionary<string, object>;
                item.SquadId = DataUtil.TryGetInt(group, "id");
                item.Name = DataUtil.TryGetString(group, "cName");
                // Squad size is shown against a fixed capacity of four, e.g. cnt 3 gives "3/4".
                item.Count = $"{DataUtil.TryGetInt(group, "cnt")}/4";
                var list = DataUtil.TryGetDictionary(group, "ApplyList");
                // Counts the keys of the squad's ApplyList dictionary, or 0 when it is absent.
                item.ApplyListCnt = list?.Keys.Select(int.Parse).ToList().Count ?? 0;
                // This depends only on the player's own apply count: once it reaches 10, every
                // listed squad is marked as already applied.
                item.IsAlreadyApply = ProfileMgr.AnniversaryEventProfile.ApplyCnt >= 10;
                item.TeamApproval = DataUtil.TryGetInt(group, "Approval");
            }
            // Drops items past the new count, so squads from an earlier, longer list don't linger.
            PageHepler.RemoveMoreoutItem(squadList.Count, SquadList);
        }

        private void RefreshLobbyList()
        {
            for (var i = 0; i < SquadList.Count; i++)
            {
                SquadList.GetItem(i).IsAlreadyApply = ProfileMgr.AnniversaryEventProfile.ApplyCnt >= 10;
            }
        }

        void InitMySquad()
        {
            SquadId = $"{LanguageManager.GetAddColonValue("GroupID")}{ProfileMgr.AnniversarySquadProfile.SquadId}";
            var list = ProfileMgr.AnniversarySquadProfile.GetMembers();
            SquadCount =
                $"{LanguageManager.GetAddColonValue("GroupNumber")}{list.Count}/4";
            IsLockQuit = ProfileMgr.AnniversarySquadProfile.IsSquadLock();
            ApplyCnt = ProfileMgr.AnniversarySquadProfile.GetApplyCntPoint();
            
            // All four slots are always visited; slots past the member count get PlayerExist
            // false, and their other fields are left as they were.
            for (var i = 0; i < 4; i++)
            {
                var item = UIBindingHelper.GetItem(i, MemberList);
                item.PlayerExist = list.Count > i;
                if (item.PlayerExist)
                {
                    var data = list[i];
                    item.playerId = data.userId;
                    item.teamId = data.taskId; // the member's "tId" field
                    item.Avatar = UIDataUtils.GetAvatarSprite(data.avatar);
                    item.Name = data.name;
                    // Integer division gives a 1-based level: with expPerLv 100, exp 250 gives
                    // 250/100 + 1 = 3.
                    item.Level = data.exp / expPerLv + 1;
                    item.IsMe = item.playerId == Singleton<UserProfile>.Inst.id;
                    // The first listed member is treated as captain; the page-level IsCaptain is
                    // true only when that member is the current user and the squad isn't locked.
                    item.IsCaptain = i == 0;
                    if (item.IsCaptain)
                    {
                        IsCaptain = item.IsMe && !IsLockQuit;
                    }
                }
            }
            // The price comes from the IAP product found by the parsed primaryKey, and the region
            // picks which text key formats it.
            var price = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(int.Parse(primaryKey)).Price;
            UpgradeNeed = LanguageManager.GetValue(GameConfig.Region == ServerRegion.CN ? "UnlockSquadOffer_CN" : "UnlockSquadOffer_US", price);
            
            MyLevel = ProfileMgr.AnniversaryEventProfile.GetMyLevel();
            SquadLevel = ProfileMgr.AnniversarySquadProfile.GetSquadLevel();
            var cfgInfoList = CfgDataCollection.GetAnniversaryEventCfgData().SingleRwdList;
            // Cleared once before both tracks, so the list ends up holding this pass's claimable
            // single-track entries followed by the squad-track ones.
            canReceiveList.Clear();
            DisplayMyRewards(cfgInfoList, SingleRwdList, true, MyLevel);
            cfgInfoList = CfgDataCollection.GetAnniversaryEventCfgData().SquadRwdList;
            DisplayMyRewards(cfgInfoList, SquadRwdList, false, SquadLevel);
            CanReceiveAll = canReceiveList.Count > 0;
        }
        
        /// <summary>
        /// Each config row carries a level, a common reward and an advanced reward. A common reward
        /// is claimable when the row's level is at most targetLev and it isn't received; an
        /// advanced reward also needs the advanced tier unlocked. For example, with targetLev 3,
        /// UpgradeVisible false and nothing received, the lv 3 row adds (3, isSingle) twice, once
        /// per tier.
        /// </summary>
        void DisplayMyRewards(List<(int lv, RewardContentItem singleContent, RewardContentItem squadContent)> cfgInfoList, Collection<AnniversaryRewardItem> displayList, bool isSingle, int targetLev)
        {
            for (var i = 0; i < cfgInfoList.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, displayList);
                var data = cfgInfoList[i];

                item.Level = data.lv;
                item.CommonReward = data.singleContent;
                item.SingleIcon = UIDataUtils.GetRewardIcon(data.singleContent);
                item.SingleAmount = data.singleContent.amount;
                item.AdvancedReward = data.squadContent;
                item.SquadIcon = UIDataUtils.GetRewardIcon(data.squadContent);
                item.IsSingle = isSingle;
                item.SquadAmount = data.squadContent.amount;
                item.IsAdvancedLock = UpgradeVisible;

                // Received state is looked up by row index i, not by the row's level.
                item.IsCommonReceived = ProfileMgr.AnniversaryEventProfile.IsRewardReceived(i, isSingle, false);
                item.IsGet = item.Level <= targetLev;
                item.IsCommonCanReceive = !item.IsCommonReceived && item.IsGet;
                if (item.IsCommonCanReceive)
                {
                    canReceiveList.Add((item.Level, isSingle));
                }

                item.IsAdvancedReceived = ProfileMgr.AnniversaryEventProfile.IsRewardReceived(i, isSingle, true);
                item.IsAdvancedCanReceive = !item.IsAdvancedLock && !item.IsAdvancedReceived && item.IsGet;
                if (item.IsAdvancedCanReceive)
                {
                    canReceiveList.Add((item.Level, isSingle));
                }
            }
        }

        public void OnTapCreate()
        {
            if (!isActOpen)
            {
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversarySquadCreate");
        }
        public void OnTapRandomJoin()
        {
            if (!isActOpen)
            {
                return;
            }
            if (IsRandomMax)
            {
                TipsMgr.Inst.Create("DailyMaxRandomJoinTip");
                return;
            }
            Client.BlockedRequest("AnniversaryEventLogic:RandomJoinAnniversarySquad").OnRequestSuccess(t =>
            {
                if (t.ContainsKey("ErrorCode"))
                {
                    TipsMgr.Inst.Create(t["ErrorCode"].ToString());
                }
            });
        }
        public void OnTapChange()
        {
            // Unlike the other handlers, this one isn't gated on isActOpen; it resets the
            // empty-lobby tip and fetches the lobby again.
            NoSquadTip = LanguageManager.GetValue("NoSquad");            
            GetCanJoinSquadInfo();
        }
        public void OnTapSearch()
        {
            // A failed parse, empty text or missing InputField all leave squadId at 0, which shows
            // the enter-ID tip instead of searching.
            int.TryParse(InputField?.text, out var squadId);
            if (squadId != 0)
            {

                Client.BlockedRequest("AnniversaryEventLogic:SearchSquad", squadId).OnRequestSuccess(t =>
                {
                    if (t.ContainsKey("SearchSquad"))
                    {
                        // Set before display, so an empty search result shows the not-found text
                        // through NoItem.
                        NoSquadTip = LanguageManager.GetValue("SquadNotFound");            
                        var dataList = t["SearchSquad"] as List<object>;
                        DisplayLobbyList(dataList);
                    }
                });
            }
            else
            {
                TipsMgr.Inst.Create("EnterSquadIDTip");
            }
        }
        public void OnTapQuit()
        {
            if (!isActOpen)
            {
                return;
            }
            // LeaveSquad is sent only from the Ok button's callback; the page doesn't handle the
            // reply itself.
            DialogPage.Show("Tip","QuitGroupConfirmMsg", string.Empty,"Cancel", null,"Ok", () =>
                Client.BlockedRequest("AnniversaryEventLogic:LeaveSquad"));
        }
        public void OnTapApply()
        {
            if (!isActOpen)
            {
                return;
            }
            PageMgr.ShowPopPage("PopPage_AnniversarySquadApply");
        }
        public void OnTapUpgrade()
        {
            if (!isActOpen)
            {
                return;
            }
            if (!UpgradeVisible)
            {
                TipsMgr.Inst.Create("已经进阶过了");
                return;
            }
            // The same primaryKey used for the price lookup is mapped to the product ID that gets
            // purchased.
            var key = CfgDataCollection.GetProductIdCfgData().FindProductID(primaryKey);
            IAPManager.PurchaseProduct(key);
        }
        public void OnTapReceiveAll()
        {
            if (!isActOpen)
            {
                // When the event is closed, this handler shows the ended text, whereas the other
                // handlers return silently.
                TipsMgr.Inst.Create(LanguageManager.GetValue("ActivityEnds"));
                return;
            }
            if (CanReceiveAll)
            {
                Client.BlockedRequest("AnniversaryEventLogic:ReceiveAllReward").OnRequestSuccess(t =>
                {
                    // Each (level, isSingle) entry from the last InitMySquad is reported to
                    // analytics; an entry appears twice when both tiers of one level were
                    // claimable.
                    for (var i = 0; i < canReceiveList.Count; i++)
                    {
                        GA.GameAnalysis.GA_AnniversaryRwd(canReceiveList[i].Item1, canReceiveList[i].Item2);
                    }
                });
            }
            else
            {
                TipsMgr.Inst.Create("NoRewardsAvailable");
            }
        }

        public void OnTapInfo()
        {
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("GroupIntroTitle"),
                LanguageManager.GetValue("ActivityTime"),
                CfgDataCollection.GetAnniversaryManualCfgData().GetActiveTimeString(),
                LanguageManager.GetValue("GroupIntroTitle"),
                LanguageManager.GetValue("GroupIntroMsg").Split('\n'),
                LanguageManager.GetValue("RewardsIntroTitle"),
                LanguageManager.GetValue("GuideBookRewardsIntroMsg").Split('\n'));
        }

        private List<(int, bool)> canReceiveList = new List<(int, bool)>();
        const string primaryKey = "805";
        private bool isActOpen;
        private bool initFirst;
        private int expPerLv;
    }
}
