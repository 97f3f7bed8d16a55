/*
 * Drives a two-tab recommendation task page backed by the VG recommend RTS config: tab 0 lists RTS
 * game tasks and tab 1 lists invite-a-friend tasks, with progress and claim status read from the
 * matching profile. RefreshTask rebuilds the bound task list, and each task's reward list, for the
 * current TabIndex. It runs on tab changes and on every UserProfileUpdate message between bring-in
 * and dismissal. Tapping a row either claims a finished task's reward or, for an unfinished task,
 * sends the player to the game or to the invite popup depending on the tab.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
    public class Activity_VGRecommendRTS : AbstractPage
    {
        private readonly string[] _tabNames = {"RecommendMissionLabel1", "RecommendMissionLabel2"};

        public string InviteCode { get => _privateInviteCodeProperty.GetValue(); set => _privateInviteCodeProperty.SetValue(value, false); } //邀请码
        private readonly UIBinding.Property<string> _privateInviteCodeProperty = new UIBinding.Property<string>();


        /// <summary>
        /// Each row stores its task config, its tab type and its computed state, so OnItemSelected
        /// can act without recomputing anything.
        /// </summary>
        public UIBinding.Collection<PilotAcademyItem> TaskList { get; } = new UIBinding.Collection<PilotAcademyItem>();

        public string TitleImg { get => _privateTitleImgProperty.GetValue(); set => _privateTitleImgProperty.SetValue(value, false); }
        private readonly UIBinding.Property<string> _privateTitleImgProperty = new UIBinding.Property<string>();

        public int TabIndex { get => _privateTabIndexProperty.GetValue(); set => _privateTabIndexProperty.SetValue(value, false); }
        private readonly UIBinding.Property<int> _privateTabIndexProperty = new UIBinding.Property<int>();
        
        /// <summary>
        /// Not assigned in this class; OnTapTabBtn reads its content's children to scroll back to
        /// the first row.
        /// </summary>
        public ScrollRect ScrollRect;

        #region Base
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // The selection and profile handlers added here are removed in OnDismiss; dropping a
            // removal would leave the selection handler attached twice after the next bring-in.
            TaskList.OnItemSelect += OnItemSelected;

            // Simplified Chinese gets its own title image; other languages choose between two
            // English images by store channel.
            if (LanguageManager.IsChineseSimplified())
            {
                TitleImg = "AceForcexWorldFront_Title_CH";
            }
            else
            {
                TitleImg = Dravinix.GameConfigExtensions.IsGoogleOrRustoreChannel() ? "AceForcexWorldFront_Title_EN_2" : "AceForcexWorldFront_Title_EN";
            }
            Messenger.AddListener("UserProfileUpdate", RefreshTask);
            // A fresh open resets to tab 0 and builds the list; a returning page keeps its
            // previous TabIndex and rows and rebuilds only on the next profile update.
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
        /// param[0] must be a boxed int, since the cast throws otherwise; both tabs rebuild the
        /// same way because RefreshTask branches on TabIndex itself, and any other value is stored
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

            // After the rebuild the scroll view is moved to its first child, passing 0.5 to the
            // helper; the move is skipped when the content has no children.
            if (ScrollRect.content.transform.childCount > 0)
            {
                ScrollRectExtend.Move2TargetPosition(ScrollRect, ScrollRect.content.transform.GetChild(0).GetComponent<RectTransform>(), 0.5f);
            }
        }
        private void OnTapInvite()
        {
            PageMgr.ShowPopPage(nameof(PopPage_InvitePilot), PageParam.Hash("shareType", PopPage_InvitePilot.RTSShareType));
        }

        /// <summary>
        /// Only rows in the Receive or Unfinished state act; Received rows and contexts that are
        /// not task rows do nothing, but the selection is still cleared.
        /// </summary>
        private void OnItemSelected(UIBinding.ItemContext itemContext)
        {
            if (itemContext is PilotAcademyItem item)
            {
                if (item.state == Dravinix.RewardTaskState.Receive)
                {
                    // The task type matches the tab the row was built on: 0 claims an RTS task
                    // reward, and any other value claims an invite task reward.
                    if (item.DravinixGameRecommendTaskType == 0)
                    {
                        Dravinix.ProfileMgr.VGRecommendRTSProfile.ReceiveRTSTaskReward(item.RecommendTaskItem.TaskId, item.RecommendTaskItem);
                    }
                    else
                    {
                        Dravinix.ProfileMgr.VGRecommendRTSProfile.ReceiveEF5TaskReward(item.RecommendTaskItem.TaskId, item.RecommendTaskItem);
                    }
                } 
                else if (item.state == Dravinix.RewardTaskState.Unfinished)
                {
                    if (TabIndex == 0)
                    {
                        PopPage_VGRecommend.onTapGoRTS();
                    }
                    else
                    {
                        OnTapInvite();
                    }
                }
            } 

            // Clearing the selection after every tap lets the same row be selected again on the
            // next tap.
            TaskList.SelectedItem = null;
        }

        #endregion

        //Task
        void RefreshTask()
        {
            InviteCode = Dravinix.ProfileMgr.VGRecommendRTSProfile.GetInviteCode();
            var taskList = TabIndex == 0
                ? Dravinix.CfgDataCollection.GetVGRecommendRTSCfgData().GetAllRTSTask()
                : Dravinix.CfgDataCollection.GetVGRecommendRTSCfgData().GetAllRecommendTask();

            var index = 0;
            foreach (var i in taskList)
            {
                // The row index is post-incremented, so after the loop index equals the number of
                // tasks and RemoveMoreoutItem drops any rows beyond it.
                var item = UIBindingHelper.GetItem<PilotAcademyItem>(index++, TaskList);
                item.Des = TabIndex == 0 ? Dravinix.LocalizeUtils.GetRecommendTaskRtsDesc(i.TaskId, i.TargetAmt) : LanguageManager.GetValue("RecommendTask_InviteFriend", i.TargetAmt);
                int amt = TabIndex == 0 ? Dravinix.ProfileMgr.VGRecommendRTSProfile.GetRTSTaskAmt(i.TaskId, i.TargetAmt) : Dravinix.ProfileMgr.VGRecommendRTSProfile.GetEF5TaskAmt();
                // Progress is clamped to 0..TargetAmt before display: with a target of 3 and 5
                // recorded, amt becomes 3, ProgressNum becomes 1 and ProgressStr reads "3/3".
                amt = Mathf.Clamp(amt, 0, i.TargetAmt);
                item.ProgressNum = (float)amt / i.TargetAmt;
                item.ProgressStr = amt + "/" + i.TargetAmt;
                item.TextColor = Color.white;
                item.DravinixGameRecommendTaskType = TabIndex;
                item.RecommendTaskItem = i;
                // Order matters: an already claimed task shows Received even when its progress is
                // full; only unclaimed tasks at or over the target become claimable, and all
                // others are Unfinished.
                if ((TabIndex == 0 && Dravinix.ProfileMgr.VGRecommendRTSProfile.HasReceivedRTSRwd(i.TaskId)) || 
                    (TabIndex == 1 && Dravinix.ProfileMgr.VGRecommendRTSProfile.HasReceivedEF5Rwd(i.TaskId)))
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
                // Each task's reward models are filled into its own RwdList, and the final i2
                // trims reward rows left over from an earlier build.
                foreach (var j in i.RewardList)
                {
                    var model = UIBindingHelper.GetItem<ActivityRewardModel>(i2++, item.RwdList);
                    Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetSingleActivityRewardModel(j, model);
                }

                PageHepler.RemoveMoreoutItem(i2, item.RwdList);
            }
            PageHepler.RemoveMoreoutItem(index, TaskList);
        }
        
        public void OnTapRule()
        {
            // Channels matched by IsGoogleOrRustoreChannel get the GrandWarfare variants of the
            // two description keys; the title keys are the same for every channel.
            if (Dravinix.GameConfigExtensions.IsGoogleOrRustoreChannel())
            {
                PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("DravinixGameRecommendTitle"),
                    "DravinixGameRecommendSubTitle1", "DravinixGameRTSRecommendSubDes1_GrandWarfare",
                    "DravinixGameRecommendSubTitle2", "DravinixGameRTSRecommendSubDes2_GrandWarfare"
                );
            }
            else
            {
                PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("DravinixGameRecommendTitle"),
                    "DravinixGameRecommendSubTitle1", "DravinixGameRTSRecommendSubDes1",
                    "DravinixGameRecommendSubTitle2", "DravinixGameRTSRecommendSubDes2"
                );
            }
        }
    }
}
