/*
 * Fills the season rank reward popup from the season config passed as the page parameter
 * "curSeason". OnCreate sets the upper-cased localized title once. OnBringIn builds one
 * LadderRewardItem per entry in SeasonRewardList, reusing items by index and resetting every
 * reward field before applying that tier's rewards, then passes the tier count to
 * PageHepler.RemoveMoreoutItem.
 */
using System;
using UIBinding;
using Dravinix;
using System.Linq;

namespace VelviVo
{
    public class PopPage_InfiniteBattleSeasonRankReward : AbstractPage
    {
        InfiniteBattleSeasonCfgItem cfgItem;

        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value, false);
            }
        }

        public Collection<LadderRewardItem> ItemList
        {
            get
            {
                return _privateItemList;
            }
        }

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AirSupSeason"));
        }

        public override void OnBringIn()
        {
            // Read again on each bring-in, so a reopened page reflects whichever season was passed
            // last.
            cfgItem = Param.Get<InfiniteBattleSeasonCfgItem>("curSeason", null);
            for(int i = 0; i < cfgItem.SeasonRewardList.Count; i++)
            {
                var v = cfgItem.SeasonRewardList[i];
                var item = UIBinding.UIBindingHelper.GetItem<LadderRewardItem>(i, this.ItemList);
                // Rank is zero-based, so a tier starting at 1 gets 0.
                item.Rank = v.StartRank - 1;
                
                // A single-rank tier shows a sprite (StartRank = EndRank = 2 gives
                // "Ranking_NO2_2"); a range shows text such as "4~10".
                if(v.StartRank == v.EndRank) item.RankSprite = string.Format("Ranking_NO{0}_2", v.StartRank);
                else item.RankText = v.StartRank.ToString() + "~" + v.EndRank.ToString();

                // Reused items still hold the previous tier's counts and icon, so all of them are
                // zeroed before this tier's rewards are applied.
                item.RYBNum = 0;
                item.DiamondNum = 0;
                item.GoldNum = 0;
                item.BlueprintNum = 0;
                item.XPIcon = null;

                foreach (var rewardItem in v.RewardContentItems)
                {
                    // Diamond and gold zero each other, so if both appear in one tier, only the
                    // one that comes later is shown.
                    if(rewardItem.k2 == "diamond")
                    {
                        item.DiamondNum = rewardItem.amount;
                        item.GoldNum = 0;
                    }
                    else if(rewardItem.k2 == "gold")
                    {
                        item.DiamondNum = 0;
                        item.GoldNum = rewardItem.amount;
                    }
                    else if(rewardItem.k2 == "HonorCoin")
                    {
                        item.RYBNum = rewardItem.amount;
                    }
                    else if(rewardItem.k1.Contains("LT"))
                    {
                        item.BlueprintNum = rewardItem.amount;
                        item.XPIcon = UIDataUtils.GetFreeChestBlueprintIcon(rewardItem.k2.Split('-').Last());
                    }
                }
            }
            // Called with the number of tiers just filled, after items 0 to Count-1 have been
            // written.
            PageHepler.RemoveMoreoutItem(cfgItem.SeasonRewardList.Count, this.ItemList);
        }

        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        readonly UIBinding.Collection<LadderRewardItem> _privateItemList = new UIBinding.Collection<LadderRewardItem>();
    }
}
