/*
 * Holds the bound display fields shared by equipment list items and fills them from one decoded
 * equipment record. SetUp turns an EquipmentRecordIndexDetail into an icon, a level background, a
 * localized name, an effect line and an optional nature icon. It also stores the record's index
 * string so that subclass tap handlers can decode the record again. DeActive clears only Active
 * and leaves the other fields as they were, which lets a list hide a reused item without resetting
 * it.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public abstract class EquipItem : BaseEquipment
    {
        //装备名字
        [UIProperty]
        public string EquipmentName { get => this._privateEquipmentNameProperty.GetValue(); set => this._privateEquipmentNameProperty.SetValue(value); }
        //属性
        [UIProperty]
        public string Attr { get => this._privateAttrProperty.GetValue(); set => this._privateAttrProperty.SetValue(value); }
        //图标
        [UIProperty]
        public string Icon { get => this._privateIconProperty.GetValue(); set => this._privateIconProperty.SetValue(value); }
        //穿的晾衣架的背景
        [UIProperty]
        public string EquippedBKG { get => this._privateEquippedBKGProperty.GetValue(); set => this._privateEquippedBKGProperty.SetValue(value); }
        //天赋图标
        [UIProperty]
        public bool NatureIconActive { get => this._privateNatureIconActiveProperty.GetValue(); set => this._privateNatureIconActiveProperty.SetValue(value); }
        //激活
        [UIProperty]
        public bool Active { get => this._privateActiveProperty.GetValue(); set => this._privateActiveProperty.SetValue(value); }
        //是否是空的
        [UIProperty]
        public bool IsEmpty { get => this._privateIsEmptyProperty.GetValue(); set => this._privateIsEmptyProperty.SetValue(value); }
        //天赋
        [UIProperty]
        public string NatureIcon { get => this._privateNatureIconProperty.GetValue(); set => this._privateNatureIconProperty.SetValue(value); }
        /// <summary>
        /// Hides a reused item by clearing Active alone; the next SetUp turns it back on.
        /// </summary>
        public void DeActive()
        {
            Active = false;
        }
        //装备索引
        [UIProperty]
        public string EquipIdx{ get => this._privateEquipIdxProperty.GetValue(); set => this._privateEquipIdxProperty.SetValue(value); }

        //该条目如何显示要由业务来进行决定
        public void SetUp(string equipIdx,EquipmentRecordIndexDetail detail)
        {
            EquipIdx = equipIdx;
            string equipIcon = UIDataUtils.GetEquipmentIcon(detail.equipType, detail.level, detail.effectIdx);
            // The background name is the level appended after a fixed 0: level 3 gives Tab_Bg_03,
            // and level 12 gives Tab_Bg_012.
            string equippedBkg = $"Tab_Bg_0{detail.level.ToString()}";
            string natureIcon = UIDataUtils.GetEquipmentNatureIcon(detail.nature);
            string equipName = LocalizeUtils.GetEquipmentName(detail);
            EquipmentEffect EfficiencyAttr = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentEffect(detail.equipType, detail.effectIdx);
            float EfficiencyValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(detail.code, detail.level, detail.idxInLevel, detail.effectIdx);
            // The attribute value is a fraction shown as a percent with one decimal: 0.125 becomes
            // +12.5% after the effect name.
            string effectiveness = LocalizeUtils.GetEquipmentEffect(EfficiencyAttr) + " +" + (EfficiencyValue * 100).ToString("F1") + "%";
            // A null or empty nature icon name hides the nature icon, and NatureIcon then keeps
            // whatever value it held before.
            bool natureIconActive = !string.IsNullOrEmpty((string)natureIcon);
            Active = true;
            EquipmentName = equipName;
            Attr = effectiveness;
            Icon = equipIcon;
            EquippedBKG = equippedBkg;
            NatureIconActive = natureIconActive;
            if (natureIconActive)
            {
                NatureIcon = natureIcon;
            }
            // equipType is copied from the record so that InstallEquipItem can look up the active
            // equipment of the same type.
            this.equipType = detail.equipType;
        }

        public readonly Property<string> _privateEquipmentNameProperty = new Property<string>();
        public readonly Property<string> _privateAttrProperty = new Property<string>();
        public readonly Property<string> _privateIconProperty = new Property<string>();
        public readonly Property<string> _privateEquippedBKGProperty = new Property<string>();
        public readonly BoolProperty _privateNatureIconActiveProperty = new BoolProperty();
        public readonly BoolProperty _privateActiveProperty = new BoolProperty();
        public readonly BoolProperty _privateIsEmptyProperty = new BoolProperty();
        public readonly Property<string> _privateNatureIconProperty = new Property<string>();
        public readonly Property<string> _privateEquipIdxProperty = new Property<string>();
    }

}
