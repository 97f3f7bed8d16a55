/*
 * Shows the seven-day return login reward page. Days one to six fill the bound ItemList, and day
 * seven, whose config string holds two comma-separated rewards, fills the page's own fields.
 * DisplayItems rebuilds everything from the return profile and the config. It runs once on
 * bring-in and again on every "UserProfileUpdate" message until OnDismiss removes the listener.
 * Tapping the day-seven reward claims it, opens a reward bubble or shows a tip, depending on
 * ItemState.
 */
using System;
using UnityEngine;
using UIBinding;
using Dravinix;
using Dravinix.GameFramework;
using static Dravinix.ProfileMgr;

namespace VelviVo
{
    /// <summary>
    /// 回归活动：登录奖励
    /// Auto-generated binding code by PageGenerator on 2023-11-09 12:55:07
    /// </summary>
    public class ReturnActivity_Login : AbstractPage
    {
        [AutoBinding] public Collection<ReturnLoginItem> ItemList { get; } = new Collection<ReturnLoginItem>();
        /// <summary>
        /// ItemState through AnotherNum describe day seven only: Reward* holds its first reward and
        /// Another* its second.
        /// </summary>
        [AutoBinding] public int ItemState;
        [AutoBinding] public int DayNum;
        [AutoBinding] public string RewardName;
        [AutoBinding] public string RewardIcon;
        [AutoBinding] public Vector3 RewardScale;
        [AutoBinding] public int RewardNum;
        [AutoBinding] public string AnotherName;
        [AutoBinding] public string AnotherIcon;
        [AutoBinding] public int AnotherNum;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", DisplayItems);
            // Called directly because the listener only fires on later profile updates.
            DisplayItems();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", DisplayItems);
        }

        /// <summary>
        /// Kept after display so OnTapLastReward can open a bubble for whichever of the two
        /// day-seven rewards was tapped.
        /// </summary>
        private RewardContentItem lastRewardItem;
        private RewardContentItem lastRewardItemAnother;
        private void DisplayItems()
        {
            // 显示常规的6项
            for (int i = 0; i < 6; i++)
            {
                var item = UIBindingHelper.GetItem(i, ItemList);
                // Claim state is queried by one-based day number, while rewards on the next lines
                // use the zero-based loop index. For example, i = 0 gives day 1 and
                // GetSumLoginRwd(0).
                item.ItemState = (int)ProfileMgr.ReturnProfile.GetSumLoginReceiveState(i + 1);
                item.DayNum = i + 1;
                var rwdStr = CfgDataCollection.GetReturnCfgData().GetSumLoginRwd(i);
                var reward = new RewardContentItem(rwdStr);
                item.RewardName = LocalizeUtils.GetRewardResName(reward);
                item.RewardIcon = UIDataUtils.GetRewardIcon(reward, false);
                item.RewardNum = reward.amount;
                item.rwdStr = rwdStr;
            }

            ItemState = (int)ProfileMgr.ReturnProfile.GetSumLoginReceiveState(7);
            DayNum = 7;
            // Reward index 6 is day seven. Its string must split into at least two parts, because
            // parts 0 and 1 are both read below.
            var rwdStr0 = CfgDataCollection.GetReturnCfgData().GetSumLoginRwd(6).Split(',');
            lastRewardItem = new RewardContentItem(rwdStr0[0]);
            RewardName = LocalizeUtils.GetRewardResName(lastRewardItem);
            RewardIcon = UIDataUtils.GetRewardIcon(lastRewardItem, false);
            RewardNum = lastRewardItem.amount;
            lastRewardItemAnother = new RewardContentItem(rwdStr0[1]);
            AnotherName = LocalizeUtils.GetRewardResName(lastRewardItemAnother);
            AnotherIcon = UIDataUtils.GetRewardIcon(lastRewardItemAnother, false);
            AnotherNum = lastRewardItemAnother.amount;
        }

        public void OnTapLastReward(object[] param)
        {
            if (param.Length > 0)
            {
                // param[0] must be a boxed int. A value of 0 selects the first day-seven reward,
                // and any other value selects the second.
                var index = (int)param[0];
                if (ItemState == 1)
                {
                    // The claim uses index 6, while the state for the same day was read with 7.
                    ProfileMgr.ReturnProfile.ReceiveLoginReward(6);
                }
                else if (ItemState == 0)
                {
                    MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(index == 0 ? lastRewardItem : lastRewardItemAnother, BubbleDirection.Bottom);
                }
                else
                {
                    // Reached for any ItemState other than 0 or 1.
                    MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
                }
            }
        }

        public void OnTapReceive()
        {
            // Other states do nothing here.
            if (ItemState == 1)
            {
                ProfileMgr.ReturnProfile.ReceiveLoginReward(6);
            }
        }
    }
}
