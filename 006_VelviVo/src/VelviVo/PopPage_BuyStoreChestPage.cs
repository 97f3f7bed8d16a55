/*
 * Shows a popup listing what a store chest can give and buying it. OnBringIn reads the chest id,
 * derives the player's rank from the current season medal, and fills the model with gold and chip
 * ranges, blueprint count, guaranteed blueprint rows, a blueprint-card flag and the price. The
 * page subscribes to the model's LeastShow property in OnBringIn and unsubscribes in OnDismiss, so
 * the background shrinks whenever the guaranteed section is hidden. The model's OnTapPurchase
 * chains the purchase workflow, the chest reward workflow and a blocked server request.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using GA;

namespace VelviVo
{
    public class PopPage_BuyStoreChestPage : AbstractPage<PopPage_BuyStoreChestPageModel>
    {
        public RectTransform Background;
        public RectTransform AtLeast;
        /// <summary>
        /// Full background size with the guaranteed section present, captured once in OnCreate.
        /// </summary>
        private Vector2 _originSize;
        private float _atLeastHeight;
        /// <summary>
        /// Gap removed together with the guaranteed section when it is hidden.
        /// </summary>
        private float _spacing = 10f;


        public override void OnCreate()
        {
            _originSize = Background.sizeDelta;
            _atLeastHeight = AtLeast.Height();
        }

        public override void OnBringIn()
        {
            // Subscribed on each bring-in and removed in OnDismiss, so handlers do not pile up
            // across openings.
            StandardModel._privateLeastShowProperty.OnChange += OnAtLeastChanged;
            // The "ChestId" parameter must be present and boxed as an int, or this cast throws.
            int chestId = (int)Param["ChestId"];
            StandardModel.chestId = chestId;

            // 根据chestId获得宝箱信息
            StandardModel.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ChestName_" + chestId));
            StandardModel.Icon = UIDataUtils.GetChestIcon(chestId);

            // 根据chestId 和 league 获得 对应的数值
            ChestBasicCfgInfo chestInfo = CfgDataCollection.GetChestCfgData().GetChestBasicCfgInfo(chestId);
            var lgCfg = CfgDataCollection.GetLeagueBattleChestCfgData();
            var rbCfg = CfgDataCollection.GetRankEtcCfgData();
            int medal = ProfileMgr.MedalProfile.GetCurrentSeasonMedal();
            // Rewards below are looked up by this rank rather than by the raw medal count.
            int rank = rbCfg.GetRank(medal);
            Debugger.LogFormat("ChestId:{0} Medal:{1} LeagueLevel:{2}", chestId, medal, rank);

            var golds = lgCfg.GetRewardGoldAmountRangeByLeague(rank, chestId);
            var chips = lgCfg.GetRewardChipAmountRangeByLeague(rank, chestId);
            var bps = lgCfg.GetRewardBlueprintAmountByLeague(rank, chestId);

            // Shown as "min~max", e.g. a range of 100 to 200 gives "100~200".
            StandardModel.Gold = golds.min + "~" + golds.max;
            StandardModel.Chip = chips.min + "~" + chips.max;
            StandardModel.Blueprint = bps + "";

            StandardModel.LeagueStr = LocalizeUtils.GetLeagueTitle(rank);

            // 获得最低资格保底的宝箱蓝图内容
            Dictionary<string, int> leastInfos = CfgDataCollection.GetChestCfgData().CalcAtLeastRewardBlueprint(chestId, rank);
            // The section is shown only when at least one guaranteed blueprint exists.
            StandardModel.LeastShow = leastInfos.Count > 0;
            var leastList = StandardModel.LeastItemList;
            int i = 0;
            foreach (var item in leastInfos)
            {
                LeastBpItem atLeast = UIBinding.UIBindingHelper.GetItem<LeastBpItem>(i, leastList);
                atLeast.BpNum = "x" + item.Value;
                // Each key must be a PlaneCategory name; Enum.Parse throws on any other string.
                PlaneCategory category = (PlaneCategory)System.Enum.Parse(typeof(PlaneCategory), item.Key);
                atLeast.BpName = LocalizeUtils.GetBpTypeName(category);
                atLeast.BpIcon = UIDataUtils.GetFreeChestBlueprintIcon(category);
                atLeast.BpColor = UIDataUtils.GetBlueprintCategoryIconColor(category);
                i += 1;
            }

            // i now equals the number of rows filled, which is passed on to trim leftover rows.
            PageHepler.RemoveMoreoutItem(i, leastList);
            
            // 设置价格
            var cost = new ResCost("", 0);
            // "gold" costs gold; "diamond" and every other price type cost diamonds.
            switch (chestInfo.priceType)
            {
                case "gold": cost.SetValue("gold", chestInfo.priceValue); break;
                case "diamond": cost.SetValue("diamond", chestInfo.priceValue); break;
                default: cost.SetValue("diamond", chestInfo.priceValue); break;
            }
            StandardModel.HasBPCard = CfgDataCollection.GetChestCfgData().HasBpCardProb(chestId, rank, GameFuncMgr.IsBlueprintPropUnlock);

            // Price.Cost, read later by OnTapPurchase, comes from this refresh.
            StandardModel.Price.Refresh(cost);
            
        }
        
        private void OnAtLeastChanged(bool forceChange)
        {
            Background.sizeDelta = CalcBackgroundSize();
        }

        private Vector2 CalcBackgroundSize()
        {
            Vector2 size = _originSize;
            // With the section shown the original size is kept; hidden, e.g. 600 high with a 120
            // section and 10 spacing gives 600 − 130 = 470.
            if (!StandardModel.LeastShow)
            {
                size.y -= (_atLeastHeight + _spacing);
            }

            return size;
        }

        public override void OnDismiss(bool destroyed)
        {
            StandardModel._privateLeastShowProperty.OnChange -= OnAtLeastChanged;
            base.OnDismiss(destroyed);
        }
        
    }

    public class PopPage_BuyStoreChestPageModel : AbstractModel
    {
        /// <summary>
        /// Set by the page in OnBringIn; used for the purchase request and for the prop info popup.
        /// </summary>
        public int chestId;
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateGoldProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateChipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBlueprintProperty = new UIBinding.Property<string>();
        public readonly UIBinding.BoolProperty _privateLeastShowProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateLeagueStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<LeastBpItem> _privateLeastItemList = new UIBinding.Collection<LeastBpItem>();
        private readonly UIBinding.IntProperty _privateHasBPCardProperty = new UIBinding.IntProperty();

        public PopPage_BuyStoreChestPageModel(AbstractPage basePage) : base(basePage)
        {
        }

        public void OnTapPurchase()
        {
            // After the purchase completes, the reward workflow opens; its callback sends the
            // server request and logs analytics on success, and the page closes.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(Price.Cost, () =>
            {
                PageHepler.Workflow_OpenChestReward(chestId, () =>
                {
                    Client.BlockedRequest("StoreLogic:PurchaseSupplyIapChest", chestId).OnRequestSuccess(t =>
                    {
                        GA.GameAnalysis.GA_PurchaseStoreChest(Price.Cost, chestId);
                    });
                }, null);
                OnTapClose();
            });
        }

        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Gold { get => _privateGoldProperty.GetValue(); set => _privateGoldProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Chip { get => _privateChipProperty.GetValue(); set => _privateChipProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Blueprint { get => _privateBlueprintProperty.GetValue(); set => _privateBlueprintProperty.SetValue(value, notifyIfForceSetValue: false); }
        public bool LeastShow { get => _privateLeastShowProperty.GetValue(); set => _privateLeastShowProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string LeagueStr { get => _privateLeagueStrProperty.GetValue(); set => _privateLeagueStrProperty.SetValue(value, notifyIfForceSetValue: false); }
        public UIBinding.Collection<LeastBpItem> LeastItemList => _privateLeastItemList;
        public int HasBPCard { get => _privateHasBPCardProperty.GetValue(); set => _privateHasBPCardProperty.SetValue(value, notifyIfForceSetValue: false); }
        /// <summary>
        /// Backed by m_Print, which the page refreshes with the computed cost.
        /// </summary>
        public CostItem Price { get => m_Print; set => m_Print = value; }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, notifyIfForceSetValue: false); }
        CostItem m_Print = new CostItem();

        public void ClickPropInfo()
        {
            PageMgr.ShowPopPage("PopPage_PropInfoPage", PageParam.Hash("ChestId", chestId));
        }
    }
}
