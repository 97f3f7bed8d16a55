/*
 * Holds the display state for one facility entry in the airbase build list, as bindable properties
 * the UI reads. SetUp takes an AirbaseFacilityData and fills the properties from it, from the
 * airbase profile and from the facility config. RefreshState turns the facility's build state into
 * the integer BuildState and may set LockTip along the way. The cost list, IsFree and UnlockNewly
 * are computed only when that state is 1. SetUp must run before CfgId or either tap handler is
 * used, because they all read FacilityData.
 */
using UIBinding;
using VelviVo;

namespace Dravinix
{
    /// <summary>
    /// 空军基地建造列表设施显示项
    /// </summary>
    public class AirbaseBuildItem : ItemContext
    {
        /// <summary>
        /// Backing stores for the public properties below. Each property getter and setter goes
        /// through GetValue/SetValue on its store, so bound UI sees every assignment.
        /// </summary>
        readonly Property<string> _privateBuildIconProperty = new();
        readonly Property<string> _privateBuildNameProperty = new();
        readonly IntProperty _privateBuildStateProperty = new();
        readonly Property<string> _privateLockTipProperty = new();
        readonly IntProperty _privateBuildLimitCntProperty = new();
        readonly IntProperty _privateBuildCountProperty = new();
        readonly IntProperty _privateCostPowerProperty = new();
        readonly BoolProperty _privatePowerEnoughProperty = new();
        readonly IntProperty _privateLevelProperty = new();
        readonly FloatProperty _privateAlphaProperty = new();
        readonly BoolProperty _privateUnlockNewlyProperty = new();
        readonly BoolProperty _privateIsSeasonItemProperty = new();
        readonly Property<string> _privateSeasonNumIconProperty = new();
        readonly BoolProperty _privateIsFreeProperty = new();

        /// <summary>
        /// The same collection is also exposed through CostList. SetUp reuses its entries by index
        /// instead of rebuilding the collection.
        /// </summary>
        public readonly UIBinding.Collection<CostResModel> _privateCostList = new UIBinding.Collection<CostResModel>();


        /// <summary>
        /// 建造图标
        /// </summary>
        public string BuildIcon
        {
            get => _privateBuildIconProperty.GetValue();
            set => _privateBuildIconProperty.SetValue(value);
        }

        /// <summary>
        /// 建造名称
        /// </summary>
        public string BuildName
        {
            get => _privateBuildNameProperty.GetValue();
            set => _privateBuildNameProperty.SetValue(value);
        }

        /// <summary>
        /// 显示的状态
        /// </summary>
        /// <remarks>0 = 无法建造状态，1 = 可建造，2 = 建造中，暂时没有升级 </remarks>
        public int BuildState
        {
            get => _privateBuildStateProperty.GetValue();
            set => _privateBuildStateProperty.SetValue(value);
        }

        /// <summary>
        /// 锁定时显示的提示语。
        /// </summary>
        public string LockTip
        {
            get => _privateLockTipProperty.GetValue();
            set => _privateLockTipProperty.SetValue(value);
        }

        /// <summary>
        /// 可建造的最大数量
        /// </summary>
        public int BuildLimitCnt
        {
            get => _privateBuildLimitCntProperty.GetValue();
            set => _privateBuildLimitCntProperty.SetValue(value);
        }

        /// <summary>
        /// 当前已建造数量。非防空设施需要计算兼容类型的设施数量
        /// </summary>
        public int BuildCount
        {
            get => _privateBuildCountProperty.GetValue();
            set => _privateBuildCountProperty.SetValue(value);
        }

        public UIBinding.Collection<CostResModel> CostList => _privateCostList;

        public int CostPower
        {
            get => _privateCostPowerProperty.GetValue();
            set => _privateCostPowerProperty.SetValue(value);
        }

        public bool PowerEnough
        {
            get => _privatePowerEnoughProperty.GetValue();
            set => _privatePowerEnoughProperty.SetValue(value);
        }

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        /// <summary>
        /// Forwards to FacilityData, so it has no meaningful value until SetUp has assigned
        /// FacilityData.
        /// </summary>
        public int CfgId => FacilityData.CfgId;

