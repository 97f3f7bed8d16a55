/*
 * Read-only preview of the rank reward brackets. OnCreate builds one
 * ChristmasActContributionRankRewardItem per configured range, in config order. The list is filled
 * only in OnCreate and OnBringIn is empty, so the rows are not rebuilt when the page is shown
 * again.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChristmasActContributionRankReward : AbstractPage
    {
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }

        public Collection<ChristmasActContributionRankRewardItem> RewardList => _privateRewardList;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("RewardsPreview"));

            List<ChristmasActContributionRankItemData> ranks = CfgDataCollection.GetChristmasActCfgData().ContributionRanks;
            for (int i = 0; i < ranks.Count; ++i)
            {
                RewardList.GetOrAddItem(i).SetUp(ranks[i]);
            }
        }

        public override void OnBringIn()
        {
        }

        readonly Property<string> _privateTitleProperty = new Property<string>();
        readonly Collection<ChristmasActContributionRankRewardItem> _privateRewardList = new Collection<ChristmasActContributionRankRewardItem>();
    }
}
