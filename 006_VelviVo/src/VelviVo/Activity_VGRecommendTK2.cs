/*
 * Runs the same two-tab recommendation task flow against the TK2 config and profile: tab 0 lists
 * TK2 game tasks and tab 1 lists invite-a-friend tasks. RefreshTask rebuilds the task rows and
 * their reward lists for the current TabIndex on each tab change and on each UserProfileUpdate
 * message while the page is shown. A row tap either claims a finished task or routes an unfinished
 * one to the TK2 game or to the invite popup with the TK2 share type. Unlike the RTS page, it has
 * no title image and uses a single set of rule keys.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class Activity_VGRecommendTK2 : AbstractPage
    {
        private readonly string[] _tabNames = {"RecommendMissionLabel1", "RecommendMissionLabel2"};

        
        public string InviteCode { get => _privateInviteCodeProperty.GetValue(); set => _privateInviteCodeProperty.SetValue(value, false); } //邀请码
        private readonly UIBinding.Property<string> _privateInviteCodeProperty = new UIBinding.Property<string>();


        /// <summary>
        /// Rows keep their task config, tab type and state so that taps can be handled from the row
        /// alone.
        /// </summary>
        public UIBinding.Collection<PilotAcademyItem> TaskList { get; } = new UIBinding.Collection<PilotAcademyItem>();

        public int TabIndex { get => _privateTabIndexProperty.GetValue(); set => _privateTabIndexProperty.SetValue(value, false); }
        private readonly UIBinding.Property<int> _privateTabIndexProperty = new UIBinding.Property<int>();


        public ScrollRect ScrollRect;
        #region Base
        public override void OnCreate()
        {
            
        }

        /// <summary>
        /// Both handlers are paired with removals in OnDismiss; a fresh open resets to tab 0, while
        /// a returning page keeps its earlier tab and rows until the next profile update.
        /// </summary>
        public override void OnBringIn()
        {
            TaskList.OnItemSelect += OnItemSelected;
            Messenger.AddListener("UserProfileUpdate", RefreshTask);
            if (!IsReturning)
            {
                OnTapTabBtn(0);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            TaskList.OnItemSelect -= OnItemSelected;
            Messenger.RemoveListener("UserProfileUpdate", RefreshTask);
        }
        #endregion


        #region Tap Method
        /// <summary>
        /// param[0] must be a boxed int or the cast throws; a tab value other than 0 or 1 is stored
        /// without a rebuild.
        /// </summary>
        void OnTapTabBtn(params object[] param)
        {
            TabIndex = (int)param[0];
            switch (TabIndex)
            {
                case 0:
                    RefreshTask();
                    break;
                case 1:
                    RefreshTask();
                    break;
            }

            // Scrolls back to the first task row, and skips the move when the content has no
            // children.
            if (ScrollRect.content.transform.childCount > 0)
            {
                ScrollRectExtend.Move2TargetPosition(ScrollRect, ScrollRect.content.transform.GetChild(0).GetComponent<RectTransform>(), 0.5f);
            }
        }
        private void OnTapInvite()
        {
            // The invite popup receives the TK2 share type under the "shareType" key.
            PageMgr.ShowPopPage(nameof(PopPage_InvitePilot), PageParam.Hash("shareType", PopPage_InvitePilot.TK2ShareType));
        }

        private void OnItemSelected(UIBinding.ItemContext itemContext)
        {
            if (itemContext is PilotAcademyItem item)
            {
                // Received rows and non-task contexts fall through to the selection reset without
                // any action.
                if (item.state == Dravinix.RewardTaskState.Receive)
                {
                    // Type 0 claims the TK2 task reward; any other type claims the invite task
                    // reward.
                    if (item.DravinixGameRecommendTaskType == 0)
                    {
                        Dravinix.ProfileMgr.VGRecommendTK2Profile.ReceiveTK2TaskReward(item.RecommendTaskItem.TaskId, item.RecommendTaskItem);
                    }
                    else
                    {
                        Dravinix.ProfileMgr.VGRecommendTK2Profile.ReceiveEF5TaskReward(item.RecommendTaskItem.TaskId, item.RecommendTaskItem);
                    }
                } 
                else if (item.state == Dravinix.RewardTaskState.Unfinished)
                {
                    if (TabIndex == 0)
                    {
                        PopPage_VGRecommend.onTapGoTK2();
                    }
                    else
                    {
                        OnTapInvite();
                    }
                }
            } 

            TaskList.SelectedItem = null;
        }

        #endregion

        //Task
        void RefreshTask()
        {
            InviteCode = Dravinix.ProfileMgr.VGRecommendTK2Profile.GetInviteCode();
            var taskList = TabIndex == 0
                ? Dravinix.CfgDataCollection.GetVGRecommendTK2CfgData().GetAllTK2Task()
                : Dravinix.CfgDataCollection.GetVGRecommendTK2CfgData().GetAllRecommendTask();

            var index = 0;
            foreach (var i in taskList)
            {
                var item = UIBindingHelper.GetItem<PilotAcademyItem>(index++, TaskList);
                // TK2 tab descriptions use a key built from TaskId, formatted with the target, so
                // task 4 reads "RecommendTask_4"; the invite tab shares one key.
                item.Des = TabIndex == 0 ? LanguageManager.GetValue("RecommendTask_" + i.TaskId, i.TargetAmt) : LanguageManager.GetValue("RecommendTask_InviteFriend", i.TargetAmt);
                int amt = TabIndex == 0 ? Dravinix.ProfileMgr.VGRecommendTK2Profile.GetTK2TaskAmt(i.TaskId, i.TargetAmt) : Dravinix.ProfileMgr.VGRecommendTK2Profile.GetEF5TaskAmt();
                // With a target of 10 and a recorded value of -2, amt clamps to 0, giving
                // ProgressNum 0 and "0/10".
                amt = Mathf.Clamp(amt, 0, i.TargetAmt);
                item.ProgressNum = (float)amt / i.TargetAmt;
                item.ProgressStr = amt + "/" + i.TargetAmt;
                item.TextColor = Color.white;

                item.DravinixGameRecommendTaskType = TabIndex;
                
                item.RecommendTaskItem = i;

                // The claimed check comes first, so a claimed task never returns to the Receive
                // state.
                if ((TabIndex == 0 && Dravinix.ProfileMgr.VGRecommendTK2Profile.HasReceivedTK2Rwd(i.TaskId)) || 
                    (TabIndex == 1 && Dravinix.ProfileMgr.VGRecommendTK2Profile.HasReceivedEF5Rwd(i.TaskId)))
                {
                    item.BtnText    = LanguageManager.GetValue("Received");
                    item.BtnIcon    = "Icon_Box_2";
                    item.state      = Dravinix.RewardTaskState.Received;
                }
                else if (amt >= i.TargetAmt)
                {
                    item.BtnText    = LanguageManager.GetValue("Receive");
                    item.BtnIcon    = "H_BTN_Orange_S";
                    item.state      = Dravinix.RewardTaskState.Receive;
                }
                else
                {
                    item.BtnText    = LanguageManager.GetValue("Unfinished");
                    item.BtnIcon    = "H_BTN_Blue_S";
                    item.state      = Dravinix.RewardTaskState.Unfinished;
                }

                var i2 = 0;
                foreach (var j in i.RewardList)
                {
                    var model = UIBindingHelper.GetItem<ActivityRewardModel>(i2++, item.RwdList);
                    Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetSingleActivityRewardModel(j, model);
                }

                PageHepler.RemoveMoreoutItem(i2, item.RwdList);
            }
            // The post-incremented index equals the task count here, so only rows beyond the
            // current list are removed.
            PageHepler.RemoveMoreoutItem(index, TaskList);
        }

        /// <summary>
        /// Every channel gets the same title and description keys.
        /// </summary>
        public void OnTapRule()
        {
            PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("DravinixGameRecommendTitle"),
                "DravinixGameRecommendSubTitle1", "DravinixGameRecommendSubDes1",
                "DravinixGameRecommendSubTitle2", "DravinixGameRecommendSubDes2"
            );
        }
    }
}
