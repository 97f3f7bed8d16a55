/*
 * Defines the row models that the plane info popup binds to. PlaneAttrModel is one attribute row
 * and PlaneInfoCharItem is one trait slot row. Each public property reads and writes its own
 * private UIBinding property, so PopPage_PlaneInfo fills rows only by setting properties.
 * PlaneAttrModel also handles a tap by looking up the attribute stored in its type field and
 * opening a bubble with that attribute's name and description.
 */
using Dravinix;
using VelviVo;
using UnityEngine;
using DG.Tweening;
namespace VelviVo
{
    /// <summary>
    /// Row for one plane attribute in the AttrList collections of PopPage_PlaneInfo.
    /// RefreshAttrModel fills Icon, Label, Value, type and IsBuffed for each row. RefreshAttr fills
    /// Icon, Label, Value and ValueColorIndex for the summary rows.
    /// </summary>
    public class PlaneAttrModel : UIBinding.ItemContext
    {
        /// <summary>
        /// Attribute this row stands for, and the only input OnTapItem uses. It is a plain field,
        /// so changing it updates nothing on screen. RefreshAttrModel sets it after Value and
        /// Label.
        /// </summary>
        public PlaneAttrType type;
        readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get { return this._privateIconProperty.GetValue();}
            set { this._privateIconProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateValueProperty = new UIBinding.Property<string>();
        public string Value
        {
            get { return this._privateValueProperty.GetValue();}
            set { this._privateValueProperty.SetValue(value);}
        }
        /// <summary>
        /// Picks the colour of the value text. RefreshAttr writes 0 on every row except the plane
        /// level row, which gets 1 when the plane is a theme plane.
        /// </summary>
        readonly UIBinding.IntProperty _privateValueColorIndexProperty = new UIBinding.IntProperty();
        public int ValueColorIndex
        {
            get { return this._privateValueColorIndexProperty.GetValue();}
            set { this._privateValueColorIndexProperty.SetValue(value);}
        }
        readonly UIBinding.BoolProperty _privateVisibleProperty = new UIBinding.BoolProperty();
        public bool Visible
        {
            get { return this._privateVisibleProperty.GetValue();}
            set { this._privateVisibleProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateLabelProperty = new UIBinding.Property<string>();
        public string Label
        {
            get { return this._privateLabelProperty.GetValue();}
            set { this._privateLabelProperty.SetValue(value);}
        }
        /// <summary>
        /// True when the egg plane shown for the current plane has a config entry for this row's
        /// attribute; Value then holds the boosted number.
        /// </summary>
        readonly UIBinding.Property<bool> _privateIsBuffedProperty = new UIBinding.Property<bool>();
        public bool IsBuffed
        {
            get { return this._privateIsBuffedProperty.GetValue();}
            set { this._privateIsBuffedProperty.SetValue(value);}
        }

        /// <summary>
        /// Turns type into localization keys, resolves both through LanguageManager and shows the
        /// "GeneralBubble" to the right of the row with "title" and "msg" params. The result
        /// depends on type having been set for this row.
        /// </summary>
        public void OnTapItem()
        {
            string key = LocalizeUtils.GetPlaneAttrName(type);
            string des = LocalizeUtils.GetPlaneAttrDes(type);
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right, PageParam.Hash("title", LanguageManager.GetValue(key), "msg", LanguageManager.GetValue(des)));
        }
    }

    /// <summary>
    /// Row for one trait slot in AttrList6 of PopPage_PlaneInfo. RefreshPlaneChar fills every
    /// property, using the quality background, the type icon, the quality icon and the formatted
    /// description of the slot's trait.
    /// </summary>
    public class PlaneInfoCharItem : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateCharQualityBgProperty = new UIBinding.Property<string>();
        public string CharQualityBg
        {
            get { return this._privateCharQualityBgProperty.GetValue();}
            set { this._privateCharQualityBgProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharIconProperty = new UIBinding.Property<string>();
        public string CharIcon
        {
            get { return this._privateCharIconProperty.GetValue();}
            set { this._privateCharIconProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharQualityIconProperty = new UIBinding.Property<string>();
        public string CharQualityIcon
        {
            get { return this._privateCharQualityIconProperty.GetValue();}
            set { this._privateCharQualityIconProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharNameProperty = new UIBinding.Property<string>();
        public string CharName
        {
            get { return this._privateCharNameProperty.GetValue();}
            set { this._privateCharNameProperty.SetValue(value);}
        }
        readonly UIBinding.Property<string> _privateCharDesProperty = new UIBinding.Property<string>();
        public string CharDes
        {
            get { return this._privateCharDesProperty.GetValue();}
            set { this._privateCharDesProperty.SetValue(value);}
        }
        /// <summary>
        /// Copied from the slot state, so it is true only for slots in the Locked state. That
        /// includes the exclusive trait the page adds when the profile holds no trait list for the
        /// plane.
        /// </summary>
        readonly UIBinding.BoolProperty _privateLockedProperty = new UIBinding.BoolProperty();
        public bool Locked
        {
            get { return this._privateLockedProperty.GetValue();}
            set { this._privateLockedProperty.SetValue(value);}
        }
    }


}
