/*
 * Fills one reward icon cell from a RewardContentItem and keeps each value it shows in a UIBinding
 * property. SetUp reads k1 to set the type flags and to choose between Icon and FJIcon. It then
 * dispatches on k1, and on k2 for "R", to a SetUp_ helper that fills Name, NameColor and the
 * type-specific values such as PlaneCode, ChestId, Category or the equipment attribute text.
 * OnTapInfo and Click act only on the flags and codes that SetUp left behind, so SetUp has to run
 * first. SetUp writes only the values its branch touches, so PlaneCode, ChestId and Category keep
 * whatever an earlier call set.
 */
using Dravinix;
using Color = UnityEngine.Color;
using UIBinding;

namespace VelviVo
{
    /// <summary>
    /// 本质是 对应的 ， 但凡涉及到显示 Icon（RewardList）的，
    /// 应该都可以 复用。
    /// </summary>
    public class GoodsItem : ItemContext
    {
        /// <summary>
        /// Opens the plane info popup for PlaneCode in view mode. It does nothing for k1 "LT"
        /// entries: SetUp_Blueprint sets PlaneCode, but IsPlane is true only for k1 "FJ".
        /// </summary>
        public void OnTapInfo()
        {
            if (IsPlane && !string.IsNullOrEmpty(PlaneCode))
            {
                PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", PlaneCode, "IsViewMode", true));
            }
        }

        /// <summary>
        /// Only chest entries react. ChestId, set by SetUp_Chest, picks the chest whose bubble is
        /// shown to the right of the cell.
        /// </summary>
        public override void Click()
        {
            if (IsBox)
            {
                PageHepler.CallChestBubble(ChestId, -1, BubbleDirection.Right);
            }
        }

        /// <summary>
        /// Each value the cell shows sits in a UIBinding property object behind its accessor.
        /// PlaneCode and ChestId below are plain auto-properties with no binding object.
        /// </summary>
        readonly BoolProperty _privateIsPlaneProperty = new BoolProperty();
        public bool IsPlane
        {
            get => _privateIsPlaneProperty.GetValue();
            set => _privateIsPlaneProperty.SetValue(value);
        }
        readonly BoolProperty _privateIsBoxProperty = new BoolProperty();
        public bool IsBox
        {
            get => _privateIsBoxProperty.GetValue();
            set => _privateIsBoxProperty.SetValue(value);
        }
        readonly BoolProperty _privateIsBpProperty = new BoolProperty();
        public bool IsBp
        {
            get => _privateIsBpProperty.GetValue();
            set => _privateIsBpProperty.SetValue(value);
        }
        public string PlaneCode { get; set; }

        readonly UIBinding.Property<string> _privateCategoryProperty = new UIBinding.Property<string>();
        public string Category
        {
            get => _privateCategoryProperty.GetValue();
            set => _privateCategoryProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        public string Name
        {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }
        readonly UIBinding.ColorProperty _privateNameColorProperty = new UIBinding.ColorProperty();
        public Color NameColor
        {
            get => _privateNameColorProperty.GetValue();
            set => _privateNameColorProperty.SetValue(value);
        }
        readonly UIBinding.IntProperty _privateAmountProperty = new UIBinding.IntProperty();
        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }
        readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }
        readonly UIBinding.Property<string> _privateFJIconProperty = new UIBinding.Property<string>();
        public string FJIcon
        {
            get => _privateFJIconProperty.GetValue();
            set => _privateFJIconProperty.SetValue(value);
        }

        public int ChestId { get; set; }

        readonly BoolProperty _privateActiveProperty = new BoolProperty();
        public bool Active
        {
            get => _privateActiveProperty.GetValue();
            set => _privateActiveProperty.SetValue(value);
        }

