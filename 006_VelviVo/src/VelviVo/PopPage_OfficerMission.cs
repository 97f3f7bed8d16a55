/*
 * Abstract base for a team battle-mission popup that binds stage, reward, win progress, timer,
 * plane choice and matchmaking fields. Subclasses supply GameMode, the period lookup, Refresh, the
 * stage-reward check and the victory-tween decisions. OnBringIn subscribes to messages, refreshes,
 * sets the progress bar, starts UpdatePerSec once a second and enables Update, which polls the
 * group's match state each frame. OnFinishBringIn either plays the victory tween or shows a
 * pending stage reward, and OnDismiss undoes the setup. Choosing a plane and tapping attack drive
 * matchmaking through GroupMgr, and closing leaves the group unless a match has already succeeded.
 */
using System.Collections;
using System;
using Photon.Pun;
using Dravinix;
using Dravinix.Realtime;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public abstract class PopPage_OfficerMission : AbstractPage
    {
        protected OfficerMissionLevelData LevelData;
        protected PlaneCategory TargetCat;
        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills exactly four corners.
        /// </summary>
        private Vector3[] _progressCorners = new Vector3[4];
        public abstract GameMode GameMode { get; }
        public RectTransform progressTran;
        /// <summary>
        /// Local y offset of the reward bubble anchor on the progress track.
        /// </summary>
        public float bubbleAnchorY = 50f;

        /// <summary>
        /// CheckAndDisplayStageRwd reads these right after CheckHasAnyStageRwd and resets both once
        /// the bubble is shown.
        /// </summary>
        protected bool HasStageRwd = false;
        protected StageRwdModel CurStageRwdModel = null;

        protected bool RemindChoosePlane = false;
        protected string CurChoosedPlane = null;

        protected bool IsPlayVictoryTween = false;

        protected readonly BoolProperty _privateHideCloseBtnProperty = new BoolProperty();
        public bool HideCloseBtn
        {
            get { return _privateHideCloseBtnProperty.GetValue(); }
            set { _privateHideCloseBtnProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateTitleProperty = new Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateDesProperty = new Property<string>();
        public string Des
        {
            get { return _privateDesProperty.GetValue(); }
            set { _privateDesProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateStateProperty = new IntProperty();
        public int State
        {
            get { return _privateStateProperty.GetValue(); }
            set { _privateStateProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateLeftTimeProperty = new Property<string>();
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateTopIconProperty = new Property<string>();
        public string TopIcon
        {
            get { return _privateTopIconProperty.GetValue(); }
            set { _privateTopIconProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateCurStageProperty = new IntProperty();
        public int CurStage
        {
            get { return _privateCurStageProperty.GetValue(); }
            set { _privateCurStageProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateCurGoldProperty = new IntProperty();
        public int CurGold
        {
            get { return _privateCurGoldProperty.GetValue(); }
            set { _privateCurGoldProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateCurBpProperty = new IntProperty();
        public int CurBp
        {
            get { return _privateCurBpProperty.GetValue(); }
            set { _privateCurBpProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateCurChipProperty = new IntProperty();
        public int CurChip
        {
            get { return _privateCurChipProperty.GetValue(); }
            set { _privateCurChipProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateNextBpProperty = new IntProperty();
        public int NextBp
        {
            get { return _privateNextBpProperty.GetValue(); }
            set { _privateNextBpProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateNextGoldProperty = new IntProperty();
        public int NextGold
        {
            get { return _privateNextGoldProperty.GetValue(); }
            set { _privateNextGoldProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateNextChipProperty = new IntProperty();
        public int NextChip
        {
            get { return _privateNextChipProperty.GetValue(); }
            set { _privateNextChipProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateCurWinProperty = new IntProperty();
        public int CurWin
        {
            get { return _privateCurWinProperty.GetValue(); }
            set { _privateCurWinProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateMaxWinProperty = new IntProperty();
        public int MaxWin
        {
            get { return _privateMaxWinProperty.GetValue(); }
            set { _privateMaxWinProperty.SetValue(value); }
        }

        protected readonly FloatProperty _privateProgressProperty = new FloatProperty();
        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        protected readonly Property<string> _privateProgressStrProperty = new Property<string>();
        public string ProgressStr
        {
            get { return _privateProgressStrProperty.GetValue(); }
            set { _privateProgressStrProperty.SetValue(value); }
        }

        protected readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }

        protected readonly Property<string> _privatePlaneRequireTipProperty = new Property<string>();
        public string PlaneRequireTip
        {
            get { return _privatePlaneRequireTipProperty.GetValue(); }
            set { _privatePlaneRequireTipProperty.SetValue(value); }
        }

        protected readonly IntProperty _privateMatchingStatusProperty = new IntProperty();
        public int MatchingStatus
        {
            get { return _privateMatchingStatusProperty.GetValue(); }
            set { _privateMatchingStatusProperty.SetValue(value); }
        }

        protected readonly Collection<StageRwdModel> _privateStageRwdList = new Collection<StageRwdModel>();
        public Collection<StageRwdModel> StageRwdList => _privateStageRwdList;

        public override void OnCreate()
        {
            StageRwdList.OnItemSelect += this.StageRwdList_OnItemSelect;
        }

        /// <summary>
        /// Update runs every frame while enabled. On match success it sets the final tip and
        /// disables itself until OnBringIn turns it back on.
        /// </summary>
        void Update()
        {
            if (GroupMgr.Inst.CurrentGroup != null)
            {
                if (GroupMgr.Inst.CurrentGroup.MatchSuccess)
                {
                    PlaneRequireTip = LanguageManager.GetValue("GameStart");
                    enabled = false;
                    return;
                }
                else if (GroupMgr.Inst.CurrentGroup.MatchWillBegin)
                {
                    // The cast applies before the modulo, so whole seconds cycle the dots: at 7.4
                    // s, 7 % 3 = 1 gives "..", 0 gives "." and 2 gives "...".
                    int leftPoint = (int)Time.time % 3;
                    string dot = leftPoint == 1 ? ".." : leftPoint == 0 ? "." : "...";
                    PlaneRequireTip = LanguageManager.GetValue("IsMatching") + dot;
                    // The cancel state (1) is shown only when the level has collaborate above
                    // zero.
                    MatchingStatus = this.LevelData.collaborate > 0 ? 1 : 0;
                    return;
                }
            }
            // With no group, or a group not yet matching, the tip falls back to the required plane
            // category and MatchingStatus goes back to 0.
            PlaneRequireTip = LanguageManager.GetValue("PlaneRequired", TargetCat);
            MatchingStatus = 0;
        }

        /// <summary>
        /// The bubble is skipped during chest opening, for items in state 2, when the page is
        /// hidden or dismissing, and while the choose page is open. CheckHasAnyStageRwd runs before
        /// the visibility checks, and its result becomes the bubble's "mask" flag.
        /// </summary>
        protected void StageRwdList_OnItemSelect(ItemContext itemContext)
        {
            if (PageHepler.IsInOpenChestPageProcess())
            {
                return;
            }
            StageRwdModel stageRwd = itemContext as StageRwdModel;

            if (stageRwd.State == 2)
            {
                return;
            }


            bool hasAnyRwd = this.CheckHasAnyStageRwd();
            if (!this.Shown || Dismissing)
            {
                return;
            }

            if (PageMgr.IsPageActive("PopPage_Choose"))
            {
                return;
            }


            Vector3 wpos;
            this.CalcStageRewardWorldPos(stageRwd.Stage, out wpos);
            EventSystem.current.SetSelectedGameObject(this.gameObject);
            MonoSingletonAC<BubbleManager>.Inst.Show("BattleActStageRwdBubble", BubbleDirection.Down, PageParam.Hash(
                "gameMode", this.GameMode,
                "mask", hasAnyRwd,
                "stage", stageRwd.Stage,
                "wPos", wpos,
                "hasReward", this.HasStageRwd
                ));

            StageRwdList.SelectedItem = null;
        }

        /// <summary>
        /// x is the stage's share of the track width and y is bubbleAnchorY. For example, width
        /// 600, MaxWin 10 and stage 4 give (240, 50) before conversion to world space. pos stays
        /// zero without progressTran. MaxWin 0 gives an infinite or NaN x through float division,
        /// not an exception.
        /// </summary>
        void CalcStageRewardWorldPos(int stage, out Vector3 pos)
        {
            pos = Vector3.zero;
            if (progressTran != null)
            {
                float progress = stage / (float)MaxWin;
                Vector2 trackSize = progressTran.rect.size;
                Vector2 progressAnchorPos = new Vector2(trackSize.x * progress, bubbleAnchorY);
                progressAnchorPos = PageHepler.CalcNewAnchorPos(trackSize, new Vector2(0.5f, 0.5f), Vector2.up, progressAnchorPos);
                pos = progressTran.TransformPoint(progressAnchorPos);
                progressTran.GetWorldCorners(_progressCorners);
            }
        }

        /// <summary>
        /// Works only in state 2 while not matching. An egg plane code takes priority over the
        /// plain one for the local choice, and the group gets properties built from both.
        /// </summary>
        public void OnTapChoosePlane()
        {
            if (State == 2 && MatchingStatus == 0)
            {
                PageHepler.ChoosePlane(GameMode, ActMode.Team, TargetCat, CurChoosedPlane, delegate (string newPlane, string eggPlaneCode)
                {
                    CurChoosedPlane = string.IsNullOrEmpty(eggPlaneCode) ? newPlane : eggPlaneCode;
                    PlaneName = LocalizeUtils.GetPlaneName(CurChoosedPlane);
                    if (GroupMgr.Inst.CurrentGroup != null)
                    {
                        GroupMgr.Inst.UpdateActorProperty(GroupUtils.GetPlaneRelatedProperty(newPlane, eggPlaneCode));
                    }
                });
            }
        }


        public override void OnDestroy()
        {
            StageRwdList.OnItemSelect -= this.StageRwdList_OnItemSelect;
            base.OnDestroy();
        }

        protected abstract bool CheckHasAnyStageRwd();

        /// <summary>
        /// InvokeRepeating calls this by name. Once the period ends, CancelInvoke stops every
        /// Invoke on this behaviour before Refresh runs.
        /// </summary>
        private void UpdatePerSec()
        {
            DateTime now = TimeManager.Inst.ClientTrustyNowTime;
            int restTime = 0;
            int periodId = this.GetPeriodId(now, out restTime);
            if (periodId > 0)
            {
                LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(restTime), "#ffffff");
            }
            else
            {
                CancelInvoke();
                Refresh();
            }
        }

        protected abstract int GetPeriodId(DateTime now, out int restTime);
        protected abstract void Refresh(bool checkChoosePlanePage = false);

        protected abstract bool WillPlayVictoryTween();
        protected abstract void TryPlayVictoryTween();

        public void OnTapInfo()
        {
            PageMgr.ShowPopPage("PopPage_BattleActInfo", PageParam.Hash("gameMode", this.GameMode.ToString()));
        }

        /// <summary>
        /// Attack is blocked by the reputation check or a pending stage reward, and only acts in
        /// state 2. An expired trial plane, meaning one that is not basic, not usable and is an
        /// experience plane, shows a tip and reopens the chooser instead of matching.
        /// </summary>
        public void OnTapAttack()
        {
            if (!PageHepler.CheckReputation())
            {
                return;
            }

            if (this.CheckHasAnyStageRwd())
            {
                return;
            }

            if (State == 2)
            {
                if (string.IsNullOrEmpty(CurChoosedPlane))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("ChoosePlaneFirst");
                    return;
                }
                string realPlaneCode, eggPlaneCode;
                realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(CurChoosedPlane, out eggPlaneCode);
                if (PlaneEtcInfoCfgData.IsBasicPlane(this.TargetCat, realPlaneCode) == false 
                    && ProfileMgr.PlaneProfile.IsPlaneUsable(realPlaneCode, true) == false && ProfileMgr.SeasonManualProfile.IsExperiencePlane(realPlaneCode))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TestFeaturedPlaneEndedMsg", LocalizeUtils.GetPlaneName(realPlaneCode)));
                    this.OnTapChoosePlane();
                    return;
                }
                GroupMgr.GroupAutoMatch(GameMode, ActMode.Team, LevelData.level, false, true);
            }
        }

        /// <summary>
        /// A hidden close button or a match that has already succeeded keeps the page open.
        /// Otherwise the player leaves any group before the page closes.
        /// </summary>
        protected override void OnTapClose()
        {
            if (HideCloseBtn)
            {
                return;
            }

            if (GroupMgr.Inst.CurrentGroup != null)
            {
                if (GroupMgr.Inst.CurrentGroup.MatchSuccess)
                {
                    return;
                }
                GroupMgr.Inst.LeaveGroup();
            }

            base.OnTapClose();
        }

        public void OnTapCancel()
        {
            GroupMgr.Inst.LeaveGroup();
        }

        private void OnUserProfileUpdate()
        {
            Refresh();
        }

        private void OnChestBalancePageFinishDismissEvt()
        {
            Refresh(true);
        }


        /// <summary>
        /// Progress reads CurWin and MaxWin after Refresh(true). With CurWin 3 and MaxWin 5 it
        /// starts at 0.4 when a victory tween is pending, or 0.6 if not. Setting enabled restarts
        /// Update in case it disabled itself earlier.
        /// </summary>
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("ChestBalancePageDismissed", OnChestBalancePageFinishDismissEvt);
            UGUIMapController.IgnoreFinger(true);
            this.Refresh(true);

            if (WillPlayVictoryTween())
            {
                Progress = (CurWin - 1) / (float)MaxWin;
            }
            else
            {
                Progress = CurWin / (float)MaxWin;
            }

            // The first tick runs at once, then one runs every second.
            InvokeRepeating("UpdatePerSec", 0, 1);
            enabled = true;
        }

        public override void OnFinishBringIn()
        {
            if (WillPlayVictoryTween())
            {
                TryPlayVictoryTween();
            }
            else
            {
                CheckAndDisplayStageRwd();
            }
            base.OnFinishBringIn();
        }
        public override void OnRefresh()
        {
            Refresh(true);
            base.OnRefresh();
        }

        /// <summary>
        /// StopVictoryTween runs after base.OnDismiss and clears IsPlayVictoryTween, so a dismissed
        /// page is not left marked as tweening.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.RemoveListener("ChestBalancePageDismissed", OnChestBalancePageFinishDismissEvt);
            CancelInvoke();
            UGUIMapController.IgnoreFinger(false);
            base.OnDismiss(destroyed);
            StopVictoryTween();
        }

        private void StopVictoryTween()
        {
            // Unity's string overload only stops coroutines that were started by name.
            this.StopCoroutine("PlayVictoryTween");
            IsPlayVictoryTween = false;
        }

        /// <summary>
        /// The bar moves from (CurWin-1)/MaxWin to CurWin/MaxWin, and both counts are clamped at 0.
        /// For example, CurWin 4 and MaxWin 8 go from 0.375 to 0.5. It waits for bring-in to finish
        /// and then 0.5 s, eases linearly over 0.3 s, and shows any pending stage reward at the
        /// end.
        /// </summary>
        protected IEnumerator PlayVictoryTween()
        {
            int lastWin = this.CurWin;
            float fromProgress = Mathf.Max(lastWin - 1, 0) / (float)MaxWin;
            float toProgress = Mathf.Max(lastWin, 0) / (float)MaxWin;
            this.Progress = fromProgress;
            IsPlayVictoryTween = true;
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
                Progress = fromProgress + (toProgress - fromProgress) * passTime / duration;
                yield return Yielders.EndOfFrame;
            }
            yield return null;
            IsPlayVictoryTween = false;
            this.CheckAndDisplayStageRwd();
        }

        /// <summary>
        /// The pending reward bubble is shown once, because both fields are reset right after it
        /// opens.
        /// </summary>
        private void CheckAndDisplayStageRwd()
        {
            this.CheckHasAnyStageRwd();
            if (HasStageRwd && CurStageRwdModel != null)
            {
                StageRwdList_OnItemSelect(CurStageRwdModel);
                HasStageRwd = false;
                CurStageRwdModel = null;
            }
        }
    }
}
