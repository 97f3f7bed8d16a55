/*
 * Runs the map screen page: it exposes bindable values for the player's profile, currencies, key
 * bonus chest, tasks, airbase and next unlockable plane, and fills them from ProfileMgr and
 * UserProfile in RefreshProfile, which runs on bring-in and on every "UserProfileUpdate" message.
 * OnBringIn also consumes one-shot parameters and starts three kinds of work: the AutoPopPage
 * coroutine, a one-second RefreshPer invoke and optional avatar polling. OnDismiss undoes all of
 * these. AutoPopPage is a single ordered pass that waits out tutorial and map animations, shows at
 * most one reminder pop page, then at most one story dialog, then the unlock-plane popup and a
 * challenger tip. It ends by setting the static AutoPopPageFinish flag and releasing
 * TutorialUtils.StopCheckTutorial.
 */
#define UNITY_ASSERTIONS
using System;
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UIMark;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Random = UnityEngine.Random;

namespace VelviVo
{
    /// <summary>
    /// Each public property reads and writes through a private Property object with GetValue and
    /// SetValue rather than through a plain backing field.
    /// </summary>
    public class MapUIPage : AbstractPage
    {
        bool _pageInited = false;
        /// <summary>
        /// Popped from the page parameters in OnBringIn; when true, AutoPopPage skips the story
        /// dialog checks and the unlock-plane check.
        /// </summary>
        bool _openFromInvite;
        bool _fromBattle;