        /// <summary>
        /// 设施状态锁定透明度
        /// </summary>
        public float Alpha
        {
            get => _privateAlphaProperty.GetValue();
            set => _privateAlphaProperty.SetValue(value);
        }

        public bool UnlockNewly
        {
            get => _privateUnlockNewlyProperty.GetValue();
            set => _privateUnlockNewlyProperty.SetValue(value);
        }
        public bool IsSeasonItem
        {
            get=> _privateIsSeasonItemProperty.GetValue();
            set => _privateIsSeasonItemProperty.SetValue(value);
        }
        public string SeasonNumIcon
        {
            get => _privateSeasonNumIconProperty.GetValue();
            set => _privateSeasonNumIconProperty.SetValue(value);
        }

        public bool IsFree
        {
            get => _privateIsFreeProperty.GetValue();
            set => _privateIsFreeProperty.SetValue(value);
        }

        /// <summary>
        /// 数据信息
        /// </summary>
        public AirbaseFacilityData FacilityData { get; private set; }

        public void SetUp(AirbaseFacilityData facilityData)
        {
            FacilityData = facilityData;

            // Resets to fully opaque on every SetUp. Nothing else in this class changes Alpha.
            Alpha = 1f;

            Level = facilityData.Level;

            // Uses the next level's power cost when NextLevelConfig exists, and otherwise falls
            // back to the current Config.
            CostPower = (facilityData.NextLevelConfig?.CostPower ?? facilityData.Config.CostPower);
            // A cost of zero or less always counts as enough. Otherwise the cost is compared with
            // the profile's remaining power: CostPower 5 with LeftPower 3 gives false, and with
            // LeftPower 5 gives true.
            PowerEnough = CostPower <= 0 || CostPower <= ProfileMgr.AirbaseProfile.LeftPower;

            var facilityCfgNumber = AirbaseFacilityUtils.GetFacilityCfgNumber(FacilityData.CfgId, facilityData.HasProduct);
            BuildName = LocalizeUtils.GetAirbaseFacilityName(CfgId, facilityCfgNumber);
            var type = (AirbaseFacilityCommonType) AirbaseFacilityTypeUtils.GetCommonTypeId(FacilityData.CfgId);
            // The icon prefers the current Config and falls back to NextLevelConfig, which is the
            // opposite order from the power cost. If both are null, model number 0 is passed.
            var targetConfig = facilityData.Config ?? facilityData.NextLevelConfig;
            BuildIcon = UIDataUtils.GetAirbaseFacilityIcon(type, targetConfig?.FacilityModelNumber ?? 0);
            // RefreshState may assign LockTip as a side effect. BuildState must be set here,
            // before the check further down that decides whether costs are shown.
            BuildState = RefreshState(facilityData);
            var cfgData = CfgDataCollection.GetAirbaseFacilityCfgData();
            IsSeasonItem = cfgData.IsSeasonFacility(CfgId);
            var seasonId = ProfileMgr.AirbaseProfile.SeasonId;
            // The icon name is built from the current season id, so season 3 gives
            // "SeasonTag_Num_3".
            SeasonNumIcon = $"SeasonTag_Num_{seasonId}";

            // Defense facilities use a per-CfgId limit and a count with the flag false. All other
            // facilities use the common-type limit and pass true to GetFacilityCount.
            if (cfgData.IsDefenseFacility(CfgId))
            {
                //防空设施固定数量
                BuildLimitCnt = cfgData.GetLimitCount(CfgId);
                BuildCount = ProfileMgr.AirbaseProfile.GetFacilityCount(CfgId, false);
            }
            else
            {
                BuildLimitCnt = cfgData.GetBasicFacilityCommonTypeCount(CfgId);
                BuildCount = ProfileMgr.AirbaseProfile.GetFacilityCount(CfgId, true);
            }

            //可建造状态需要显示建造/升级所需材料
            if (BuildState == 1)
            {
                // Each upgrade cost fills the CostList entry at index i, which GetItem reuses or
                // creates. When the loop ends, i holds the number of costs written.
                var upgradeNeed = facilityData.NextLevelConfig?.UpgradeNeed;
                var i = 0;
                if (upgradeNeed != null)
                {
                    foreach (var cost in upgradeNeed)
                    {
                        var item = UIBindingHelper.GetItem<CostResModel>(i++, CostList);
                        item.Icon = UIDataUtils.GetRewardIcon(cost.CostType);
                        item.Val = cost.CostValue;
                        item.MoneyEnough = ResHelper.IsResEnough(cost);
                    }
                }

                // Drops entries past index i, so costs left over from an earlier SetUp with more
                // entries disappear. A null UpgradeNeed leaves i at 0, which empties the list and
                // makes IsFree true.
                PageHepler.RemoveMoreoutItem(i, CostList);
                IsFree = i <= 0;
                // The "newly unlocked" mark is shown only for an entry that is not a real facility
                // and that the local profile flags as newly unlocked.
                UnlockNewly = !facilityData.IsRealFacility && ProfileMgr.LocalUserProfile.IsAirbaseUnlockedNewly(facilityData.CfgId);
            }
            else
            {
                // In every state other than 1, only UnlockNewly is cleared. CostList and IsFree
                // keep whatever values an earlier SetUp left.
                UnlockNewly = false;
            }   
        }

