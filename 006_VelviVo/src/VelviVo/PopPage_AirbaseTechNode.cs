/*
 * Shows one airbase tech node in a popup and lets the player research it. OnBringIn reads the node
 * config and an optional upgrade callback on a fresh open. It then asks the profile for the node's
 * upgrade state and maps that to the display State, cost visibility, go button and requirement
 * text. After that it fills the icon, a single tech-point cost row and two attribute rows.
 * OnTapBuild checks the path lock and tech points, upgrades through the profile, announces the new
 * level, runs the callback and hides the page. OnTapGo hides the page and, when a prerequisite
 * node blocks research, moves an open AirbaseTechPage to that node.
 */
using System;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AirbaseTechNode : AbstractPage
    {
        public AirbaseFacilityUpgradeState State
        {
            // Kept as an int in the binding and cast to and from AirbaseFacilityUpgradeState.
            get => (AirbaseFacilityUpgradeState)_privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue((int)value);
        }
        private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
        
        public AirbaseTechUpgradeState UpgradeState
        {
            get => (AirbaseTechUpgradeState)_privateUpgradeStateProperty.GetValue();
            set => _privateUpgradeStateProperty.SetValue((int)value);
        }
        private readonly UIBinding.Property<int> _privateUpgradeStateProperty = new UIBinding.Property<int>();
        
        public string IconFacility
        {
            get => _privateIconFacilityProperty.GetValue();
            set => _privateIconFacilityProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateIconFacilityProperty = new UIBinding.Property<string>();
        
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        
        public bool IsBuild
        {
            get => _privateIsBuildProperty.GetValue();
            set => _privateIsBuildProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateIsBuildProperty = new UIBinding.BoolProperty();
        
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        
        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        
        public string Desc
        {
            get => _privateDescProperty.GetValue();
            set => _privateDescProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateDescProperty = new UIBinding.Property<string>();
        
        public UIBinding.Collection<CostResModel> CostList { get; } = new UIBinding.Collection<CostResModel>();
        
        public UIBinding.Collection<AirbaseFacilityAttrItem> AttrList { get; } = new UIBinding.Collection<AirbaseFacilityAttrItem>();
        
        public bool ShowCost
        {
            get => _privateShowCostProperty.GetValue();
            set => _privateShowCostProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateShowCostProperty = new UIBinding.BoolProperty();
        
        public int CostVal
        {
            get => _privateCostValProperty.GetValue();
            set => _privateCostValProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();
        
        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            set => _privateMoneyEnoughProperty.SetValue(value);
        }
        private readonly UIBinding.Property<bool> _privateMoneyEnoughProperty = new UIBinding.Property<bool>();
        
        public bool ShowInfo
        {
            get => _privateShowInfoProperty.GetValue();
            set => _privateShowInfoProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateShowInfoProperty = new UIBinding.BoolProperty();
        
        public bool NeedCostTime
        {
            get => _privateNeedCostTimeProperty.GetValue();
            set => _privateNeedCostTimeProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateNeedCostTimeProperty = new UIBinding.BoolProperty();
        
        public bool ShowGoBtn
        {
            get => _privateShowGoBtnProperty.GetValue();
            set => _privateShowGoBtnProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateShowGoBtnProperty = new UIBinding.BoolProperty();

        private AirbaseTechNodeConfig NodeConfig { get; set; }

        private AirbaseTechNodeState NodeState { get; set; }

        /// <summary>
        /// Computed in OnBringIn from the level at display time. OnTapBuild checks resources
        /// against this value rather than recomputing it.
        /// </summary>
        private int UpgradeTechPointNeed { get; set; }

        /// <summary>
        /// Comes from the "OnUpgrade" parameter and may be null. It runs after a successful
        /// upgrade, just before the page hides.
        /// </summary>
        private Action _onUpgrade;

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("ResearchProject").ToTitleUpper();
        }

        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                NodeConfig = Param.TryPopGet<AirbaseTechNodeConfig>("Node");
                _onUpgrade = Param.TryPopGet<Action>("OnUpgrade");
            }

            NodeState = ProfileMgr.AirbaseProfile.GetNodeState(NodeConfig, out var upgradeState);
            UpgradeState = upgradeState;
            ShowInfo = false;
            // Derived key for the type and attribute lookups below; for example, FacilityConfigId
            // 12 gives 1201.
            var attId = NodeConfig.FacilityConfigId * 100 + 1;
            Level = ProfileMgr.AirbaseProfile.GetNodeLevel(NodeConfig.Id);
            // These defaults are reset on every bring-in, and only the switch cases below change
            // them.
            ShowCost = true;
            ShowGoBtn = false;
            // CanUpgrade and PathLock both show as WaitToUpgrade, and PathLock is refused only
            // when the build button is tapped. MaxLevel hides the cost. The two lock states set
            // explanatory text in Desc, and NeedNodeLock also shows the go button. Any other value
            // leaves State as it was before.
            switch (UpgradeState)
            {
                case AirbaseTechUpgradeState.CanUpgrade:
                    State = AirbaseFacilityUpgradeState.WaitToUpgrade;
                    break;
                case AirbaseTechUpgradeState.MaxLevel:
                    State = AirbaseFacilityUpgradeState.MaxLevel;
                    ShowCost = false;
                    break;
                case AirbaseTechUpgradeState.NeedNodeLock:
                    State = AirbaseFacilityUpgradeState.CantUpgrade;
                    ShowGoBtn = true;
                    // The prerequisite node is looked up in the season tech config for the
                    // server's current season, then named in the requirement text with its needed
                    // level.
                    var serverSeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                    var preNodeName = AirbaseFacilityUtils.GetNodeName(CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(serverSeasonId).GetTechNode(NodeConfig.NeedNodeId));
                    Desc = LanguageManager.GetValue("ReserchConditionTip", preNodeName, NodeConfig.NeedNodeLevel);
                    break;
                case AirbaseTechUpgradeState.AirbaseTechLock:
                    State = AirbaseFacilityUpgradeState.CantUpgrade;
                    Desc = LanguageManager.GetValue("UpgradeRequirement_Tip", NodeConfig.TechNeed);
                    break;
                case AirbaseTechUpgradeState.PathLock:
                    State = AirbaseFacilityUpgradeState.WaitToUpgrade;
                    break;
            }
            Name = AirbaseFacilityUtils.GetNodeName(NodeConfig);
            NeedCostTime = false;
            IsBuild = Level > 0;
            // The cost for the current level, so at level 0 this is the cost of the first
            // research.
            UpgradeTechPointNeed = NodeConfig.GetTechPointNeed(Level);
            // The icon comes from the facility config at the node's minimum facility level. Buff
            // nodes use that config's buff icon, and other nodes use the facility icon.
            var facilityConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(NodeConfig.FacilityConfigId, NodeConfig.MinFacilityLevel);
            if (NodeConfig.Type == AirbaseTechNodeType.Buff)
            {
                IconFacility = CfgDataCollection.GetAirbaseBuffCfgData().GetBuffIcon(facilityConfig.BuffId);
            }
            else
            {
                IconFacility = facilityConfig.Icon;
            }
            // A single tech-point cost row sits at index 0, marked enough or not by the player's
            // current tech points.
            var consumeResModel = UIBinding.UIBindingHelper.GetItem<CostResModel>(0, CostList);
            consumeResModel.Icon = UIDataUtils.GetCostSprite("AirBaseTechPoint");
            consumeResModel.Val = UpgradeTechPointNeed;
            consumeResModel.Scale = UIDataUtils.GetCostSpriteScale("AirBaseTechPoint");
            consumeResModel.MoneyEnough = ResHelper.IsResEnough("AirBaseTechPoint", UpgradeTechPointNeed);
           
            // Add applies only when the node is already researched and below max, for example
            // Level 2 with CanUpgrade. Level 0 or MaxLevel gives Constant. Add makes the rows show
            // a "+1" increase.
            var atrState = IsBuild
                && State != AirbaseFacilityUpgradeState.MaxLevel
                    ? AirbaseFacilityAttrState.Add 
                    : AirbaseFacilityAttrState.Constant;
            var attrItemIndex = 0;
            var attrItem = UIBinding.UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(attrItemIndex++, AttrList);
            // 解锁建筑
            var commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(attId);
            // In the first row, a TechNode type is initialised as a tech-node attribute. Anything
            // else becomes a name row: "unlock building" when MinFacilityLevel is 1 or less,
            // otherwise a level cap of MaxFacilityLevel minus MinFacilityLevel, so Min 3 and Max 5
            // show 2.
            var type = AirbaseFacilityTypeUtils.GetFacilityType(attId);
            // 建筑种类
            if (commonType == AirbaseFacilityCommonType.TechNode)
            {
                attrItem.Init(0, attId, Level, atrState);
                attrItem.IsTechNodeAttr = true;
            }
            else
            {
                // Defense facilities use the localized name of their type at level 0; other
                // facilities are named from attId.
                var facilityName = CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(NodeConfig.FacilityConfigId)
                 ? LocalizeUtils.GetAirbaseFacilityName(type, 0) : AirbaseFacilityUtils.GetFacilityName(attId);
                if (NodeConfig.MinFacilityLevel <= 1)
                {
                    attrItem.Name = LanguageManager.GetValue("UnlockBuilding", facilityName);
                }
                else
                {
                    attrItem.Name = LanguageManager.GetValue("BuildingLevelCap",facilityName,NodeConfig.MaxFacilityLevel - NodeConfig.MinFacilityLevel);
                }
                attrItem.State = AirbaseFacilityAttrState.Name;
                attrItem.FacilityId = attId;
                attrItem.IconFacility = AirbaseFacilityUtils.GetFacilityAttrIcon(commonType);
            }

            attrItem = UIBinding.UIBindingHelper.GetItem<AirbaseFacilityAttrItem>(attrItemIndex++, AttrList);
            attrItem.Init(AirbaseFacilityAttrType.UpgradeMax, attId, Level, atrState);
            // Shows at least 1, so Level 0 displays "1" and Level 3 displays "3".
            var data = Mathf.Max(1, Level).ToString();
            attrItem.Data = data;
            attrItem.Add = atrState == AirbaseFacilityAttrState.Add ? "+1" : string.Empty;
            attrItem.ShowLine = false;
            // Two rows have been filled here, so attrItemIndex is 2 and the list is cut back to
            // two rows.
            PageHepler.RemoveMoreoutItem(attrItemIndex, AttrList);
        }
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            // Cancels any pending Invoke calls scheduled on this component.
            CancelInvoke();
        }

        public async void OnTapBuild()
        {
            // Checked first because PathLock is shown as WaitToUpgrade, so the button looks usable
            // even though research is refused.
            if (UpgradeState == AirbaseTechUpgradeState.PathLock)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ResearchNearProjectTip");
                return;
            }
            if (!ResHelper.IsResEnough("AirBaseTechPoint", UpgradeTechPointNeed))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("TechnologyPointsNotEnoughTip");
                return;
            }
            // Option 0 is always sent here, unlike the buff page, which sends the tapped option's
            // index.
            var result = await ProfileMgr.AirbaseProfile.UpgradeNode(NodeConfig, 0);
            if (result.Success)
            {
                UnitsAudioHelper.PlayUIClip("BPUpgrade");
                var newLevel = ProfileMgr.AirbaseProfile.GetNodeLevel(NodeConfig.Id);
                // The level is read again after the upgrade. Level 1 shows the research-success
                // text with the node name, and higher levels show the name with the new level.
                MonoSingletonAC<TipsMgr>.Inst.Create(newLevel == 1 ? LanguageManager.GetValue("ResearchSuccessTip",Name) : LanguageManager.GetValue("ResearchLevel_Tip",Name,newLevel));
                _onUpgrade?.Invoke();
                Hide(true);
            }
        }

        private void OnTapGo()
        {
            // Hides the page in every case. Navigation happens only when the go button was shown,
            // which happens only in the NeedNodeLock case.
            Hide(true);
            if (!ShowGoBtn) return;
            var serverSeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            var preNodeConfig = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(serverSeasonId)
                .GetTechNode(NodeConfig.NeedNodeId);
            var page = PageMgr.GetExistedPage<AirbaseTechPage>();
            // Navigation happens only if an AirbaseTechPage already exists; otherwise nothing
            // moves.
            page?.MoveToNode(preNodeConfig);
        }
    }
}
