/*
 * Holds two types: FundationModel, one fund task row, and Activity_Fundation, the page that fills
 * and updates those rows. A row's target is a level when targetType is "l" and a medal count
 * otherwise. Its progress comes from UserProfile and its state from FundationProfile.GetTaskState.
 * How its button looks, and whether it can claim, also depends on whether the recharge target for
 * the row's tier index is met. When FundationProfile.IsRegisterAfter270 is true, the page works in
 * tabbed mode: ClickTabBtn sets ActiveIndex to one of three tiers, rewards are taken per tier, and
 * MarkCnt0/60/128 hold each tier's count of unclaimed tasks. Otherwise rows use tier -1 and the
 * task's own reward. Refresh builds the rows, RefreshState re-checks them on "UserProfileUpdate",
 * and both scroll to the first claimable row.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using GameFramework = Dravinix.GameFramework;


namespace VelviVo
{
    public class FundationModel : ItemContext
    {
        /// <summary>
        /// "l" means a level target. Tip and GetState treat any other value as a medal target.
        /// </summary>
        public string targetType;
        public int targetAmount;
        /// <summary>
        /// Tier index passed to the profile's recharge check and claim calls. It is -1 when the
        /// page is not in tabbed mode.
        /// </summary>
        public int activeIdx;

        public string Tip
        {
            get
            {
                return this._privateTipProperty.GetValue();
            }
            set
            {
                this._privateTipProperty.SetValue(value, false);
            }
        }

        public int State
        {
            get
            {
                return this._privateStateProperty.GetValue();
            }
            set
            {
                this._privateStateProperty.SetValue(value, false);
            }
        }

        public float Progress
        {
            get
            {
                return this._privateProgressProperty.GetValue();
            }
            set
            {
                this._privateProgressProperty.SetValue(value, false);
            }
        }

        public string ProgressStr
        {
            get
            {
                return this._privateProgressStrProperty.GetValue();
            }
            set
            {
                this._privateProgressStrProperty.SetValue(value, false);
            }
        }

        public string BtnIcon
        {
            get
            {
                return this._privateBtnIconProperty.GetValue();
            }
            set
            {
                this._privateBtnIconProperty.SetValue(value, false);
            }
        }

        public string BtnText
        {
            get
            {
                return this._privateBtnTextProperty.GetValue();
            }
            set
            {
                this._privateBtnTextProperty.SetValue(value, false);
            }
        }

        public bool CanReceive
        {
            get
            {
                return this._privateCanReceiveProperty.GetValue();
            }
            set
            {
                this._privateCanReceiveProperty.SetValue(value, false);
            }
        }

        public UIBinding.Collection<ActivityRewardModel> RewardList
        {
            get
            {
                return this._privateRewardList;
            }
        }

        public void OnTapBtn()
        {
            // A row in state 1 can still be refused here: the claim is sent only if the tier's
            // recharge target is met. Otherwise the first tip is shown.
            if (State == 1)
            {
                if (ProfileMgr.FundationProfile.AchieveRechargeTarget(activeIdx))
                {
                    // PositionIndex from ItemContext is passed as the task index. GetState passes
                    // the same value to GetTaskState.
                    ProfileMgr.FundationProfile.ReceiveReward(PositionIndex, activeIdx);
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LevelUpFundTip1"), Color.white);
                }
            }
            else
            {
                // Any state other than 1 shows the second tip and sends no claim.
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("LevelUpFundTip2"), Color.white);
            }
        }

        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();

        private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();

        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();

        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateBtnIconProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateCanReceiveProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
    }


    public class Activity_Fundation : AbstractPage
    {
        /// <summary>
        /// FocusTween picks a content child by the list index, so the children must be in the same
        /// order as TargetList.
        /// </summary>
        public UnityEngine.UI.ScrollRect scrollRect;

        public string Time
        {
            get
            {
                return this._privateTimeProperty.GetValue();
            }
            set
            {
                this._privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return this._privateDesProperty.GetValue();
            }
            set
            {
                this._privateDesProperty.SetValue(value, false);
            }
        }

        public string OfferStr
        {
            get
            {
                return this._privateOfferStrProperty.GetValue();
            }
            set
            {
                this._privateOfferStrProperty.SetValue(value, false);
            }
        }

        public string ChargeProgressStr
        {
            get
            {
                return this._privateChargeProgressStrProperty.GetValue();
            }
            set
            {
                this._privateChargeProgressStrProperty.SetValue(value, false);
            }
        }

        public string Tab0
        {
            get
            {
                return this._privateTab0Property.GetValue();
            }
            set
            {
                this._privateTab0Property.SetValue(value, false);
            }
        }

        public string Tab1
        {
            get
            {
                return this._privateTab1Property.GetValue();
            }
            set
            {
                this._privateTab1Property.SetValue(value, false);
            }
        }

        public string Tab2
        {
            get
            {
                return this._privateTab2Property.GetValue();
            }
            set
            {
                this._privateTab2Property.SetValue(value, false);
            }
        }

        public bool IsNewTask
        {
            get
            {
                return this._privateIsNewTaskProperty.GetValue();
            }
            set
            {
                this._privateIsNewTaskProperty.SetValue(value, false);
            }
        }

        public int ActiveIndex
        {
            get
            {
                return this._privateActiveIndexProperty.GetValue();
            }
            set
            {
                this._privateActiveIndexProperty.SetValue(value, false);
            }
        }

        public int MarkCnt0
        {
            get
            {
                return this._privateMarkCnt0Property.GetValue();
            }
            set
            {
                this._privateMarkCnt0Property.SetValue(value, false);
            }
        }

        public int MarkCnt60
        {
            get
            {
                return this._privateMarkCnt60Property.GetValue();
            }
            set
            {
                this._privateMarkCnt60Property.SetValue(value, false);
            }
        }

        public int MarkCnt128
        {
            get
            {
                return this._privateMarkCnt128Property.GetValue();
            }
            set
            {
                this._privateMarkCnt128Property.SetValue(value, false);
            }
        }

        public UIBinding.Collection<FundationModel> TargetList
        {
            get
            {
                return this._privateTargetList;
            }
        }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Read once per showing. This flag decides the mode used by Refresh, GetState and
            // RefreshState until the next bring-in.
            IsNewTask = ProfileMgr.FundationProfile.IsRegisterAfter270();
            if (IsNewTask)
            {
                // Tabbed mode opens on tier 2. ClickTabBtn sets ActiveIndex and calls Refresh
                // itself, so Refresh is not called again here.
                ClickTabBtn(new object[] { 2 });
                RefreshMarkCnt();
            }
            else
                Refresh();
            // Subscribed after the first fill in both modes. OnDismiss removes the same delegate.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // When the fund is not open, the texts and rows from earlier are left as they were and
            // no scroll starts.
            if (ProfileMgr.FundationProfile.IsOpen())
            {
                Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.Fundation);
                Des = LocalizeUtils.GetActivityDes(CfgDataCollection.GetFundationCfgData().GetTag());

                // The region decides both the recharge text key and the three tab label keys.
                bool isGlobal = GameFramework.GameConfig.Region == GameFramework.ServerRegion.Global ;
                string valueKey = isGlobal ? "AlreadyCharge_Global" : "AlreadyCharge";
                ChargeProgressStr = LanguageManager.GetValue(valueKey, ProfileMgr.FundationProfile.GetCurrentRechargeAmount(), ProfileMgr.FundationProfile.GetTargetAmt());
                if (isGlobal)
                {
                    Tab0 = LanguageManager.GetValue("LevelUpFund_19.99");
                    Tab1 = LanguageManager.GetValue("LevelUpFund_9.99");
                    Tab2 = LanguageManager.GetValue("LevelUpFund_0_Global");
                }
                else
                {
                    Tab0 = LanguageManager.GetValue("LevelUpFund_128");
                    Tab1 = LanguageManager.GetValue("LevelUpFund_60");
                    Tab2 = LanguageManager.GetValue("LevelUpFund_0");
                }
                OfferStr = CfgDataCollection.GetFundationCfgData().GetRebatPercent();

                // Every tier uses the same task list. In tabbed mode only the rewards differ by
                // ActiveIndex.
                var taskList = CfgDataCollection.GetFundationCfgData().GetTaskList(ProfileMgr.FundationProfile.IsRegisterAfter270());
                int totalCnt = taskList.Count;
                int focusIdx = -1;
                for (int i = 0; i < totalCnt; ++i)
                {
                    var item = taskList[i];
                    var model = UIBindingHelper.GetItem(i, TargetList);
                    model.Tip = item.targetType == "l" ? LanguageManager.GetValue("ActTarget_LevelUp", item.targetAmount) : LanguageManager.GetValue("ActTarget_Medal", item.targetAmount);
                    model.targetType = item.targetType;
                    model.targetAmount = item.targetAmount;
                    // Stored for OnTapBtn and for the focus check below. GetState reads
                    // ActiveIndex directly, not this field.
                    model.activeIdx = IsNewTask ? ActiveIndex : -1;
                    // In tabbed mode the reward for task i at the chosen tier comes from config.
                    // Otherwise the task's own reward string is used.
                    MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(IsNewTask ? CfgDataCollection.GetFundationCfgData().GetRewardStr(i, ActiveIndex, ProfileMgr.FundationProfile.IsRegisterAfter270()) : item.reward, model.RewardList);
                    GetState(model);
                    // Focus goes to the first row in state 1 whose tier's recharge target is met.
                    // For example, states 0, 1, 1 with the target met give focusIdx 1.
                    if (focusIdx == -1 && model.State == 1 && ProfileMgr.FundationProfile.AchieveRechargeTarget(model.activeIdx))
                    {
                        focusIdx = i;
                    }
                }
                // Started before the extra rows are trimmed. A focusIdx of -1 ends up scrolling to
                // the first child.
                StartCoroutine(FocusTween(focusIdx));
                PageHepler.RemoveMoreoutItem(totalCnt, TargetList);
            }
        }

        IEnumerator FocusTween(int idx)
        {
            float delay = 0.2f;
            yield return Yielders.GetWaitForSeconds(delay);
            // Runs after a 0.2 s wait. Mathf.Max turns -1 (nothing claimable) into child 0, and
            // the move takes 0.5 s.
            this.scrollRect.Move2TargetPosition(this.scrollRect.content.GetChild(Mathf.Max(0, idx)) as RectTransform, 0.5f);
            yield return Yielders.EndOfFrame;
        }


        private void RefreshState()
        {
            int totalCnt = TargetList.Count;
            int focusIdx = -1;
            for (int i = 0; i < totalCnt; ++i)
            {
                var model = TargetList.GetItem(i);
                GetState(model);
                if (focusIdx == -1 && model.State == 1 && ProfileMgr.FundationProfile.AchieveRechargeTarget(model.activeIdx))
                {
                    focusIdx = i;
                }
            }
            // Unity can't start a coroutine on an inactive object, so the scroll starts only while
            // the page is active in the hierarchy.
            if (this.gameObject.activeInHierarchy)
                StartCoroutine(FocusTween(focusIdx));
            // Mark counts are kept only in tabbed mode.
            if (IsNewTask)
            {
                RefreshMarkCnt();
            }
        }

        private void GetState(FundationModel model)
        {
            // firstIdx is ActiveIndex in tabbed mode and -1 otherwise, which matches
            // model.activeIdx as set by Refresh.
            int firstIdx = IsNewTask ? ActiveIndex : -1;
            model.State = (int)ProfileMgr.FundationProfile.GetTaskState(model.PositionIndex, firstIdx);
            int cur = model.targetType == "l" ? UserProfile.Inst.Level : UserProfile.Inst.Medal;
            // Clamps progress to 0..targetAmount. For example, level 12 against a target of 10
            // shows "10/10" and 1.0, and a negative value shows 0.
            cur = Mathf.Clamp(cur, 0, model.targetAmount);
            model.Progress = Mathf.Clamp01((float)cur / model.targetAmount);
            model.ProgressStr = cur + "/" + model.targetAmount;

            // With the recharge target met, any state above 0 gets an orange Receive button that
            // can claim. Without it, the button stays gray and can't claim, though states above 0
            // still read Receive.
            if (ProfileMgr.FundationProfile.AchieveRechargeTarget(firstIdx))
            {
                model.BtnIcon = model.State > 0 ? "H_BTN_Orange_S" : "H_BTN_Gray_S";
                model.BtnText = model.State > 0 ? LanguageManager.GetValue("Receive") : LanguageManager.GetValue("Uncompleted");
                model.CanReceive = model.State > 0;
            }
            else
            {
                model.CanReceive = false;
                model.BtnIcon = "H_BTN_Gray_S";
                model.BtnText = model.State > 0 ? LanguageManager.GetValue("Receive") : LanguageManager.GetValue("Uncompleted");
            }
        }

        /// <summary>
        /// Opens the diamond store and then closes the activity page.
        /// </summary>
        public void OnTapRecharge()
        {
            PageHepler.ToStore(PageHepler.StoreType.Diamond);
            MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
        }

        /// <summary>
        /// param[0] must be a boxed int tier index, or the cast throws. OnBringIn also calls this
        /// with 2.
        /// </summary>
        public void ClickTabBtn(object[] param)
        {
            ActiveIndex = (int)param[0];
            Refresh();
        }

        /// <summary>
        /// Tier indexes 0, 1 and 2 fill MarkCnt0, MarkCnt60 and MarkCnt128.
        /// </summary>
        private void RefreshMarkCnt()
        {
            MarkCnt0 = GetSubMarkCnt(0);
            MarkCnt60 = GetSubMarkCnt(1);
            MarkCnt128 = GetSubMarkCnt(2);
        }

        /// <summary>
        /// Counts the tasks in state Unreceived for tier idx, but only when that tier's recharge
        /// target is met; otherwise the count is 0. For example, with the target met and 2 of 5
        /// tasks unreceived, the result is 2.
        /// </summary>
        private int GetSubMarkCnt(int idx)
        {
            int cnt = 0;
            if (ProfileMgr.FundationProfile.AchieveRechargeTarget(idx))
            {
                var taskList = CfgDataCollection.GetFundationCfgData().GetTaskList(ProfileMgr.FundationProfile.IsRegisterAfter270());
                int totalCnt = taskList.Count;
                for (int i = 0; i < totalCnt; ++i)
                {
                    if (ProfileMgr.FundationProfile.GetTaskState(i, idx) == RewardTaskState.Unreceived)
                        ++cnt;
                }
            }
            return cnt;
        }

        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateOfferStrProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateChargeProgressStrProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateTab0Property = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateTab1Property = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateTab2Property = new UIBinding.Property<string>();

        private readonly UIBinding.BoolProperty _privateIsNewTaskProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();

        private readonly UIBinding.IntProperty _privateMarkCnt0Property = new UIBinding.IntProperty();

        private readonly UIBinding.IntProperty _privateMarkCnt60Property = new UIBinding.IntProperty();

        private readonly UIBinding.IntProperty _privateMarkCnt128Property = new UIBinding.IntProperty();

        private readonly UIBinding.Collection<FundationModel> _privateTargetList = new UIBinding.Collection<FundationModel>();
    }
}