        /// <summary>
        /// 计算设施状态，顺便判断是否被锁定
        /// </summary>
        private int RefreshState(AirbaseFacilityData facilityData)
        {
            // The reason and reasonValue outputs are only used when the state matches none of the
            // cases below.
            var state = facilityData.GetBuildState(out var reason, out var reasonValue);

            // CanBuild through NeedRebuild map to 1 through 5. Any other state falls to default,
            // which returns 0 and picks a lock message.
            switch (state)
            {
                case AirbaseFacilityBuildState.CanBuild:
                    return 1;
                case AirbaseFacilityBuildState.Building:
                    return 2;
                case AirbaseFacilityBuildState.Rebuilding:
                    return 3;
                case AirbaseFacilityBuildState.AlreadyBuild:
                    return 4;
                case AirbaseFacilityBuildState.NeedRebuild:
                    return 5;
                default:
                    {
                        // reasonValue is formatted into the level templates. For None, and for any
                        // reason not listed, LockTip is left as it was.
                        switch (reason)
                        {
                            case AirbaseFacilityUpgradeBlockReason.CenterLevel:
                                LockTip = LanguageManager.GetValue("NeedCenterLevelTip", reasonValue);
                                break;
                            case AirbaseFacilityUpgradeBlockReason.ResearchLevel:
                                LockTip = LanguageManager.GetValue("需要项目研发等级{0}", reasonValue);
                                break;
                            case AirbaseFacilityUpgradeBlockReason.NotResearch:
                                LockTip = LanguageManager.GetValue("ResearchLocked");
                                break;
                            case AirbaseFacilityUpgradeBlockReason.None:
                                break;
                        }

                        return 0;
                    }
            }
        }

        /// <summary>
        /// 点击赛季设施图标
        /// </summary>
        void OnTapSeasonTag()
        {
            // The bubble's message is formatted with the current season id, and its title is a
            // fixed localized string.
            var title = LanguageManager.GetValue("ResName_SeasonBuilding");
            var msg = LanguageManager.GetValue("Desc_SeasonBuilding", ProfileMgr.AirbaseProfile.SeasonId);
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightUp, PageParam.Hash("title", title, "msg", msg));
        }

        void OnTapInfo()
        {
            // The bubble has only a message, looked up by the facility's type rather than its
            // config id.
            var desc = LocalizeUtils.GetAirbaseFacilityDesc(FacilityData.FacilityType);
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightUp, PageParam.Hash("msg", desc));
        }
    }
}
