/*
 * Drives a popup page for one timed activity mode, which it reads from the page parameters, and
 * shows it through UI-bound properties that the view reads. Refresh combines config, the player's
 * activity record and the clock to pick a State: 0 for GM_None, 1 not joined, 2 joined, 3 waiting
 * to collect. CalcRewards then fills the reward figures for that State. OnBringIn registers two
 * messenger listeners and a one-second timer, which tracks the remaining time and closes the page
 * when the shown mode stops being active; OnDismiss removes all of them. Every frame, Update
 * refreshes the teammate info and the fight button label, and switches to the versus page once a
 * match starts. Tap handlers send joining, fighting, plane choice, collecting and closing through
 * the group manager, the purchase workflow and the profile manager.
 */
#define USE_TALKINGDATA

using Dravinix;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.Realtime;
using System;
using Dravinix.CfgData;
using System.Collections;
using GA;

namespace VelviVo
{
    /// <summary>
    /// Each public property below only forwards to its private UIBinding property object, so
    /// assigning a property is how a value reaches the bound view.
    /// </summary>
    public class PopPage_CPA : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        public string Des
        {
            get => _privateDesProperty.GetValue();
            set => _privateDesProperty.SetValue(value);
        }

        /// <summary>
        /// State values are 0 (mode GM_None), 1 (not joined, join price shown), 2 (joined, plane
        /// choice and fight), and 3 (record needs receiving). OnTapJoin acts only at 1, OnTapFight
        /// and OnTapChoosePlane only at 2, OnTapReceive at 3 or more, and CalcRewards treats 1 or
        /// less as a preview.
        /// </summary>
        private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();

        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

