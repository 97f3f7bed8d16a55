/*
 * Fills one row of the rank-reward preview from a config entry that covers a range of ranks. Each
 * configured reward becomes one reward model, reusing models by position.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActContributionRankRewardItem : ItemContext
    {
        public int Rank { get { return _privateRankProperty.GetValue(); } set { _privateRankProperty.SetValue(value); } }

        public string RankText { get { return _privateRankTextProperty.GetValue(); } set { _privateRankTextProperty.SetValue(value); } }

        public Collection<ActivityRewardModel> RewardList => _privateRewardList;

        public void SetUp(ChristmasActContributionRankItemData cfgItem)
        {
            // Rank takes the start of the range. RankText is set only when the start exceeds 3, so
            // Start 4 and End 10 give "4-10" while ranks 1 to 3 leave it unset.
            Rank = cfgItem.Start;
            if (cfgItem.Start > 3)
            {
                RankText = string.Format("{0}-{1}", cfgItem.Start, cfgItem.End);
            }

            for (int i = 0; i < cfgItem.Rewards.Count; ++i)
            {
                ActivityRewardModel rewardModel = RewardList.GetOrAddItem(i);
                // VIP rewards pick their icon from k2. The values 1, 3, 7 and 30 get a suffixed
                // name such as RW_Icon_VIP_7, and any other value uses plain RW_Icon_VIP.
                if (cfgItem.Rewards[i].k1 == "VIP")
                {
                    string day = cfgItem.Rewards[i].k2;
                    rewardModel.Icon = (day == "1" || day == "3" || day == "7" || day == "30") ? ("RW_Icon_VIP_" + day) : "RW_Icon_VIP";
                }
                else
                    rewardModel.Icon = UIDataUtils.GetRewardIcon(cfgItem.Rewards[i]);
                rewardModel.Amount = string.Format("x{0}", cfgItem.Rewards[i].amount);
                rewardModel.rewardItem = cfgItem.Rewards[i];
            }
        }

        readonly Property<int> _privateRankProperty = new Property<int>();
        readonly Property<string> _privateRankTextProperty = new Property<string>();
        readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();
    }
}
