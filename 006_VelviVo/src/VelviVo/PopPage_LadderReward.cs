/*
 * Lists season ranking rewards, one row per rank bracket from the season reward config for the
 * chosen tab. OnBringIn pops the "Tab" parameter (default 0) and sets the title and tip: tab 0
 * uses the season wording, while other tabs name a territory board. Each config value is parsed as
 * a comma-separated reward list. GetRewardAmount pulls out the diamond, gold, blueprint and
 * HonorCoin amounts and also reports the cost type that picks the blueprint icon.
 */
using UnityEngine;
using VelviVo;
using Dravinix;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VelviVo
{
    /// <summary>
    /// Bound row for one rank bracket; Rank is the zero-based row position and RankText is the
    /// bracket key from config.
    /// </summary>
    public class LadderRewardItem : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        public string RankSprite
        {
            get { return _privateRankSpriteProperty.GetValue(); }
            set { _privateRankSpriteProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateRankProperty = new UIBinding.IntProperty();
        public int Rank
        {
            get { return _privateRankProperty.GetValue(); }
            set { _privateRankProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateRankTextProperty = new UIBinding.Property<string>();
        public string RankText
        {
            get { return _privateRankTextProperty.GetValue(); }
            set { _privateRankTextProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateDiamondNumProperty = new UIBinding.IntProperty();
        public int DiamondNum
        {
            get { return _privateDiamondNumProperty.GetValue(); }
            set { _privateDiamondNumProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateGoldNumProperty = new UIBinding.IntProperty();
        public int GoldNum
        {
            get { return _privateGoldNumProperty.GetValue(); }
            set { _privateGoldNumProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateXPIconProperty = new UIBinding.Property<string>();
        public string XPIcon
        {
            get { return _privateXPIconProperty.GetValue(); }
            set { _privateXPIconProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateBlueprintNumProperty = new UIBinding.IntProperty();
        public int BlueprintNum
        {
            get { return _privateBlueprintNumProperty.GetValue(); }
            set { _privateBlueprintNumProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateRYBNumProperty = new UIBinding.IntProperty();
        public int RYBNum
        {
            get { return _privateRYBNumProperty.GetValue(); }
            set { _privateRYBNumProperty.SetValue(value, false); }
        }
    }

    public class PopPage_LadderReward : AbstractPage
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Number of leading rows that get a numbered rank sprite.
        /// </summary>
        int frontNum = 3;
        readonly UIBinding.Collection<LadderRewardItem> _privateItemList = new UIBinding.Collection<LadderRewardItem>();
        public UIBinding.Collection<LadderRewardItem> ItemList
        {
            get { return _privateItemList; }
        }
        public override void OnCreate()
        {

        }
        public override void OnBringIn()
        {
            // TryPopGet removes the parameter, so a later bring-in without a new "Tab" falls back
            // to 0.
            var tab = Param.TryPopGet("Tab", 0);
            var dict = CfgDataCollection.GetSeasonRewardCfgData().GetRankRwds(RankingType.Endurance, tab);
            if (tab == 0)
            {
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SeasonReward"));
                Tip = LanguageManager.GetValue("EmpireWarListRewardTip");
            }
            else
            {
                var territoryBoardName = LocalizeUtils.GetTerritoryBoardName(tab);
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SeasonListReward", territoryBoardName));
                // Shows the upper bound of the last bracket: for a last key such as "51-100",
                // Split('-').Last() gives "100".
                Tip = LanguageManager.GetValue("SeasonListRewardDes", territoryBoardName, dict.Last().Key.Split('-').Last());
            }
            int idx = 0;
            foreach (var kvp in dict)
            {
                var item = UIBinding.UIBindingHelper.GetItem<LadderRewardItem>(idx, ItemList);
                item.Rank = idx;
                if (idx < frontNum)
                {
                    // Rows 0, 1 and 2 get "Ranking_NO1_2" through "Ranking_NO3_2".
                    item.RankSprite = string.Format("Ranking_NO{0}_2", (idx + 1));
                }
                item.RankText = kvp.Key;
                var list = CfgDataUtils.ParseResCostList(kvp.Value.ToString(), ',');
                var icon = string.Empty;
                item.DiamondNum = GetRewardAmount(list, "diamond", ref icon);
                item.GoldNum = GetRewardAmount(list, "gold", ref icon);
                item.BlueprintNum = GetRewardAmount(list, "blueprint", ref icon);
                // The icon comes from the cost type left by the blueprint lookup; for a type such
                // as "LT-x", the text after the last dash, "x", picks the icon. The later
                // HonorCoin call overwrites icon, but it is no longer read.
                item.XPIcon = UIDataUtils.GetFreeChestBlueprintIcon(icon.Split('-').Last());
                item.RYBNum = GetRewardAmount(list, "HonorCoin", ref icon);

                ++idx;
            }
            // Drops rows beyond the number of brackets, e.g. ones left from an earlier tab.
            PageHepler.RemoveMoreoutItem(dict.Count, ItemList);
        }

        /// <summary>
        /// Walks the list in order and returns the first matching amount, or 0 if none matches.
        /// rewardIcon is overwritten with each examined entry's type, so it ends as the matched
        /// entry's type, or the last entry's type when nothing matches. For "blueprint", any type
        /// starting with "LT-" also counts: [gold:50, LT-a:3] returns 3 and leaves rewardIcon
        /// "LT-a".
        /// </summary>
        static int GetRewardAmount(List<ResCost> resList, string rewardTag, ref string rewardIcon)
        {
            for (int i = 0; i < resList.Count; i++)
            {
                var res = resList[i];
                rewardIcon = res.CostType;
                if (res.CostType == rewardTag)
                {
                    return res.CostValue;
                }
                else if (rewardTag == "blueprint" && res.CostType.StartsWith("LT-"))
                {
                    return res.CostValue;
                }
            }
            return 0;
        }
    }
}
