/*
 * A popup bubble listing what a chest can contain. On bring-in or refresh, Refresh reads the chest
 * id and picks a SetUp overload by the keys Param holds: "LeagueLevel" for league and territory
 * chests, "rwd" for a reward string, or otherwise the id alone for a pilot-academy box. Each
 * overload fills rows of BubbleInfoItemList and sets the blueprint flag, card state and chest
 * name. The reward-string and pilot paths set these to false, -1 and empty. ClickPropInfo uses the
 * chest id saved by the latest Refresh.
 */
using System;
using System.Linq;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.LanviRo;
using static VelviVo.BubbleStyleInfo;

namespace VelviVo
{
    public class ChestBubble : AbstractBubble
    {
        /// <summary>
        /// Rows are fetched by index through UIBindingHelper.GetItem, so the same row objects are
        /// reused across refreshes.
        /// </summary>
        private readonly UIBinding.Collection<Infobar> _privateBubbleInfoItemList = new UIBinding.Collection<Infobar>();
        private readonly UIBinding.Collection<LeastBpItem> _privateBlueprintItem = new UIBinding.Collection<LeastBpItem>();
        private readonly UIBinding.BoolProperty _privateBpActiveProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privateBPCardStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateChestNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateFreeOpenProperty = new UIBinding.Property<bool>();
        #region UIBindingProperty

        public UIBinding.Collection<Infobar> BubbleInfoItemList => _privateBubbleInfoItemList;

        public UIBinding.Collection<LeastBpItem> BlueprintItem => _privateBlueprintItem;

        public bool BpActive
        {
            get => _privateBpActiveProperty.GetValue();
            set => _privateBpActiveProperty.SetValue(value);
        }

        public int BPCardState
        {
            get => _privateBPCardStateProperty.GetValue();
            set => _privateBPCardStateProperty.SetValue(value);
        }

        public string ChestName
        {
            get => _privateChestNameProperty.GetValue();
            set => _privateChestNameProperty.SetValue(value);
        }

        public bool FreeOpen
        {
            get => _privateFreeOpenProperty.GetValue();
            set => _privateFreeOpenProperty.SetValue(value);
        }


        #endregion


        /// <summary>
        /// Written by every Refresh, including the "rwd" path; it is 0 when Param has no "ChestId".
        /// </summary>
        private int _chestId;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Direction is read only on bring-in; OnRefresh keeps the direction already set.
            _direction = Param.TryPopGet("direction", BubbleDirection.FOLLOW);
            Refresh();
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            Refresh();
        }

        private void Refresh()
        {
            // Read before the branching so every path updates the id that ClickPropInfo later
            // uses.
            _chestId = Param.TryPopGet("ChestId", 0);

            // LeagueLevel is checked first, so a Param holding both it and "rwd" takes the league
            // path; a missing value falls back to level 1.
            if (Param.ContainsKey("LeagueLevel"))
            {
                var leagueLevel = Param.TryPopGet("LeagueLevel", 1);

                SetUp(_chestId, leagueLevel);
                return;
            }

            if (Param.ContainsKey("rwd"))
            {
                var rwd = Param.TryPopGet<string>("rwd", null);

                SetUp(rwd);

                return;
            }

            SetUp(_chestId);
        }

