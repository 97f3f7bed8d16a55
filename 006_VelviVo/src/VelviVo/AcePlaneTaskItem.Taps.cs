/*
 * Handles taps on one Ace plane task row by showing bubbles. Click sends a locked row to the
 * unlock tip, and any other row to its progress description only while ShowProgress is true. The
 * reward and experience taps show the Reward and RewardExp items that the page's RefreshData
 * stored on the row.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public partial class AcePlaneTaskItem : ItemContext
    {
        public void OnTapProgress()
        {
            // With Target2 at 0 the description is formatted with Target1 alone; otherwise both
            // targets fill the localized text keyed by TaskId.
            string msg = PhaseCfg.Target2 == 0
                ? LanguageManager.GetValue($"AcePlaneTaskDes_{TaskId}", PhaseCfg.Target1)
                : LanguageManager.GetValue($"AcePlaneTaskDes_{TaskId}", PhaseCfg.Target1, PhaseCfg.Target2);
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Down,
                PageParam.Hash(new object[] { "title", TaskName, "msg", msg }));
        }

        public override void Click()
        {
            if (this.State == (int)PopPage_AcePlaneTask.TaskState.Locked)
            {
                OnTapLockTip();
                return;
            }

            if (ShowProgress)
            {
                OnTapProgress();
            }
        }

        public void OnTapLockTip()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Down,
                PageParam.Hash(new object[] { "msg", LanguageManager.GetValue("AcePlaneUnlockTipDesc") }));
        }

        public void OnTapReward()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Reward, BubbleDirection.Down, 0d, 0f);
        }

        public void OnTapExp()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(RewardExp, BubbleDirection.Down, 0d, 0f);
        }
    }
}