        readonly BoolProperty _privateIsEquipmentProperty = new BoolProperty();
        public bool IsEquipment
        {
            get => _privateIsEquipmentProperty.GetValue();
            set => _privateIsEquipmentProperty.SetValue(value);
        }
        readonly UIBinding.Property<string> _privateEquipAttrNameProperty = new UIBinding.Property<string>();
        public string EquipAttrName
        {
            get => _privateEquipAttrNameProperty.GetValue();
            set => _privateEquipAttrNameProperty.SetValue(value);
        }
        readonly UIBinding.Property<string> _privateEquipAttrProperty = new UIBinding.Property<string>();
        public string EquipAttr
        {
            get => _privateEquipAttrProperty.GetValue();
            set => _privateEquipAttrProperty.SetValue(value);
        }

        /// <summary>
        /// equipNat is read only for k1 "E" rewards. The default -1 gives a name with no nature
        /// suffix and a min~max range in EquipAttr.
        /// </summary>
        public void SetUp(RewardContentItem iapRes, int equipNat = -1)
        {
            // At most one of the three flags is true, since each compares the same k1 with a
            // different literal. Any other k1 leaves all three false.
            IsPlane = iapRes.k1 == "FJ";
            IsBox = iapRes.k1 == "chest";
            IsBp = iapRes.k1 == "LT";
            Amount = iapRes.amount;
            // Planes show a texture through FJIcon, and every other reward shows Icon. The unused
            // one is set to empty, so only one image source is filled.
            if (!IsPlane)
            {
                FJIcon = string.Empty;
                Icon = UIDataUtils.GetRewardIcon(iapRes, true);
            }
            else
            {
                FJIcon = UIDataUtils.GetPlaneTexturePath(iapRes.k2);
                Icon = string.Empty;
            }

            // isEquip stays false in every case except "E", so IsEquipment is reset when a cell
            // that held equipment is reused for another reward.
            var isEquip = false;
            switch (iapRes.k1)
            {
                // Only the diamond, gold and T1 k2 values get a name here. Any other k2 under "R",
                // and any k1 not listed below, leaves Name and NameColor as they were.
                case "R":
                    if (iapRes.k2 == "diamond")
                        SetUp_Diamond(iapRes);
                    else if (iapRes.k2 == "gold")
                        SetUp_Gold(iapRes);
                    else if (iapRes.k2 == "T1")
                        SetUp_XP();
                    break;

                case "DD":
                    SetUp_Missile(iapRes);
                    break;

                case "JP":
                    SetUp_Cannon(iapRes);
                    break;

                case "FJ":
                    SetUp_Plane(iapRes);
                    break;

                case "LT":
                    SetUp_Blueprint(iapRes);
                    break;

                case "chest":
                    SetUp_Chest(iapRes);
                    break;

                case "LJ":
                    SetUp_Parts(iapRes);
                    break;
                case "E":
                    SetUp_Equipment(iapRes, equipNat);
                    isEquip = true;
                    break;
            }

            IsEquipment = isEquip;
        }

        void SetUp_Chest(RewardContentItem iapRes)
        {
            // k2 carries the chest id as text. The parsed number is kept in ChestId so that a
            // later Click can show that chest's bubble.
            ChestId = CfgDataUtils.TryParseInt(iapRes.k2);
            Name = LocalizeUtils.GetChestName(ChestId);
            NameColor = Color.white;
        }

        void SetUp_Blueprint(RewardContentItem iapRes)
        {
            // A blueprint is named after the plane its k2 code refers to. Category is set only
            // when that plane has a PlaneEtcInfo entry; otherwise it keeps its previous value.
            var planeCode = iapRes.k2;
            Name = LocalizeUtils.GetPlaneName(planeCode);
            NameColor = Color.white;
            PlaneCode = planeCode;
            var planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            if (planeEtcInfo != null)
            {
                Category = UIDataUtils.GetBlueprintCategoryIcon(planeEtcInfo.Category);
            }
        }

        void SetUp_Cannon(RewardContentItem iapRes)
        {
            var key = iapRes.k2;
            Name = LocalizeUtils.GetWeaponName(key);
            NameColor = Color.white;
        }

