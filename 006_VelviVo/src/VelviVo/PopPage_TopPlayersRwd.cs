/*
 * A reward table popup for the top players ranking. On bring-in it sets the localized title and
 * tip, then writes one reward row per entry of the top player rank config, with a rank badge for
 * the first three rows and a rank range for the rest.
 */
using System.Collections.Generic;
using Dravinix;

namespace VelviVo
{
    public class PopPage_TopPlayersRwd : AbstractPage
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

        /// <summary>
        /// Read from the page parameters with a default of 0.
        /// </summary>
        private int Index { get; set; }
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Index = Param.Get("Index", 0);
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("TopPlayerRank"));
            Tip = LanguageManager.GetValue("TopPlayerTip");

            Dictionary<(int,int),int> dic = CfgDataCollection.GetTeamRankRewardCfgData().TopPlayerRankDic;
            var index = 0;
            // Rows follow the dictionary's enumeration order, so the first three entries get the
            // badges whatever their keys hold.
            foreach (var kv in dic)
            {
                LadderRewardItem item = UIBinding.UIBindingHelper.GetItem<LadderRewardItem>(index,ItemList);
                item.Rank = index;
                if (index < 3)
                {
                    string rankStr = (index + 1).ToString();
                    // Example: index 0 gives "Ranking_NO1_2" and index 2 gives "Ranking_NO3_2".
                    item.RankSprite = "Ranking_NO"+rankStr+"_2";
                }
                else
                {
                    // From the fourth row on, the key's two bounds are shown as a range, e.g. (4,
                    // 10) becomes "4-10".
                    var rankStr = $"{kv.Key.Item1}-{kv.Key.Item2}";
                    item.RankText = rankStr;
                }
                item.DiamondNum = kv.Value;
                index++;
            }
        }
    }
}
