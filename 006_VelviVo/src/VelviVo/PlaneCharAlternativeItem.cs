/*
 * Item model for one alternative plane character in a selectable list. Init copies display data
 * from a CharacterInfo into the inherited bindable fields. Two flags track whether the item is
 * selected and whether it is blocked because its type is already equipped. OnTapDelete hands the
 * item to whatever OnDelete handler the owning page assigned.
 */
using System;
using Dravinix;

namespace VelviVo
{
    public class PlaneCharAlternativeItem : PlaneCharDevItem
    {
        private readonly UIBinding.Property<bool> _privateIsSelectedProperty = new UIBinding.Property<bool>();

        public bool IsSelected
        {
            get { return this._privateIsSelectedProperty.GetValue(); }
            set { this._privateIsSelectedProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateIsEquipSameProperty = new UIBinding.BoolProperty();

        public bool IsEquipSame
        {
            get { return this._privateIsEquipSameProperty.GetValue(); }
            set { this._privateIsEquipSameProperty.SetValue(value, false); }
        }

        /// <summary>
        /// PopPage_SetAlternativeCharacter.Refresh sets this to its own OnTapDelete for every item
        /// it builds.
        /// </summary>
        public Action<PlaneCharAlternativeItem> OnDelete { get; set; }

        public void Init(CharacterInfo dataInfo)
        {
            PlaneCharacter dispData = dataInfo.PlaneCharacter;
            CharIcon = UIDataUtils.GetPlaneCharIcon(dispData.CharTypeId);
            CharQualityBg = UIDataUtils.GetPlaneCharQualityBg(dispData.CharQuality);
            CharQualityIcon = UIDataUtils.GetPlaneCharQualityIcon(dispData.CharQuality);
            CharName = UIDataUtils.GetPlaneCharName(dispData.CharFullTypeId);
            CharFullTypeId = dispData.CharFullTypeId;
            string attrDes = UIDataUtils.GetPlaneCharAttrDes(dispData.CharFullTypeId);
            // The attribute text is a format string. When NeedDispTwoAttr2UI is true it is filled
            // with two values, otherwise with one. Each value passes through GetPlaneCharValue
            // together with the character's quality.
            CharAttrDes = dispData.NeedDispTwoAttr2UI() ? string.Format(attrDes, UIDataUtils.GetPlaneCharValue(dispData.CharQuality, dataInfo.GetValue01Value2UI()), UIDataUtils.GetPlaneCharValue(dispData.CharQuality, dataInfo.GetValue02Value2UI())) : string.Format(attrDes, UIDataUtils.GetPlaneCharValue(dispData.CharQuality, dataInfo.GetValue01Value2UI()));
            Level = dataInfo.CharLevel;

            // Every Init sets these inherited display fields to the same fixed values, whatever
            // character is passed in.
            Contrast2Other = 0;
            Active = true;
            DevelopmentedState = 1;

            Active = true;
            AlphaChange = 0;
        }

        public void OnTapDelete()
        {
            // Nothing happens if no handler has been assigned.
            OnDelete?.Invoke(this);
        }
    }
}
