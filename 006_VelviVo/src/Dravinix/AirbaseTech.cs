/*
 * Supplies UI binding data for the season research tree. Each AirbaseTechItem is one column of
 * three node cells, and each AirbaseTechNodeItem exposes one node's state, icon, cost and
 * connector lines to the bound views. Node state and levels come from the airbase profile; icons
 * and costs come from facility, buff and tech configs. Init must run before a cell is clicked,
 * since Click reads NodeConfig. Bound values live in UIBinding properties, with enums stored as
 * ints.
 */
using System;
using DG.Tweening;
using UIBinding;
using UnityEngine.UI;

namespace Dravinix
{
    public class AirbaseTechItem : UIBinding.ItemContext
    {
        /// <summary>
        /// Cells per column. Init reads the first three array entries, so the array must hold at
        /// least that many; entries may be null for empty grid positions.
        /// </summary>
        public const int TotalRow = 3;

        public void Init(AirbaseTechNodeConfig[] nodes)
        {
            for (var i = 0; i < TotalRow; i++)
            {
                var config = nodes[i];
                UIBindingHelper.GetItem<AirbaseTechNodeItem>(i, NodeList).Init(config);
            }
        }

        public UIBinding.Collection<AirbaseTechNodeItem> NodeList { get; } = new();
    }

    public class AirbaseTechNodeItem : UIBinding.ItemContext
    {

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        public int Id
        {
            get => _privateIdProperty.GetValue();
            set => _privateIdProperty.SetValue(value);
        }

        public bool IsBuff
        {
            get => _privateIsBuffProperty.GetValue();
            set => _privateIsBuffProperty.SetValue(value);
        }

        public AirbaseTechNodeType Type
        {
            get => (AirbaseTechNodeType)_privateTypeProperty.GetValue();
            set => _privateTypeProperty.SetValue((int)value);
        }

        public AirbaseTechNodeState State
        {
            get => (AirbaseTechNodeState)_privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue((int)value);
        }

        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        public int TechPoint
        {
            get => _privateTechPointProperty.GetValue();
            set => _privateTechPointProperty.SetValue(value);
        }

        public bool IsTechPointEnough
        {
            get => _privateIsTechPointEnoughProperty.GetValue();
            set => _privateIsTechPointEnoughProperty.SetValue(value);
        }

        public VelviVo.AirbaseTechUpgradeState UpgradeState
        {
            get => (VelviVo.AirbaseTechUpgradeState)_privateUpgradeStateProperty.GetValue();
            set => _privateUpgradeStateProperty.SetValue((int)value);
        }

        public AirbaseTechNodeState LineState1
        {
            get => (AirbaseTechNodeState)_privateLineState1Property.GetValue();
            set => _privateLineState1Property.SetValue((int)value);
        }

        public AirbaseTechNodeState LineState2
        {
            get => (AirbaseTechNodeState)_privateLineState2Property.GetValue();
            set => _privateLineState2Property.SetValue((int)value);
        }

        public int MaxLevel
        {
            get => _privateMaxLevelProperty.GetValue();
            set => _privateMaxLevelProperty.SetValue(value);
        }

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        public int LockTech
        {
            get => _privateLockTechProperty.GetValue();
            set => _privateLockTechProperty.SetValue(value);
        }

        public bool ShowEFX
        {
            get => _privateShowEFXProperty.GetValue();
            set
            {
                // Setting false before true makes every true assignment a change from false to
                // true, even when the value was already true, so repeated true assignments each
                // register as a change.
                if (value)
                {
                    _privateShowEFXProperty.SetValue(false);
                    _privateShowEFXProperty.SetValue(true);
                }
                else
                {
                    _privateShowEFXProperty.SetValue(false);
                }
            }
        }

        public bool CanUpgrade
        {
            get => _privateCanUpgradeProperty.GetValue();
            set => _privateCanUpgradeProperty.SetValue(value);
        }

        public bool CanChangeBuff
        {
            get => _privateCanChangeBuffProperty.GetValue();
            set => _privateCanChangeBuffProperty.SetValue(value);
        }

