/*
 * Shows the rewards tied to one league rank passed in the "Rank" parameter. These are a chest for
 * each id in ChestIdRange with its blueprint amount, a season chest above MinSeasonChestLevel, the
 * win gold, and blueprint request and donation amounts by category. OnCreate must run before
 * OnBringIn because it assigns the static ChestIdRange that the chest loop reads. Request and
 * donation rows are reused by index and trimmed to the number of nonzero entries.
 */
using UnityEngine;
using VelviVo;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// Chest row; SetUp stores the chest id and league level so Click can open a bubble for the
    /// same chest.
    /// </summary>
    public class ChestItem : UIBinding.ItemContext
    {
        private int m_chestId;
        private int m_leagueLevel;
        public override void Click()
        {
            PageHepler.CallChestBubble(m_chestId, m_leagueLevel, BubbleDirection.Down);
        }

        readonly UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();
        public string ChestIcon
        {
            get { return _privateChestIconProperty.GetValue(); }
            set { _privateChestIconProperty.SetValue(value, false); }
        }

        readonly UIBinding.IntProperty _privateBpAmountProperty = new UIBinding.IntProperty();
        public int BpAmount
        {
            get { return _privateBpAmountProperty.GetValue(); }
            set { _privateBpAmountProperty.SetValue(value, false); }
        }

        public void SetUp(int chestId, int leagueLevel)
        {
            this.m_chestId = chestId;
            this.m_leagueLevel = leagueLevel;
            ChestIcon = UIDataUtils.GetChestIcon(chestId);
            BpAmount = CfgDataCollection.GetLeagueBattleChestCfgData().GetRewardBlueprintAmountByLeague(leagueLevel, chestId);
        }
    }
    public class PopPage_LeagueChestInfo : AbstractPage<PopPage_LeagueChestInfoModel>
    {
        /// <summary>
        /// Static settings shared by all instances; only ranks above 16, not equal to it, get the
        /// season chest.
        /// </summary>
        public static int MinSeasonChestLevel = 16;
        public static int SeasonChestId = 31;
        public static Dravinix.IntValueRange ChestIdRange;
        public static int DonationTime = 6;
        public static int TimesPerDay = 20;
        public override void OnCreate()
        {
            ChestIdRange = new Dravinix.IntValueRange(11, 17);

            StandardModel.DonationHours = DonationTime;
            StandardModel.TimesPerDay = TimesPerDay;
        }

        public override void OnBringIn()
        {
            // Direct cast, so Param must carry an int under "Rank".
            var rankVal = (int)Param["Rank"];
            StandardModel.Rank = rankVal;
            // The span is inclusive: range 11 to 17 gives lastId 6, so the loop below fills rows 0
            // to 6 with chest ids 11 to 17.
            var lastId = ChestIdRange.max - ChestIdRange.min;
            var leagueBattleChest = CfgDataCollection.GetLeagueBattleChestCfgData();
            var item = CfgDataCollection.GetRankEtcCfgData().GetRankEtcCfgItem(rankVal);
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetMilitaryRank(rankVal));
            StandardModel.HasSeasonChest = rankVal > MinSeasonChestLevel;
            if (StandardModel.HasSeasonChest)
            {
                StandardModel.SeasonBp = leagueBattleChest.GetRewardBlueprintAmountByLeague(rankVal, SeasonChestId);
            }

            StandardModel.WinRewardGold = item.Rwd_win;

            var chestItemList = StandardModel.ChestItemList;
            for (int i = 0, chestId = ChestIdRange.min; i <= lastId; i++, chestId++)
            {
                // GetOrAddItem reuses row i when present, so repeated bring-ins keep seven rows.
                chestItemList.GetOrAddItem(i).SetUp(chestId, rankVal);
            }
            var requestItemList = StandardModel.RequestItemList;
            var requestDict = item.bpRequestDic;
            int index = 0;
            foreach (var kvp in requestDict)
            {
                // Categories with amount 0 get no row. index counts only the shown rows, so
                // RemoveMoreoutItem trims any rows an earlier rank left beyond them.
                if (kvp.Value != 0)
                {
                    var leastItem = UIBinding.UIBindingHelper.GetItem<LeastBpItem>(index, requestItemList);
                    var pCategory = kvp.Key;
                    leastItem.BpName = LocalizeUtils.GetBpTypeName(pCategory);
                    // Adds an "x" prefix, e.g. 3 shows "x3".
                    leastItem.BpNum = "x" + kvp.Value;
                    leastItem.BpIcon = UIDataUtils.GetFreeChestBlueprintIcon(pCategory);
                    leastItem.BpColor = UIDataUtils.GetBlueprintCategoryIconColor(pCategory);

                    ++index;
                }
            }
            PageHepler.RemoveMoreoutItem(index, requestItemList);

            // Filled the same way as the request list, but from the rank's donation amounts.
            var donationItemList = StandardModel.DonationItemList;
            var donateDict = item.bpDonateDic;
            index = 0;
            foreach (var kvp in donateDict)
            {
                if (kvp.Value != 0)
                {
                    var leastItem = UIBinding.UIBindingHelper.GetItem<LeastBpItem>(index, donationItemList);
                    var pCategory = kvp.Key;
                    leastItem.BpName = LocalizeUtils.GetBpTypeName(pCategory);
                    leastItem.BpNum = "x" + kvp.Value;
                    leastItem.BpIcon = UIDataUtils.GetFreeChestBlueprintIcon(pCategory);
                    leastItem.BpColor = UIDataUtils.GetBlueprintCategoryIconColor(pCategory);

                    ++index;
                }
            }
            PageHepler.RemoveMoreoutItem(index, donationItemList);
        }
    }
}
