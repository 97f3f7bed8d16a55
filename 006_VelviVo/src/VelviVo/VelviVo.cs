/*
 * Two popup pages for limited-time battle activities. PopPage_CLGSC reads activity config and the
 * player's activity record in Refresh. It fills bound UI properties: title, countdown, win and
 * fail counts, stage reward markers and chest rewards. It also picks a State from 0 to 3 that
 * decides which tap handler acts. OnBringIn refreshes the page, sets the starting progress, starts
 * a one-second timer and listens for profile updates. OnFinishBringIn then consumes one-shot win
 * and loss flags to play tweens, and OnDismiss undoes the setup. PopPage_ColSato fills hooks of
 * its base page for a stage-based mode, deriving State 1 to 4 from open status and profile stage.
 */
namespace VelviVo
{
    using Dravinix;
    using Dravinix.Base.EF5;
    using Dravinix.Realtime;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UIBinding;

    public class PopPage_CLGSC : AbstractPage
    {
        // Fields
        private const GameMode GameMode = Dravinix.Base.EF5.GameMode.CLGSC;
        /// <summary>
        /// Assigned only by Refresh in State 1. OnTapJoin passes it to the purchase and to
        /// analytics, so a join depends on a Refresh having run in that state.
        /// </summary>
        private ResCost joinCost;
        /// <summary>
        /// Chest box id from config. It drives the min and max chest levels, every chest reward
        /// lookup and the chest-opening workflow in OnTapReceive.
        /// </summary>
        private int boxId;
        /// <summary>
        /// Win limit read from the ticket's "suc" entry (0 if absent). Reaching it, or the fail
        /// limit, ends a joined run with State 3.
        /// </summary>
        private int cfgSuc;
        private int cfgFai;
        /// <summary>
        /// Chest level bounds for boxId. CalcRewards clamps CurWin into them, and maxStage is the
        /// divisor for marker positions along the progress bar.
        /// </summary>
        private int minStage;
        private int maxStage;
        /// <summary>
        /// Set by CheckHasAnyStageRwd when an Achieved stage is found, which only ever sets them;
        /// CheckAndDisplayStageRwd clears both after showing the bubble.
        /// </summary>
        private bool hasStageRwd;
        private StageRwdModel _curStageRwdModel;
        /// <summary>
        /// Progress bar rect used to place reward bubbles; when it is null the bubble position
        /// stays Vector3.zero.
        /// </summary>
        public RectTransform progressTran;
        /// <summary>
        /// True while the PlayVictoryTween coroutine runs; cleared at its end or by
        /// StopVictoryTween.
        /// </summary>
        private bool _isPlayVictoryTween;
        /// <summary>
        /// Reusable four-element buffer filled by GetWorldCorners, so no array is allocated per
        /// tap.
        /// </summary>
        private Vector3[] progressCorners = new Vector3[4];
        /// <summary>
        /// Vertical offset, in progressTran local units, of the reward bubble anchor above the bar.
        /// </summary>
        public float bubbleAnchorY = 50f;
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        // Properties
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, false); }

        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, false); }

        /// <summary>
        /// State as derived in Refresh: 0 not open yet, 1 open but not joined (join), 2 joined and
        /// running (fight), 3 run finished or period closed with a deferring period (receive, close
        /// button hidden).
        /// </summary>
        private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
        public int State { get => _privateStateProperty.GetValue(); set => _privateStateProperty.SetValue(value, false); }

        public string LeftTime { get => _privateLeftTimeProperty.GetValue(); set => _privateLeftTimeProperty.SetValue(value, false); }

        public string TopIcon { get => _privateTopIconProperty.GetValue(); set => _privateTopIconProperty.SetValue(value, false); }

        public int CurStage { get => _privateCurStageProperty.GetValue(); set => _privateCurStageProperty.SetValue(value, false); }

        public int CurGold { get => _privateCurGoldProperty.GetValue(); set => _privateCurGoldProperty.SetValue(value, false); }

        public int CurBp { get => _privateCurBpProperty.GetValue(); set => _privateCurBpProperty.SetValue(value, false); }

        public int CurChip { get => _privateCurChipProperty.GetValue(); set => _privateCurChipProperty.SetValue(value, false); }

        public int NextBp { get => _privateNextBpProperty.GetValue(); set => _privateNextBpProperty.SetValue(value, false); }

        public int NextGold { get => _privateNextGoldProperty.GetValue(); set => _privateNextGoldProperty.SetValue(value, false); }

        public int NextChip { get => _privateNextChipProperty.GetValue(); set => _privateNextChipProperty.SetValue(value, false); }

        public int JoinVal { get => _privateJoinValProperty.GetValue(); set => _privateJoinValProperty.SetValue(value, false); }

        public string JoinIcon { get => _privateJoinIconProperty.GetValue(); set => _privateJoinIconProperty.SetValue(value, false); }

        public int CurWin { get => _privateCurWinProperty.GetValue(); set => _privateCurWinProperty.SetValue(value, false); }

        public int CurFai { get => _privateCurFaiProperty.GetValue(); set => _privateCurFaiProperty.SetValue(value, false); }

        public int MaxWin { get => _privateMaxWinProperty.GetValue(); set => _privateMaxWinProperty.SetValue(value, false); }

        public int MaxFai { get => _privateMaxFaiProperty.GetValue(); set => _privateMaxFaiProperty.SetValue(value, false); }

        /// <summary>
        /// Fraction of wins shown on the bar, CurWin / MaxWin; OnBringIn sets it and the victory
        /// tween animates it.
        /// </summary>
        public float Progress { get => _privateProgressProperty.GetValue(); set => _privateProgressProperty.SetValue(value, false); }

        public string ProgressStr { get => _privateProgressStrProperty.GetValue(); set => _privateProgressStrProperty.SetValue(value, false); }

        /// <summary>
        /// Recomputed only in State 1, from the current join cost.
        /// </summary>
        public bool MoneyEnough { get => _privateMoneyEnoughProperty.GetValue(); set => _privateMoneyEnoughProperty.SetValue(value, false); }

        public UIBinding.Collection<StageRwdModel> StageRwdList { get => _privateStageRwdList; }

        /// <summary>
        /// True exactly when Refresh leaves State at 3; OnTapClose then ignores taps, so the reward
        /// has to be received.
        /// </summary>
        public bool HideCloseBtn { get => _privateHideCloseBtnProperty.GetValue(); set => _privateHideCloseBtnProperty.SetValue(value, false); }

        /// <summary>
        /// True when the period is neither not-open nor open.
        /// </summary>
        public bool IsActivityFinish { get => _privateIsActivityFinishProperty.GetValue(); set => _privateIsActivityFinishProperty.SetValue(value, false); }

        // Methods
        public override void OnCreate()
        {
            // Subscribed once per page instance and removed in OnDestroy, so repeated bring-ins do
            // not stack handlers.
            this.StageRwdList.OnItemSelect += StageRwdList_OnItemSelect;
        }

        public override void OnBringIn()
        {
            // Paired with IgnoreFinger(false) in OnDismiss.
            UGUIMapController.IgnoreFinger(true);
            Refresh();
            // NeedPlayTween only peeks at the win flag; TryPlayVictoryTween pops it later in
            // OnFinishBringIn, so this check must run first. With a pending win the bar starts one
            // step back, e.g. CurWin 3, MaxWin 5 gives 0.4, and the tween moves it to 0.6.
            if (NeedPlayTween())
            {
                this.Progress = (float)(this.CurWin - 1) / (float)MaxWin;
            }
            else
            {
                this.Progress = (float)this.CurWin / (float)MaxWin;
            }
            // UpdatePerSec is invoked by name, so renaming the method stops the countdown without
            // a compile error.
            this.InvokeRepeating("UpdatePerSec", 0f, 1f);
            // A profile change re-runs Refresh, so join, win and reward state changes show while
            // the page is open.
            global::Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // The victory path also shows a pending stage reward bubble when there is no win flag;
            // the fail tween is independent.
            TryPlayVictoryTween();
            TryPlayFailTween();
        }

        public override void OnDismiss(bool destroyed)
        {
            // Clears the page parameters before base dismissal runs.
            Param.Clear();
            global::Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // Stops the UpdatePerSec repeat started in OnBringIn.
            this.CancelInvoke();
            UGUIMapController.IgnoreFinger(false);
            base.OnDismiss(destroyed);
            // StopCoroutine by name matches the string-based StartCoroutine used to start the
            // tween.
            StopVictoryTween();
        }

        public override void OnDestroy()
        {
            this.StageRwdList.OnItemSelect -= StageRwdList_OnItemSelect;
            base.OnDestroy();
        }

        /// <summary>
        /// Rebuilds all bound state from config and the record. It runs on bring-in, on
        /// "UserProfileUpdate", and once when UpdatePerSec sees the period close. CurWin and CurFai
        /// are zeroed first, so states that do not set them show zero.
        /// </summary>
        private void Refresh()
        {
            string text = GameMode.ToString();
            this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("BATitle_" + text));
            this.TopIcon = UIDataUtils.GetMapActTopIconByGameMode(text);
            this.Des = LanguageManager.GetValue("BADes_" + text);
            DateTime trustyNowTime = TimeManager.Inst.ClientTrustyNowTime;
            LimitedTimeActivityCfgData limitedTimeActivityCfgData = CfgDataCollection.GetLimitedTimeActivityCfgData();
            int restTime = 0;
            double duration = 0.0;
            // Only duration, the remaining seconds shown in the countdown, is used from the out
            // values.
            PeriodStatus periodStatus = limitedTimeActivityCfgData.CalcPeriodStatus(trustyNowTime, GameMode, out restTime, out duration);
            this.boxId = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(text);
            GameTicketItem ticketByGameMode = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByGameMode(GameMode);
            LimitedTimeActivityRecordItem record = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode);
            // oriParam is cast to a dictionary directly, so a ticket whose oriParam is another
            // type throws here.
            this.cfgSuc = DataUtil.TryGetInt((Dictionary<string, object>)ticketByGameMode.oriParam, "suc", 0);
            this.cfgFai = DataUtil.TryGetInt((Dictionary<string, object>)ticketByGameMode.oriParam, "fai", 0);
            this.minStage = CfgDataCollection.GetModeChestRewardCfgData().GetMinChestLevel(this.boxId);
            this.maxStage = CfgDataCollection.GetModeChestRewardCfgData().GetMaxChestLevel(this.boxId);
            this.CurWin = 0;
            this.CurFai = 0;
            this.MaxWin = this.cfgSuc;
            this.MaxFai = this.cfgFai;
            List<int> rewardStageList = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(text);
            int count = rewardStageList.Count;
            for (int i = 0; i < count; i++)
            {
                // Stage markers are filled by index 0..count-1 from the configured reward stage
                // list, and count is then passed to RemoveMoreoutItem.
                StageRwdModel item = UIBindingHelper.GetItem<StageRwdModel>(i, this.StageRwdList);
                int num = rewardStageList[i];
                RewardContentItem stageRewardDetail = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetStageRewardDetail(text, num);
                item.Stage = num;
                // Marker position as a fraction of the bar, e.g. stage 5 with maxStage 10 gives
                // 0.5; CalcStageRewardWorldPos uses the same ratio.
                item.PosRate = (float)num / (float)this.maxStage;
                item.Icon = UIDataUtils.GetRewardIcon(stageRewardDetail, false);
                item.Amount = stageRewardDetail.amount;
                // Idle maps to 0, Achieved to 1, and any other status to 2.
                // StageRwdList_OnItemSelect ignores taps on state 2 markers.
                StageRewardStatus stageRewardStatus = record.GetStageRewardStatus(num);
                if (stageRewardStatus == StageRewardStatus.Idle)
                {
                    item.State = 0;
                } else if (stageRewardStatus == StageRewardStatus.Achieved)
                {
                    item.State = 1;
                } else
                {
                    item.State = 2;
                }
            }
            PageHepler.RemoveMoreoutItem(count, this.StageRwdList);
            bool flag = false;
            // Before opening, the countdown shows the time until the period starts.
            if (periodStatus == PeriodStatus.IsNotOpenYet)
            {
                this.State = 0;
                this.LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(duration, TimeFormatter.TimeUnitType.SecondMin), "#ffffff");
            } else if (periodStatus == PeriodStatus.IsOpen)
            {
                if (record.IsJoined())
                {
                    this.CurWin = record.SuccessCnt;
                    this.CurFai = record.FailCnt;
                    // Either limit ends the run, e.g. with cfgSuc 7 and cfgFai 3, a record of 2
                    // wins and 3 fails gives State 3.
                    if (this.CurWin >= this.cfgSuc || this.CurFai >= this.cfgFai)
                    {
                        this.State = 3;
                    } else
                    {
                        this.State = 2;
                    }
                } else
                {
                    // Not joined yet: the join price comes from the record and sets the icon, the
                    // amount and whether the player can afford it.
                    this.State = 1;
                    this.joinCost = record.GetJoinPrice();
                    this.JoinIcon = UIDataUtils.GetCostSprite(this.joinCost.CostType, false);
                    this.JoinVal = this.joinCost.CostValue;
                    this.LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(duration, TimeFormatter.TimeUnitType.SecondMin), "#ffffff");
                    this.MoneyEnough = ResHelper.IsResEnough(this.joinCost, false);
                }
            } else
            {
                // Closed period. With a deferring period the page moves to State 3 so the chest
                // can still be received; otherwise State keeps the value it already had.
                if (record.GetDeferringPeriod() > 0)
                {
                    this.State = 3;
                    this.CurWin = record.SuccessCnt;
                    // Called only to set hasStageRwd and _curStageRwdModel; the return value is
                    // dropped.
                    this.CheckHasAnyStageRwd();
                }
                this.LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(0.0, TimeFormatter.TimeUnitType.SecondMin), "#ffffff");
                flag = true;
            }
            this.IsActivityFinish = flag;
            if (this.State == 3)
            {
                this.HideCloseBtn = true;
            } else
            {
                this.HideCloseBtn = false;
            }
            this.ProgressStr = LanguageManager.GetValue("StageCompleted", this.CurWin, this.MaxWin);
            // Must run after State and CurWin are final, because CalcRewards branches on both.
            CalcRewards();
        }

        /// <summary>
        /// Scans markers in list order, using a fresh record from the profile. It stops at the
        /// first Achieved stage, stores it and returns true. When none is found it returns false
        /// and leaves the stored fields unchanged.
        /// </summary>
        private bool CheckHasAnyStageRwd()
        {
            LimitedTimeActivityRecordItem record = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode);
            bool result = false;
            for (int i = 0; i < this.StageRwdList.Count; i++)
            {
                StageRwdModel item = this.StageRwdList.GetItem(i);
                if (record.GetStageRewardStatus(item.Stage) == StageRewardStatus.Achieved)
                {
                    this.hasStageRwd = true;
                    this._curStageRwdModel = item;
                    return true;
                }
            }
            return result;
        }

        private void CalcRewards()
        {
            // In States 0 and 1 the page shows the whole range, from min-level chest to max-level
            // chest. Otherwise it shows the chest at CurWin, clamped to the level bounds, plus the
            // gain to the next level.
            ModeChestCfgContent minStageChest = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(this.boxId, this.minStage);
            ModeChestCfgContent maxStageChest = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(this.boxId, this.maxStage);
            if (this.State <= 1)
            {
                this.CurGold = minStageChest.goldNum;
                this.CurBp = minStageChest.blueprintNum;
                this.CurChip = minStageChest.chipNum;
                this.NextGold = maxStageChest.goldNum;
                this.NextBp = maxStageChest.blueprintNum;
                this.NextChip = maxStageChest.chipNum;
                return;
            }
            // e.g. minStage 1, maxStage 10: CurWin 0 gives chest level 1 and CurWin 12 gives level
            // 10.
            int chestLevel = UnityEngine.Mathf.Clamp(this.CurWin, this.minStage, this.maxStage);
            ModeChestCfgContent curChest = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(this.boxId, chestLevel);
            this.CurGold = curChest.goldNum;
            this.CurBp = curChest.blueprintNum;
            this.CurChip = curChest.chipNum;
            ModeChestCfgContent chestUpgradeRewardDiff = CfgDataCollection.GetModeChestRewardCfgData().GetChestUpgradeRewardDiff(this.boxId, chestLevel);
            this.NextGold = chestUpgradeRewardDiff.goldNum;
            this.NextBp = chestUpgradeRewardDiff.blueprintNum;
            this.NextChip = chestUpgradeRewardDiff.chipNum;
        }

        /// <summary>
        /// Shows the reward bubble for a tapped stage marker. It is ignored while a chest-opening
        /// flow is active and for markers in state 2. CheckAndDisplayStageRwd also calls it
        /// directly with the stored model.
        /// </summary>
        private void StageRwdList_OnItemSelect(ItemContext itemContext)
        {
            if (PageHepler.IsInOpenChestPageProcess())
            {
                return;
            }
            StageRwdModel stageRwdModel = itemContext as StageRwdModel;
            if (stageRwdModel.State == 2)
            {
                return;
            }
            // mask tells the bubble whether any stage reward is currently Achieved; hasReward is
            // taken from the field that this call updates.
            bool mask = CheckHasAnyStageRwd();
            Vector3 wPos;
            CalcStageRewardWorldPos(stageRwdModel.Stage, out wPos);
            // Moves the event-system selection to this page's game object before the bubble opens.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject);
            MonoSingletonAC<BubbleManager>.Inst.Show("BattleActStageRwdBubble", BubbleDirection.Up, PageParam.Hash(new object[]
            {
                "gameMode", 
                GameMode,
                "mask",
                mask,
                "stage",
                stageRwdModel.Stage,
                "wPos",
                wPos,
                "hasReward",
                this.hasStageRwd
            }));
            // Resets the list selection after the bubble is shown.
            this.StageRwdList.SelectedItem = null;
        }

        /// <summary>
        /// Converts a stage into a world point above the progress bar. x = bar width × stage /
        /// maxStage and y = bubbleAnchorY, in bar-local units. For example, width 600, stage 3 and
        /// maxStage 10 give (180, 50). That point is re-anchored by CalcNewAnchorPos before
        /// TransformPoint.
        /// </summary>
        private void CalcStageRewardWorldPos(int stage, out Vector3 pos)
        {
            pos = Vector3.zero;
            if (this.progressTran != null)
            {
                float stageRate = (float)stage / (float)this.maxStage;
                Vector2 size = this.progressTran.rect.size;
                Vector2 anchorPos = new Vector2(size.x * stageRate, this.bubbleAnchorY);
                anchorPos = PageHepler.CalcNewAnchorPos(size, new Vector2(0.5f, 0.5f), Vector2.up, anchorPos);
                pos = this.progressTran.TransformPoint(anchorPos);
                this.progressTran.GetWorldCorners(this.progressCorners);
            }
        }

        /// <summary>
        /// Runs every second. While the period is not closed it only updates the countdown; once it
        /// closes it stops the repeat and calls Refresh once to switch the page to its closed
        /// state.
        /// </summary>
        private void UpdatePerSec()
        {
            DateTime trustyNowTime = TimeManager.Inst.ClientTrustyNowTime;
            LimitedTimeActivityCfgData limitedTimeActivityCfgData = CfgDataCollection.GetLimitedTimeActivityCfgData();
            int num = 0;
            double value = 0.0;
            if (limitedTimeActivityCfgData.CalcPeriodStatus(trustyNowTime, GameMode, out num, out value) != PeriodStatus.IsClosed)
            {
                this.LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(value, TimeFormatter.TimeUnitType.SecondMin), "#ffffff");
                return;
            }
            this.CancelInvoke();
            Refresh();
        }

        /// <summary>
        /// Opens the info popup, passing the mode as a string.
        /// </summary>
        public void OnTapInfo()
        {
            PageMgr.ShowPopPage("PopPage_BattleActInfo", PageParam.Hash(new object[]
            {
                "gameMode",
                GameMode.ToString()
            }));
        }

        /// <summary>
        /// Only acts in State 1 after the reputation check. The join is recorded and logged to
        /// analytics only in the purchase success callback, using the joinCost from the last
        /// Refresh.
        /// </summary>
        public void OnTapJoin()
        {
            if (!PageHepler.CheckReputation())
            {
                return;
            }
            if (this.State == 1)
            {
                LimitedTimeActivityRecordItem record = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode);
                if (record != null)
                {
                    Singleton<PurchaseWorkflow>.Inst.StartPurchase(this.joinCost, delegate
                    {
                        record.JoinActivity();
                        GA.GameAnalysis.GA_JoinLimitedTimeActivity(
                            this.joinCost,
                            GameMode);
                    }, null, null);
                }
            }
        }

        /// <summary>
        /// Only acts in State 2. The page is hidden first. If the current plane is unusable and is
        /// an experience plane, a dialog leads back to MainPage instead of matching. Otherwise
        /// auto-match starts with CurWin, and the versus page opens on success.
        /// </summary>
        public void OnTapFight()
        {
            if (!PageHepler.CheckReputation())
            {
                return;
            }
            if (this.State == 2)
            {
                Hide(false);
                string currentPlaneCode = MonoSingleton<Han>.Inst.CurrentPlaneCode;
                if (!ProfileMgr.PlaneProfile.IsPlaneUsable(currentPlaneCode, true) &&
                    ProfileMgr.SeasonManualProfile.IsExperiencePlane(currentPlaneCode))
                {
                    DialogPage.Show("Tip", LanguageManager.GetValue("TestFeaturedPlaneEndedMsg", LocalizeUtils.GetPlaneName(currentPlaneCode, "")), null, "Ok", delegate
                    {
                        MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
                        PageMgr.HideAllPopPage(false);
                        MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
                        PageMgr.ShowBasePage("MainPage", null);
                    }, true, true, null);
                    return;
                }
                GroupMgr.GroupAutoMatch(GameMode, ActMode.Normal, this.CurWin, false, true).OnCommandSuccess(delegate(Dravinix.Realtime.CommandResult t)
                {
                    PageMgr.ShowBasePage("PopPage_Versus", PageParam.Hash(new object[]
                    {
                        "AutoStart",
                        true
                    }));
                });
            }
        }

        /// <summary>
        /// Only acts in State 3 or above, and opens the chest when the record has a reward box or
        /// is in a deferring period. The record's ReceiveBoxReward runs in the workflow callback,
        /// while Progress is reset to 0 right away.
        /// </summary>
        public void OnTapReceive()
        {
            if (this.State >= 3)
            {
                LimitedTimeActivityRecordItem record = ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode);
                if (record != null)
                {
                    if (record.IsGotRewardBox() || record.GetDeferringPeriod() > 0)
                    {
                        // A full bar means every win was reached, so the complete-box analytics
                        // event is sent.
                        if (this.Progress >= 1f)
                        {
                            GA.GameAnalysis.GA_ReceiveLimitedTimeActivityCompleteBox(
                                GameMode);
                        }
                        PageHepler.Workflow_OpenChestReward(this.boxId, delegate
                        {
                            record.ReceiveBoxReward();
                        }, null);
                        this.Progress = 0f;
                    }
                    // In a deferring period the page closes after receiving.
                    if (record.GetDeferringPeriod() > 0)
                    {
                        Hide(false);
                    }
                }
            }
        }

        /// <summary>
        /// Close taps are swallowed while HideCloseBtn is set (State 3).
        /// </summary>
        protected override void OnTapClose()
        {
            if (this.HideCloseBtn)
            {
                return;
            }
            base.OnTapClose();
        }

        /// <summary>
        /// Captures from and to fractions, waits until bring-in finishes plus 0.5 s, then fills the
        /// bar linearly over 0.3 s. e.g. MaxWin 5 and CurWin 3 give 0.4 to 0.6, and Progress is 0.5
        /// at 0.15 s. Mathf.Max keeps the start at 0 when CurWin is 0.
        /// </summary>
        private global::System.Collections.IEnumerator PlayVictoryTween()
        {
            this._isPlayVictoryTween = true;
            int cfgMax = this.MaxWin;
            int cfgWin = this.CurWin;
            float fromProgres = (float)UnityEngine.Mathf.Max(cfgWin - 1, 0) / (float)cfgMax;
            float toProgress = (float)UnityEngine.Mathf.Max(cfgWin, 0) / (float)cfgMax;
            this.Progress = fromProgres;
            while (!this.IsFinishedBringIn)
            {
                yield return global::Yielders.EndOfFrame;
            }
            yield return global::Yielders.GetWaitForSeconds(0.5f);
            float nowTime = UnityEngine.Time.time;
            float passTime = 0.0f;
            float duration = 0.3f;
            while (passTime < duration)
            {
                passTime = UnityEngine.Time.time - nowTime;
                this.Progress = fromProgres + (toProgress - fromProgres) * passTime / duration;
                yield return global::Yielders.EndOfFrame;
            }
            yield return null;
            this._isPlayVictoryTween = false;
            // After the bar fills, shows the bubble for any stage reward reached.
            CheckAndDisplayStageRwd();
            yield break;
        }

        private void StopVictoryTween()
        {
            this.StopCoroutine("PlayVictoryTween");
            this._isPlayVictoryTween = false;
        }

        /// <summary>
        /// Reads the win flag without consuming it.
        /// </summary>
        private bool NeedPlayTween()
        {
            return Dravinix.SGData.GetBool("Mark_OneShot_WinLimitedTimeActivity", false, Dravinix.SGData.DataScope.Game);
        }

        private void TryPlayVictoryTween()
        {
            // PopBool consumes the flag, so each win plays the tween once.
            if (Dravinix.SGData.PopBool("Mark_OneShot_WinLimitedTimeActivity", false, Dravinix.SGData.DataScope.Game))
            {
                this.StartCoroutine("PlayVictoryTween");
            } else
            {
                CheckAndDisplayStageRwd();
            }
        }

        private void TryPlayFailTween()
        {
            // Consumes the loss flag, so the fail animation plays once per loss.
            if (Dravinix.SGData.PopBool("Mark_OneShot_LoseLimitedTimeActivity", false, Dravinix.SGData.DataScope.Game))
            {
                this.StartCoroutine("PlayFailTween");
            }
        }

        private global::System.Collections.IEnumerator PlayFailTween()
        {
            while (!this.IsFinishedBringIn)
            {
                yield return global::Yielders.EndOfFrame;
            }
            yield return global::Yielders.GetWaitForSeconds(0.5f);
            // The fail icon is found by count, e.g. CurFai 2 finds "RewardsTip/Cur/Fail2/Image". A
            // missing transform or Animation is skipped quietly.
            String path = string.Format("RewardsTip/Cur/Fail{0}/Image", this.CurFai);
            Transform target = this.transform.Find(path);
            if (target != null)
            {
                Animation ani = target.GetComponent<Animation>();
                if (ani != null)
                {
                    ani.Play();
                }
            }
            yield break;
        }

        /// <summary>
        /// Opens the bubble for the first Achieved stage through the marker tap handler, then
        /// clears the stored flag and model so the same bubble is not shown again automatically.
        /// </summary>
        private void CheckAndDisplayStageRwd()
        {
            this.CheckHasAnyStageRwd();
            if (this.hasStageRwd && this._curStageRwdModel != null)
            {
                this.StageRwdList_OnItemSelect(this._curStageRwdModel);
                this.hasStageRwd = false;
                this._curStageRwdModel = null;
            }
        }

        /// <summary>
        /// Backing fields for the bound properties above; field initializers run at construction,
        /// so they exist before OnCreate.
        /// </summary>
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTopIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateCurStageProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateCurGoldProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateCurBpProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateCurChipProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateNextBpProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateNextGoldProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateNextChipProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateJoinValProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateJoinIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateCurWinProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateCurFaiProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateMaxWinProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateMaxFaiProperty = new UIBinding.IntProperty();
        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<StageRwdModel> _privateStageRwdList = new UIBinding.Collection<StageRwdModel>();
        private readonly UIBinding.BoolProperty _privateHideCloseBtnProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsActivityFinishProperty = new UIBinding.BoolProperty();
    }

    /// <summary>
    /// Page for the ColSato mode built on PopPage_OfficerMission. Its State, bound properties and
    /// reward fields are inherited. It supplies refresh, stage reward, period, join and tween
    /// hooks.
    /// </summary>
    public class PopPage_ColSato : PopPage_OfficerMission
    {
        // Properties
        public override GameMode GameMode { get => GameMode.ColSato; }

        // Methods
        protected override bool WillPlayVictoryTween()
        {
            // Peeks at the ColSato win flag without consuming it; TryPlayVictoryTween pops it.
            return Dravinix.SGData.GetBool("Mark_OneShot_WinColSato", false, Dravinix.SGData.DataScope.Game);
        }

        /// <summary>
        /// Progress here is the profile stage against the configured MaxStage. Level data is for
        /// the next stage, clamped to 1..MaxWin: stage 4 of 10 loads level 5 and stage 10 loads
        /// level 10.
        /// </summary>
        protected override void Refresh(bool checkChoosePlanePage = false)
        {
            string text = GameMode.ToString();
            this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("BATitle_" + text));
            this.TopIcon = UIDataUtils.GetMapActTopIconByGameMode(text);
            this.Des = LanguageManager.GetValue("BADes_" + text);
            DateTime trustyNowTime = TimeManager.Inst.ClientTrustyNowTime;
            this.CurWin = ProfileMgr.GM_ColSatoProfile.Stage;
            this.MaxWin = CfgDataCollection.GetColSatoCfgData().MaxStage;
            int stage = UnityEngine.Mathf.Clamp(
                ProfileMgr.GM_ColSatoProfile.Stage + 1, 1, this.MaxWin);
            this.LevelData = CfgDataCollection.GetColSatoMissionCfgData()
                .GetLevelData(stage);
            // limitPlaneCat must name a PlaneCategory member, or Enum.Parse throws.
            this.TargetCat = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), this.LevelData.limitPlaneCat);
            List<int> rewardStageList = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetRewardStageList(text);
            int count = rewardStageList.Count;
            for (int i = 0; i < count; i++)
            {
                StageRwdModel item = UIBindingHelper.GetItem<StageRwdModel>(i, this.StageRwdList);
                int num = rewardStageList[i];
                RewardContentItem stageRewardDetail = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetStageRewardDetail(text, num);
                item.Stage = num;
                // Marker position uses MaxWin, the configured max stage, as the divisor.
                item.PosRate = (float)num / (float)this.MaxWin;
                item.Icon = UIDataUtils.GetRewardIcon(stageRewardDetail, false);
                item.Amount = stageRewardDetail.amount;
                StageRewardStatus stageRewardStatus = ProfileMgr.GM_ColSatoProfile.GetStageRewardStatus(num);
                if (stageRewardStatus == StageRewardStatus.Idle)
                {
                    item.State = 0;
                } else if (stageRewardStatus == StageRewardStatus.Achieved)
                {
                    item.State = 1;
                } else
                {
                    item.State = 2;
                }
            }
            PageHepler.RemoveMoreoutItem(count, this.StageRwdList);
            int osalt = 0;
            // A negative status means the mode is not open. In that case a deferring period gives
            // State 3 with the receive flow, and no deferring period gives State 4. osalt is the
            // remaining time shown in State 1.
            int num2 = CfgDataCollection.GetColSatoCfgData().CalcOpenStatus(trustyNowTime, out osalt);
            if (num2 < 0)
            {
                if (ProfileMgr.GM_ColSatoProfile.GetDeferringPeriod() > 0)
                {
                    this.State = 3;
                    this.CheckHasAnyStageRwd();
                    this.LeftTime = LanguageManager.GetValue("ActivityOver");
                } else
                {
                    this.State = 4;
                }
            } else if (ProfileMgr.GM_ColSatoProfile.IsJoined())
            {
                // mask is true when a stage reward is waiting; it suppresses the automatic
                // plane-choice prompt.
                bool mask = this.CheckHasAnyStageRwd();
                // All stages cleared gives State 4, even while the mode is open.
                if (this.CurWin >= this.MaxWin)
                {
                    this.State = 4;
                } else
                {
                    this.State = 2;
                    string chooseId = ProfileMgr.LocalUserProfile
                        .GetChoosePlane_ColSato(this.TargetCat);
                    this.CurChoosedPlane = chooseId;
                    // When checking, with no chosen plane, no pending reward and no earlier
                    // reminder, the plane chooser opens after 0.5 s; RemindChoosePlane makes that
                    // happen once.
                    if (checkChoosePlanePage)
                    {
                        if (string.IsNullOrEmpty(chooseId) && !mask && !this.RemindChoosePlane)
                        {
                            MonoSingletonAC<Invoker>.Inst.InvokeDelay(this.OnTapChoosePlane, 0.5f, 0);
                            this.RemindChoosePlane = true;
                        } else
                        {
                            bool clear = false;
                            // Candidate planes are the owned planes plus experience planes not
                            // already listed.
                            List<string> planes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
                            List<string> experiencingPlaneList = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
                            for (int i = 0; i < experiencingPlaneList.Count; i++)
                            {
                                string item = experiencingPlaneList[i];
                                if (!planes.Contains(item))
                                {
                                    planes.Add(item);
                                }
                            }
                            // The choice is cleared only when the chosen plane is not a candidate
                            // and some candidate shares its category. Otherwise it is kept and
                            // shown with its localized name.
                            if (!planes.Contains(chooseId))
                            {
                                PlaneCategory planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData()
                                    .GetPlaneCategory(chooseId);
                                foreach (var item in planes)
                                {
                                    if (CfgDataCollection.GetPlaneEtcInfoCfgData()
                                        .GetPlaneCategory(item) == planeCategory)
                                    {
                                        clear = true;
                                        break;
                                    }
                                }
                            }
                            if (clear)
                            {
                                this.CurChoosedPlane = string.Empty;
                                this.PlaneName = string.Empty;
                            } else
                            {
                                this.CurChoosedPlane = chooseId;
                                this.PlaneName = LocalizeUtils.GetPlaneName(chooseId, "");
                            }
                        }
                    } else
                    {
                        // Without the check, only the name is updated, blank when nothing is
                        // chosen.
                        this.PlaneName = string.IsNullOrEmpty(chooseId) ? string.Empty : LocalizeUtils.GetPlaneName(chooseId, "");
                    }
                }
            } else
            {
                this.State = 1;
                this.LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(osalt, TimeFormatter.TimeUnitType.SecondMin), "#ffffff");
            }
            this.ProgressStr = LanguageManager.GetValue("StageCompleted", this.CurWin, this.MaxWin);
        }

        /// <summary>
        /// Same scan as the CLGSC page, but against the ColSato profile and storing into the
        /// inherited HasStageRwd and CurStageRwdModel. It returns false without clearing them when
        /// no stage is Achieved.
        /// </summary>
        protected override bool CheckHasAnyStageRwd()
        {
            bool result = false;
            for (int i = 0; i < this.StageRwdList.Count; i++)
            {
                StageRwdModel item = this.StageRwdList.GetItem(i);
                if (ProfileMgr.GM_ColSatoProfile.GetStageRewardStatus(item.Stage)
                    == StageRewardStatus.Achieved)
                {
                    this.HasStageRwd = true;
                    this.CurStageRwdModel = item;
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Period id and remaining time come from the ColSato open status, where a negative id
        /// means not open.
        /// </summary>
        protected override int GetPeriodId(DateTime now, out int restTime)
        {
            return CfgDataCollection.GetColSatoCfgData().CalcOpenStatus(now, out restTime);
        }

        /// <summary>
        /// Joining is free here: after the reputation check, State 1 joins directly with no
        /// purchase.
        /// </summary>
        public void OnTapJoin()
        {
            if (!PageHepler.CheckReputation())
            {
                return;
            }
            if (this.State == 1)
            {
                ProfileMgr.GM_ColSatoProfile.JoinColSato();
            }
        }

        /// <summary>
        /// Consumes the win flag to play the tween once. With no flag, no stage reward bubble is
        /// shown here.
        /// </summary>
        protected override void TryPlayVictoryTween()
        {
            if (Dravinix.SGData.PopBool("Mark_OneShot_WinColSato", false, Dravinix.SGData.DataScope.Game))
            {
                StartCoroutine("PlayVictoryTween");
            }
        }
    }
}