        public AirbaseTechNodeConfig NodeConfig { get; set; }

        public void Init(AirbaseTechNodeConfig config)
        {
            NodeConfig = config;
            // State is read first because the line computation and LockTech below both depend on
            // it.
            this.State = ProfileMgr.AirbaseProfile.GetNodeState(NodeConfig, out var upgradeState);
            this.UpgradeState = upgradeState;
            // Gives the connector line toward a neighbour node. From an unlocked node the line is
            // Unlock only if the neighbour is built or a buff option, and Lock otherwise. From a
            // built node, an unlocked neighbour gives Unlock and a built one Build. A locked
            // neighbour gives Unlock unless its lock is PathLock, and anything else gives Lock.
            AirbaseTechNodeState GetLineState(int nodeId)
            {
                var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                var nextNodeConfig = CfgDataCollection.GetAirbaseSeasonTechCfgData()
                    .GetConfig(seasonId).GetTechNode(nodeId);
                var nextNodeState = ProfileMgr.AirbaseProfile.GetNodeState(nextNodeConfig, out var nextUpgradeState);
                if (this.State == AirbaseTechNodeState.Unlock)
                {
                    return nextNodeState switch
                    {
                        AirbaseTechNodeState.Build
                            or AirbaseTechNodeState.OptionalBuff => AirbaseTechNodeState.Unlock,
                        _ => AirbaseTechNodeState.Lock,
                    };
                }
                else
                {
                    return nextNodeState switch
                    {
                        AirbaseTechNodeState.Unlock => AirbaseTechNodeState.Unlock,
                        AirbaseTechNodeState.Build or AirbaseTechNodeState.OptionalBuff => AirbaseTechNodeState.Build,
                        AirbaseTechNodeState.Lock when nextUpgradeState != VelviVo.AirbaseTechUpgradeState.PathLock => AirbaseTechNodeState.Unlock,
                        _ => AirbaseTechNodeState.Lock
                    };
                }
            }

            // With a null config the data fields below are not updated; only the line states are
            // set.
            if (config != null)
            {
                Id = NodeConfig.Id;
                Type = NodeConfig.Type;
                var nodeCommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(
                    AirbaseFacilityTypeUtils.GetFacilityId(NodeConfig.FacilityConfigId));
                IsBuff = nodeCommonType == AirbaseFacilityCommonType.AirbaseBuff ||
                    nodeCommonType == AirbaseFacilityCommonType.AirbaseResBuff;
                var facilityConfig = CfgDataCollection.GetAirbaseFacilityCfgData()
                    .GetConfig(NodeConfig.FacilityConfigId, NodeConfig.MinFacilityLevel);
                CanChangeBuff = false;
                switch (Type)
                {
                    case AirbaseTechNodeType.BuildOption:
                        // Once the facility is built, a buff-option node shows the chosen buff's
                        // icon, with Option indexing BuffOptions. Before that it shows the
                        // facility's own icon. The buff can be changed only after building.
                        var facility = ProfileMgr.AirbaseProfile.GetFacilityByConfigId(NodeConfig.FacilityConfigId, 1);
                        Icon = facility.Level switch
                        {
                            > 0 => CfgDataCollection.GetAirbaseBuffCfgData().GetBuffIcon(facilityConfig.BuffOptions[facility.Option].Item1),
                            _ => facilityConfig.Icon
                        };
                        CanChangeBuff = facility.Level > 0;
                        break;
                    case AirbaseTechNodeType.UnlockBuff:
                        Icon = CfgDataCollection.GetAirbaseBuffCfgData().GetBuffIcon(facilityConfig.BuffId);
                        break;
                    default:
                        Icon = facilityConfig.Icon;
                        break;
                }

                MaxLevel = NodeConfig.MaxLevel;
                Level = ProfileMgr.AirbaseProfile.GetNodeLevel(NodeConfig.Id);
                // Cost of the next research step at the current level. CanUpgrade needs enough
                // points, a node that is already researched, and a level below MaxLevel.
                TechPoint = NodeConfig.GetTechPointNeed(Level);
                IsTechPointEnough = ResHelper.IsResEnough("AirBaseTechPoint", TechPoint, false);
                Name = AirbaseFacilityUtils.GetNodeName(NodeConfig);
                // The required tech value is shown only while the node is below Build in enum
                // order and the profile's Tech falls short of it; otherwise 0 hides it.
                LockTech = State < AirbaseTechNodeState.Build && ProfileMgr.AirbaseProfile.Tech < NodeConfig.TechNeed ?
                                    NodeConfig.TechNeed : 0;
                CanUpgrade = IsTechPointEnough && Level > 0 && Level < MaxLevel;
            }

            // A line is Empty where the node has no bottom or right neighbour. A locked node draws
            // locked lines without asking the neighbour, while unlocked and built nodes take each
            // line from GetLineState.
            switch (State)
            {
                case AirbaseTechNodeState.Empty:
                    LineState1 = LineState2 = AirbaseTechNodeState.Empty;
                    break;
                case AirbaseTechNodeState.Lock:
                    LineState1 = NodeConfig.HasNodeBottom ? AirbaseTechNodeState.Lock : AirbaseTechNodeState.Empty;
                    LineState2 = NodeConfig.HasNodeRight ? AirbaseTechNodeState.Lock : AirbaseTechNodeState.Empty;
                    break;
                case AirbaseTechNodeState.Unlock or AirbaseTechNodeState.Build or AirbaseTechNodeState.OptionalBuff:
                    LineState1 = NodeConfig.HasNodeBottom ? GetLineState(NodeConfig.GetBottomNodeId()) : AirbaseTechNodeState.Empty;
                    LineState2 = NodeConfig.HasNodeRight ? GetLineState(NodeConfig.GetRightNodeId()) : AirbaseTechNodeState.Empty;
                    break;
            }
        }

