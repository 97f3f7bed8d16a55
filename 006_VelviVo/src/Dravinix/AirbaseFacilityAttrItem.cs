/*
 * Builds one attribute row for an airbase facility panel: a name, a value, an icon, an increment
 * or buff text and a tooltip, all pushed into bound properties that the UI reads. Init is the only
 * entry point that fills the row. It looks up the facility's config at the given level and the
 * next level. GetIconAndKey picks localization keys and an icon, and GetDataVal pulls the raw
 * number for the attribute type. Local formatters turn that number into display text.
 * RefreshPerSec, OnTapIcon and OnTapUnlockDesc act later on the AttrType, Desc and FacilityId that
 * Init stored.
 */
using BindingCore;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix
{
    /// <summary>
    /// Each public display property reads and writes a private binding Property, so the backing
    /// fields below hold the state the UI binds to.
    /// </summary>
    public class AirbaseFacilityAttrItem : ItemContext
    {
        public string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value, false); }
        public string Data { get => _privateDataProperty.GetValue(); set => _privateDataProperty.SetValue(value, false); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, false); }
        public string Add { get => _privateAddProperty.GetValue(); set => _privateAddProperty.SetValue(value, false); }
        /// <summary>
        /// The state is kept as an int in the binding and cast back to the enum on read, so every
        /// enum value must round-trip through int unchanged.
        /// </summary>
        public AirbaseFacilityAttrState State { get => (AirbaseFacilityAttrState)_privateStateProperty.GetValue(); set => _privateStateProperty.SetValue((int)value, false); }
        public bool ShowLine { get => _privateShowLineProperty.GetValue(); set => _privateShowLineProperty.SetValue(value, false); }
        public bool IsTechNodeAttr { get => _privateIsTechNodeAttrProperty.GetValue(); set => _privateIsTechNodeAttrProperty.SetValue(value, false); }
        public string IconFacility { get => _privateIconFacilityProperty.GetValue(); set => _privateIconFacilityProperty.SetValue(value, false); }

        /// <summary>
        /// Tooltip text set by Init and shown by OnTapIcon; it is not bound to the UI directly.
        /// </summary>
        private string Desc { get; set; }
        /// <summary>
        /// Remembered by Init so that RefreshPerSec and OnTapIcon can branch on the attribute after
        /// Init returns.
        /// </summary>
        private AirbaseFacilityAttrType AttrType { get; set; }
        /// <summary>
        /// Raw facility id stored by Init; OnTapUnlockDesc maps it to a facility type for its
        /// description bubble.
        /// </summary>
        public int FacilityId { get; set; }

        private readonly Property<string> _privateNameProperty = new();
        private readonly Property<string> _privateDataProperty = new();
        private readonly Property<string> _privateIconProperty = new();
        private readonly Property<string> _privateAddProperty = new();
        private readonly Property<int> _privateStateProperty = new();
        private readonly BoolProperty _privateShowLineProperty = new();
        private readonly Property<bool> _privateIsTechNodeAttrProperty = new();
        private readonly Property<string> _privateIconFacilityProperty = new();

        /// <summary>
        /// Maps an attribute type to a name key, a description key and an icon sprite name. All
        /// three outputs start empty, so a case that skips one leaves it empty. The ProduceSpeed
        /// cases leave the icon empty, and Init sets it from the produced resource.
        /// GlobalPropertyPlusPower sets only the icon, and Init takes its name and text from the
        /// buff id instead of keys. config is read only in that buff case.
        /// </summary>
        private void GetIconAndKey(AirbaseFacilityAttrType attrType, AirbaseFacilityConfig config, out string nameKey, out string descKey, out string iconName)
        {
            nameKey = string.Empty;
            descKey = string.Empty;
            iconName = string.Empty;

            switch (attrType)
            {
                case AirbaseFacilityAttrType.Health:
                    nameKey = "bdPro_ArmorValue";
                    descKey = "ArmorValue_Desc";
                    iconName = "Airbase_Attribute_zjia";
                    break;
                case AirbaseFacilityAttrType.StorageLimitJS:
                    nameKey = "bdPro_Storagelimit";
                    descKey = "StorageLimit_Desc";
                    // The three storage-limit types share name and description keys and differ
                    // only in the cost sprite id passed here; Init later chooses the matching
                    // resource name for the description.
                    iconName = UIDataUtils.GetCostSprite("JS");
                    break;
                case AirbaseFacilityAttrType.StorageLimitGC:
                    nameKey = "bdPro_Storagelimit";
                    descKey = "StorageLimit_Desc";
                    iconName = UIDataUtils.GetCostSprite("GC");
                    break;
                case AirbaseFacilityAttrType.StorageLimitSY:
                    nameKey = "bdPro_Storagelimit";
                    descKey = "StorageLimit_Desc";
                    iconName = UIDataUtils.GetCostSprite("SY");
                    break;
                case AirbaseFacilityAttrType.MineFieldDamage:
                    nameKey = "bdPro_MaxDisplay";
                    descKey = "MaxDisplay_Desc";
                    iconName = "Airbase_Attribute_zdfx";
                    break;
                case AirbaseFacilityAttrType.DailyDetectCount:
                    nameKey = "bdPro_MostDiscovered";
                    descKey = "MostDiscovered_Desc";
                    iconName = "Airbase_Attribute_mrfx";
                    break;
                case AirbaseFacilityAttrType.AttackCountdown:
                    nameKey = "bdPro_InvasionCountdown";
                    descKey = "InvasionCountdown_Desc";
                    iconName = "Airbase_Attribute_rqdjs";
                    break;
                // No icon is set for either produce-speed type; Init overwrites Icon from the
                // config's ProduceResId, so an icon set here would be replaced anyway.
                case AirbaseFacilityAttrType.ProduceSpeedAttrJS:
                    nameKey = "bdPro_CapacityNumber";
                    descKey = "CapacityNumber_Desc";
                    break;
                case AirbaseFacilityAttrType.ProduceSpeedAttrGC:
                    nameKey = "bdPro_CapacityNumber";
                    descKey = "CapacityNumber_Desc";
                    break;
                case AirbaseFacilityAttrType.ProduceStorageLimit:
                    nameKey = "bdPro_MaximumCapacity";
                    descKey = "MaximumCapacity_Desc";
                    iconName = "Airbase_Attribute_zdrl";
                    break;
                case AirbaseFacilityAttrType.AirbaseTechLevel:
                    nameKey = "bdPro_DevelopmentLevel";
                    descKey = "DevelopmentLevel_Desc";
                    iconName = UIDataUtils.GetCostSprite("AirbaseTech");
                    break;
                case AirbaseFacilityAttrType.ProtectionCoefficient:
                    nameKey = "LootingProtection";
                    descKey = "Protection_Desc2";
                    iconName = "Airbase_Attribute_ldbh";
                    break;
                case AirbaseFacilityAttrType.FixedProtectionCoefficient:
                    nameKey = "FixedProtection";
                    descKey = "Protection_Desc1";
                    iconName = "Airbase_Attribute_baohu";
                    break;
                case AirbaseFacilityAttrType.PowerSupplyStorage:
                    nameKey = "bdPro_PowerSupport";
                    descKey = "PowerSupport_Desc";
                    iconName = "Icon_AirBase_Electric";
                    break;
                case AirbaseFacilityAttrType.GunLethality:
                    nameKey = "bdPro_Lethality";
                    descKey = "Lethality_Desc";
                    iconName = "Airbase_Attribute_ssl";
                    break;

                case AirbaseFacilityAttrType.GunRange:
                    nameKey = "swpPro_Range";
                    descKey = "Range_Desc";
                    iconName = "Airbase_Attribute_sc";
                    break;
                case AirbaseFacilityAttrType.GlobalPropertyPlusPower:
                    // The buff attribute icon comes from the buff config by BuffId, so this case
                    // depends on config being non-null.
                    iconName = CfgDataCollection.GetAirbaseBuffCfgData().GetBuffAttrIcon(config.BuffId);
                    break;
                case AirbaseFacilityAttrType.DeployAircraftLevel:
                    nameKey = "dpPro_DeployAircraftLevel";
                    descKey = "DeployAircraftLevel_Desc";
                    iconName = "Airbase_Attribute_kbsfwfjjb";
                    break;
                case AirbaseFacilityAttrType.DeployAircraftNumber:
                    nameKey = "dpPro_DeployAircraftNumber";
                    descKey = "DeployAircraftNumber_Desc";
                    iconName = "Airbase_Attribute_kbsfwfjsl";
                    break;
                case AirbaseFacilityAttrType.AvailableWeapons:
                    nameKey = "AvailableWeapons";
                    descKey = "AvailableWeapons_Desc";
                    iconName = "Airbase_Attribute_ksywqzl";
                    break;
                case AirbaseFacilityAttrType.CombatAircraftLevel:
                    nameKey = "CombatAircraftLevel";
                    descKey = "CombatAircraftLevel_Desc";
                    iconName = "Airbase_Attribute_kbsfwfjjb";
                    break;
                case AirbaseFacilityAttrType.CombatAircraftNumber:
                    nameKey = "CombatAircraftNumber";
                    descKey = "CombatAircraftNumber_Desc";
                    iconName = "Airbase_Attribute_kbsfwfjsl";
                    break;
                case AirbaseFacilityAttrType.Combatweapontype:
                    nameKey = "CombatWeapontype";
                    descKey = "CombatWeapontype_Desc";
                    iconName = "Airbase_Attribute_ksywqzl";
                    break;

                case AirbaseFacilityAttrType.GunFiringInterval:
                    nameKey = "swpPro_FiringInterval";
                    descKey = "FiringInterval_Desc";
                    iconName = "Airbase_Attribute_fsjg";
                    break;
                case AirbaseFacilityAttrType.MissileLethality:
                    nameKey = "bdPro_Lethality";
                    descKey = "Lethality_Desc";
                    iconName = "Airbase_Attribute_ssl";
                    break;
                case AirbaseFacilityAttrType.MissileRange:
                    nameKey = "swpPro_Range";
                    descKey = "Range_Desc";
                    iconName = "Airbase_Attribute_sc";
                    break;
                case AirbaseFacilityAttrType.MissileTrackingAbility:
                    nameKey = "bdPro_TrackingAbility";
                    descKey = "TrackingAbility_Desc";
                    iconName = "Airbase_Attribute_gznl";
                    break;
                case AirbaseFacilityAttrType.DefenseShieldStrength:
                    nameKey = "swpPro_ShieldStrength";
                    descKey = "ShieldStrength_Desc";
                    iconName = "Airbase_Attribute_hdqd";
                    break;
                case AirbaseFacilityAttrType.LionLevel:
                    nameKey = "swpPro_Damage Enhancement";
                    descKey = "Damage Enhancement_Desc";
                    iconName = "Airbase_Attribute_shqh";
                    break;
                case AirbaseFacilityAttrType.BonusToAttack:
                    nameKey = "swpPro_bonustoattack";
                    descKey = "bonustoattack_Desc";
                    iconName = "Airbase_Attribute_dgjxzjshjc";
                    break;
                case AirbaseFacilityAttrType.Bonustodefense:
                    nameKey = "swpPro_bonustodefense";
                    descKey = "bonustodefense_Desc";
                    iconName = "Airbase_Attribute_dfyxzjshjc";
                    break;
                case AirbaseFacilityAttrType.ReduceStability:
                    nameKey = "swpPro_Reducesagile";
                    descKey = "Reducesagile_Desc";
                    iconName = "Airbase_Attribute_smjxzjmjjd";
                    break;
                case AirbaseFacilityAttrType.DroneReducesstability:
                    nameKey = "swpPro_ReduceManeuver";
                    descKey = "ReduceManeuver_Desc";
                    iconName = "Airbase_Attribute_jdjgfjsd";
                    break;
                case AirbaseFacilityAttrType.CostPower:
                    nameKey = "bdPro_CostPower";
                    descKey = "CostPower_Desc";
                    iconName = "Icon_AirBase_Electric";
                    break;
                case AirbaseFacilityAttrType.RepairSpeed:
                    nameKey = "bdPro_RepairSpeed";
                    descKey = "RepairSpeed_Desc";
                    iconName = "Airbase_Attribute_wxsd";
                    break;
                case AirbaseFacilityAttrType.WeaponFailureProb:
                    nameKey = "bdPro_WeaponFailure";
                    descKey = "WeaponFailure_Desc";
                    iconName = "Airbase_Attribute_wqsx";
                    break;
                case AirbaseFacilityAttrType.ArmorReinforcementRatio:
                    nameKey = "bdPro_ArmorReinforcement";
                    descKey = "ArmorReinforcement_Desc";
                    iconName = "Airbase_Attribute_jgzj";
                    break;
                // These two types build their keys from the enum name, like the default case, but
                // use a fixed icon instead of one derived from the name.
                case AirbaseFacilityAttrType.FortressOrder:
                    nameKey = $"bdPro_{attrType}";
                    descKey = $"{attrType}_Desc";
                    iconName = "Airbase_Attribute_fssl";
                    break;
                case AirbaseFacilityAttrType.MilitaryUnitLevel:
                    nameKey = $"bdPro_{attrType}";
                    descKey = $"{attrType}_Desc";
                    iconName = "Airbase_Attribute_wrjdj";
                    break;
                default:
                    // Fallback for any type without its own case: the enum member's name is
                    // spliced into each key. For a member named X this gives "bdPro_X", "X_Desc"
                    // and "Airbase_Attribute_X", so adding an enum member needs matching
                    // localization and sprite entries under those names.
                    nameKey = $"bdPro_{attrType}";
                    descKey = $"{attrType}_Desc";

                    // icon
                    iconName = $"Airbase_Attribute_{attrType}";
                    break;
            }
        }

        /// <summary>
        /// Fills every bound property for one attribute row from the facility id, its current level
        /// and the display state. The next level is clamped to the max level, so at max level
        /// nextConfig is the same as config and every Add difference works out to zero, which
        /// leaves Add empty. If the current level has no config, activeConfig falls back to the
        /// next level for name, value and icon.
        /// </summary>
        public void Init(AirbaseFacilityAttrType attrType, int facilityId, int level, AirbaseFacilityAttrState state)
        {
            FacilityId = facilityId;
            // The facility id is first turned into a config id. All lookups use that id, and it is
            // also cast to AirbaseFacilityType below, so config ids are assumed to match enum
            // values.
            var facilityCfgId = AirbaseFacilityTypeUtils.GetFacilityCfgId(facilityId);
            var config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityCfgId, level);
            var maxLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetMaxLevel(facilityCfgId);
            // With level 3 and max 5, nextLevel is 4. With level 5 and max 5, it stays 5.
            var nextLevel = Mathf.Min(level + 1, maxLevel);
            var nextConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityCfgId, nextLevel);
            var activeConfig = config ?? nextConfig;
            // facilityType is used only by the Buff branch, both to exclude the FilterCenter from
            // its own buff and to look up the buff id.
            var facilityType = (AirbaseFacilityType)facilityCfgId;

            State = state;
            ShowLine = true;
            AttrType = attrType;
            // The icon set here is provisional; the produce-speed case below replaces it.
            GetIconAndKey(attrType, activeConfig, out string nameKey, out string descKey, out string iconName);
            Icon = iconName;

            // Turns the raw value into the main Data text, captured over attrType. It differs from
            // GetAttrDesc in three ways: it adds a leading plus to positive global buffs, blanks
            // the tech level, and lists every aircraft category up to the current one instead of
            // only the current one.
            string GetDataDesc(float val)
            {
                switch (attrType)
                {
                    case AirbaseFacilityAttrType.GlobalPropertyPlusPower:
                        if (val > 0f)
                        {
                            return "+" + GetAttrDesc(val);
                        }
                        return GetAttrDesc(val);

                    case AirbaseFacilityAttrType.AirbaseTechLevel:
                        return string.Empty;

                    case AirbaseFacilityAttrType.DeployAircraftLevel:
                    case AirbaseFacilityAttrType.CombatAircraftLevel:
                        // The value is a 1-based category count, so it is shifted to a 0-based
                        // PlaneCategory index. A value of 3 gives index 2, and the loop joins the
                        // names of categories 0, 1 and 2 with slashes. A value of 0 gives index
                        // -1, the loop never runs, and the result is empty.
                        var planeCategory = (PlaneCategory)((int)val - 1);
                        var planeCategoryStr = string.Empty;
                        for (var i = 0; i <= (int)planeCategory; i++)
                        {
                            planeCategoryStr += $"{(PlaneCategory)i}/";
                        }
                        // Trimming removes the trailing slash left by the last loop iteration.
                        return planeCategoryStr.TrimEnd('/');

                    default:
                        return GetAttrDesc(val);
                }
            }

            // 转换数据
            string GetAttrDesc(float val)
            {
                switch (attrType)
                {
                    case AirbaseFacilityAttrType.GlobalPropertyPlusPower:
                    case AirbaseFacilityAttrType.ProtectionCoefficient:
                    case AirbaseFacilityAttrType.LionLevel:
                    case AirbaseFacilityAttrType.FixedProtectionCoefficient:
                        return Extensions.ToPercentString(val);

                    case AirbaseFacilityAttrType.DeployAircraftLevel:
                    case AirbaseFacilityAttrType.CombatAircraftLevel:
                        return ((PlaneCategory)((int)val - 1)).ToString();

                    default:
                        return PostHandleData(attrType, val);
                }
            }

            // 属性名称
            switch (attrType)
            {
                // The global buff has no name or description keys from GetIconAndKey, so both
                // texts come from the buff id on the active config.
                case AirbaseFacilityAttrType.GlobalPropertyPlusPower:
                    Name = LocalizeUtils.GetAirbaseBuffName(activeConfig.BuffId);
                    Desc = LocalizeUtils.GetAirbaseBuffDesc(activeConfig.BuffId);
                    break;

                // 生成速度
                case AirbaseFacilityAttrType.ProduceSpeedAttrJS:
                case AirbaseFacilityAttrType.ProduceSpeedAttrGC:
                    // The localized resource name is passed as a format argument into both the
                    // name and the description, so one key pair serves every produced resource.
                    var resName = LocalizeUtils.GetRewardResName(activeConfig.ProduceResId);
                    Name = LanguageManager.GetValue(nameKey, resName);
                    // The "XP" resource gets a fixed sprite; any other resource id uses its cost
                    // sprite.
                    Icon = activeConfig.ProduceResId == "XP" ? "Icon_Chip_2" : UIDataUtils.GetCostSprite(activeConfig.ProduceResId);
                    Desc = LanguageManager.GetValue(descKey, resName);
                    break;

                case AirbaseFacilityAttrType.StorageLimitJS:
                case AirbaseFacilityAttrType.StorageLimitGC:
                case AirbaseFacilityAttrType.StorageLimitSY:
                    // The resource id is chosen again from the storage type so the shared
                    // description can name the resource. The discard arm is unreachable inside
                    // these three cases.
                    var costId = attrType switch
                    {
                        AirbaseFacilityAttrType.StorageLimitJS => "JS",
                        AirbaseFacilityAttrType.StorageLimitGC => "GC",
                        AirbaseFacilityAttrType.StorageLimitSY => "SY",
                        _ => string.Empty
                    };
                    Name = LanguageManager.GetValue(nameKey);
                    // The key is written out literally here, but it is the same key GetIconAndKey
                    // returns for all three storage types.
                    Desc = LanguageManager.GetValue("StorageLimit_Desc", LocalizeUtils.GetRewardResName(costId));
                    break;

                case AirbaseFacilityAttrType.ProduceStorageLimit:
                    var resName2 = LocalizeUtils.GetRewardResName(activeConfig.ProduceResId);
                    Name = LanguageManager.GetValue(nameKey); // bdPro_MaximumCapacity
                    Desc = LanguageManager.GetValue(descKey, resName2);
                    break;

                case AirbaseFacilityAttrType.ProtectionCoefficient:
                    Name = LanguageManager.GetValue(nameKey);
                    // The percent text of the active config's BuffVal is passed twice because the
                    // description string takes it as two format arguments.
                    var percentVal = Extensions.ToPercentString(activeConfig.BuffVal);
                    Desc = LanguageManager.GetValue(descKey, percentVal, percentVal);
                    break;
                case AirbaseFacilityAttrType.FixedProtectionCoefficient:
                    Name = LanguageManager.GetValue(nameKey);
                    Desc = LanguageManager.GetValue(descKey);
                    break;
                default:
                    Name = LanguageManager.GetValue(nameKey);
                    Desc = LanguageManager.GetValue(descKey);
                    break;
            }

            // 属性数据
            var dataVal = GetDataVal(attrType, activeConfig);
            Data = GetDataDesc(dataVal);

            // 增量或buff加成
            switch (state)
            {
                case AirbaseFacilityAttrState.None:
                    Add = string.Empty;
                    break;
                // The increment shown is the next level's value minus the current one, computed
                // per attribute. Unlike the main value, these reads go to config and nextConfig
                // directly, not activeConfig, so this state expects the current level to have a
                // config.
                case AirbaseFacilityAttrState.Add:
                    float addVal;
                    switch (attrType)
                    {
                        case AirbaseFacilityAttrType.Health:
                            addVal = nextConfig.Hp - config.Hp;
                            break;
                        case AirbaseFacilityAttrType.StorageLimitJS:
                            addVal = nextConfig.GetStorageLimit("JS") - config.GetStorageLimit("JS");
                            break;
                        case AirbaseFacilityAttrType.StorageLimitGC:
                            addVal = nextConfig.GetStorageLimit("GC") - config.GetStorageLimit("GC");
                            break;
                        case AirbaseFacilityAttrType.StorageLimitSY:
                            addVal = nextConfig.GetStorageLimit("SY") - config.GetStorageLimit("SY");
                            break;
                        case AirbaseFacilityAttrType.ProduceSpeedAttrJS:
                        case AirbaseFacilityAttrType.ProduceSpeedAttrGC:
                            addVal = nextConfig.ProduceSpeed - config.ProduceSpeed;
                            break;
                        case AirbaseFacilityAttrType.ProduceStorageLimit:
                            // The resource id comes from activeConfig but is applied to both
                            // levels, so both are assumed to produce the same resource.
                            addVal = nextConfig.GetStorageLimit(activeConfig.ProduceResId) - config.GetStorageLimit(activeConfig.ProduceResId);
                            break;
                        #region 炮和导弹特殊处理

                        case AirbaseFacilityAttrType.GunLethality:
                            addVal = nextConfig.GunAttr.damage - config.GunAttr.damage;
                            break;
                        case AirbaseFacilityAttrType.GunRange:
                            addVal = nextConfig.GunAttr.fireRange - config.GunAttr.fireRange;
                            break;
                        case AirbaseFacilityAttrType.GunFiringInterval:
                            addVal = nextConfig.GunAttr.frequency - config.GunAttr.frequency;
                            break;

                        case AirbaseFacilityAttrType.MissileLethality:
                            addVal = nextConfig.MissileAttr.damage - config.MissileAttr.damage;
                            break;
                        case AirbaseFacilityAttrType.MissileRange:
                            addVal = nextConfig.MissileAttr.lockRange - config.MissileAttr.lockRange;
                            break;
                        case AirbaseFacilityAttrType.MissileTrackingAbility:
                            addVal = nextConfig.MissileAttr.traceAbility - config.MissileAttr.traceAbility;
                            break;

                        case AirbaseFacilityAttrType.DeployAircraftLevel:
                        case AirbaseFacilityAttrType.CombatAircraftLevel:
                            // For aircraft levels the increment is not a difference but the new
                            // category number. It is shown only when the category changes. Going
                            // from 2 to 3 gives addVal 3, which GetAttrDesc formats as "+" and the
                            // name of PlaneCategory 2. Staying at 2 gives 0, which hides the text.
                            var beforeAddPlaneCategory = (int)GetDataVal(attrType, config);
                            var afterAddPlaneCategory = (int)GetDataVal(attrType, nextConfig);
                            if (beforeAddPlaneCategory == afterAddPlaneCategory)
                            {
                                addVal = 0f;
                            }
                            else
                            {
                                addVal = afterAddPlaneCategory;
                            }
                            break;
                        #endregion

                        case AirbaseFacilityAttrType.AttackCountdown:
                            // The countdown has no level increment, so zero keeps Add empty.
                            addVal = 0f;
                            break;

                        case AirbaseFacilityAttrType.AirbaseTechLevel:
                        case AirbaseFacilityAttrType.MilitaryUnitLevel:
                            // Both of these always show an increment of one level, whatever the
                            // configs hold.
                            addVal = 1f;
                            break;

                        default:
                            addVal = GetDataVal(attrType, nextConfig) - GetDataVal(attrType, config);
                            break;
                    }

                    // Rounding to two decimals removes float noise from the subtraction, so a tiny
                    // residue becomes exactly 0 and is hidden by the zero check below.
                    addVal = (float)System.Math.Round(addVal, 2);
                    // Positive increments get a plus sign, zero gives empty text, and negative
                    // increments use the formatter's own output, for example a shorter firing
                    // interval.
                    Add = addVal > 0 ? "+" + GetAttrDesc(addVal) :
                        addVal == 0 ? string.Empty : $"{GetAttrDesc(addVal)}";
                    break;
                case AirbaseFacilityAttrState.Buff:
                    // The buff is a multiplier summed from the sources below and then applied to
                    // the displayed value. Types without a case here start at zero and can only
                    // get the profile buff added below.
                    var totalBuff = 0f;
                    switch (attrType)
                    {
                        case AirbaseFacilityAttrType.ProduceSpeedAttrGC:
                        case AirbaseFacilityAttrType.ProduceSpeedAttrJS:
                            // Produce-speed buffs are read from the profile by attribute type,
                            // unlike the buff-id lookup below.
                            totalBuff = ProfileMgr.AirbaseProfile.GetBuff(attrType);
                            break;
                        case AirbaseFacilityAttrType.GunLethality:
                        case AirbaseFacilityAttrType.MissileLethality:
                            // 增幅站 - 增加我方导弹或炮台伤害
                            var selfFacility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(facilityId);
                            var facility = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.DamageIncreaseFacility);
                            // The damage booster counts only when it exists and is alive, and when
                            // this facility is found on the site and lies in attack support range.
                            // Its configured BuffVal at its own level is then used.
                            if (facility != null && facility.IsAlive && selfFacility != null && selfFacility.IsInAttackSupportRange())
                            {
                                var buffConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(AirbaseFacilityType.DamageIncreaseFacility, facility.Level);
                                if (buffConfig != null)
                                {
                                    totalBuff = buffConfig.BuffVal;
                                }
                            }
                            break;
                        case AirbaseFacilityAttrType.Health:
                            var filterCenterSiteSelfFacility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(facilityId);
                            var filterCenterFacility = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.FilterCenter);
                            // The filter center's health buff applies to any other facility found
                            // on the site while the center is alive. It is skipped for the filter
                            // center itself.
                            if (filterCenterFacility?.IsAlive == true && filterCenterSiteSelfFacility != null
                                && facilityType != AirbaseFacilityType.FilterCenter)
                            {
                                var buffConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(AirbaseFacilityType.FilterCenter, filterCenterFacility.Level);
                                if (buffConfig != null)
                                {
                                    totalBuff = buffConfig.BuffVal;
                                }
                            }
                            break;
                    }
                    // A configured buff id for this facility and attribute adds the player's
                    // matching profile buff on top of any source above. An id of zero or below
                    // means none is configured.
                    var buffAttrId = CfgDataCollection.GetAirbaseFacilityCfgData().GetBuffId(facilityType, attrType);
                    if (buffAttrId > 0)
                    {
                        totalBuff += ProfileMgr.AirbaseProfile.GetBuff(buffAttrId);
                    }
                    // The bonus is the displayed value times the summed multiplier, rounded to
                    // four decimals. With a value of 200 and a multiplier of 0.15, buffVal is 30
                    // and Add becomes "+30". This goes through PostHandleData rather than
                    // GetAttrDesc, so even percent-type attributes show a plain number here.
                    var buffVal = (float)System.Math.Round(dataVal * totalBuff, 4);
                    var buffDesc = PostHandleData(attrType, buffVal);
                    Add = buffVal > 0 ? "+" + buffDesc :
                        buffVal == 0 ? string.Empty : buffDesc;
                    break;
            }

            // 每秒刷新
            RefreshPerSec();
        }

        /// <summary>
        /// Reads the raw number behind an attribute from one level's config. The Add branch calls
        /// it for two levels and subtracts the results, so each case must return values that are
        /// comparable across levels. Types without a case fall back to BuffVal.
        /// </summary>
        private float GetDataVal(AirbaseFacilityAttrType attrType, AirbaseFacilityConfig config)
        {
            switch (attrType)
            {
                case AirbaseFacilityAttrType.Health:
                    return config.Hp;
                case AirbaseFacilityAttrType.StorageLimitJS:
                    return config.GetStorageLimit("JS");
                case AirbaseFacilityAttrType.StorageLimitGC:
                    return config.GetStorageLimit("GC");
                case AirbaseFacilityAttrType.StorageLimitSY:
                    return config.GetStorageLimit("SY");

                case AirbaseFacilityAttrType.ProduceSpeedAttrJS:
                    return config.ProduceSpeed;
                case AirbaseFacilityAttrType.ProduceSpeedAttrGC:
                    return config.ProduceSpeed;
                case AirbaseFacilityAttrType.ProduceStorageLimit:
                    return config.GetStorageLimit(config.ProduceResId);

                case AirbaseFacilityAttrType.AirbaseTechLevel:
                    // The tech level has no numeric value here, and GetDataDesc blanks its text
                    // anyway.
                    return 0;

                case AirbaseFacilityAttrType.AttackCountdown:
                    // The real countdown comes from the profile in RefreshPerSec, so the config
                    // supplies nothing.
                    return 0f;

                case AirbaseFacilityAttrType.GunLethality:
                    if(config.Id == 12301)
                        return config.BuffVal;
                    return config.GunAttr.damage;
                case AirbaseFacilityAttrType.GunRange:
                    return config.GunAttr.fireRange;
                case AirbaseFacilityAttrType.GunFiringInterval:
                    return config.GunAttr.frequency;
                case AirbaseFacilityAttrType.MissileLethality:
                    return config.MissileAttr.damage;
                case AirbaseFacilityAttrType.MissileRange:
                    return config.MissileAttr.lockRange;
                case AirbaseFacilityAttrType.MissileTrackingAbility:
                    return config.MissileAttr.traceAbility;

                case AirbaseFacilityAttrType.CombatAircraftLevel:
                    return config.GetConfigPlaneCategory();
                case AirbaseFacilityAttrType.DeployAircraftLevel:
                    return config.GetConfigPlaneCategory();

                case AirbaseFacilityAttrType.CombatAircraftNumber:
                    return config.GetConfigPlaneCount();
                case AirbaseFacilityAttrType.DeployAircraftNumber:
                    return config.GetConfigPlaneCount();

                case AirbaseFacilityAttrType.AvailableWeapons:
                    return config.GetWeaponCategory();
                case AirbaseFacilityAttrType.Combatweapontype:
                    return config.GetWeaponCategory();

                case AirbaseFacilityAttrType.CostPower:
                    return config.CostPower;
                case AirbaseFacilityAttrType.MineFieldDamage:
                    // Both of these index into BuffValues and return 0 when the array is too
                    // short, so a config with fewer entries shows zero rather than throwing.
                    return config.BuffValues.Length > 0 ? config.BuffValues[0] : 0f;

                case AirbaseFacilityAttrType.DailyDetectCount:
                    return config.BuffValues.Length > 1 ? config.BuffValues[1] : 0;

                case AirbaseFacilityAttrType.FixedProtectionCoefficient:
                    // The fixed protection is a constant, not read from config, and it is shown as
                    // a percent through GetAttrDesc.
                    return 0.1f;

                case AirbaseFacilityAttrType.MilitaryUnitLevel:
                    return config.Level;

                default:
                    return config.BuffVal;
            }
        }

        /// <summary>
        /// Only the attack-countdown row changes here, and every other type returns without
        /// touching Data. It is public, so it can be called again after Init to keep the countdown
        /// current.
        /// </summary>
        public void RefreshPerSec()
        {
            // attack countdown, or show --
            if (AttrType == AirbaseFacilityAttrType.AttackCountdown)
            {
                var countdown = ProfileMgr.MapBuildingProfile.GetAirbaseAttackCountdown();
                // A negative countdown shows "--". Zero shows the time left until tomorrow from
                // TimeManager. Any positive number is formatted as a duration.
                Data = countdown switch
                {
                    < 0 => "--",
                    0 => TimeFormatter.FormatTime(MonoSingleton<TimeManager>.Inst.SecondsToTomorrow),
                    _ => TimeFormatter.FormatTime(countdown)
                };
            }
        }

        /// <summary>
        /// Opens the general bubble with the tooltip Desc that Init built. Left alignment is
        /// requested only for the looting-protection attribute.
        /// </summary>
        public void OnTapIcon()
        {
            var alignLeft = AttrType == AirbaseFacilityAttrType.ProtectionCoefficient;
            MonoSingletonAC<VelviVo.BubbleManager>.Inst.Show("GeneralBubble", VelviVo.BubbleDirection.Down,
                PageParam.Hash("title", string.Empty, "msg", Desc, "alignLeft", alignLeft));
        }

        /// <summary>
        /// Shows the facility's own description, mapped from FacilityId, rather than this
        /// attribute's tooltip.
        /// </summary>
        public void OnTapUnlockDesc()
        {
            var facilityType = AirbaseFacilityTypeUtils.GetFacilityType(FacilityId);
            MonoSingletonAC<VelviVo.BubbleManager>.Inst.Show("GeneralBubble", VelviVo.BubbleDirection.Down,
                PageParam.Hash("title", string.Empty, "msg", LocalizeUtils.GetAirbaseFacilityDesc(facilityType)));
        }

        /// <summary>
        /// The three storage limits and the JS produce speed are abbreviated through GetNumberAbbr
        /// with 4 passed as its second argument. The GC produce speed is not in this list and falls
        /// to the plain format.
        /// </summary>
        private string PostHandleData(AirbaseFacilityAttrType attrType, float data)
        {
            if (attrType is AirbaseFacilityAttrType.StorageLimitJS or AirbaseFacilityAttrType.StorageLimitGC
                or AirbaseFacilityAttrType.StorageLimitSY or AirbaseFacilityAttrType.ProduceSpeedAttrJS)
            {
                return LocalizeUtils.GetNumberAbbr(data, 4);
            }
            else
            {
                // "0.####" keeps at most four decimals and drops trailing zeros: 12.5 stays
                // "12.5", 3 becomes "3", and 0.123456 becomes "0.1235".
                return data.ToString("0.####");
            }
        }
    }
}