        public string LeftTime
        {
            get => _privateLeftTimeProperty.GetValue();
            set => _privateLeftTimeProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateTopIconProperty = new UIBinding.Property<string>();

        public string TopIcon
        {
            get => _privateTopIconProperty.GetValue();
            set => _privateTopIconProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateCurStageProperty = new UIBinding.IntProperty();

        public int CurStage
        {
            get => _privateCurStageProperty.GetValue();
            set => _privateCurStageProperty.SetValue(value);
        }

        /// <summary>
        /// CurGold, CurBp and CurChip hold the chest totals for the current stage. NextGold, NextBp
        /// and NextChip hold either the max-stage totals (State 1 or less) or the upgrade
        /// difference to the next stage.
        /// </summary>
        private readonly UIBinding.IntProperty _privateCurGoldProperty = new UIBinding.IntProperty();

        public int CurGold
        {
            get => _privateCurGoldProperty.GetValue();
            set => _privateCurGoldProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateCurBpProperty = new UIBinding.IntProperty();

        public int CurBp
        {
            get => _privateCurBpProperty.GetValue();
            set => _privateCurBpProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateCurChipProperty = new UIBinding.IntProperty();

        public int CurChip
        {
            get => _privateCurChipProperty.GetValue();
            set => _privateCurChipProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateNextBpProperty = new UIBinding.IntProperty();

        public int NextBp
        {
            get => _privateNextBpProperty.GetValue();
            set => _privateNextBpProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateNextGoldProperty = new UIBinding.IntProperty();

        public int NextGold
        {
            get => _privateNextGoldProperty.GetValue();
            set => _privateNextGoldProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateNextChipProperty = new UIBinding.IntProperty();

        public int NextChip
        {
            get => _privateNextChipProperty.GetValue();
            set => _privateNextChipProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateJoinValProperty = new UIBinding.IntProperty();

        public int JoinVal
        {
            get => _privateJoinValProperty.GetValue();
            set => _privateJoinValProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateJoinIconProperty = new UIBinding.Property<string>();

        public string JoinIcon
        {
            get => _privateJoinIconProperty.GetValue();
            set => _privateJoinIconProperty.SetValue(value);
        }

        /// <summary>
        /// CurWin and CurFai come from the player's record and stay 0 in State 1. MaxWin and MaxFai
        /// come from the ticket config values "suc" and "fai".
        /// </summary>
        private readonly UIBinding.IntProperty _privateCurWinProperty = new UIBinding.IntProperty();

        public int CurWin
        {
            get => _privateCurWinProperty.GetValue();
            set => _privateCurWinProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateCurFaiProperty = new UIBinding.IntProperty();

        public int CurFai
        {
            get => _privateCurFaiProperty.GetValue();
            set => _privateCurFaiProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateMaxWinProperty = new UIBinding.IntProperty();

        public int MaxWin
        {
            get => _privateMaxWinProperty.GetValue();
            set => _privateMaxWinProperty.SetValue(value);
        }

        private readonly UIBinding.IntProperty _privateMaxFaiProperty = new UIBinding.IntProperty();

        public int MaxFai
        {
            get => _privateMaxFaiProperty.GetValue();
            set => _privateMaxFaiProperty.SetValue(value);
        }

        /// <summary>
        /// Set to CurWin / MaxWin by float division, so a MaxWin of 0 gives NaN or infinity rather
        /// than an exception. Refresh skips this while the victory tween drives it.
        /// </summary>
        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();

        public float Progress
        {
            get => _privateProgressProperty.GetValue();
            set => _privateProgressProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();

        public string ProgressStr
        {
            get => _privateProgressStrProperty.GetValue();
            set => _privateProgressStrProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privatePlaneRequireTipProperty = new UIBinding.Property<string>();

        public string PlaneRequireTip
        {
            get => _privatePlaneRequireTipProperty.GetValue();
            set => _privatePlaneRequireTipProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();

        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value);
        }

        /// <summary>
        /// True when ResHelper reports enough resources for joinCost; only updated in State 1.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();

        public bool MoneyEnough
        {
            get { return _privateMoneyEnoughProperty.GetValue(); }
            set { _privateMoneyEnoughProperty.SetValue(value); }
        }

        /// <summary>
        /// True only in State 3, so the page cannot be closed while a reward is waiting.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateHideCloseBtnProperty = new UIBinding.BoolProperty();

        public bool HideCloseBtn
        {
            get { return _privateHideCloseBtnProperty.GetValue(); }
            set { _privateHideCloseBtnProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateAvatarIconProperty = new UIBinding.Property<string>();

        public string AvatarIcon
        {
            get { return _privateAvatarIconProperty.GetValue(); }
            set { _privateAvatarIconProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateIsHomeownerProperty = new UIBinding.BoolProperty();

        public bool IsHomeowner
        {
            get { return _privateIsHomeownerProperty.GetValue(); }
            set { _privateIsHomeownerProperty.SetValue(value); }
        }

        /// <summary>
        /// PlayerState is 0 with no teammate or no group, 1 when the teammate is not ready, and 2
        /// when ready. OnTapFight blocks the group master from starting only at 1.
        /// </summary>
        private readonly UIBinding.IntProperty _privatePlayerStateProperty = new UIBinding.IntProperty();

        public int PlayerState
        {
            get { return _privatePlayerStateProperty.GetValue(); }
            set { _privatePlayerStateProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateFightTextProperty = new UIBinding.Property<string>();

        public string FightText
        {
            get { return _privateFightTextProperty.GetValue(); }
            set { _privateFightTextProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateHasPrivilegeProperty = new UIBinding.BoolProperty();

        public bool HasPrivilege
        {
            get { return _privateHasPrivilegeProperty.GetValue(); }
            set { _privateHasPrivilegeProperty.SetValue(value); }
        }

        /// <summary>
        /// Only assigned when the join price is 0, so otherwise it keeps whatever it last held.
        /// </summary>
        private readonly UIBinding.Property<string> _privateFreeTipProperty = new UIBinding.Property<string>();

        public string FreeTip
        {
            get { return _privateFreeTipProperty.GetValue(); }
            set { _privateFreeTipProperty.SetValue(value); }
        }

        /// <summary>
        /// displayActMode is re-read from Param on each Refresh. activeActMode is the mode the
        /// config reports as active right now, recomputed every second by UpdatePerSec.
        /// </summary>
        private ActMode displayActMode;
        private ActMode activeActMode;
        private bool _fromInviteBubble;

        /// <summary>
        /// Only assigned on the State 1 path of Refresh, which is also the only State in which
        /// OnTapJoin uses it.
        /// </summary>
        private ResCost joinCost;

        private int boxId;
        private int cfgSuc;
        private int cfgFai;
        /// <summary>
        /// Lower and upper chest levels for boxId; CalcRewards clamps the win count into this
        /// range.
        /// </summary>
        private int minStage;
        private int maxStage;

        /// <summary>
        /// Set after the first automatic plane prompt and never cleared in the shown code, so the
        /// prompt fires at most once per page instance.
        /// </summary>
        private bool remindChoosePlane;
        /// <summary>
        /// An empty curChoosedPlane makes OnTapFight refuse to start. realChoosedPlaneCode is what
        /// PlaneCodeMgr resolves the choice to, and it is used for the usability checks.
        /// </summary>
        private string curChoosedPlane;
        private string realChoosedPlaneCode;

        /// <summary>
        /// While true, Refresh leaves Progress alone so the tween is not overwritten mid-animation.
        /// </summary>
        private bool _isPlayVictoryTween = false;
        /// <summary>
        /// Kept so OnDismiss can jump the fail animation to its last frame.
        /// </summary>
        private Animation failAni;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Refresh runs before the timer starts so activeActMode is already set when
            // UpdatePerSec first compares against it. With a 0 delay, InvokeRepeating calls
            // UpdatePerSec right away and then once a second. The timer is found by the string
            // name "UpdatePerSec", so renaming the method silently stops it.
            UGUIMapController.IgnoreFinger(true);
            Refresh();
            InvokeRepeating("UpdatePerSec", 0f, 1f);
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Messenger.AddListener("ConfirmChoosePlane", OnConfirmChoosePlane);
            // These calls come after Refresh because the label, the tween and the fail animation
            // path read group state, CurWin, MaxWin and CurFai.
            ChagneFightBtn();
            TryPlayVictoryTween();
            TryPlayFailTween();
        }

        public override void OnRefresh()
        {
            Refresh();
        }

        /// <summary>
        /// Undoes OnBringIn: it removes the same two listeners and cancels every Invoke on this
        /// component, not just UpdatePerSec. It also stops the tween, puts any fail animation at
        /// its last frame, sets the Image colour back to white and drops the reference.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            Messenger.RemoveListener("ConfirmChoosePlane", OnConfirmChoosePlane);
            CancelInvoke();
            UGUIMapController.IgnoreFinger(false);
            base.OnDismiss(destroyed);
            StopVictoryTween();
            if (failAni != null)
            {
                failAni[failAni.clip.name].time=failAni[failAni.clip.name].length;
                if (failAni.transform.GetComponent<Image>() != null)
                {
                    failAni.transform.GetComponent<Image>().color=Color.white;
                }
                failAni=null;
            }
        }

        /// <summary>
        /// Runs on bring-in, on OnRefresh, and on the "UserProfileUpdate" and "ConfirmChoosePlane"
        /// messages, so it must stay repeatable without side effects beyond the properties and
        /// fields it sets.
        /// </summary>
        private void Refresh()
        {
            HasPrivilege = ProfileMgr.SeasonManualProfile.HasPrivilege();
            // "actMode" is read with a direct cast and no default, so it must be present.
            // "fromInviteBubble" is optional and defaults to false.
            displayActMode = (ActMode)Param["actMode"];
            _fromInviteBubble = Param.TryGet<bool>("fromInviteBubble", false);

            var cfg = CfgDataCollection.GetCommonPayActivityCfgData();
            var nowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            int hour;
            // The hour out value is only used later for LeftTime, so it matters only when the
            // shown mode equals the active one.
            activeActMode = cfg.GetActiveActMode(nowTime, out hour);
            var targetPlaneCategory = GetTargetPlaneCategory(displayActMode);


            // For GM_None the method returns with State 0 and skips titles, LeftTime, Progress and
            // CalcRewards, so those keep their previous values.
            if(displayActMode ==ActMode.GM_None)
            {
                State = 0;
                return;
            }

            // Localization keys are built from the enum name, so each ActMode needs matching
            // "BATitle_" and "BADes_" entries.
            Title = LocalizeUtils.ToTitleUpper(global::LanguageManager.GetValue("BATitle_" + displayActMode.ToString()));
            TopIcon = UIDataUtils.GetMapActTopIconByGameMode(displayActMode.ToString());
            Des = global::LanguageManager.GetValue("BADes_" + displayActMode.ToString());

            var gameplayId = displayActMode.ToString();
            boxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(gameplayId);
            var actTicket = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(displayActMode);
            var actRecord = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(displayActMode);
            cfgSuc = DataUtil.TryGetInt(actTicket.oriParam, "suc");
            cfgFai = DataUtil.TryGetInt(actTicket.oriParam, "fai");
            minStage = CfgDataCollection.GetModeChestRewardCfgData().GetMinChestLevel(boxId);
            maxStage = CfgDataCollection.GetModeChestRewardCfgData().GetMaxChestLevel(boxId);

            // Reset to 0 before branching, so State 1 shows 0 progress against MaxWin.
            CurWin = 0;
            CurFai = 0;
            MaxWin = cfgSuc;
            MaxFai = cfgFai;
            // NeedReceive is checked before IsJoined, so a record that needs receiving always
            // shows State 3 even if it also counts as joined.
            if (actRecord.NeedReceive())
            {
                State = 3;
                CurWin = actRecord.SuccessCnt;
                CurFai = actRecord.FailCnt;
            }
            else if (actRecord.IsJoined())
            {
                State = 2;
                CurWin = actRecord.SuccessCnt;
                CurFai = actRecord.FailCnt;
                PlaneRequireTip = global::LanguageManager.GetValue("PlaneRequired", targetPlaneCategory);

                var choosedPlane = ProfileMgr.LocalUserProfile.GetChoosePlane_CommonPayActivity(targetPlaneCategory);
                curChoosedPlane = choosedPlane;
                string realPlaneCode;
                // Resolved here and resolved again in the keep branch below; in the reset branch
                // it keeps this value.
                realChoosedPlaneCode = PlaneCodeMgr.GetRealPlaneCode(choosedPlane, out realPlaneCode);

                if (string.IsNullOrEmpty(choosedPlane) && !remindChoosePlane)
                {
                    //没有自定义飞机 弹出一次选择飞机
                    Invoker.Inst.InvokeDelay(OnTapChoosePlane, 0.5f);
                    remindChoosePlane = true;
                }
                else
                {
                    //判断飞机类型是否正确
                    bool needResetPlane = false;

                    // The experiencing planes are appended to the list returned by
                    // GetAllOwnedPlanes, skipping codes already in it, so the check below treats
                    // them as owned.
                    List<string> ownedPlaneChannel = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
                    List<string> experiencingPlaneChannel = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
                    for (int i = 0; i < experiencingPlaneChannel.Count; i++)
                        {
                            string planeCode = experiencingPlaneChannel[i];
                            if (!ownedPlaneChannel.Contains(planeCode))
                            {
                                ownedPlaneChannel.Add(planeCode);
                            }
                        }

                    // An unowned saved plane is cleared only when the player owns another plane of
                    // that plane's category. Example: saved X is category B and not owned; owning
                    // Y in B clears the choice, while owning nothing in B keeps X and shows its
                    // name.
                    if (!ownedPlaneChannel.Contains(choosedPlane))
                    {
                        //强制重置
                        PlaneCategory aircraftTypeNeeded = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(choosedPlane);

                        foreach (var ownedPlaneCode in ownedPlaneChannel)
                        {
                            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(ownedPlaneCode) == aircraftTypeNeeded)
                            {
                                needResetPlane = true;
                                break;
                            }
                        }
                    }

                    // Clearing both makes OnTapFight show "ChoosePlaneFirst" and OnTapAvatar show
                    // "ConfigureAttackAircraft".
                    if (needResetPlane)
                    {
                        curChoosedPlane = string.Empty;
                        PlaneName = string.Empty;
                    }
                    else
                    {
                        curChoosedPlane = choosedPlane;
                        realChoosedPlaneCode = PlaneCodeMgr.GetRealPlaneCode(choosedPlane, out realPlaneCode);

                        PlaneName = LocalizeUtils.GetPlaneName(choosedPlane);

                    }
                }
            }
            else
            {
                State = 1;
                joinCost = actRecord.GetJoinPrice();
                JoinIcon = UIDataUtils.GetCostSprite(joinCost.CostType);
                JoinVal = joinCost.CostValue;
                MoneyEnough = ResHelper.IsResEnough(joinCost);
                // A free join shows a remaining count only with privilege. For example, 3 daily
                // free joins with 1 used today gives the Free text followed by "(2/3)".
                if (JoinVal == 0)
                {
                    if (HasPrivilege)
                    {
                        int dailyFreeCount = actRecord.GetDailyFreeCount();
                        int freeLeft = dailyFreeCount - actRecord.GetRealtimeDailyJoinCount();
                        FreeTip = global::LanguageManager.GetValue("Free") + string.Format("({0}/{1})", freeLeft, dailyFreeCount);
                    }
                    else
                    {
                        FreeTip = global::LanguageManager.GetValue("Free");
                    }
                }
            }

            // A remaining time is shown only while the shown mode is the active one; otherwise it
            // shows "-".
            if (displayActMode == activeActMode)
            {
                LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(hour), "#ffffff");
            }
            else
            {
                LeftTime = "-";
            }
            HideCloseBtn = State == 3;
            if (!_isPlayVictoryTween)
                Progress = (float)CurWin / MaxWin;
            ProgressStr = global::LanguageManager.GetValue("StageCompleted", CurWin, MaxWin);
            // Called last because it reads State and CurWin as set above.
            CalcRewards();
        }

        /// <summary>
        /// Runs every frame from Update. Within a group, it takes avatar and ready state from the
        /// first actor entry whose key differs from this client's id, then returns. With a single
        /// actor, or with no group, PlayerState becomes 0.
        /// </summary>
        private  void UpdateGroupInfo()
        {
            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                IsHomeowner = MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsMaster();
                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.ActorProperties.Count > 1)
                {
                    foreach (KeyValuePair<string, Dictionary<string, object>> property in MonoSingleton<GroupMgr>.Inst.CurrentGroup.ActorProperties)
                    {
                        if (property.Key != MonoSingleton<RealtimeMgr>.Inst.ClientId)
                        {
                            AvatarIcon = UIDataUtils.GetAvatarSprite(property.Value.Get<string>(ActorProperty.AvatarCode, null));
                            // A missing Ready flag counts as false, giving 1 (not ready).
                            PlayerState = property.Value.Get<bool>(ActorProperty.Ready, false)?2:1;
                            return;
                        }
                    }
                }
                else
                {
                    PlayerState = 0;
                    return;
                }
            }
            else
            {
                IsHomeowner = false;
                PlayerState = 0;
            }
        }

        /// <summary>
        /// Sets the label to "Start" for the group master, "CancelPrepare" or "Prepare" for a
        /// member depending on IsAllReady, and "Versus" outside a group. Runs on bring-in and every
        /// frame.
        /// </summary>
        private void ChagneFightBtn()
        {
            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsMaster())
                {
                    FightText = global::LanguageManager.GetValue("Start");
                }
                else
                {
                    FightText = global::LanguageManager.GetValue(MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsAllReady()?"CancelPrepare":"Prepare");
                }
            }
            else
            {
                FightText = global::LanguageManager.GetValue("Versus");
            }
        }

        /// <summary>
        /// At State 1 or less it previews the totals for minStage against those for maxStage.
        /// Otherwise the stage is CurWin clamped into [minStage, maxStage], and Next* is the
        /// upgrade difference from that stage. Example: with bounds 1..5, CurWin 0 uses stage 1 and
        /// CurWin 7 uses stage 5.
        /// </summary>
        private void CalcRewards()
        {
            ModeChestCfgContent start = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(boxId, minStage);
            ModeChestCfgContent max = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(boxId, maxStage);
            if (State <= 1)
            {
                CurGold = start.goldNum;
                CurBp = start.blueprintNum;
                CurChip = start.chipNum;
                NextGold = max.goldNum;
                NextBp = max.blueprintNum;
                NextChip = max.chipNum;
            }
            else
            {
                int curStage = Mathf.Clamp(CurWin, minStage, maxStage);
                ModeChestCfgContent cur = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(boxId, curStage);
                CurGold = cur.goldNum;
                CurBp = cur.blueprintNum;
                CurChip = cur.chipNum;
                ModeChestCfgContent next = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(boxId, curStage);
                NextGold = next.goldNum;
                NextBp = next.blueprintNum;
                NextChip = next.chipNum;
            }
        }

        /// <summary>
        /// Blocked by a tip until a plane name is set. Inside a group it opens the group detail
        /// page; otherwise it auto-matches for this mode with CurWin and opens that page only after
        /// the command succeeds.
        /// </summary>
        public void OnTapAvatar()
        {
            if (string.IsNullOrEmpty(PlaneName))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ConfigureAttackAircraft");
            }
            else
            {
                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
                {
                    PageMgr.ShowPopPage("PopPage_GroupDetail", PageParam.Hash("title", Title));
                }
                else
                {
                    GroupMgr.GroupAutoMatch(GameMode.PHOTON_VER_2V2, displayActMode, CurWin).OnCommandSuccess(t =>
                    {
                        PageMgr.ShowPopPage("PopPage_GroupDetail", PageParam.Hash("title", Title));
                    });
                }
            }
        }

        private void UpdatePerSec()
        {
            var cfg = CfgDataCollection.GetCommonPayActivityCfgData();
            var nowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            int hour;
            // Captured before activeActMode is recomputed, so the page closes only when the mode
            // goes from active to inactive. A page opened for an inactive mode stays open showing
            // "-".
            bool wasActive = activeActMode == displayActMode;
            activeActMode = cfg.GetActiveActMode(nowTime, out hour);

            if (activeActMode == displayActMode)
            {
                LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(hour), "#ffffff");
            }
            else
            {
                // Once the shown mode stops being active, the page closes itself and stops the
                // per-second timer.
                LeftTime = "-";
                if (wasActive)
                {
                    Hide(true);
                    this.CancelInvoke("UpdatePerSec");
                }
            }
        }

        /// <summary>
        /// Only the four 2v2 modes map to a category. Any other mode returns (PlaneCategory)(-1),
        /// which falls outside the named values and is still passed on to lookups and text.
        /// </summary>
        public static PlaneCategory GetTargetPlaneCategory(ActMode aMode)
        {
            PlaneCategory category = (PlaneCategory)(-1);
            switch (aMode)
            {
                case ActMode.C_2v2:
                    category = PlaneCategory.C;
                    break;
                case ActMode.B_2v2:
                    category = PlaneCategory.B;
                    break;
                case ActMode.A_2v2:
                    category = PlaneCategory.A;
                    break;
                case ActMode.S_2v2:
                    category = PlaneCategory.S;
                    break;
            }
            return category;
        }

        public void OnTapInfo()
        {
            PageMgr.ShowPopPage("PopPage_BattleActInfo", PageParam.Hash("gameMode", displayActMode.ToString()));
        }

        /// <summary>
        /// The reputation check comes first. The join request is sent only from the purchase
        /// workflow's completion callback, and the purchase tip shows only for a nonzero cost, so
        /// free joins show none.
        /// </summary>
        public void OnTapJoin()
        {
            if (!PageHepler.CheckReputation())
                return;
            if (State == 1)
            {
                Singleton<Dravinix.PurchaseWorkflow>.Inst.StartPurchase(joinCost, () =>
                {
                    ProfileMgr.CommonPayActivityProfile.JoinCommonPayActivity(displayActMode).OnRequestSuccess((t) => 
                    {
                        if (joinCost.CostValue>0)
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("ClassChallengeNumbersPurchasedSuccessfully", UnityEngine.Color.white);
                        }
                        //@GA@神秘挑战参与@class
                        GameAnalysis.GA_JoinCommonPayActivity(joinCost, displayActMode);
                    });
                });
            }

        }

        /// <summary>
        /// Checks run in order: reputation, a chosen plane, then usability (skipped for basic
        /// planes of the target category). An unusable plane reopens the chooser, with an extra tip
        /// if it is an experience plane. With no group it auto-matches. The master starts unless
        /// the teammate is not ready, and a member toggles readiness to the opposite of IsAllReady.
        /// </summary>
        public void OnTapFight()
        {
            if (!PageHepler.CheckReputation())
                return;
            if (State == 2)
            {
                if (string.IsNullOrEmpty( curChoosedPlane))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(global::LanguageManager.GetValue("ChoosePlaneFirst"), Color.white);
                    return;
                }
                if (!PlaneEtcInfoCfgData.IsBasicPlane(GetTargetPlaneCategory(displayActMode), realChoosedPlaneCode) &&
                    !ProfileMgr.PlaneProfile.IsPlaneUsable(realChoosedPlaneCode, true))
                {
                    if (ProfileMgr.SeasonManualProfile.IsExperiencePlane(realChoosedPlaneCode)) 
                    {
                        //特惠飞机不可用
                        MonoSingletonAC<TipsMgr>.Inst.Create(global::LanguageManager.GetValue("TestFeaturedPlaneEndedMsg", LocalizeUtils.GetPlaneName(realChoosedPlaneCode)));
                    }
                    OnTapChoosePlane();
                    return;
                }

                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup == null)
                {
                    GroupMgr.GroupAutoMatch(GameMode.PHOTON_VER_2V2, displayActMode, CurWin, false, true).OnCommandSuccess(t => { });
                    return;
                }

                if(MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsMaster())
                {
                    if(PlayerState==1)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("TeammatesNotPrepared", Color.white);
                        return;
                    }
                    MonoSingleton<GroupMgr>.Inst.StartMatch();
                }
                else
                {
                    MonoSingleton<GroupMgr>.Inst.ChangeOpinion(!MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsAllReady());
                }
            }
        }

        /// <summary>
        /// Opens the chooser with the current choice. When a group exists, the callback pushes the
        /// new plane's properties to it so the teammate sees them.
        /// </summary>
        public void OnTapChoosePlane()
        {
            if (State == 2)
            {
                PageHepler.ChoosePlane(GameMode.GM_None, displayActMode, GetTargetPlaneCategory(displayActMode), curChoosedPlane, (newPlane, eggPlaneCode) =>
                {
                    if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
                    {
                       MonoSingleton<GroupMgr>.Inst.UpdateActorProperty(GroupUtils.GetPlaneRelatedProperty(newPlane, eggPlaneCode));
                    }
                });
            }
        }

        /// <summary>
        /// The record is marked received only inside the chest workflow's callback. The page hides
        /// right after starting that workflow, without waiting, when the shown mode is no longer
        /// active.
        /// </summary>
        public void OnTapReceive()
        {
            if(State>=3)
            {
                PageHepler.Workflow_OpenChestReward(boxId, () =>
                {
                    Dravinix.ProfileMgr.CommonPayActivityProfile.ReceiveCommonPayActivity(displayActMode);
                });
                if (activeActMode != displayActMode)
                {
                   Hide(true);
                }
            }
        }

        /// <summary>
        /// With more than one player in the group it asks for confirmation, then the master closes
        /// the group while others leave it. Alone in a group it leaves without asking. In each
        /// group case the page hides only after the command succeeds.
        /// </summary>
        protected override void OnTapClose()
        {
            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.PlayerCount > 1)
                {
                    DialogPage.Show("Tip", "QuitGroupConfirmMsg", string.Empty, "Cancel", null, "Ok", () =>
                    {
                        if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.IsMaster())
                        {
                            MonoSingleton<GroupMgr>.Inst.CloseGroup().OnCommandSuccess(t =>
                            {
                                Hide(true);
                            });
                        }
                        else
                        {
                            MonoSingleton<GroupMgr>.Inst.LeaveGroup().OnCommandSuccess(t =>
                            {
                                Hide(true);
                            });
                        }
                    }, true, true, null, "H_BTN_Red_S");
                }
                else
                {
                    MonoSingleton<GroupMgr>.Inst.LeaveGroup().OnCommandSuccess(t =>
                    {
                        Hide(true);
                    });
                }
            }
            else
            {
                Hide(true);
            }
        }

        private void ShowTips()
        {
        }

        /// <summary>
        /// Hides the group detail page and this page, resets the game room manager and disconnects
        /// from the network.
        /// </summary>
        private void HideAllPopPage()
        {
            PageMgr.Hide("PopPage_GroupDetail");
            Hide(true);
            MonoSingletonAC<Photon.GameRoomMgr>.Inst.Reset();
            PhotonNetwork.Disconnect();
        }

        private void OnConfirmChoosePlane()
        {
            Refresh();
        }

        /// <summary>
        /// IsPageActive stops the versus page from being opened again on every frame while the
        /// match flags stay set. Hide(false) runs before showing it.
        /// </summary>
        private void Update()
        {
            ChagneFightBtn();
            UpdateGroupInfo();
            if (MonoSingleton<GroupMgr>.Inst.CurrentGroup != null)
            {
                if (MonoSingleton<GroupMgr>.Inst.CurrentGroup.MatchWillBegin|| MonoSingleton<GroupMgr>.Inst.CurrentGroup.MatchSuccess)
                {
                    if (!PageMgr.IsPageActive("PopPage_Versus"))
                    {
                        Hide(false);

                        PageMgr.ShowBasePage("PopPage_Versus", PageParam.Hash("GameMode", GameMode.PHOTON_VER_2V2,"AutoStart",false));
                    }

                }
            }
        }

        /// <summary>
        /// Animates Progress from (win-1)/total to win/total, for example 3 of 5 goes from 0.4 to
        /// 0.6 over 0.3 s. It starts after bring-in has finished and another 0.5 s has passed. The
        /// last loop step can overshoot slightly, so the exact value is set afterwards, and the
        /// flag clears one frame later.
        /// </summary>
        private IEnumerator  PlayVictoryTween()
        {
            _isPlayVictoryTween = true;
            int total= MaxWin;
            int win = CurWin;
            float fromProgres = (float)Mathf.Max(win - 1, 0)/ (float)total;
            float toProgress = (float)Mathf.Max(win, 0) / (float)total;
            Progress = fromProgres;
            while (!IsFinishedBringIn)
            {
                yield return Yielders.EndOfFrame;
            }
            yield return Yielders.GetWaitForSeconds(0.5f);
            float nowTime = Time.time;
            float passTime = 0;
            float duration = 0.3f;
            while (passTime < duration)
            {
                passTime = Time.time - nowTime;
                Progress = fromProgres+ ((toProgress - fromProgres) * passTime / duration);
                yield return Yielders.EndOfFrame;
            }
            Progress = (float)CurWin / MaxWin;
            yield return null;
            _isPlayVictoryTween = false;
        }

        /// <summary>
        /// Stopping by string name works only because the coroutine is started with
        /// StartCoroutine(string).
        /// </summary>
        private void StopVictoryTween()
        {
            StopCoroutine("PlayVictoryTween");
            _isPlayVictoryTween=false;
        }

        /// <summary>
        /// The tween plays only when PopBool returns true for the win flag in Game scope.
        /// </summary>
        private void TryPlayVictoryTween()
        {
            if (SGData.PopBool("Mark_OneShot_WinCommonPayActivity", false, SGData.DataScope.Game))
            {
                StartCoroutine("PlayVictoryTween");
            }
        }

        private void TryPlayFailTween()
        {
            if (SGData.PopBool("Mark_OneShot_LoseCommonPayActivity", false, SGData.DataScope.Game))
            {
                StartCoroutine("PlayFailTween");
            }
        }

        /// <summary>
        /// The animated child is found from CurFai, for example CurFai 2 gives
        /// "RewardsTip/Cur/Fail2/Image". If the child or its Animation is missing, nothing plays
        /// and failAni stays unset.
        /// </summary>
        private IEnumerator PlayFailTween()
        {
            while (!IsFinishedBringIn)
            {
                yield return Yielders.EndOfFrame;
            }
            yield return Yielders.GetWaitForSeconds(0.5f);
            string path=$"RewardsTip/Cur/Fail{CurFai}/Image";
            Transform trs = transform.Find(path);
            if (trs != null)
            {
                failAni = trs.GetComponent<Animation>();
                if (failAni != null)
                {
                    failAni.Play();
                }
            }
        }
    }
}