        public override void Click()
        {
            // Buff-option nodes open the buff selection popup. Other nodes open the node popup
            // with a callback that plays the upgrade effect on this cell.
            if (NodeConfig.Type == AirbaseTechNodeType.BuildOption)
            {
                VelviVo.PageMgr.ShowPopPage("PopPage_AirbaseOptionalBuff", PageParam.Hash("Node", NodeConfig));
            }
            else
            {
                VelviVo.PageMgr.ShowPopPage("PopPage_AirbaseTechNode", PageParam.Hash(
                    "Node", NodeConfig,
                    "OnUpgrade", new Action(() => ShowEFX = true)));
            }

        }

        /// <summary>
        /// Backing stores for the bound properties above; enum-typed properties are kept as int and
        /// cast on access.
        /// </summary>
        private readonly UIBinding.Property<string> _privateIconProperty = new();
        private readonly UIBinding.Property<int> _privateIdProperty = new();
        private readonly UIBinding.BoolProperty _privateIsBuffProperty = new();
        private readonly UIBinding.Property<int> _privateTypeProperty = new();
        private readonly UIBinding.Property<int> _privateStateProperty = new();
        private readonly UIBinding.Property<string> _privateNameProperty = new();
        private readonly UIBinding.IntProperty _privateTechPointProperty = new();
        private readonly UIBinding.BoolProperty _privateIsTechPointEnoughProperty = new();
        private readonly UIBinding.Property<int> _privateUpgradeStateProperty = new();
        private readonly UIBinding.Property<int> _privateLineState1Property = new();
        private readonly UIBinding.Property<int> _privateLineState2Property = new();
        private readonly UIBinding.Property<int> _privateMaxLevelProperty = new();
        private readonly UIBinding.Property<int> _privateLevelProperty = new();
        private readonly UIBinding.IntProperty _privateLockTechProperty = new();
        private readonly UIBinding.BoolProperty _privateShowEFXProperty = new();
        private readonly UIBinding.BoolProperty _privateCanUpgradeProperty = new();
        private readonly UIBinding.BoolProperty _privateCanChangeBuffProperty = new();
    }
}
