/*
 * ReturnTaskItem is a bound row for return tasks and recharge tiers, and its button action depends
 * on State and btnIdx. When State is 0, it hides all popups and navigates: to the diamond store
 * when btnIdx is -1, otherwise to the target parsed from type. When State is 1, it claims with
 * PositionIndex, through the recharge claim when btnIdx is -1, otherwise through the task claim.
 * Any other State does nothing.
 */
using Socket;
using UnityEngine;
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;
using static Dravinix.ProfileMgr;

namespace VelviVo
{
    /// <summary>
    /// 活动任务
    /// Auto-generated binding code by PageGenerator on 2023-10-19 17:12:14
    /// </summary>
    public class ReturnTaskItem : ItemContext
    {
        [AutoBinding] public string Tip;
        [AutoBinding] public int State;
        [AutoBinding] public float Progress;
        [AutoBinding] public string ProgressStr;
        [AutoBinding]
        public Collection<ActivityRewardModel> RewardList { get; } = new Collection<ActivityRewardModel>();

        public int btnIdx;
        public string type;
        public void OnTapBtn()
        {
            if (State == 0)
            {
                PageMgr.HideAllPopPage();
                if (btnIdx == -1)
                {
                    PageHepler.ToStore(PageHepler.StoreType.Diamond);
                }
                else
                {
                    // type must hold an integer string, or int.Parse throws a FormatException.
                    PageHepler.ReturnTaskJumpTo(int.Parse(type));
                }
            }
            else if (State == 1)
            {
                if (btnIdx == -1)
                {
                    ProfileMgr.ReturnProfile.ReceiveRechargeReward(PositionIndex).OnRequestSuccess(t =>
                    {
                        // The analytics event is sent only after the recharge claim succeeds.
                        GA.GameAnalysis.GA_ReturnRechargeRwd(PositionIndex);
                    });
                }
                else
                {
                    ProfileMgr.ReturnProfile.ReceiveTaskReward(btnIdx, PositionIndex);
                }
            }
        }
    }
}
