/*
 * A reward table popup for the team ranking that switches between the elite and newcomer tables
 * using the Index page parameter. On bring-in it sets the title and tip for the chosen table, then
 * writes one reward row per config entry, with rank badges for the first three rows and rank
 * ranges after them.
 */
using System.Collections.Generic;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TopTeamHelper : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<LadderRewardItem> _privateItemList = new UIBinding.Collection<LadderRewardItem>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, false);
        }


        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value, false);
        }


        public UIBinding.Collection<LadderRewardItem> ItemList => _privateItemList;

        private int Index { get; set; }
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Index 0 selects the elite table, and any other value selects the newcomer table.
            Index = Param.Get("Index", 0);
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(Index == 0 ? "EliteRank" : "NewcomerRank"));
            Tip = LanguageManager.GetValue(Index == 0 ? "EliteRankTip" : "NewcomerRankTip");

            Dictionary<(int,int),int> dic = Index == 0 
                ? CfgDataCollection.GetTeamRankRewardCfgData().EliteRankDic 
                : CfgDataCollection.GetTeamRankRewardCfgData().RookieRankDic;
            var index = 0;
            foreach (var kv in dic)
            {
                LadderRewardItem item = UIBinding.UIBindingHelper.GetItem<LadderRewardItem>(index,ItemList);
                item.Rank = index;
                // Badges go by row position, so the first three dictionary entries get
                // "Ranking_NO1_2" to "Ranking_NO3_2" whatever their keys hold.
                if (index < 3)
                {
                    string rankStr = (index + 1).ToString();
                    item.RankSprite = "Ranking_NO"+rankStr+"_2";
                }
                else
                {
                    // Example: key (11, 20) is shown as "11-20".
                    var rankStr = $"{kv.Key.Item1}-{kv.Key.Item2}";
                    item.RankText = rankStr;
                }
                // Switching between elite and newcomer reuses items; surplus rows are trimmed below.
                item.DiamondNum = kv.Value;
                index++;
            }
            UIBindingHelper.RemoveMoreoutItem(ItemList, index);
        }
    }
}
