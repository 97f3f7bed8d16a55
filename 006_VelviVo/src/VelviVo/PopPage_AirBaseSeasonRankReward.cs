/*
 * Fills the air base season rank reward popup each time it is shown. It resets the scroll view to
 * the top, sets the title and three rule-text lists, then builds one row per configured rank entry
 * with a rank label or medal and its reward icons. The ScrollRect is cached in OnCreate, so
 * OnBringIn depends on OnCreate having run first.
 */
using UnityEngine;
using UGUIBinding;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	public class PopPage_AirBaseSeasonRankReward : AbstractPage
	{
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Collection<AirBaseSeasonRankRewardItem> _privateItemList = new UIBinding.Collection<AirBaseSeasonRankRewardItem>();
		public UIBinding.Collection<RuleTips> DesList1 { get; } = new UIBinding.Collection<RuleTips>();
		public UIBinding.Collection<RuleTips> DesList2 { get; } = new UIBinding.Collection<RuleTips>();
		public UIBinding.Collection<RuleTips> DesList3 { get; } = new UIBinding.Collection<RuleTips>();

		public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
		public UIBinding.Collection<AirBaseSeasonRankRewardItem> ItemList { get { return _privateItemList; } }
        private ScrollRect _scrollRect;
        /// <summary>
        /// Ranks up to and including this value show a medal sprite instead of rank text.
        /// </summary>
        private readonly int _frontNum = 3;

        public override void OnCreate()
        {
            _scrollRect = GetComponentInChildren<ScrollRect>();
        }

        public override void OnBringIn()
        {
            // A normalized vertical position of 1 is the top, so every reopening starts at the
            // first rank.
            _scrollRect.verticalNormalizedPosition = 1;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AirBaseTopPlayersRewards_Title"));

            RuleTipsFactory.InitRules(DesList1, "AirBaseTopPlayersRank_Desc");
            RuleTipsFactory.InitRules(DesList2, "AirBaseTopPlayersChallenge_Desc");
            RuleTipsFactory.InitRules(DesList3, "AirBaseTopPlayersRewards_Desc");

            var rewardData = CfgDataCollection.GetAirBaseSeasonRankRewardCfgData().GetAllSeasonRanks();
            // rankF is the lowest rank not yet covered by an earlier row; i indexes rows in
            // ItemList.
            int rankF = 1;
            int i = 0;
            foreach (var item in rewardData)
            {
                var cItem = UIBinding.UIBindingHelper.GetItem(i, ItemList);
                cItem.Rank = item.Key;
                string rankFStr;

                // Medal rows only set RankSprite, and non-medal rows only set RankText, so the row
                // layout decides which one is shown.
                if (item.Key <= _frontNum)
                {
                    rankFStr = item.Key.ToString();
                    cItem.RankSprite = string.Format("Ranking_NO{0}_2", rankFStr);
                }
                else
                {
                    // When rankF equals the key, this row covers a single rank and shows no range.
                    if (rankF == item.Key)
                    {
                        rankFStr = string.Format("{0}", item.Key);
                    }
                    else
                    {
                        rankFStr = string.Format("{0}~{1}", rankF, item.Key);
                    }

                    cItem.RankText = rankFStr;
                }

                // This also runs for medal rows, so keys 1, 2, 3, 5, 10 give medals 1 to 3, then
                // "4~5", then "6~10". The ranges come out right only if keys arrive in ascending
                // order.
                rankF = item.Key + 1;
                // Each entry's value is a reward string parsed into a list; j indexes reward slots
                // within this one row.
                var rewardList = CfgDataUtils.ParseRewardList(item.Value);
                int j = 0;
                foreach (var reward in rewardList)
                {
                    var cReward = UIBinding.UIBindingHelper.GetItem(j, cItem.RewardList);
                    cReward.Icon = UIDataUtils.GetRewardIcon(reward.resId);
                    cReward.Num = reward.amount.ToString();
                    cReward.ResId = reward.resId;
                    j++;
                }

                i++;
            }
        }
	}
}
