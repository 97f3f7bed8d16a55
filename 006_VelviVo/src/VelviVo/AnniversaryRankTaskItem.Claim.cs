/*
 * Handles taps on an anniversary rank task row. The action depends on the row's state: a completed
 * task is claimed, a claimed task shows a tip, and an unfinished task redirects to its configured
 * UI.
 */
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public partial class AnniversaryRankTaskItem
    {
        public RewardTaskState TaskState
        {
            // Stored as the int State binding and cast back, so the enum and the int must stay in
            // step.
            get => (RewardTaskState) State;
            set => State = (int) value;
        }

        public int TabIndex { get; set; }

        public AnniversaryRankTaskConfig Config { get; set; }

        public void OnTapBtn()
        {
            // Any state value other than these three does nothing.
            switch (TaskState)
            {
                case RewardTaskState.COMPLETED:
                    Receive();
                    break;

                case RewardTaskState.RECEIVED:
                    MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
                    break;

                case RewardTaskState.NOT_COMPLETED:
                    // Needs Config to be set; the reward tap below needs it too.
                    PageHepler.Redirect(Config.UI);
                    break;
            }
        }

        /// <summary>
        /// Virtual so subclasses can claim differently; the base version claims through the rank
        /// profile using the tab and row position.
        /// </summary>
        protected virtual void Receive()
        {
            ProfileMgr.AnniversaryRankProfile.ReceiveTask(TabIndex, PositionIndex);
        }
        
        public void OnTapReward()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Config.RewardItem, BubbleDirection.Bottom);
        }
    }
}
