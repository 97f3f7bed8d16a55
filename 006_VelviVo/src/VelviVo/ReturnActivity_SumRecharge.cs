/*
 * ReturnActivity_SumRecharge shows the cumulative recharge tiers from config as ReturnTaskItem
 * rows. Each row has progress toward its target, a requirement tip, a claim state and reward
 * models, and the rows are rebuilt on each "UserProfileUpdate" message between OnBringIn and
 * OnDismiss. ReturnRechargeItem is a row holding one reward, and it opens a reward bubble on tap
 * when that reward is set.
 */
using UnityEngine;
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;
using static Dravinix.ProfileMgr;

namespace VelviVo
{
    /// <summary>
    /// 回归活动：累计充值
    /// Auto-generated binding code by PageGenerator on 2023-10-23 23:31:02
    /// </summary>
    public class ReturnRechargeItem : ItemContext
    {
        [AutoBinding] public string RewardIcon;
        [AutoBinding] public int RewardNum;
        [AutoBinding] public string Name;

        public RewardContentItem rewardItem;
        public void OnTapReward()
        {
            // Tapping does nothing until rewardItem is assigned.
            if (rewardItem != null)
            {
                MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(rewardItem, BubbleDirection.Right);
            }
        }
    }

    /// <summary>
    /// 回归活动：累计充值
    /// Auto-generated binding code by PageGenerator on 2023-10-23 23:31:02
    /// </summary>
    public class ReturnActivity_SumRecharge : AbstractPage
    {
        [AutoBinding] public Collection<ReturnTaskItem> ItemList { get; } = new Collection<ReturnTaskItem>();

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", RefreshPage);
            RefreshPage();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshPage);
        }

        private void RefreshPage()
        {
            var items = CfgDataCollection.GetReturnCfgData().GetSumRechargeItems();
            for (int i = 0; i < items.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                var cfg = items[i];

                float target = cfg.TargetMoneyAmt;
                // The recharged amount is clamped to the range 0 to target. For example, with a
                // target of 100 and 150 recharged, cur is 100, Progress is 1 and the text is
                // "100/100".
                float cur = Mathf.Clamp(ProfileMgr.ReturnProfile.GetSumRechargeAmt(), 0f, target);
                item.Progress = Mathf.Clamp01(cur / target);
                item.ProgressStr = cur + "/" + cfg.TargetMoneyAmt;
                // The tip key is chosen by server region, and the target is passed as the format
                // argument.
                item.Tip = LanguageManager.GetValue(GameConfig.Region == ServerRegion.Global ? "ReceiveReturningGiftRequirement_Global" : "ReceiveReturningGiftRequirement", target);
                // A btnIdx of -1 marks the row as a recharge tier, so ReturnTaskItem.OnTapBtn
                // opens the diamond store or claims the recharge reward.
                item.btnIdx = -1;
                // The claim state is queried with the one-based tier number i + 1.
                item.State = (int)ProfileMgr.ReturnProfile.GetSumRechargeReceiveState(i + 1);
                MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetActivityRewardModel(cfg.reward, item.RewardList);
            }
        }
    }
}
