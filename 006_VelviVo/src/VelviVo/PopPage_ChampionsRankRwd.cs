/*
 * Shows a preview of champions league season rewards by rank band and lets the player claim their
 * season reward. OnCreate builds ItemList from the rank reward config: each band gets a rank icon,
 * a description and a nested list of reward boxes with icon, count and a per-type icon scale.
 * OnBringIn enables claiming from SeasonRank and ReceiveState, and OnTapReceive sends the claim,
 * recomputes that flag on success and logs HonorCoin rewards for the rank to analytics.
 * OnFinishBringIn moves three title transforms to fixed sibling positions.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// One reward inside a rank band.
    /// </summary>
    public class ChampionsRankRwdItemRewardBox : ItemContext
    {
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        
        private readonly UIBinding.Property<string> _privateNumProperty = new UIBinding.Property<string>();
        public string Num
        {
            get { return _privateNumProperty.GetValue(); }
            set { _privateNumProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateIsAvatarProperty = new UIBinding.Property<bool>();

        public bool IsAvatar
        {
            get { return _privateIsAvatarProperty.GetValue(); }
            set { _privateIsAvatarProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Set for every box in OnCreate, from 1 down to 0.35 depending on the cost type.
        /// </summary>
        private readonly UIBinding.Property<Vector3> _privateIconScaleProperty = new UIBinding.Property<Vector3>();
        public Vector3 IconScale
        {
            get { return _privateIconScaleProperty.GetValue(); }
            set { _privateIconScaleProperty.SetValue(value, false); }
        }
    }
    
    /// <summary>
    /// One rank band from the config with its nested reward boxes.
    /// </summary>
    public class ChampionsRankRwdItem : ItemContext
    {
        private readonly UIBinding.Property<int> _privateRankProperty = new UIBinding.Property<int>();
        public int Rank
        {
            get { return _privateRankProperty.GetValue();}
            set { _privateRankProperty.SetValue(value, false);}
        }
        
        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        public string RankSprite
        {
            get { return _privateRankSpriteProperty.GetValue();}
            set { _privateRankSpriteProperty.SetValue(value, false);}
        }
        
        private readonly UIBinding.Property<string> _privateRankDescProperty = new UIBinding.Property<string>();
        public string RankDesc
        {
            get { return _privateRankDescProperty.GetValue();}
            set { _privateRankDescProperty.SetValue(value, false);}
        }
        
        private readonly UIBinding.Collection<ChampionsRankRwdItemRewardBox> _privateRwdItemList = new UIBinding.Collection<ChampionsRankRwdItemRewardBox>();
        public UIBinding.Collection<ChampionsRankRwdItemRewardBox> RwdItemList
        {
            get { return _privateRwdItemList; }
        }
    }
    
    public class PopPage_ChampionsRankRwd : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<bool> _privateCanReceiveRwdProperty = new UIBinding.Property<bool>();
        public bool CanReceiveRwd
        {
            get { return _privateCanReceiveRwdProperty.GetValue(); }
            set { _privateCanReceiveRwdProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Collection<ChampionsRankRwdItem> _privateItemList = new UIBinding.Collection<ChampionsRankRwdItem>();
        public UIBinding.Collection<ChampionsRankRwdItem> ItemList
        {
            get { return _privateItemList; }
        }
        
        public Transform GroupMatchTitle;
        public Transform FinalMatchTitle;
        public Transform KnockOutTitle;
        
        /// <summary>
        /// The reward list is built here and is not rebuilt in OnBringIn, so it reflects the config
        /// at creation time.
        /// </summary>
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("RewardPreview"));
            var cfg = CfgDataCollection.GetChampionsLeagueRankRwdCfgData();
            var list = cfg.GetRewards();
            for (var i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var rwdItem = UIBindingHelper.GetItem<ChampionsRankRwdItem>(i, ItemList);
                // Rank and its icon come from the band's StartRank, while the description is
                // chosen from EndRank.
                rwdItem.Rank = item.StartRank;
                rwdItem.RankSprite = UIDataUtils.GetRankIcon(rwdItem.Rank);
                rwdItem.RankDesc = GetRankDesc(item);
                for (int j = 0; j < item.Rewards.Count; j++)
                {
                    var eachRwd = item.Rewards[j];
                    var rwdBoxItem = UIBindingHelper.GetItem<ChampionsRankRwdItemRewardBox>(j, rwdItem.RwdItemList);
                    rwdBoxItem.Icon = UIDataUtils.GetChampionsRewardIcon(eachRwd.CostType, false);
                    // For example, a CostValue of 5 is shown as "x5".
                    rwdBoxItem.Num = "x" + eachRwd.CostValue;
                    // Cost types are matched as exact strings; for example, "JB-5" gets 0.5 and
                    // any unlisted type keeps scale 1.
                    rwdBoxItem.IsAvatar = eachRwd.CostType == "AV-202" || eachRwd.CostType == "AV-203" || eachRwd.CostType == "AV-204";
                    if (rwdBoxItem.IsAvatar)
                    {
                        rwdBoxItem.IconScale = Vector3.one * 0.45f;
                    }
                    else if (eachRwd.CostType == "JB-1" || eachRwd.CostType == "JB-2" || eachRwd.CostType == "JB-3")
                    {
                        rwdBoxItem.IconScale = Vector3.one * 0.4f;
                    }
                    else if (eachRwd.CostType == "JB-4" || eachRwd.CostType == "JB-5" || eachRwd.CostType == "JB-6")
                    {
                        rwdBoxItem.IconScale = Vector3.one * 0.5f;
                    }
                    else if (eachRwd.CostType == "diamond" || eachRwd.CostType == "HonorCoin")
                    {
                        rwdBoxItem.IconScale = Vector3.one * 0.35f;
                    }
                    else
                    {
                        rwdBoxItem.IconScale = Vector3.one;
                    }
                }
            }
        }

        public override void OnBringIn()
        {
           // A claim is possible only with a positive SeasonRank and a ReceiveState of exactly 1.
           CanReceiveRwd = ProfileMgr.ChampionsLeagueProfile.SeasonRank > 0 && ProfileMgr.ChampionsLeagueProfile.ReceiveState == 1;
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // Puts the three title transforms at fixed positions 0, 6 and 9 among their parent's
            // children; all three fields must be assigned or this throws.
            FinalMatchTitle.SetSiblingIndex(0);
            GroupMatchTitle.SetSiblingIndex(6);
            KnockOutTitle.SetSiblingIndex(9);
        }

        public void OnTapReceive()
        {
            // Read before the request so that analytics uses the rank as it was when the player
            // tapped.
            var rank = ProfileMgr.ChampionsLeagueProfile.SeasonRank;
            ProfileMgr.ChampionsLeagueProfile.ReceiveSeasonRwd((t) =>
            {
                if (t.Success)
                {
                    // Only a successful claim recomputes the flag; the HonorCoin logging below
                    // runs whatever t.Success is.
                    CanReceiveRwd = ProfileMgr.ChampionsLeagueProfile.SeasonRank > 0 && ProfileMgr.ChampionsLeagueProfile.ReceiveState == 1;
                }
                // Looks up the reward band for the captured rank and logs each HonorCoin entry
                // with its amount.
                var rwd = CfgDataCollection.GetChampionsLeagueRankRwdCfgData().GetRwdBySesonRank(rank);
                foreach (var v in rwd.Rewards)
                {
                    if (v.CostType == "HonorCoin")
                    {
                        GA.GameAnalysis.GA_HonorCoinRewardExchange_ChampionCup(rank, v.CostValue);
                    }
                }
            });
        }

        public void OnTapHelp()
        {
            var arr = new object[] { "KnockOutReward", "KnockOutRewardIntro", "GroupMatchReward", "GroupMatchRewardIntro", "FinalMatchReward", "FinalMatchRewardIntro", };
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", arr, "title", LanguageManager.GetValue("RewardsIntroTitle")));
        }

        /// <summary>
        /// Only EndRank values 1, 2, 3, 4, 8, 16 and 32 have their own text; any other value, such
        /// as 50 or 100, gets the 33To100Place text.
        /// </summary>
        private string GetRankDesc(ChampionsLeagueRankRwdCfgItem item)
        {
            if (item.EndRank == 1)
            {
                return LanguageManager.GetValue("1stPlace");
            }
            if (item.EndRank == 2)
            {
                return LanguageManager.GetValue("2ndPlace");
            }
            if (item.EndRank == 3)
            {
                return LanguageManager.GetValue("3rdPlace");
            }
            if (item.EndRank == 4)
            {
                return LanguageManager.GetValue("4thPlace");
            }
            if (item.EndRank == 8)
            {
                return  LanguageManager.GetValue("5To8Place");
            }
            if (item.EndRank == 16)
            {
                return LanguageManager.GetValue("9To16Place");
            }

            if (item.EndRank == 32)
            {
                return LanguageManager.GetValue("17To32Place");
            }

            return  LanguageManager.GetValue("33To100Place");
        }
    }
}