        private readonly Property<string> _privateAvatarProperty = new Property<string>();

        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value); }
        }

        private readonly Property<string> _privateUserAliasProperty = new Property<string>();

        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value); }
        }

        private readonly IntProperty _privateLevelProperty = new IntProperty();

        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value); }
        }

        private readonly FloatProperty _privateExpProgressProperty = new FloatProperty();

        public float ExpProgress
        {
            get { return _privateExpProgressProperty.GetValue(); }
            set { _privateExpProgressProperty.SetValue(value); }
        }

        private readonly IntProperty _privateDiamondProperty = new IntProperty();

        public int Diamond
        {
            get { return _privateDiamondProperty.GetValue(); }
            set { _privateDiamondProperty.SetValue(value); }
        }

        private readonly IntProperty _privateGoldProperty = new IntProperty();

        public int Gold
        {
            get { return _privateGoldProperty.GetValue(); }
            set { _privateGoldProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsVipProperty = new BoolProperty();

        public bool IsVip
        {
            get { return _privateIsVipProperty.GetValue(); }
            set { _privateIsVipProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateTaskVisibleProperty = new BoolProperty();

        public bool TaskVisible
        {
            get { return _privateTaskVisibleProperty.GetValue(); }
            set { _privateTaskVisibleProperty.SetValue(value); }
        }

        private readonly BoolProperty _privatePilotVisibleProperty = new BoolProperty();

        public bool PilotVisible
        {
            get { return _privatePilotVisibleProperty.GetValue(); }
            set { _privatePilotVisibleProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateReturnTaskVisibleProperty = new BoolProperty();

        public bool ReturnTaskVisible
        {
            get { return _privateReturnTaskVisibleProperty.GetValue(); }
            set { _privateReturnTaskVisibleProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateRecruitsActVisibleProperty = new Property<bool>();

        public bool RecruitsActVisible
        {
            get { return _privateRecruitsActVisibleProperty.GetValue(); }
            set { _privateRecruitsActVisibleProperty.SetValue(value); }
        }


        private readonly BoolProperty _privateHasTaskProperty = new BoolProperty();

        public bool HasTask
        {
            get { return _privateHasTaskProperty.GetValue(); }
            set { _privateHasTaskProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();

        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value); }
        }

        private readonly Property<string> _privateCurTaskProperty = new Property<string>();

        public string CurTask
        {
            get { return _privateCurTaskProperty.GetValue(); }
            set { _privateCurTaskProperty.SetValue(value); }
        }

        /// <summary>
        /// Filled by PageHepler.Init in OnCreate with the "gold" and "diamond" entries;
        /// RefreshEconomy asks each entry to refresh its own value.
        /// </summary>
        private readonly Collection<EconomyModel> _privateEconomyList = new Collection<EconomyModel>();

        public Collection<EconomyModel> EconomyList => _privateEconomyList;

        private readonly BoolProperty _privateUnlockingProperty = new BoolProperty();

        public bool Unlocking
        {
            get { return _privateUnlockingProperty.GetValue(); }
            set { _privateUnlockingProperty.SetValue(value); }
        }


        /// <summary>
        /// Computed in RefreshProfile by PageHepler.GetAliasType from the VIP state and the season
        /// manual privilege.
        /// </summary>
        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();

        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value); }
        }

        /// <summary>
        /// Star count shown for the key bonus chest; CheckPlayStarAnim picks its starting value and
        /// PlayStarAnim moves it to the current count.
        /// </summary>
        private readonly IntProperty _privateCurNumProperty = new IntProperty();

        public int CurNum
        {
            get { return _privateCurNumProperty.GetValue(); }
            set { _privateCurNumProperty.SetValue(value); }
        }

        /// <summary>
        /// Target star count for the key bonus animation; set to -1 when no animation is pending.
        /// </summary>
        private readonly IntProperty _privateAnimNumProperty = new IntProperty();

        public int AnimNum
        {
            get { return _privateAnimNumProperty.GetValue(); }
            set { _privateAnimNumProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsAllReceivedProperty = new BoolProperty();

        public bool IsAllReceived
        {
            get { return _privateIsAllReceivedProperty.GetValue(); }
            set { _privateIsAllReceivedProperty.SetValue(value); }
        }

        /// <summary>
        /// Set by KeyBonusTime to a localized "NoneChest" text only while every key bonus reward
        /// has been received and the count isn't full; otherwise set to an empty string.
        /// </summary>
        private readonly Property<string> _privateTimeStrProperty = new Property<string>();

        public string TimeStr
        {
            get { return _privateTimeStrProperty.GetValue(); }
            set { _privateTimeStrProperty.SetValue(value); }
        }

        private readonly Property<string> _privateNextTimeTipProperty = new Property<string>();

        public string NextTimeTip
        {
            get { return _privateNextTimeTipProperty.GetValue(); }
            set { _privateNextTimeTipProperty.SetValue(value); }
        }

        private readonly Property<string> _privateBoxCntProperty = new Property<string>();

        public string BoxCnt
        {
            get { return _privateBoxCntProperty.GetValue(); }
            set { _privateBoxCntProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateIsShowKeyBonusTipProperty = new BoolProperty();

        public bool IsShowKeyBonusTip
        {
            get { return _privateIsShowKeyBonusTipProperty.GetValue(); }
            set { _privateIsShowKeyBonusTipProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateGiftVisibleProperty = new Property<bool>();

        public bool GiftVisible
        {
            get { return _privateGiftVisibleProperty.GetValue(); }
            set { _privateGiftVisibleProperty.SetValue(value); }
        }

        private readonly Property<string> _privateAirBaseCupProperty = new Property<string>();

        public string AirBaseCup
        {
            get { return _privateAirBaseCupProperty.GetValue(); }
            set { _privateAirBaseCupProperty.SetValue(value); }
        }

        private readonly IntProperty _privateAirbaseSeasonScoreProperty = new IntProperty();

        public int AirbaseSeasonScore
        {
            get { return _privateAirbaseSeasonScoreProperty.GetValue(); }
            set { _privateAirbaseSeasonScoreProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateAirbaseExchangeVisibleProperty = new Property<bool>();

        public bool AirbaseExchangeVisible
        {
            get { return _privateAirbaseExchangeVisibleProperty.GetValue(); }
            set { _privateAirbaseExchangeVisibleProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateAirbaseVisibleProperty = new BoolProperty();

        public bool AirbaseVisible
        {
            get { return _privateAirbaseVisibleProperty.GetValue(); }
            set { _privateAirbaseVisibleProperty.SetValue(value); }
        }

        /// <summary>
        /// Static so it can be read without the page instance; false while AutoPopPage is running
        /// and true once OnAutoPopPageFinish has run.
        /// </summary>
        public static bool AutoPopPageFinish { get; set; }
        /// <summary>
        /// Reset to false on each bring-in and set to true after the story dialog checks in
        /// AutoPopPage, which run only when the page was not opened from an invite.
        /// </summary>
        public bool AfterDialogCheck { get; private set; }

        /// <summary>
        /// Runs once when the page is created, so the economy entries exist before any
        /// RefreshEconomy call.
        /// </summary>
        public override void OnCreate()
        {
            PageHepler.Init(EconomyList, "gold", "diamond");
        }

        /// <summary>
        /// Parameters are read with TryPopGet before RefreshProfile and AutoPopPage start, so each
        /// value is consumed once per showing. The listener, the touch filter and the repeating
        /// invoke set up here are undone in OnDismiss.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", RefreshProfile);
            UnitsAudioHelper.SetGarageEnvVolumeScale(0f);
            MonoSingleton<Level2>.Inst.SetMapUIActive(true);
            MonoSingleton<UGUIMapController>.Inst.ForbiddenCtrl = false;
            MonoSingleton<Han>.Inst.Active3DCamera(false);
            UGUIMapController.IgnoreFinger(false);
            // Clearing the global filter lets every touch reach the map while this page is up;
            // OnDismiss puts ExtFingerGestures.IsTouchedGUI back.
            global::FingerGestures.GlobalTouchFilter = null;
            _openFromInvite = Param.TryPopGet("openFromInvite", false);
            _fromBattle = Param.TryPopGet("fromBattle", false);
            RefreshProfile();
            StartCheckAvatar();
            StartCoroutine(AutoPopPage());
            // The string has to match the method name, because CancelInvoke("RefreshPer") in
            // OnDismiss cancels by that same name.
            InvokeRepeating("RefreshPer", 0, 1f);
            AfterDialogCheck = false;
        }

        /// <summary>
        /// Picks where the star count starts. If the current count dropped below the cached one, it
        /// starts at 0, otherwise at the cached value. Example: cached 3 and current 5 gives CurNum
        /// 3; cached 4 and current 1 gives CurNum 0. When RefreshCacheStar returns true the
        /// animation coroutine is restarted. Otherwise the count jumps straight to the current
        /// value and AnimNum is cleared to -1. It relies on IsAllReceived having been set first,
        /// which RefreshProfile does before calling it.
        /// </summary>
        private void CheckPlayStarAnim()
        {
            if (ProfileMgr.KeyBonusPkgProfile.Current < ProfileMgr.KeyBonusPkgProfile.CacheStarNum)
            {
                CurNum = 0;
            }
            else
            {
                CurNum = ProfileMgr.KeyBonusPkgProfile.CacheStarNum;
            }

            if (ProfileMgr.KeyBonusPkgProfile.RefreshCacheStar())
            {
                // Unity's StopCoroutine by name only stops coroutines started by name, which is
                // why both calls use nameof; this keeps a single PlayStarAnim running at a time.
                StopCoroutine(nameof(PlayStarAnim));
                StartCoroutine(nameof(PlayStarAnim));
            }
            else
            {
                CurNum = ProfileMgr.KeyBonusPkgProfile.Current;
                AnimNum = -1;
                IsShowKeyBonusTip = !IsAllReceived &&
                                    ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive();
            }
        }

        /// <summary>
        /// StopAllCoroutines can interrupt AutoPopPage partway through, so OnAutoPopPageFinish is
        /// called here to release the tutorial check and set the static finish flag anyway.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshProfile);
            StopAllCoroutines();
            base.OnDismiss(destroyed);
            CancelInvoke("RefreshPer");
            CancelInvoke("RefreshAvatar");
            global::FingerGestures.GlobalTouchFilter = ExtFingerGestures.IsTouchedGUI;
            OnAutoPopPageFinish();
        }

        /// <summary>
        /// Polling is started only when there are time-limited avatars. The IsInvoking guard keeps
        /// repeated bring-ins from stacking a second repeating invoke.
        /// </summary>
        private void StartCheckAvatar()
        {
            if (ProfileMgr.AvatarProfile.GetTimeLimitAvatarCnt() > 0 && !IsInvoking(nameof(RefreshAvatar)))
            {
                InvokeRepeating(nameof(RefreshAvatar), 0f, 1f);
            }
        }

        /// <summary>
        /// Polls once a second and stops itself the first time TryRefreshAvatar reports true.
        /// </summary>
        private void RefreshAvatar()
        {
            if (ProfileMgr.AvatarProfile.TryRefreshAvatar())
            {
                CancelInvoke(nameof(RefreshAvatar));
            }
        }

        /// <summary>
        /// Hides the map canvas only after the dismiss has finished. The Exist and null checks keep
        /// it from touching Level2 when no instance or canvas exists.
        /// </summary>
        public override void OnFinishDismiss(bool destroyed)
        {
            base.OnFinishDismiss(destroyed);
            if (MonoSingleton<Level2>.Exist() && MonoSingleton<Level2>.Inst.MapCanvas != null)
                MonoSingleton<Level2>.Inst.MapCanvas.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs every second while the page is shown. The cup icon appears only when the season cup
        /// is active and a last-season cup is recorded; otherwise it is set to an empty string.
        /// </summary>
        void RefreshPer()
        {
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonCupActive() &&
                !string.IsNullOrEmpty(ProfileMgr.AirbaseProfile.LastSeasonCup))
            {
                AirBaseCup = UIDataUtils.GetAirbaseCupBuffIcon(ProfileMgr.AirbaseProfile.LastSeasonCup);
            }
            else
            {
                AirBaseCup = "";
            }

            Unlocking = ProfileMgr.BattleChestProfile.IsAnyOneCountingDown();
        }

        /// <summary>
        /// Runs on bring-in and on every "UserProfileUpdate" message, so every value here must be
        /// safe to recompute repeatedly.
        /// </summary>
        private void RefreshProfile()
        {
            Avatar = UIDataUtils.GetAvatarSprite(Singleton<UserProfile>.Inst.UserAvatar);
            UserAlias = Singleton<UserProfile>.Inst.UserAlias;
            Level = Singleton<UserProfile>.Inst.Level;
            ExpProgress = Singleton<UserProfile>.Inst.ExpProgress;
            if (!_pageInited)
            {
                _pageInited = true;
            }

            RefreshEconomy();

            IsVip = ProfileMgr.VipProfile.IsVip();
            GiftVisible = MonoSingletonAC<MarkMgr>.Inst.HasLevelRwd();
            AliasType = PageHepler.GetAliasType(IsVip, ProfileMgr.SeasonManualProfile.HasPrivilege());
            TaskVisible = GameFuncMgr.IsDailyTaskOpend();
            PilotVisible = ProfileMgr.PilotAcademyProfile.ShowPilotAcademy();
            IsAllReceived = ProfileMgr.KeyBonusPkgProfile.IsRecievedAllRwd();
            BoxCnt = ProfileMgr.KeyBonusPkgProfile.GetBoxCntStr();
            // KeyBonusTime cancels itself when the reset time runs out. This guard restarts it on
            // the next refresh without adding a second repeating invoke.
            if (!IsInvoking(nameof(KeyBonusTime)))
            {
                InvokeRepeating(nameof(KeyBonusTime), 0f, 1f);
            }

            CheckPlayStarAnim();
            // Shown while the recruits activity has a period active for the account's CreateAt, or
            // while it still has rewards to claim. Hidden whenever the tutorial asks for functions
            // to be hidden.
            RecruitsActVisible =
                (CfgDataCollection.GetRecruitsActCfgData()
                     .GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt) != 0 ||
                 ProfileMgr.RecruitsActProfile.GetCanReceiveRwdNum() > 0) && !TutorialUtils.NeedHideFunc();
            // The return task entry is hidden as long as recruits rewards are claimable, so the
            // two entries don't compete.
            ReturnTaskVisible =
                ProfileMgr.ReturnProfile.IsActive() && ProfileMgr.RecruitsActProfile.GetCanReceiveRwdNum() <= 0;
            AirbaseSeasonScore = ProfileMgr.AirbaseProfile.SeasonScore;
            AirbaseExchangeVisible = GameFuncMgr.IsAirbaseUnlock() && ProfileMgr.AirbaseProfile.ExchangeEnabled;
            AirbaseVisible = GameFuncMgr.IsAirbaseUnlock();
            RefreshUnlockPlane();
            CheckNewbieTask();
            // Started by name; the coroutine waits until no pop page is on before it tries the
            // new-boss dialog.
            StartCoroutine(nameof(CheckNewBossOpen));
        }

        /// <summary>
        /// Waits 2 seconds, sets the animation target to the current count, then waits one frame
        /// before moving CurNum. After that it records the new count as cached and recomputes the
        /// chest tip.
        /// </summary>
        IEnumerator PlayStarAnim()
        {
            yield return Yielders.GetWaitForSeconds(2f);
            AnimNum = ProfileMgr.KeyBonusPkgProfile.Current;
            yield return null;

            CurNum = ProfileMgr.KeyBonusPkgProfile.Current;
            ProfileMgr.KeyBonusPkgProfile.CacheNewStarNum();
            IsShowKeyBonusTip = !IsAllReceived &&
                                ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive();
        }

        /// <summary>
        /// Ticks every second. There are three cases: a full count blanks both texts; all rewards
        /// received shows the reset countdown plus the "NoneChest" text; otherwise only the
        /// countdown is shown. In the last two cases, once ResetInTime reaches 0 or less it stops
        /// ticking and requests a profile update, and RefreshProfile restarts it.
        /// </summary>
        void KeyBonusTime()
        {
            if (ProfileMgr.KeyBonusPkgProfile.IsCntFull())
            {
                NextTimeTip = "";
                TimeStr = "";
            }
            else
            {
                if (ProfileMgr.KeyBonusPkgProfile.IsRecievedAllRwd())
                {
                    NextTimeTip = TimeFormatter.FormatTime(ProfileMgr.KeyBonusPkgProfile.ResetInTime,
                        TimeFormatter.TimeUnitType.HourMin);
                    TimeStr = LanguageManager.GetValue("NoneChest");
                    if (ProfileMgr.KeyBonusPkgProfile.ResetInTime <= 0)
                    {
                        CancelInvoke(nameof(KeyBonusTime));
                        ProfileUtils.RequestUpdateUserProfile();
                    }
                }
                else
                {
                    NextTimeTip = TimeFormatter.FormatTime(ProfileMgr.KeyBonusPkgProfile.ResetInTime,
                        TimeFormatter.TimeUnitType.HourMin);
                    TimeStr = "";
                    if (ProfileMgr.KeyBonusPkgProfile.ResetInTime <= 0)
                    {
                        CancelInvoke(nameof(KeyBonusTime));
                        ProfileUtils.RequestUpdateUserProfile();
                    }
                }
            }
        }


        /// <summary>
        /// Walks the list by index and does nothing when it is empty.
        /// </summary>
        void RefreshEconomy()
        {
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

        /// <summary>
        /// Closes the map's dialogs, pop pages and bubble and restores the main menu volume before
        /// switching the base page, so nothing from the map stays on top of MainPage.
        /// </summary>
        public void ClickBack()
        {
            global::Messenger<bool>.Broadcast("CloseMapDialogMsg", false);
            Dravinix.MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
            PageMgr.HideAllPopPage();
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            PageMgr.ShowBasePage("MainPage");
        }

        /// <summary>
        /// The tip is hidden while the bubble is open. The onHide callback restores it from
        /// HasRewardCanReceive alone, without the IsAllReceived check that CheckPlayStarAnim
        /// applies. On fringe screens the bubble is shifted 190 units along x.
        /// </summary>
        public void OnTapKeyChest()
        {
            IsShowKeyBonusTip = false;
            var extraOffset = CanvasPaddingHelper.IsFringeScreen ? new Vector2(190, 0) : Vector2.zero;
            MonoSingletonAC<BubbleManager>.Inst.Show("KeyBonusBubble", BubbleDirection.Left, PageParam.Hash(
                "onHide", new System.Action(() => IsShowKeyBonusTip = ProfileMgr.KeyBonusPkgProfile.HasRewardCanReceive()),
                "extraOffset", extraOffset));
        }

        public void OnTapExpTip()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("ExpBubble", BubbleDirection.Down);
        }

        public void ShowProfilePage()
        {
            PageMgr.ShowPopPage("PopPage_Profile");
        }

        public void OnTapOA()
        {
            PageMgr.ShowPopPage("PopPage_OA");
        }

        public void OnTapTask()
        {
            PageMgr.ShowPopPage("PopPage_DailyTask");
        }

        public void ClickChest()
        {
            PageMgr.ShowPopPage("PopPage_Chest");
        }

        public void OnTapTipExp()
        {
            var value = LanguageManager.GetValue("Level");
            var msg = LanguageManager.GetValue("TapTipExp");
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Down, PageParam.Hash("title", value, "msg", msg));
        }

        /// <summary>
        /// Pop pages that, while any of them is active, keep map finger input ignored at the end of
        /// AutoPopPage's startup phase.
        /// </summary>
        private readonly List<string> blockFingerPopPages = new List<string>()
        {
            "PopPage_CPA",                             
            "PopPage_CLGSC",                           
            "PopPage_LtGenVictor",                     
            "PopPage_ColSato",                         
            "PopPage_DrGhost",                         
            "PopPage_OA",            
            "PopPage_Profile", 
            "PopPage_DailyTask",   
            "PopPage_Chest",
            "PopPage_PilotAcademy",
            "PopPage_FristPurchasePage"
        };
        
        /// <summary>
        /// Scans the list in order and returns true at the first active page; returns false when
        /// none is active.
        /// </summary>
        private bool HasBlockFingerPage
        {
            get
            {
                foreach (var page in blockFingerPopPages)
                {
                    if (PageMgr.IsPageActive(page))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Runs once per bring-in. Each step waits for the one before it, so reordering steps
        /// changes which pages can overlap.
        /// </summary>
        IEnumerator AutoPopPage()
        {
            // Both values are restored in OnAutoPopPageFinish, which runs at the end of this
            // coroutine or on dismiss.
            TutorialUtils.StopCheckTutorial = true;
            AutoPopPageFinish = false;
            yield return null;
            yield return new WaitUntil(() => !MonoSingletonAC<TutorialMgr>.Inst.IsInTutorial);
            // Start time for the minimum waits below. It uses realtimeSinceStartup, so the waits
            // are measured in real time, unaffected by Time.timeScale.
            var timeFlag = Time.realtimeSinceStartup;
            var defeateName = SGData.GetString("DefeateBoss");
            PageMgr.ShowPopPage("MapMaskPage", PageParam.Hash("alpha", 0f, "autoHide", 3f));
            // A non-empty "DefeateBoss" value selects the branch that waits for the
            // mission-complete animation and building tweens. Otherwise the page tries to collect
            // an extra box. The marker is popped in OnAutoPopPageFinish.
            if (!string.IsNullOrEmpty(defeateName))
            {
                yield return Yielders.GetWaitForSeconds(1f);
                while (!UGUICollectionResAnimMgr.IsMissionCompleteAnimFinished)
                {
                    yield return null;
                }

                while (UGUIMapBuilding_Resource.DoingAppearTween)
                {
                    yield return null;
                }
                
                yield return Yielders.GetWaitForSeconds(2f);
            }
            else
            {
                ProfileMgr.MapBuildingProfile.TryReceiveExtraBox();
                while (ProfileMgr.MapBuildingProfile.IsReceivingExtraBox)
                {
                    yield return null;
                }
            }

            // Finger input is ignored while the mask is hidden and during the short waits that
            // follow.
            UGUIMapController.IgnoreFinger(true);
            // Keeps the mask up for at least 0.2 seconds from timeFlag. Example: 0.05 seconds
            // elapsed gives a wait of 0.15; if 0.2 seconds have already passed there is no wait.
            // The boss branch alone waits over 3 seconds, so neither wait applies after it.
            var iDur = Time.realtimeSinceStartup - timeFlag;
            var delta = 0.2f - iDur;
            if (delta > 0)
            {
                yield return Yielders.GetWaitForSeconds(delta);
            }
            PageMgr.Hide("MapMaskPage", true);

            // Same rule with a 0.5 second floor, measured from the same start time.
            iDur = Time.realtimeSinceStartup - timeFlag;
            delta = 0.5f - iDur;
            if (delta > 0)
            {
                yield return Yielders.GetWaitForSeconds(delta);
            }

            // Map input is given back only if none of the blocking pop pages is open, because
            // those pages keep map touches disabled.
            if (!HasBlockFingerPage)
                UGUIMapController.IgnoreFinger(false);
            MonoSingletonAC<TutorialMgr>.Inst.CheckTutorial();
            // Polls every 0.2 seconds while a tutorial is running. At the chassis forge step, map
            // control is forbidden, and this loop does not turn it back on.
            while (MonoSingletonAC<TutorialMgr>.Inst.IsWork)
            {
                if (HangarGuider.Inst.Step == StartGuideUI.Step.Chassis_GoForge)
                    MonoSingleton<UGUIMapController>.Inst.ForbiddenCtrl = true;
                yield return Yielders.GetWaitForSeconds(0.2f);
            }
            // These stay None unless a LastBattleInfo is popped from SGData. The "as" cast leaves
            // them at None when the stored value is of another type.
            var actMode = Dravinix.Base.EF5.ActMode.None;
            var gameMode = Dravinix.Base.EF5.GameMode.None;
            AbstractPage tmpPage = null;
            if (SGData.HasKey("Mark_LastBattleInfo"))
            {
                var lastBattleInfo = SGData.Pop("Mark_LastBattleInfo") as LastBattleInfo;
                actMode = lastBattleInfo != null ? lastBattleInfo.ActMode : actMode;
                gameMode = lastBattleInfo != null ? lastBattleInfo.GameMode : gameMode;
                if (gameMode == Dravinix.Base.EF5.GameMode.InfiniteBattle ||
                    gameMode == Dravinix.Base.EF5.GameMode.InfiniteBattleFinal)
                {
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v8", 10f);
                }
            }
            
            // Priority chain: ColSato, then LtGenVictor, DrGhost, the limited-time activity and
            // finally the common pay activity. Only the first match shows a page and focuses its
            // building. Each is triggered either by a pending reward reminder or by the mode of
            // the last battle.
            if (ProfileMgr.GM_ColSatoProfile.NeedRemindReceive() || gameMode == Dravinix.Base.EF5.GameMode.ColSato)
            {
                tmpPage = PageMgr.ShowPopPage("PopPage_ColSato");
                MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v4");
            }
            else if (ProfileMgr.GM_LtGenVictorProfile.NeedRemindReceive() ||
                     gameMode == Dravinix.Base.EF5.GameMode.LtGenVictor)
            {
                tmpPage = PageMgr.ShowPopPage("PopPage_LtGenVictor");
                MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v5");
            }
            else if (ProfileMgr.GM_DrGhostProfile.NeedRemindReceive() || gameMode == Dravinix.Base.EF5.GameMode.DrGhost)
            {
                tmpPage = PageMgr.ShowPopPage("PopPage_DrGhost");
                MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v3");
            }
            else
            {
            var lt_mode = ProfileMgr.LimitedTimeActivityProfile.NeedRemindReceive();
            if (lt_mode != Dravinix.Base.EF5.GameMode.None || LimitedTimeActivityProfile.IsRelativeMode(gameMode))
            {
                // A reminder mode takes precedence over the last battle's mode.
                var pgame_mode = lt_mode != Dravinix.Base.EF5.GameMode.None ? lt_mode : gameMode;
                tmpPage = PageMgr.ShowPopPage("PopPage_CLGSC",
                            PageParam.Hash("gameMode", pgame_mode));
                MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v7");
            }
            else
            {
            var cpa_act_mode = ProfileMgr.CommonPayActivityProfile.GetNeedReceiveActMode();
            if (cpa_act_mode != Dravinix.Base.EF5.ActMode.None || CommonPayActivityProfile.IsRelativeMode(actMode))
            {
                // The reminder's act mode is used only when IsRelativeMode accepts it; otherwise
                // the last battle's act mode is passed.
                var pActMode = CommonPayActivityProfile.IsRelativeMode(cpa_act_mode) ? cpa_act_mode : actMode;
                tmpPage = PageMgr.ShowPopPage("PopPage_CPA",
                            PageParam.Hash("actMode", pActMode));
                MonoSingleton<UGUIMapController>.Inst.FocusBuildingImmediate("v6");
            }
            }
            }

            // tmpPage is null when no reminder page was shown, so this loop then exits at once.
            while (tmpPage != null && tmpPage.Shown)
            {
                yield return null;
            }
            while (PageHepler.IsInOpenChestPageProcess())
            {
                yield return Yielders.GetWaitForSeconds(0.1f);
            }

            // Array order sets priority. The loop stops at the first check that returns true, so
            // at most one story dialog is shown per pass. The defeat checks pop their SGData
            // markers only when they are reached.
            Func<bool>[] checkFuncs = new Func<bool>[]
            {
                CheckDialog_NewBossOpen,
                CheckDialog_DefeatColSato, CheckDialog_DefeatLtGenVictor,
                CheckDialog_NewColSato, CheckDialog_NewLtGenVictor,
                CheckDialog_OpenDrGhost, CheckInfiniteBattle_TodayHavBattle
            };
            if (!_openFromInvite)
            {
                foreach (var check in checkFuncs)
                {
                    if (check())
                        break;
                }

                AfterDialogCheck = true;
                // Yielding the started coroutine makes this pass wait until CheckUnlockPlanePage
                // has finished, including its popup.
                yield return StartCoroutine(nameof(CheckUnlockPlanePage));
            }

            // Focuses the building of the first new challenger, shows one tip with the whole id
            // list, and waits until that tip is hidden.
            var newChallengerIdList = ProfileMgr.AirbaseProfile.GetNewChallengerIdList();
            if (newChallengerIdList.Count > 0)
            {
                var pos_id = ProfileMgr.MapBuildingProfile.FindChallengerPosId(newChallengerIdList[0]);
                MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(pos_id, 10f, Vector3.down);
                var page = PageMgr.ShowTipPage("TipPage_ChallengerFound",
                    PageParam.Hash("idList", newChallengerIdList));
                yield return new WaitUntil(() => !page.Shown);
            }
            
            OnAutoPopPageFinish();
        }

        /// <summary>
        /// Called both at the end of AutoPopPage and from OnDismiss, so it has to tolerate running
        /// twice for one showing.
        /// </summary>
        void OnAutoPopPageFinish()
        {
            SGData.Pop("DefeateBoss");
            TutorialUtils.StopCheckTutorial = false;
            AutoPopPageFinish = true;
        }


        /// <summary>
        /// Waits 0.1 seconds, then polls every 0.1 seconds until no pop page is on, so the dialog
        /// doesn't open over another pop page.
        /// </summary>
        IEnumerator CheckNewBossOpen()
        {
            yield return new WaitForSeconds(0.1f);
            while (PageMgr.AnyPopPageOn())
            {
                yield return new WaitForSeconds(0.1f);
            }

            CheckDialog_NewBossOpen();
        }

        /// <summary>
        /// NewOpenedBoss is cleared as soon as it is read non-empty, even if a later check fails,
        /// so each marker can open the dialog at most once. This method is also called from
        /// CheckNewBossOpen and from AutoPopPage's checks, so whichever runs second returns false.
        /// The dialog is shown only for a MapBuilding_Boss whose cloud is unlocked; closing it
        /// focuses that building.
        /// </summary>
        bool CheckDialog_NewBossOpen()
        {
            var newBossPosId = ProfileMgr.MapBuildingProfile.NewOpenedBoss;
            if (string.IsNullOrEmpty(newBossPosId))
                return false;
            
            ProfileMgr.MapBuildingProfile.NewOpenedBoss = string.Empty;
            MapBuilding building = ProfileMgr.MapBuildingProfile.GetMapBuilding(newBossPosId);
            if (!(building is MapBuilding_Boss))
                return false;

            if (!ProfileMgr.MapBuildingProfile.IsCloudUnlock(newBossPosId))
                return false;
            
            MapBuilding_Boss bossBuilding = (MapBuilding_Boss) building;
            var textList = CfgDataCollection.GetStoryDramaCfgData().GetOpenBossDialogText(bossBuilding.MatchLevel);
            // With no dialog text configured for the boss's match level, an error is logged and
            // false is returned, so AutoPopPage goes on to its next check.
            if (textList.Count <= 0)
            {
                Debug.LogError("剧情未配置");
                return false;
            }
            var param = PageParam.Hash("dialogText", textList, "block", true, "alpha", 0.8f);
            param["leftFigure"] = FigureTextureEnum.KOK;
            param["rightFigure"] = UIDataUtils.GetBossFigure(bossBuilding.PosId);
            PageAdapter.ShowStoryDialog(param, () =>
            {
                MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(newBossPosId, 10f);
            });
            // Recorded with scene scope so other code can see that a new-boss dialog was shown.
            SGData.Put("newBossOpen", true, SGData.DataScope.Scene);
            return true;
        }

        /// <summary>
        /// Shown once the player's level reaches the configured UnlockDrGhost level. The
        /// IsOpenDrGhost flag is set in the dialog's callback rather than here, so the dialog can
        /// come up again until that callback has run.
        /// </summary>
        bool CheckDialog_OpenDrGhost()
        {
            if (ProfileMgr.LocalUserProfile.IsOpenDrGhost)
                return false;
            
            var userLevel = Singleton<UserProfile>.Inst.Level;
            var opendLevel = CfgDataCollection.GetMiscCfgData().UnlockDrGhost;
            if (userLevel < opendLevel)
                return false;

            var textList = CfgDataCollection.GetStoryDramaCfgData().GetDialogTextList("Open_DrGhost");
            if (textList.Count <= 0)
                return false;
            PageAdapter.ShowStoryDialog(PageParam.Hash("dialogText", textList, "leftFigure", FigureTextureEnum.KOK, "rightFigure", FigureTextureEnum.DrGhost, "block", true, "alpha", 0.8f),
                () =>
                {
                    ProfileMgr.LocalUserProfile.IsOpenDrGhost = true;
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v3", 10f);
                });
            return true;
        }

        /// <summary>
        /// A non-empty period flag means a new ColSato period is open. The flag is passed to
        /// MarkPeriodStale_ColSato in the dialog callback so the same period is not announced
        /// twice.
        /// </summary>
        bool CheckDialog_NewColSato()
        {
            var periodFlag = ProfileMgr.LocalUserProfile.IsOpenNewPeriod_ColSato();
            if (string.IsNullOrEmpty(periodFlag))
                return false;

            var textList = CfgDataCollection.GetStoryDramaCfgData().GetDialogTextList("NewPeriod_ColSato");
            if (textList.Count <= 0)
                return false;
            PageAdapter.ShowStoryDialog(PageParam.Hash("dialogText", textList, "leftFigure", FigureTextureEnum.KOK, "rightFigure", FigureTextureEnum.ColSatoBoss, "block", true, "alpha", 0.8f),
                () =>
                {
                    ProfileMgr.LocalUserProfile.MarkPeriodStale_ColSato(periodFlag);
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v4", 10f);
                });
            return true;
        }
        
        /// <summary>
        /// PopInt removes the marker whether or not a dialog follows; the default -1, and any value
        /// of 0 or less, shows nothing. The dialog text is chosen by period, and closing it does
        /// nothing further.
        /// </summary>
        bool CheckDialog_DefeatColSato()
        {
            var got = false;
            var period = SGData.PopInt("Mark_DefeateColSato", -1);
            if (period > 0)
            {
                var textList = CfgDataCollection.GetStoryDramaCfgData().GetDrama_KillColSato(period);
                if (textList.Count > 0)
                {
                    got = true;
                    var param = PageParam.Hash("dialogText", textList, "block", true, "alpha", 0.8f);
                    param["leftFigure"] = FigureTextureEnum.KOK;
                    param["rightFigure"] = FigureTextureEnum.ColSatoBoss;
                    PageAdapter.ShowStoryDialog(param, () => { });
                }
            }
            return got;
        }

        /// <summary>
        /// Same flow as CheckDialog_NewColSato, using the LtGenVictor period flag, figure and
        /// building.
        /// </summary>
        bool CheckDialog_NewLtGenVictor()
        {
            var periodFlag = ProfileMgr.LocalUserProfile.IsOpenNewPeriod_LtGenVictor();
            if (string.IsNullOrEmpty(periodFlag))
                return false;

            var textList = CfgDataCollection.GetStoryDramaCfgData().GetDialogTextList("NewPeriod_LtGenVictor");
            if (textList.Count <= 0)
                return false;
            PageAdapter.ShowStoryDialog(PageParam.Hash("dialogText", textList, "leftFigure", FigureTextureEnum.KOK, "rightFigure", FigureTextureEnum.LtGenVictorBoss, "block", true, "alpha", 0.8f),
                () =>
                {
                    ProfileMgr.LocalUserProfile.MarkPeriodStale_LtGenVictor(periodFlag);
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v5", 10f);
                });
            return true;
        }

        /// <summary>
        /// Same flow as CheckDialog_DefeatColSato, using the LtGenVictor marker and dialog text.
        /// </summary>
        bool CheckDialog_DefeatLtGenVictor()
        {
            var got = false;
            var period = SGData.PopInt("Mark_DefeateLtGenVictor", -1);
            if (period > 0)
            {
                var textList = CfgDataCollection.GetStoryDramaCfgData().GetDrama_KillLtGenVictor(period);
                if (textList.Count > 0)
                {
                    got = true;
                    var param = PageParam.Hash("dialogText", textList, "block", true, "alpha", 0.8f);
                    param["leftFigure"] = FigureTextureEnum.KOK;
                    param["rightFigure"] = FigureTextureEnum.LtGenVictorBoss;
                    PageAdapter.ShowStoryDialog(param, () => { });
                }
            }
            return got;
        }

        /// <summary>
        /// Focuses the infinite battle building at most once per match date. The active item's
        /// MatchStartTime is formatted as month/day/two-digit year and compared as a string with
        /// the stored value. A mismatch stores the new string and returns true; an equal string, a
        /// closed mode or no active season or item returns false.
        /// </summary>
        bool CheckInfiniteBattle_TodayHavBattle()
        {
            if (!GameFuncMgr.IsInfiniteBattleOpen())
                return false;
            var seasonItem = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason();
            if (seasonItem == null)
                return false;
            var item = seasonItem.CheckActiveItem(ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex);
            if (item == null)
                return false;
            var today = ProfileMgr.LocalUserProfile.GetTodayOpenInfiniteBattle();
            var curDate = item.MatchStartTime.ToString("M/d/yy");
            if (today == curDate)
                return false;
            ProfileMgr.LocalUserProfile.SetTodayOpenInfiniteBattle(curDate);
            MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding("v8", 10f);
            return true;
        }

        public void OnTapPilot()
        {
            PageMgr.ShowPopPage("PopPage_PilotAcademy");
        }
        
        public void OnTapFristPurchase()
        {
            PageMgr.ShowPopPage("PopPage_FristPurchasePage");
        }

        public void OnTapChampions()
        {
            PageMgr.ShowBasePage("ChampionsLeaguePage");           
        }

        /// <summary>
        /// The map log popup opens only after Sync2Server has completed.
        /// </summary>
        public async void OnTapLog()
        {
            await ProfileMgr.MapLogProfile.Sync2Server();
            PageMgr.ShowPopPage<PopPage_MapLog>();
        }

        public void OnTapRecruitsAct()
        {
            PageMgr.ShowPopPage("PopPage_RecruitsAct");
        }

        public void OnTapReturnTask()
        {
            PageMgr.ShowPopPage("PopPage_ReturnActivity");
        }

        public void OnTapAirBaseCup()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Left, PageParam.Hash(
                "title", LocalizeUtils.GetRewardResName(ProfileMgr.AirbaseProfile.LastSeasonCup),
                "msg", LocalizeUtils.GetAirBaseCupEffectDesc(ProfileMgr.AirbaseProfile.LastSeasonCup)));
        }

        #region Unlock Plane

        private readonly BoolProperty _privateShowUnlockPlaneProperty = new BoolProperty();

        public bool ShowUnlockPlane
        {
            get { return _privateShowUnlockPlaneProperty.GetValue(); }
            set { _privateShowUnlockPlaneProperty.SetValue(value); }
        }

        /// <summary>
        /// Game-scoped SGData key set when the player closes the unlock-plane banner;
        /// RefreshUnlockPlane reads it to keep the banner hidden.
        /// </summary>
        public const string HideMapUnlockPlane = "HideMapUnlockPlane";

        private readonly Property<string> _privateUnlockPlaneNameProperty = new Property<string>();

        public string UnlockPlaneName
        {
            get { return _privateUnlockPlaneNameProperty.GetValue(); }
            set { _privateUnlockPlaneNameProperty.SetValue(value); }
        }

        private readonly Property<string> _privateUnlockPlaneIconProperty = new Property<string>();

        public string UnlockPlaneIcon
        {
            get { return _privateUnlockPlaneIconProperty.GetValue(); }
            set { _privateUnlockPlaneIconProperty.SetValue(value); }
        }

        private readonly FloatProperty _privateUnlockPlaneProgressProperty = new FloatProperty();

        public float UnlockPlaneProgress
        {
            get { return _privateUnlockPlaneProgressProperty.GetValue(); }
            set { _privateUnlockPlaneProgressProperty.SetValue(value); }
        }
        
        /// <summary>
        /// Next plane to unlock at the player's level; a null value hides the banner, and tapping
        /// the banner passes it to the popup.
        /// </summary>
        private PlaneEtcInfo UnlockPlaneConfig { get; set; }

        public void OnTapCloseUnlockPlane()
        {
            SGData.Put(HideMapUnlockPlane, true, SGData.DataScope.Game);
            ShowUnlockPlane = false;
        }

        public void OnTapUnlockPlane()
        {
            PageMgr.ShowPopPage<PopPage_UnlockPlane>(PageParam.Hash("Plane", UnlockPlaneConfig));
        }

        /// <summary>
        /// The banner is hidden by the tutorial, by the close flag or when no next plane exists.
        /// Progress is the share of experience gained between the previous plane's threshold and
        /// the next one's. Example: previous threshold 1000, next 3000, current experience 2000
        /// gives (2000-1000)/(3000-1000) = 0.5. Without a previous plane the lower bound is 0.
        /// </summary>
        void RefreshUnlockPlane()
        {
            ShowUnlockPlane = !TutorialUtils.NeedHideFunc() && !SGData.GetBool(HideMapUnlockPlane, false, SGData.DataScope.Game);
            var plane = ProfileMgr.PlaneProfile.GetNextLevelUnlockPlane(
                Singleton<UserProfile>.Inst.Level, out var lastPlane);
            UnlockPlaneConfig = plane;
            if (UnlockPlaneConfig == null)
            {
                ShowUnlockPlane = false;
                return;
            }
            UnlockPlaneIcon = UIDataUtils.GetPlaneTexturePath(UnlockPlaneConfig.ID);
            UnlockPlaneName = LocalizeUtils.GetPlaneName(UnlockPlaneConfig.ID);

            var curLevelExp = CfgDataCollection.GetExpCfgData().GetMinExp(UnlockPlaneConfig.UnlockArg);
            var lastLevelExp = lastPlane == null ? 0 : CfgDataCollection.GetExpCfgData().GetMinExp(lastPlane.UnlockArg);
            var curExp = Singleton<UserProfile>.Inst.Exp;
            // The * 1f keeps the division in floating point.
            UnlockPlaneProgress = (curExp - lastLevelExp) * 1f / (curLevelExp - lastLevelExp);
        }
        
        /// <summary>
        /// Detects a plane unlocked since the last check. It reads the stored id of the plane that
        /// was next last time, then overwrites it with the current next plane's id. If the player's
        /// level now reaches that stored plane's UnlockArg and it differs from the current next
        /// plane, the popup is shown as already unlocked and the PlaneLock tutorial is tried.
        /// Example: stored plane with UnlockArg 10, level 10, and a different next plane shows the
        /// popup. The record is updated even when ShowUnlockPlane is false and no popup is shown.
        /// </summary>
        IEnumerator CheckUnlockPlanePage()
        {
            yield return null;
            // Waits one frame, then until no pop page is on, so the popup doesn't appear over
            // another pop page.
            yield return new WaitUntil(() => !PageMgr.AnyPopPageOn());
            var plane = ProfileMgr.PlaneProfile.GetNextLevelUnlockPlane(
                Singleton<UserProfile>.Inst.Level, out var lastPlane);
            var unlockPlaneId = plane?.ID;
            
            var lastRecord = ProfileMgr.LocalUserProfile.Prefs.GetString("LastUnlockPlane");
            var unlockedPlane = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(lastRecord);
            ProfileMgr.LocalUserProfile.Prefs.SetString("LastUnlockPlane", unlockPlaneId);

            if (ShowUnlockPlane && unlockedPlane != null && 
                Singleton<UserProfile>.Inst.Level >= unlockedPlane.UnlockArg && unlockedPlane != plane)
            {
                PageMgr.ShowPopPage<PopPage_UnlockPlane>(PageParam.Hash("Plane", unlockedPlane, "IsAlreadyUnlock", true));
                MonoSingletonAC<TutorialMgr>.Inst.TryStartWork(TutorialStage.PlaneLock);
            }
            // AutoPopPage yields on this coroutine, so it holds the rest of the pass until the
            // unlock-plane popup is gone.
            yield return new WaitUntil(() => !PageMgr.IsPageActive("PopPage_UnlockPlane"));
        }

        #endregion

        public void OnTapAirbaseRank()
        {
            PageMgr.ShowPopPage<PopPage_AirbaseRank>();
        }

        public void OnTapAirBaseStar()
        {
            PageHepler.ShowResBubble("AirbaseSeasonScore", BubbleDirection.Down);
        }

        public void OnTapAirbaseExchange()
        {
            PageMgr.ShowPopPage<PopPage_AirbaseExchange>();
        }

        #region NewbieTask

        /// <summary>
        /// Description of the current newbie task from the last CheckNewbieTask call; OnTapGo
        /// passes it when receiving the reward.
        /// </summary>
        private string _taskDesc;

        /// <summary>
        /// Accounts registered on a version below "3.2.0" never show the task. Until the
        /// BattleModeUnlock tutorial is complete it returns without touching HasTask. A positive
        /// taskId overrides the profile's current task. CurTask reads as description plus
        /// "(progress/target)", e.g. "(2/5)". CanReceive is true only when the task state equals 1.
        /// </summary>
        public void CheckNewbieTask(int taskId = 0)
        {
            if (!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0"))
            {
                HasTask = false;
                return;
            }
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.BattleModeUnlock))
            {
                return;
            }

            var curTask = CfgDataCollection.GetNewbieTaskCfgData()
                .GetNewbieTaskCfgItem(taskId > 0 ? taskId : ProfileMgr.NewbieTaskProfile.GetCurTaskId());

            if (curTask != null)
            {
                // The earlier return means the tutorial stage is already complete here, so this
                // always sets HasTask to true.
                HasTask = ProfileMgr.TutorialProfile.IsComplete(TutorialStage.BattleModeUnlock);
                _taskDesc = LocalizeUtils.GetTaskDesc(curTask.TargetId, curTask.TargetCnt);
                CurTask =
                    $"{_taskDesc}({ProfileMgr.NewbieTaskProfile.GetTaskProgress(curTask.Id)}/{curTask.TargetCnt})";
                CanReceive = ProfileMgr.NewbieTaskProfile.GetTaskState(curTask.Id) == 1;
            }
            else
            {
                HasTask = false;
            }
        }

        public void OnTapCurTask()
        {
            PageMgr.ShowPopPage("PopPage_NewbieTask");
        }

        /// <summary>
        /// A claimable task receives its reward using the description stored by CheckNewbieTask.
        /// Otherwise the current task's target is looked up in the jump config to redirect and
        /// guide the player.
        /// </summary>
        public void OnTapGo()
        {
            if (CanReceive)
            {
                ProfileMgr.NewbieTaskProfile.RcvTaskRwd(_taskDesc);
            }
            else
            {
                var curTask = CfgDataCollection.GetNewbieTaskCfgData()
                    .GetNewbieTaskCfgItem(ProfileMgr.NewbieTaskProfile.GetCurTaskId());
                NewbieTaskUtils.RedirectAndGuide(CfgDataCollection.GetTaskJumpCfgData().GetJumpId(curTask.TargetId),
                    curTask);
            }
        }

        #endregion
    }
}