        void SetUp_Missile(RewardContentItem iapRes)
        {
            var key = iapRes.k2;
            Name = LocalizeUtils.GetWeaponName(key);
            NameColor = Color.white;
        }

        void SetUp_Diamond(RewardContentItem iapRes)
        {
            Name = LocalizeUtils.GetCostTypeName(iapRes.k2);
            // Diamond and gold names use fixed RGB colors, while every other helper here uses
            // white.
            NameColor = new UnityEngine.Color32(237, 147, 224, 255);
        }

        void SetUp_Gold(RewardContentItem iapRes)
        {
            Name = LocalizeUtils.GetCostTypeName(iapRes.k2);
            NameColor = new UnityEngine.Color32(243, 209, 64, 255);
        }

        void SetUp_XP()
        {
            // No argument is needed, because SetUp already matched k2 == "T1" and the key is
            // fixed.
            Name = LocalizeUtils.GetCostTypeName("T1");
            NameColor = Color.white;
        }

        void SetUp_Plane(RewardContentItem iapRes)
        {
            PlaneCode = iapRes.k2;
            Name = LocalizeUtils.GetPlaneName(PlaneCode);
            NameColor = Color.white;
        }

        void SetUp_Parts(RewardContentItem iapRes)
        {
            Name = LocalizeUtils.GetCostTypeName(iapRes.k2);
            NameColor = Color.white;
        }

        void SetUp_Equipment(RewardContentItem iapRes, int equipNat = -1)
        {
            // DissectToDetail splits k2 into its parts. equipType and level form the language key,
            // so an equipType of X with level 2 looks up "X_2".
            var equipmentIndexDisDetail = EquipmentRecordIndexDetail.DissectToDetail(iapRes.k2);
            // The nature suffix is added only when equipNat is above 0, so both 0 and the default
            // -1 give the bare name.
            Name = LanguageManager.GetValue($"{equipmentIndexDisDetail.equipType}_{equipmentIndexDisDetail.level}") +
                            (equipNat > 0
                                ? "(" + LocalizeUtils.GetEquipmentNature((EquipmentNature) equipNat) + ")"
                                : string.Empty);
            NameColor = Color.white;


            IsEquipment = true;
            var equipmentAttrCfgData = CfgDataCollection.GetEquipmentAttrCfgData();
            var effcType = EquipmentUtils.GetEquipmentType(equipmentIndexDisDetail.code);
            var effc = equipmentAttrCfgData.GetEquipmentEffect(effcType, equipmentIndexDisDetail.effectIdx);
            // The attribute range runs from effect level 1 up to the configured maximum level for
            // this code, level and effect index. The values are fractions and are multiplied by
            // 100 for the percent text.
            var pLevel = 1;
            var maxLevel = equipmentAttrCfgData.GetEquipmentMaxEffectLevel(equipmentIndexDisDetail.code, equipmentIndexDisDetail.level, equipmentIndexDisDetail.effectIdx);
            var min = equipmentAttrCfgData.GetEquipmentAttrValue(equipmentIndexDisDetail.code, equipmentIndexDisDetail.level, pLevel, equipmentIndexDisDetail.effectIdx);
            var max = equipmentAttrCfgData.GetEquipmentAttrValue(equipmentIndexDisDetail.code, equipmentIndexDisDetail.level, maxLevel, equipmentIndexDisDetail.effectIdx);
            // An equipNat of 0 or more shows only the level-1 value, while -1 adds the max. For
            // example, min 0.05 and max 0.12 give "+", FormatFloat(5), "%~", FormatFloat(12) and
            // "%".
            EquipAttr = "+" + UIDataUtils.FormatFloat(min * 100) + "%" +
                             (equipNat >= 0 ? string.Empty : "~" + UIDataUtils.FormatFloat(max * 100) + "%");
            EquipAttrName = LocalizeUtils.GetEquipmentEffect(effc);
        }
    }
}