        public void SetUp(int chestId, int leagueLevel)
        {
            // FreeOpen is assigned only in this overload; the other two leave it at its previous
            // value.
            FreeOpen = chestId == CfgDataCollection.GetMiscCfgData().FirstChestId;
            // Chest 301 reads its rewards from the territory-battle config keyed by league level
            // only. A row is used only for a positive amount, and index moves only then; e.g. gold
            // 0, chips 50, blueprints 2 puts chips in row 0 and blueprints in row 1.
            if (chestId == 301)
            {
                var cfgItem = CfgDataCollection.GetTerritoryBattleChestCfgData().GetChestRewardCfgItem(leagueLevel);
                var index = 0;
                if (cfgItem.goldAmt > 0)
                    UIBindingHelper.GetItem(index++, BubbleInfoItemList).SetUpTerritoryChest(cfgItem.goldAmt, LanguageManager.GetValue("Gold"), "RW_Icon_Gold");
                if (cfgItem.chipAmt > 0)
                    UIBindingHelper.GetItem(index++, BubbleInfoItemList).SetUpTerritoryChest(cfgItem.chipAmt, LanguageManager.GetValue("CostName_T1"), "RW_Icon_Chip");
                if (cfgItem.bpAmt > 0)
                    UIBindingHelper.GetItem(index++, BubbleInfoItemList).SetUpTerritoryChest(cfgItem.bpAmt, LanguageManager.GetValue("Blueprint"), "RW_Icon_Blueprint_Gray");

                BpActive = false;
                BPCardState = -1;
                ChestName = string.Empty;
            }
            else
            {
                var chestConfig = CfgDataCollection.GetLeagueBattleChestCfgData();
                var goldRange = chestConfig.GetRewardGoldAmountRangeByLeague(leagueLevel, chestId);
                var chipRange = chestConfig.GetRewardChipAmountRangeByLeague(leagueLevel, chestId);
                var bpRange = chestConfig.GetRewardBlueprintAmountByLeague(leagueLevel, chestId);

                // League chests always use rows 0 to 2; Infobar.SetUp hides any row whose range
                // max is 0.
                UIBindingHelper.GetItem(0, BubbleInfoItemList).SetUp(goldRange, LanguageManager.GetValue("Gold"), icon: "RW_Icon_Gold");
                UIBindingHelper.GetItem(1, BubbleInfoItemList).SetUp(chipRange, LanguageManager.GetValue("CostName_T1"), icon: "RW_Icon_Chip");
                UIBindingHelper.GetItem(2, BubbleInfoItemList).SetUp(bpRange, LanguageManager.GetValue("Blueprint"), icon: "RW_Icon_Blueprint_Gray");

                // chestData maps plane category names to their minimum blueprint counts, and its
                // entry count decides whether the blueprint section shows.
                var chestData = CfgDataCollection.GetChestCfgData().CalcAtLeastRewardBlueprint(chestId, leagueLevel);
                var bpNum = chestData.Count;
                BpActive = bpNum > 0;
                BPCardState = CfgDataCollection.GetChestCfgData().HasBpCardProb(chestId, leagueLevel, GameFuncMgr.IsBlueprintPropUnlock);
                ChestName = chestId.GetChestName();
                // Every existing blueprint item is hidden first, so items left from a chest with
                // more categories stay hidden when this chest has fewer.
                foreach (var item in BlueprintItem.Items)
                {
                    item.Active = false;
                }

                var index = 0;
                foreach (var kv in chestData)
                {
                    var item = BlueprintItem.GetOrAddItem(index);
                    // Shown as "x" plus the count, e.g. 3 becomes "x3".
                    item.BpNum = "x" + kv.Value;
                    // The key must name a PlaneCategory member; Enum.Parse throws
                    // ArgumentException otherwise.
                    var type = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), kv.Key);
                    item.BpName = type.GetBpTypeName();
                    item.BpIcon = UIDataUtils.GetFreeChestBlueprintIcon(type);
                    item.BpColor = UIDataUtils.GetBlueprintCategoryIconColor(type);

                    index++;
                    item.Active = true;
                }
            }
        }

        /// <summary>
        /// The pilot-academy config is looked up with boxId + 1, so box 0 reads entry 1.
        /// </summary>
        public void SetUp(int boxId)
        {
            //奖励
            var rewardList = CfgDataUtils.ParseRewardList(CfgDataCollection.GetPilotAcademyCfgData()
                .GetPilotAcademySumInfo(boxId + 1).reward);
            // Reward i fills row i; SetPilotAcademyItemUp hides a row whose amount is 0 or less.
            for (var i = 0; i < rewardList.Count; i++)
            {
                var item = rewardList[i];
                var info = UIBindingHelper.GetItem(i, BubbleInfoItemList);
                info.Active = true;
                var icon = item.GetRewardIcon();

                info.SetPilotAcademyItemUp(item.amount, item.GetRewardResName(), icon);
            }

            // Given the number of rows just filled, to trim the list down to this reward count.
            PageHepler.RemoveMoreoutItem(rewardList.Count, BubbleInfoItemList);

            BpActive = false;
            BPCardState = -1;
            ChestName = string.Empty;
        }

        /// <summary>
        /// Builds the same rows as the pilot-academy overload, but from a reward string passed in
        /// through Param instead of config.
        /// </summary>
        public void SetUp(string rwd)
        {
            //奖励
            var rewardList = CfgDataUtils.ParseRewardList(rwd);
            for (var i = 0; i < rewardList.Count; i++)
            {
                var item = rewardList[i];
                var info = UIBindingHelper.GetItem(i, BubbleInfoItemList);
                info.Active = true;
                var icon = item.GetRewardIcon();

                info.SetPilotAcademyItemUp(item.amount, item.GetRewardResName(), icon);
            }

            PageHepler.RemoveMoreoutItem(rewardList.Count, BubbleInfoItemList);

            BpActive = false;
            BPCardState = -1;
            ChestName = string.Empty;
        }

        public void ClickPropInfo()
        {
            // The page receives the chest id stored by the latest Refresh, which is 0 if none was
            // passed.
            PageMgr.ShowPopPage("PopPage_PropInfoPage", PageParam.Hash("ChestId", _chestId));
        }
    }
}
