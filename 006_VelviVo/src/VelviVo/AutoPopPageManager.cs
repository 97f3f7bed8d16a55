/*
 * Runs a once-per-day sequence of pop-up pages after the main page is ready, then push-message
 * pages, gift pop-ups, pages queued from outside and function-unlock notices. AutoPop calls Init,
 * which either clears the daily flags on a new day, or restarts or ends the sequence, and then
 * sets MainPageReady. Update runs one step per frame and does nothing while any pop page is open,
 * so each page it shows holds back the next step until the page is closed. The sequence walks
 * _curPageIndex through _pages and shows each page whose CanShowPage(int) condition holds.
 * Per-user prefs hold the "AutoPop_" flags for pages shown today and the last reset time; the
 * sign-page flags live in game-scope SGData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Photon.Pun;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 自动弹窗管理器
    /// </summary>
    public class AutoPopPageManager : MonoSingletonAC<AutoPopPageManager>
    {
        #region 成员变量
        /// <summary>
        /// Order is display order, and CanShowPage(int) switches on the index, so inserting or
        /// moving an entry changes which condition guards which page. RecordPage also treats
        /// entries 0 and 1 as the two sign pages.
        /// </summary>
        private readonly List<string> _pages = new List<string>
        {
            "PopPage_NewerSign",
            "PopPage_SignIn",
            "PopPage_OA",
            "PopPage_EquipLotteryTip",
            "PopPage_FristPurchasePage",
            "PopPage_SeasonChest",
            "TipPage_EmpireOpen",
            "PopPage_PilotAcademy",
            "PopPage_RecruitsAct",
            "PopPage_SeasonManualOpen",
            "PopPage_ReunionAirBattle",
            "PopPage_ReturnActivity",
            "PopPage_Anniversary",
            "PopPage_NewPlaneLotteryTip",
            "PopPage_EggPlaneOpen",
            "PopPage_VoucherOpen",
            "PopPage_ThemedEventOpen",
            "PopPage_ChristmasActOpen",
            "PopPage_SpringFestActOpen"
        };

        /// <summary>
        /// On the day matching the profile's NewbieDay, CanShowPage(int) rejects every page not in
        /// this list.
        /// </summary>
        private readonly string[] _newbiePages =
        {
            "PopPage_NewerSign",
            "PopPage_FristPurchasePage",
            "PopPage_RecruitsAct"
        };

        /// <summary>
        /// Cache for PagesCnt; 0 means it has not been read yet.
        /// </summary>
        private int _pagesCnt;

        /// <summary>
        /// Holds the page last opened by ShowPage or the block page for a push message;
        /// StartAutoPop and EndAutoPop clear it.
        /// </summary>
        private AbstractPage _curPage;

        [InspectorReadOnly]
        private Canvas _rootCanvas;

        /// <summary>
        /// Set to -1 by StartAutoPop; Update increments it before checking, so the first page
        /// checked is index 0.
        /// </summary>
        [InspectorReadOnly]
        private int _curPageIndex;

        /// <summary>
        /// Reads _pages.Count on first use and returns the cached count after that.
        /// </summary>
        private int PagesCnt
        {
            get
            {
                if (_pagesCnt == 0)
                {
                    _pagesCnt = _pages.Count;
                }

                return _pagesCnt;
            }
        }

        /// <summary>
        /// True once the daily sequence has finished or nothing in it can be shown. While false,
        /// Update blocks push messages, gift pop-ups and queued pages.
        /// </summary>
        public bool IsComplete { get; private set; }

        private PlayerPrefsWithKeyWrapper Prefs => ProfileMgr.LocalUserProfile.Prefs;

        /// <summary>
        /// Written by ResetState in the exact format that IsNewDay parses.
        /// </summary>
        private string LastShowTime
        {
            get => Prefs.GetString("AutoPop_LastShowTime");
            set => Prefs.SetString("AutoPop_LastShowTime", value);
        }

        private bool IsNewDay
        {
            get
            {
                // No stored time counts as a new day, so the first run on a profile resets the
                // flags.
                if (string.IsNullOrEmpty(LastShowTime))
                {
                    return true;
                }

                // A stored value that fails the exact parse also counts as a new day instead of
                // throwing.
                if (!System.DateTime.TryParseExact(LastShowTime, "MM/dd/yyyy hh:mm:ss", CultureInfo.CurrentCulture, DateTimeStyles.None, out var lastShowTime))
                {
                    return true;
                }

                return !TimeUtil.IsSameDay(TimeManager.Inst.ClientTrustyNowTime, lastShowTime);
            }
        }

        private static bool IsNewbieDay
        {
            get
            {
                // A NewbieDay value that cannot be parsed means the newbie filter is off.
                if (!System.DateTime.TryParse(ProfileMgr.LocalUserProfile.NewbieDay, out var newbieDay))
                {
                    return false;
                }

                return TimeUtil.IsSameDay(TimeManager.Inst.ClientTrustyNowTime, newbieDay);
            }
        }
        #endregion

        #region 公有方法
        /// <summary>
        /// Entry point for the sequence. It does nothing while the tutorial runs, so Init is
        /// skipped and MainPageReady keeps its old value.
        /// </summary>
        public void AutoPop()
        {
            if (TutorialMgr.Inst.IsWork)
            {
                return;
            }

            // Shows the notice once while the IAP function is closed; storing -1 under the key
            // stops it from showing again in the same game-scope data.
            if (ProfileMgr.GameFunctionProfile.IsIapClosed() && SGData.Get("@FirstAutoPop", SGData.DataScope.Game) == null)
            {
                SGData.Put("@FirstAutoPop", -1, SGData.DataScope.Game);
                LinkTextConfirmPage.Show("Tip",
                    "亲爱的飞行员您好！由于渠道服合作到期，渠道服账号登录即将关闭。请您尽快联系官方客服“小飞”（微信号：<a href=copy:#FFA500>pilot_helper</a>），协助将数据转移至官方版本。账号绑定成功后，您可在邮件中领取价值888钻石的礼包奖励！",
                    null, "OK", null, false, true, null);
            }

            // Init runs before the league pop-up. If that pop-up opens, it blocks Update through
            // AnyPopPageOn until it is closed.
            Init();
            
            //功能性弹窗:更高级的联赛
            PriorityPopupLeagueUpdate();
        }
        #endregion

        #region 生命周期
        /// <summary>
        /// Registers the push listeners and sets IsComplete in advance. On a new day it is false.
        /// Otherwise it is false only if some page in _pages still passes CanShowPage(int), checked
        /// by explicit index.
        /// </summary>
        protected override void Construct()
        {
            name = GetType().ToString();
            AddEventListener();
            if (IsNewDay)
            {
                IsComplete = false;
                return;
            }

            IsComplete = true;
            for (var i = 0; i < _pages.Count; i++)
            {
                if (CanShowPage(i))
                {
                    IsComplete = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the same three listeners that AddEventListener added.
        /// </summary>
        protected override void Release()
        {
            RemoveEventListener();
        }

        private void AddEventListener()
        {
            Messenger.AddListener("MSG_HasNewTerritoryNotice", OnHasNewTerritoryNotice);
            Messenger.AddListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
            Messenger.AddListener("MSG_HasNewChampionsLeagueNotice", OnHasNewChampionsLeagueNotice);
        }

        private void RemoveEventListener()
        {
            Messenger.RemoveListener("MSG_HasNewTerritoryNotice", OnHasNewTerritoryNotice);
            Messenger.RemoveListener("MSG_HasNewTerritoryReplaceDeclare", OnHasNewTerritoryReplaceDeclare);
            Messenger.RemoveListener("MSG_HasNewChampionsLeagueNotice", OnHasNewChampionsLeagueNotice);
        }
        #endregion

        #region Push消息

        /// <summary>
        /// Maps a push type to the page it opens. None has no entry, and CanShowPage(None) returns
        /// false, so the lookup never gets None.
        /// </summary>
        private readonly Dictionary<PushMsgTyp, string> _msgDic = new Dictionary<PushMsgTyp, string>()
        {
            { PushMsgTyp.TerritoryNotice, "Territory_NoticeTips" },
            { PushMsgTyp.ReplaceDeclaration, "PopPage_ReplaceDeclare" },
            { PushMsgTyp.ChampionsLeagueNotice, "ChampionsLeague_NoticeTips" }
        };

        public enum PushMsgTyp
        {
            None,
            TerritoryNotice,
            ReplaceDeclaration,
            ChampionsLeagueNotice,
        }

        /// <summary>
        /// Push events wait here until the daily sequence is complete; one is handled per frame,
        /// and duplicates are kept.
        /// </summary>
        private readonly Queue<PushMsgTyp> _pushMsgQueue = new Queue<PushMsgTyp>();

        private void OnHasNewTerritoryReplaceDeclare()
        {
            // Skips enqueuing while either territory page is open.
            if (PageMgr.IsPageActive("TerritoryPage") || PageMgr.IsPageActive("TerritoryMapPage"))
                return;
            _pushMsgQueue.Enqueue(PushMsgTyp.ReplaceDeclaration);
        }

        private void OnHasNewTerritoryNotice()
        {
            _pushMsgQueue.Enqueue(PushMsgTyp.TerritoryNotice);
        }

        private void OnHasNewChampionsLeagueNotice()
        {
            _pushMsgQueue.Enqueue(PushMsgTyp.ChampionsLeagueNotice);
        }

        /// <summary>
        /// Checked when the item is dequeued, not when it is enqueued. Update has already removed
        /// the item, so one that fails here is dropped.
        /// </summary>
        private bool CanShowPage(PushMsgTyp typ)
        {
            switch (typ)
            {
                case PushMsgTyp.ReplaceDeclaration:
                    // A declaration page needs territory mode open and at least one entry in the
                    // replace queue.
                    return GameFuncMgr.IsTerritoryModeOpen() &&
                           ProfileMgr.TerritoryProfile.ReplaceQueue.Count > 0;
                case PushMsgTyp.TerritoryNotice:
                    return !PageMgr.IsPageActive("TerritoryPage");
                case PushMsgTyp.ChampionsLeagueNotice:
                    return !PageMgr.IsPageActive("PopPage_Versus") &&
                           !PageMgr.IsPageActive("PopPage_ChampionsBattleQuickOver");
                default:
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// Init sets it to true. Its public setter lets other code hold back the sequence, the gift
        /// checks and the queued pages.
        /// </summary>
        public bool MainPageReady { get; set; }

        private bool CantAutoPop()
        {
            // && binds tighter than ||, so an open pop page always blocks Update, and an
            // unfinished sequence also waits for MainPageReady.
            return PageMgr.AnyPopPageOn() || !IsComplete && !MainPageReady;
        }

        private void Update()
        {
            if (CantAutoPop())
            {
                return;
            }

            if (!IsComplete)
            {
                // Moves forward even when the page is then rejected. The next frame checks the
                // following index, so each page gets one check per pass. For example, index -1
                // becomes 0; if page 0 fails, the next frame checks page 1.
                _curPageIndex++;
                if (_curPageIndex < PagesCnt)
                {
                    if (!CanShowPage())
                    {
                        return;
                    }

                    ShowPage(_pages[_curPageIndex]);
                }
                else
                {
                    // When the index reaches PagesCnt (19 entries), the sequence ends and later
                    // frames move on to push messages.
                    OnComplete();
                }
            }
            else if (_pushMsgQueue.Count > 0)
            {
                var typ = _pushMsgQueue.Dequeue();
                if (CanShowPage(typ))
                {
                    switch (typ)
                    {
                        // Notices open as block pages and skip RecordPage. ReplaceDeclaration goes
                        // through ShowPage, which records only names listed in NeedSetFlag.
                        case PushMsgTyp.TerritoryNotice:
                        case PushMsgTyp.ChampionsLeagueNotice:
                            _curPage = PageMgr.ShowBlockPage(_msgDic[typ]);
                            break;
                        default:
                            ShowPage(_msgDic[typ]);
                            break;
                    }
                }
            }
            else if (MainPageReady)
            {
                // Casts 0 to 4 to the five AllCheckTyp values in order. CanShowPage(AllCheckTyp)
                // returns false once a pop page is on, so after one gift page opens, the later
                // types are not shown in the same frame.
                for (var i = 0; i < 5; i++)
                {
                    var typ = (AllCheckTyp)i;
                    if (CanShowPage(typ))
                    {
                        // ShowPage reads this to tell the newbie equip gift from the regular one.
                        _curAllCheckTyp = typ;
                        string pageName = null;
                        switch (typ)
                        {
                            case AllCheckTyp.NewbieEquipPop:
                            case AllCheckTyp.EquipPop:
                                pageName = "PopPage_EquipGift";
                                break;
                            case AllCheckTyp.FirstChargePop:
                                pageName = "PopPage_FirstChargeGift";
                                break;
                            case AllCheckTyp.TriggerBlueprintGift:
                                pageName = "PopPage_TriggerBlueprintGift";
                                break;
                            case AllCheckTyp.TriggerResearchGift:
                                pageName = "PopPage_TriggerResearchGift";
                                break;
                            default:
                                return;
                        }

                        ShowPage(pageName);
                    }
                }
            }

            // Runs in the same frame as the branches above, including the frame in which
            // OnComplete has just set IsComplete.
            if (MainPageReady && IsComplete)
            {
                if (AutoPage.Count > 0)
                {
                    // The name is removed before the check, so a queued page that fails
                    // CanShowPage(int) is dropped.
                    var pageName = AutoPage.Dequeue();
                    var index = _pages.FindIndex(page => page == pageName);
                    if (!CanShowPage(index))
                    {
                        return;
                    }

                    ShowPage(pageName);
                }

                // Checked every ready frame. It shows a page only when no pop page is on.
                CheckNewFunctionUnLock();
            }
        }

        private bool PriorityPopupLeagueUpdate()
        {
            // Expects "old/new" league numbers. For example, "3/4" sets leagueChanged, while "4/4"
            // shows the leaderboard without the flag.
            var leagueChanges = SGData.PopString("LeagueUpdate", null, SGData.DataScope.Game);
            // Nothing is shown while the map is active.
            if (!string.IsNullOrEmpty(leagueChanges) && !MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                var strs = leagueChanges.Split('/');
                var oldLeague = int.Parse(strs[0]);
                var newLeague = int.Parse(strs[1]);

                var param = new PageParam();
                if (oldLeague != newLeague)
                {
                    param["leagueChanged"] = true;
                }

                PageMgr.ShowTipTabPage("PopPage_LeaderboardPage", "Leaderboard_MyRank", param);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // On a new day every flag is cleared and the sequence restarts. If it is already
            // complete, it stays ended. Otherwise it restarts from index 0, and pages already
            // shown today are filtered out by their flags.
            if (IsNewDay)
            {
                ResetState();
            }
            else if (IsComplete)
            {
                OnComplete();
            }
            else
            {
                StartAutoPop();
            }

            // Set after the branch, so Update can start stepping from the next frame.
            MainPageReady = true;
        }

        /// <summary>
        /// Differs from EndAutoPop only in IsComplete.
        /// </summary>
        private void StartAutoPop()
        {
            _curPage = null;
            _curPageIndex = -1;
            IsComplete = false;
        }

        private void EndAutoPop()
        {
            _curPage = null;
            _curPageIndex = -1;
            IsComplete = true;
        }

        #region 判断
        /// <summary>
        /// A negative argument means the current index. Any index outside _pages gives false before
        /// the newbie-day filter and the per-index rules run.
        /// </summary>
        private bool CanShowPage(int pageIndex = -1)
        {
            if (pageIndex < 0)
            {
                pageIndex = _curPageIndex;
            }

            if (pageIndex < 0 || pageIndex >= _pages.Count)
            {
                return false;
            }

            var pageName = _pages[pageIndex];
            if (IsNewbieDay && !_newbiePages.Contains(pageName))
            {
                return false;
            }

            switch (pageIndex)
            {
                // Shown only while the daily login reward is not open. Case 1 needs it open, so at
                // most one sign page qualifies on a given day.
                case 0:
                    return !ProfileMgr.RegisterRewardProfile.IsOpenDailyLoginReward &&
                           !RegisterSignPagePoped &&
                           !ProfileMgr.RegisterRewardProfile.HasReceivedToday();
                case 1:
                    return ProfileMgr.RegisterRewardProfile.IsOpenDailyLoginReward &&
                           !ProfileMgr.SignInRewardProfile.HasReceivedToday() &&
                           !DailySignPagePoped;
                case 2:
                    // The activity page is shown only when none of the equip-lottery,
                    // new-plane-lottery or egg-plane pages qualify (see CanShowAct).
                    return !IsShowToday(pageName) &&
                           CanShowAct();
                case 3:
                    return CanShowEquipLottery() && !IsShowToday(pageName);
                case 4:
                    // Shown unless the player has both bought IAP after the version flag and owns
                    // the first-purchase plane.
                    return !IsShowToday(pageName) &&
                           (!ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160 ||
                            !ProfileMgr.PlaneProfile.HaveFirstPurchasePlane);
                case 5:
                    // Cases 5, 6 and 9 have no shown-today check; they depend only on profile
                    // state.
                    return ProfileMgr.MedalProfile.HasChestRewardInLastSeason();
                case 6:
                    return ProfileMgr.PageRecordProfile.NeedShowEmpireOpen();
                case 7:
                    return ProfileMgr.PilotAcademyProfile.PilotAcademyEnable &&
                           (!ProfileMgr.PilotAcademyProfile.IsOutOfDate() ||
                            ProfileMgr.PilotAcademyProfile.HasAnyReward()) &&
                           !IsShowToday(pageName);
                case 8:
                    var cfg = CfgDataCollection.GetRecruitsActCfgData();
                    var periodId = cfg.GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt);
                    // A period id of 0 means no active recruit period for this profile's creation
                    // time.
                    return periodId != 0 && !IsShowToday(pageName);
                case 9:
                    return ProfileMgr.TutorialProfile.IsComplete(TutorialStage.PilotAcademyIntroduce)
                           && ProfileMgr.PageRecordProfile.NeedShowSeasonManualOpen();
                case 10:
                    // Cases 10 and 11 split an active return on pass days, less than 1 against 1
                    // or more, so only one of them can qualify.
                    return ProfileMgr.ReturnProfile.IsActive() && !IsShowToday(pageName) && ProfileMgr.ReturnProfile.GetPassDays() < 1;
                case 11:
                    return ProfileMgr.ReturnProfile.IsActive() && !IsShowToday(pageName) && ProfileMgr.ReturnProfile.GetPassDays() >= 1;
                case 12:
                    return !IsShowToday(pageName) && CfgDataCollection.GetAnniversaryManualCfgData().IsShowPopPage();
                case 13:
                    return CanShowNewPlaneLottery() && !IsShowToday(pageName);
                case 14:
                    return CanShowEggPlaneAct() && !IsShowToday(pageName);
                //代金券开启
                case 15:
                    return ProfileMgr.GameFunctionProfile.IsVoucherOpen() && CfgDataCollection.GetVoucherCfgData().IsActive() && !IsShowToday(pageName);
                case 16:
                    return CfgDataCollection.GetThemedEventCfgData().IsActive() && !IsShowToday(pageName);
                case 17:
                    return CfgDataCollection.GetChristmasActCfgData().NeedShowOpenPage() && !IsShowToday(pageName);
                case 18:
                    return CfgDataCollection.GetSpringFestActCfgData().NeedShowOpenPage() && !IsShowToday(pageName);
                default:
                    return true;
            }
        }

        private bool CanShowAct()
        {
            if (CanShowEquipLottery())
            {
                return false;
            }

            if (CanShowNewPlaneLottery())
            {
                return false;
            }

            if (CanShowEggPlaneAct())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Qualifies only during the first seven days after the activity starts: 604800 seconds is
        /// 7 × 24 × 3600. Start is exclusive and the end is inclusive.
        /// </summary>
        private bool CanShowEquipLottery()
        {
            var cfg = CfgDataCollection.GetEquipLotteryCfgData().GetActiveActivity(TimeManager.Inst.ClientTrustyNowTime);
            if (cfg == null)
            {
                return false;
            }

            DateTime startTime = cfg.StartT;
            return startTime < TimeManager.Inst.ClientTrustyNowTime && startTime.AddSeconds(604800.0) >=
                TimeManager.Inst.ClientTrustyNowTime;
        }

        /// <summary>
        /// Uses the same seven-day window as CanShowEquipLottery, applied to the active new-plane
        /// config.
        /// </summary>
        private bool CanShowNewPlaneLottery()
        {
            var cfg = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
            if (cfg == null)
            {
                return false;
            }

            DateTime startTime = cfg.StartT;
            return startTime < TimeManager.Inst.ClientTrustyNowTime && startTime.AddSeconds(604800.0) >=
                TimeManager.Inst.ClientTrustyNowTime;
        }

        private bool CanShowEggPlaneAct()
        {
            var eggConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            return eggConfig != null;
        }

        /// <summary>
        /// Asks the profile for newly unlocked functions and shows them all on one page. It returns
        /// false when there are none or when a pop page is already on.
        /// </summary>
        public static bool CheckNewFunctionUnLock()
        {
            var typs = ProfileMgr.GameEtcProfile.CheckNewFunctionUnLock();
            if (typs.Count > 0 && !PageMgr.AnyPopPageOn())
            {
                PageMgr.ShowPopPage<PopPage_GameFunctionUnlock>(
                    PageParam.Hash("types", typs));
                return true;
            }

            return false;
        }
        #endregion

        #region AllShowPages
        public enum AllCheckTyp
        {
            NewbieEquipPop,
            EquipPop,
            FirstChargePop,
            TriggerBlueprintGift,
            TriggerResearchGift
        }

        /// <summary>
        /// Set by Update just before ShowPage, which reads it for the equip gift.
        /// </summary>
        private AllCheckTyp _curAllCheckTyp;

        private bool CanShowPage(AllCheckTyp typ)
        {
            if (PageMgr.AnyPopPageOn())
            {
                return false;
            }

            switch (typ)
            {
                case AllCheckTyp.NewbieEquipPop:
                    // 0 means the newbie equip gift has not popped; ShowPage writes -1 after it
                    // shows.
                    return NewbieEquipPagePoped == 0 && ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(true) > 0;
                case AllCheckTyp.EquipPop:
                    // Pops once for each distinct PassNum; ShowPage stores the current PassNum
                    // after showing.
                    return EquipPagePoped != ProfileMgr.IAPRecordProfile.PassNum &&
                           ProfileMgr.IAPRecordProfile.GetEquipGiftLeftTime(false) > 0;
                case AllCheckTyp.FirstChargePop:
                    return !IsShowToday("PopPage_FirstChargeGift") && ProfileMgr.PlaneProfile.HaveFirstPurchasePlane &&
                           ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
                case AllCheckTyp.TriggerBlueprintGift:
                    return ProfileMgr.IAPRecordProfile.CanPopTriggerBlueprint(TriggerBlueprintPopedMask);
                case AllCheckTyp.TriggerResearchGift:
                    return ProfileMgr.IAPRecordProfile.CanPopTriggerResearchGift(TriggerResearchPopedMask);
            }

            return false;
        }
        #endregion

        private void OnComplete()
        {
            EndAutoPop();
        }

        #region 弹窗标记
        /// <summary>
        /// The two sign flags are stored in game-scope SGData, not in the per-user prefs.
        /// ResetState does not clear them.
        /// </summary>
        private bool DailySignPagePoped
        {
            get => SGData.GetBool("DailySignPagePoped", false, SGData.DataScope.Game);
            set => SGData.Put("DailySignPagePoped", value, SGData.DataScope.Game);
        }

        public bool RegisterSignPagePoped
        {
            get => SGData.GetBool("RegisterSignPagePoped", false, SGData.DataScope.Game);
            set => SGData.Put("RegisterSignPagePoped", value, SGData.DataScope.Game);
        }

        public int NewbieEquipPagePoped
        {
            get => Prefs.GetInt("PopPage_EquipGift_1");
            set => Prefs.SetInt("PopPage_EquipGift_1", value);
        }

        public int EquipPagePoped
        {
            get => Prefs.GetInt("PopPage_EquipGift_2", -1);
            set => Prefs.SetInt("PopPage_EquipGift_2", value);
        }

        /// <summary>
        /// Bit mask passed to the IAP profile to decide whether a trigger gift can pop; ShowPage
        /// stores the updated mask.
        /// </summary>
        public int TriggerBlueprintPopedMask
        {
            get => Prefs.GetInt("PopPage_TriggerBlueprintGift");
            set => Prefs.SetInt("PopPage_TriggerBlueprintGift", value);
        }

        public int TriggerResearchPopedMask
        {
            get => Prefs.GetInt("PopPage_TriggerResearchGift");
            set => Prefs.SetInt("PopPage_TriggerResearchGift", value);
        }
        #endregion

        private void ShowPage(string pageName)
        {
            PageParam param = null;

            if (pageName == "PopPage_OA")
            {
                // activeIndex is 2 on the app's first launch and 1 otherwise.
                var second = AppSettings.IsFirstLaunchApp;
                param = PageParam.Hash("activeIndex", second ? 2 : 1);
            }

            if (pageName == "PopPage_EquipGift")
            {
                var isNewbie = _curAllCheckTyp == AllCheckTyp.NewbieEquipPop;
                param = PageParam.Hash("type", isNewbie ? 0 : 1);
                if (isNewbie)
                {
                    NewbieEquipPagePoped = -1;
                }
                else
                {
                    EquipPagePoped = ProfileMgr.IAPRecordProfile.PassNum;
                }
            }
            else if (pageName == "PopPage_TriggerBlueprintGift")
            {
                var mask = TriggerBlueprintPopedMask;
                // The profile may change the mask through ref. It is written back so the next
                // CanPopTriggerBlueprint check sees the popped key.
                var key = ProfileMgr.IAPRecordProfile.GetTriggerBlueprintPopedKey(ref mask);
                TriggerBlueprintPopedMask = mask;
                param = PageParam.Hash("primaryKey", key);
            }
            else if (pageName == "PopPage_TriggerResearchGift")
            {
                var mask = TriggerResearchPopedMask;
                var key = ProfileMgr.IAPRecordProfile.GetTriggerResearchPopedKey(ref mask);
                TriggerResearchPopedMask = mask;
                param = PageParam.Hash("primaryKey", key);
            }

            _curPage = PageMgr.ShowTipPage(pageName, param);
            // Recording runs after the page opens; RecordPage ignores names outside NeedSetFlag.
            RecordPage(pageName);
        }

        /// <summary>
        /// Names that carry a daily "AutoPop_" flag. PopPage_SeasonChest, TipPage_EmpireOpen and
        /// PopPage_SeasonManualOpen are left out, so those three pages are never recorded or reset
        /// here.
        /// </summary>
        private bool NeedSetFlag(string pageName)
        {
            return pageName == "PopPage_OA" ||
                   pageName == "PopPage_FristPurchasePage" ||
                   pageName == "PopPage_NewerSign" ||
                   pageName == "PopPage_SignIn" ||
                   pageName == "PopPage_PilotAcademy" ||
                   pageName == "PopPage_ReunionAirBattle" ||
                   pageName == "PopPage_ReturnActivity" ||
                   pageName == "PopPage_RecruitsAct" ||
                   pageName == "PopPage_EquipLotteryTip" ||
                   pageName == "PopPage_FirstChargeGift" ||
                   pageName == "PopPage_Anniversary" ||
                   pageName == "PopPage_NewPlaneLotteryTip" ||
                   pageName == "PopPage_EggPlaneOpen" ||
                   pageName == "PopPage_VoucherOpen" ||
                   pageName == "PopPage_ThemedEventOpen" ||
                   pageName == "PopPage_ChristmasActOpen" ||
                   pageName == "PopPage_SpringFestActOpen";
        }

        private void ResetState()
        {
            foreach (var page in _pages)
            {
                if (NeedSetFlag(page))
                {
                    RecordPage(page, false);
                }
            }

            // PopPage_FirstChargeGift is not in _pages, so the loop above does not reset it.
            RecordPage(nameof(PopPage_FirstChargeGift), false);
            StartAutoPop();
            // The format must stay readable by the parse in IsNewDay.
            LastShowTime = TimeManager.Inst.ClientTrustyNowTime.ToString("MM/dd/yyyy hh:mm:ss");
        }

        /// <summary>
        /// When recording a show, it also sets the game-scope flag for the first two entries of
        /// _pages. A reset (isShowToday false) writes only the prefs flag.
        /// </summary>
        private void RecordPage(string pageName, bool isShowToday = true)
        {
            if (!NeedSetFlag(pageName))
            {
                return;
            }

            if (isShowToday)
            {
                if (pageName == _pages[0])
                {
                    RegisterSignPagePoped = true;
                }
                else if (pageName == _pages[1])
                {
                    DailySignPagePoped = true;
                }
            }

            // 1 marks the page as shown today; 0 clears it.
            Prefs.SetInt("AutoPop_" + pageName, isShowToday ? 1 : 0);
        }

        private bool IsShowToday(string pageName)
        {
            // Any stored value other than 1 counts as not shown.
            return Prefs.GetInt("AutoPop_" + pageName) == 1;
        }

        public void AddAutoPage(string pageName)
        {
            // Queued names are handled one per frame, and only once the main page is ready and the
            // daily sequence is complete.
            AutoPage.Enqueue(pageName);
        }

        private Queue<string> AutoPage = new Queue<string>();
    }
}
