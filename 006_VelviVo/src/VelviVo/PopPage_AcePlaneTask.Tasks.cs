/*
 * Fills and drives the Ace plane task popup for one plane. OnCreate hooks the task list's
 * selection event, and OnBringIn reads the plane code from the page parameters on a fresh opening.
 * RefreshData turns the plane's level, the per-task progress amounts and the received-phase
 * bitmasks into three task rows. Tapping a receivable row checks the reward against storage
 * limits, then asks the server to grant that phase. The profile-update listener is added on every
 * OnBringIn and removed in OnDismiss.
 */
using System;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class PopPage_AcePlaneTask : AbstractPage
    {
        /// <summary>
        /// Set only on a fresh opening and reused when the page is returned to, since both the
        /// refresh and the claim request depend on it.
        /// </summary>
        private string _planeCode;

        public enum TaskState
        {
            Normal,
            Locked,
            CanReceive,
            Received,
        }
        
        public override void OnCreate()
        {
            this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AcePlane"));
            this.TaskList.OnItemSelect += OnTapTask;
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            this.TaskList.OnItemSelect -= OnTapTask;
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", this.RefreshData);

            // When returning to the page, the earlier plane code and bound values are kept and no
            // refresh runs here; profile updates still reach RefreshData through the listener
            // added above.
            if (!IsReturning)
            {
                _planeCode = Param.TryPopGet("planeCode", "");
                this.PlaneName = LocalizeUtils.GetPlaneName(_planeCode);
                this.IconPlane = UIDataUtils.GetBlueprintPlaneTexturePath(_planeCode);

                var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(_planeCode);
                this.IconCategory = UIDataUtils.GetBlueprintCategoryIcon(category);

                RefreshData();
            }
        }

        private void OnTapTask(ItemContext item)
        {
            var taskItem = (AcePlaneTaskItem)item;
            this.TaskList.SelectedItem = null;
            if (taskItem.State == (int)TaskState.CanReceive)
            {
                // The phase is copied before the asynchronous checks, so the request claims the
                // phase shown at tap time even if a refresh changes the row meanwhile.
                int phase = taskItem.Phase;
                // The claim request runs only from the callback passed to the storage-limit check
                // for the reward's resource and amount.
                PageHepler.CheckExceedBeforeAdd(taskItem.Reward.resId, taskItem.Reward.amount, () =>
                {
                    Action<JsonRPCResult> callback = result =>
                    {
                        GA.GameAnalysis.GA_AcePlane(_planeCode, taskItem.TaskId);
                        GameWatchdog.SeekEvent_PlayerUpgrade();
                    };
                    Client.BlockedRequest("PlaneLogic:ReceiveAcePlanePhaseReward", _planeCode, taskItem.PositionIndex, phase)
                        .OnRequestSuccess(callback);
                }, ResAddType.Receive);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", this.RefreshData);
        }
        
        private void RefreshData()
        {
            var taskDataLib = CfgDataCollection.GetAcePlaneCfgData();
            var itemData = taskDataLib.GetConfig(_planeCode);
            var curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(_planeCode);

            // Each flag is a bitmask of received phases for task 0, 1 or 2; any set bit lights the
            // matching star.
            var taskflag0 = ProfileMgr.AcePlaneProfile.GetTaskRcv(_planeCode, 0);
            var taskflag1 = ProfileMgr.AcePlaneProfile.GetTaskRcv(_planeCode, 1);
            var taskflag2 = ProfileMgr.AcePlaneProfile.GetTaskRcv(_planeCode, 2);

            this.ShowStar1 = taskflag0 > 0;
            this.ShowStar2 = taskflag1 > 0;
            this.ShowStar3 = taskflag2 > 0;

            // Exactly three rows are built, so the configured task list must hold at least three
            // tasks.
            for (int i = 0; i < 3; i++)
            {
                var taskData = itemData.TaskList[i];
                AcePlaneTaskItem item = UIBindingHelper.GetItem<AcePlaneTaskItem>(i, TaskList);
                // The star index runs downward: task 0 gets Ace_Star05, task 1 Ace_Star03 and task
                // 2 Ace_Star01.
                item.IconStar = string.Format("Ace_Star0{0}", (2-i)*2+1);
                var rtState = TaskState.Normal;
                item.TaskId = taskData.TaskId;
                if (curLevel < taskData.NeedLevel)
                {
                    rtState = TaskState.Locked;
                    item.ShowProgress = false;
                    item.ShowReward = true;
                    item.LockTip = LanguageManager.GetValue("AcePlaneUnlockTip", taskData.NeedLevel);
                }
                else
                {
                    int amount = ProfileMgr.AcePlaneProfile.GetTaskAmount(_planeCode, i);
                    int received = ProfileMgr.AcePlaneProfile.GetTaskRcv(_planeCode, i);
                    // Finds the lowest unclaimed phase. With received 5, binary 101, bit 0 is set
                    // and bit 1 is clear, so phase is 1.
                    int phase = 0;
                    while (phase < 3)
                    {
                        if ((received & (1 << phase)) == 0)
                        {
                            break;
                        }
                        phase++;
                    }

                    bool hasReceiveAll = received == 7;
                    if (hasReceiveAll)
                    {
                        rtState = TaskState.Received;
                    }

                    item.ShowPhase = !hasReceiveAll;

                    // With all three bits set the loop ends at 3, which is pulled back to 2 so the
                    // last phase is still shown and PhaseList is not read at index 3.
                    if (phase == 3)
                    {
                        phase = 2;
                    }

                    item.Phase = phase;
                    item.PhaseCfg = taskData.PhaseList[phase];

                    // Reaching Target1 makes the phase receivable unless every phase is already
                    // claimed.
                    bool canReceice = !hasReceiveAll && amount >= item.PhaseCfg.Target1;
                    if (canReceice)
                    {
                        rtState = TaskState.CanReceive;
                    }

                    item.TaskName = LanguageManager.GetValue($"AcePlaneTaskTitle_{taskData.TaskId}");
                    
                    // Progress shows only for an unclaimed phase still short of its target; for
                    // example, amount 3 against Target1 10 gives 0.3 and "3/10".
                    item.ShowProgress = !canReceice && !hasReceiveAll;
                    if (item.ShowProgress)
                    {
                        item.TargetAmount = taskData.PhaseList[phase].Target1;
                        item.Progress = (float)amount / item.TargetAmount;
                        item.ProgressDesc = $"{amount}/{item.TargetAmount}";
                    }

                    item.ShowReward = !hasReceiveAll;
                }

                if (item.ShowReward)
                {
                    // For locked rows this reads item.Phase, which the locked branch leaves at
                    // whatever value the row held before.
                    var phaseCfg = taskData.PhaseList[item.Phase];
                    var rewardItem = new RewardContentItem(phaseCfg.Reward);
                    var rewardExpItem = new RewardContentItem(phaseCfg.RewardExp);
                    item.IconReward = UIDataUtils.GetRewardIcon(rewardItem, false);
                    item.RewardVal = rewardItem.amount;
                    item.Exp = rewardExpItem.amount;
                    item.Reward = rewardItem;
                    item.RewardExp = rewardExpItem;
                }
                
                item.State = (int)rtState;
                item.IconBg = rtState == TaskState.CanReceive ? "Ace_Task_Gold01" : "Ace_Task_Grey01";
            }
        }
    }
}
