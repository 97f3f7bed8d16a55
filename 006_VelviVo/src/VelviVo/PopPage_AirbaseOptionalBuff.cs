/*
 * Lists the buff options of the facility behind one airbase tech node and lets the player pick
 * one. AirbaseOptionalBuffItem holds the bindable fields of one option row, and
 * PopPage_AirbaseOptionalBuff fills a collection of them from facility config and profile data.
 * Refresh runs on bring-in and again whenever the "AirbaseProfileUpdate" message fires, so server
 * changes redraw the list. A first pick spends tech points through UpgradeNode, while switching to
 * another option costs diamonds through the purchase workflow and a ChangeBuff request. The
 * message listener and item-select handler are added in OnBringIn and removed in OnDismiss, so the
 * two calls must stay paired.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AirbaseOptionalBuffItem : UIBinding.ItemContext
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        
        /// <summary>
        /// Filled by Refresh from the facility config's UpgradeNeed entries, one cost row per
        /// entry.
        /// </summary>
        public UIBinding.Collection<CostResModel> CostList { get; } = new UIBinding.Collection<CostResModel>();
        
        public string AttrName
        {
            get => _privateAttrNameProperty.GetValue();
            set => _privateAttrNameProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateAttrNameProperty = new UIBinding.Property<string>();
        
        public string AttrVal
        {
            get => _privateAttrValProperty.GetValue();
            set => _privateAttrValProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateAttrValProperty = new UIBinding.Property<string>();

        public string TechLevelAdd
        {
            get => _privateTechLevelAddProperty.GetValue();
            set => _privateTechLevelAddProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTechLevelAddProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 0:选择/1:更换/2:正在使用
        /// </summary>
        public int State
        {
            // Set by Refresh. 0 means no option is chosen yet, 2 marks the option in use, and 1
            // marks the other options once one is chosen; OnTapItem branches on this value.
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();

        public int ChangeValue
        {
            // Diamond price for switching, taken from the misc config. OnTapItem uses it both as
            // the purchase cost and as the analytics value.
            get => _privateChangeValueProperty.GetValue();
            set => _privateChangeValueProperty.SetValue(value);
        }
        private readonly UIBinding.Property<int> _privateChangeValueProperty = new UIBinding.Property<int>();

        // 是否允许点击
        public bool IsBtnActive
        {
            get => _privateIsBtnActiveProperty.GetValue();
            set => _privateIsBtnActiveProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateIsBtnActiveProperty = new UIBinding.BoolProperty();
        
        public bool IsResEnough
        {
            // Recomputed on every Refresh by checking whether the player holds ChangeValue
            // diamonds.
            get => _privateIsResEnoughProperty.GetValue();
            set => _privateIsResEnoughProperty.SetValue(value);
        }

        private readonly UIBinding.BoolProperty _privateIsResEnoughProperty = new UIBinding.BoolProperty();
        public void OnTapTech()
        {
            // Opens the resource info bubble for "AirbaseTech", pointing downward.
            PageHepler.ShowResBubble("AirbaseTech", BubbleDirection.Down);
        }
    }

    public class PopPage_AirbaseOptionalBuff : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        
        /// <summary>
        /// Read from the "Node" parameter only on a fresh open. Refresh and OnTapItem both
        /// dereference it, so it must be set before Refresh runs.
        /// </summary>
        public AirbaseTechNodeConfig NodeConfig { get; set; }
        
        public UIBinding.Collection<AirbaseOptionalBuffItem> ItemList { get; } = new UIBinding.Collection<AirbaseOptionalBuffItem>();
        
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Registered before the first Refresh. Because this runs on every bring-in, OnDismiss
            // must remove it each time, or Refresh would be attached more than once.
            Messenger.AddListener("AirbaseProfileUpdate", Refresh);
            ItemList.OnItemSelect += OnTapItem;
            if (!IsReturning)
            {
                NodeConfig = Param.TryPopGet<AirbaseTechNodeConfig>("Node");
            }

            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            ItemList.OnItemSelect -= OnTapItem;
            Messenger.RemoveListener("AirbaseProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            // The node counts as having a chosen buff when this facility's level is above zero;
            // that decides between the select and switch titles and the item states.
            var node = ProfileMgr.AirbaseProfile.GetFacilityByConfigId(NodeConfig.FacilityConfigId, 1);
            var facilityCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(NodeConfig.FacilityConfigId, 1);
            var hasLevel = node.Level > 0;
            Title = hasLevel 
                ? LanguageManager.GetValue("Switch").ToTitleUpper() 
                : LanguageManager.GetValue("SelectAirbaseBuffTip").ToTitleUpper();
            // Builds one item per buff option in config order, so an item's index equals the
            // option index sent to the server. For example, with three options and node.Option ==
            // 1, the states come out as 1, 2, 1.
            for (var index = 0; index < facilityCfg.BuffOptions.Count; index++)
            {
                var itemContext = UIBinding.UIBindingHelper.GetItem<AirbaseOptionalBuffItem>(index, ItemList);
                if (hasLevel)
                {
                    itemContext.State = node.Option == index ? 2 : 1;
                }
                else
                {
                    itemContext.State = 0;
                }
                var (buffeId, changeBuffeScale) = facilityCfg.BuffOptions[index];
                // Zero and positive scales get a "+" prefix and negative ones get none, so 0.1
                // becomes "+" followed by its percent string.
                itemContext.AttrVal = (changeBuffeScale < 0 ? "" : "+") + changeBuffeScale.ToPercentString();
                itemContext.Icon = CfgDataCollection.GetAirbaseBuffCfgData().GetBuffIcon(buffeId);
                itemContext.Title = LocalizeUtils.GetAirbaseBuffChooseTitle(buffeId);
                itemContext.AttrName = LocalizeUtils.GetAirbaseBuffName(buffeId);
                itemContext.TechLevelAdd = "+1";
                itemContext.ChangeValue = CfgDataCollection.GetMiscCfgData().AirbaseBuffChangePrice;
                itemContext.IsResEnough = ResHelper.IsResEnough("diamond", itemContext.ChangeValue);
                var nodeState = ProfileMgr.AirbaseProfile.GetNodeState(NodeConfig);
                // The button stays active in every node state except Lock; OnTapItem reads this
                // flag before doing anything else.
                itemContext.IsBtnActive = nodeState != AirbaseTechNodeState.Lock;
                
                // Each option shows the same upgrade costs from the level-1 facility config, and
                // each cost is checked on its own against the player's resources.
                for (var i = 0; i < facilityCfg.UpgradeNeed.Count; i++)
                {
                    var cost = facilityCfg.UpgradeNeed[i];
                    var consumeResModel = UIBinding.UIBindingHelper.GetItem<CostResModel>(i, itemContext.CostList);
                    consumeResModel.Icon = UIDataUtils.GetCostSprite(cost.CostType);
                    consumeResModel.Val = cost.CostValue;
                    consumeResModel.Scale = UIDataUtils.GetCostSpriteScale(cost.CostType);
                    consumeResModel.MoneyEnough = ResHelper.IsResEnough(cost.CostType, cost.CostValue);
                }

                // Called with the UpgradeNeed count so the cost list is cut back to the number of
                // configured costs.
                PageHepler.RemoveMoreoutItem(facilityCfg.UpgradeNeed.Count, itemContext.CostList);
            }

            PageHepler.RemoveMoreoutItem(facilityCfg.BuffOptions.Count, ItemList);
        }

        private async void OnTapItem(UIBinding.ItemContext item)
        {
            // The selection is cleared right away, so the list keeps no selected item after a tap.
            ItemList.SelectedItem = null;
            var buffItem = (AirbaseOptionalBuffItem)item;
            // For a locked node the player only sees a tip and no request is sent.
            if (!buffItem.IsBtnActive)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("UnlockNearitems");
                return;
            }
            // 提交服务器请求
            if (buffItem.State == 0)
            {
                // First pick: the tech-point need for the node's current level is checked locally
                // before any server call.
                var level = ProfileMgr.AirbaseProfile.GetNodeLevel(NodeConfig.Id);
                var needScience = NodeConfig.GetTechPointNeed(level);
                // 判断机场科技点是否足够
                if (!ResHelper.IsResEnough("AirBaseTechPoint", needScience))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("TechnologyPointsNotEnoughTip");
                    return;
                }
                // The tapped item's position is sent as the chosen option index. This method does
                // not call Refresh itself; the list redraws only when "AirbaseProfileUpdate" is
                // sent.
                var result = await ProfileMgr.AirbaseProfile.UpgradeNode(NodeConfig, item.PositionIndex);
                if (result.Success)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("SelectAIrBaseBuffSuccess");
                }
            }
            else if (buffItem.State == 1)
            {
                // Switching from a state 1 item costs ChangeValue diamonds; tapping the option in
                // use (state 2) matches neither branch and does nothing. The server request runs
                // inside the callback given to the purchase workflow.
                var cost = new ResCost("diamond", buffItem.ChangeValue);
                // 替换buff需要花钱
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost,
                    async () =>
                    {
                        // The node id and option index go to the server. On success a tip is shown
                        // and the switch is logged to analytics with the diamond price.
                        var result = await Client.BlockedRequest("AirbaseLogic:ChangeBuff", NodeConfig.Id, item.PositionIndex);
                        if (result.Success)
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("SwitchSuccessful");
                            GA.GameAnalysis.GA_AirbaseUpgradeNode(NodeConfig, buffItem.ChangeValue);
                        }
                    }, null);
            }
        }
    }
}
