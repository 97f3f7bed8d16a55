/*
 * Holds the display state of one character slot in a list of slots tied to a plane code, and
 * handles taps on that slot. Each bindable value is kept in a UIBinding property object and
 * reached through a public wrapper property. The owner sets the plain fields CurPlaneCode, Sloat
 * and CharFullTypeId. The tap handlers later read these fields: one shows a localized bubble tip,
 * and the other two open pop pages with the plane code and slot number, plus the character id for
 * the add case.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Dravinix;
namespace VelviVo
{
    public class PlaneCharDevItem : ItemContext
    {
        /// <summary>
        /// CurPlaneCode and Sloat are ordinary fields, not binding properties, so setting them
        /// updates no bound UI. The tap handlers read them when the tap happens, so they must be
        /// filled before the item can be tapped. Otherwise the pop pages get null for the plane
        /// code and 0 for the slot.
        /// </summary>
        public string CurPlaneCode;
        public int Sloat;

        /// <summary>
        /// Each UIBinding property object holds its value itself, and the public wrapper below only
        /// forwards to GetValue and SetValue, so there is no second backing field to keep in step.
        /// Because the fields are readonly, each object stays the same for the item's whole
        /// lifetime.
        /// </summary>
        protected readonly UIBinding.Property<string> _privateCharIconProperty = new UIBinding.Property<string>();

        public string CharIcon
        {
            get {
                return _privateCharIconProperty.GetValue();
            }
            set {
                _privateCharIconProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.Property<string> _privateCharQualityIconProperty = new UIBinding.Property<string>();

        public string CharQualityIcon
        {
            get {
                return _privateCharQualityIconProperty.GetValue();
            }
            set {
                _privateCharQualityIconProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.Property<string> _privateCharQualityBgProperty = new UIBinding.Property<string>();

        public string CharQualityBg
        {
            get {
                return _privateCharQualityBgProperty.GetValue();
            }
            set {
                _privateCharQualityBgProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.Property<string> _privateCharNameProperty = new UIBinding.Property<string>();

        public string CharName
        {
            get {
                return _privateCharNameProperty.GetValue();
            }
            set {
                _privateCharNameProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.Property<string> _privateCharAttrDesProperty = new UIBinding.Property<string>();

        public string CharAttrDes
        {
            get {
                return _privateCharAttrDesProperty.GetValue();
            }
            set {
                _privateCharAttrDesProperty.SetValue(value);
            }
        }

        /// <summary>
        /// This int state is stored and exposed as given, and nothing in this class reads it or
        /// checks its range. What each number means is decided by the code that assigns it.
        /// </summary>
        protected readonly UIBinding.IntProperty _privateDevelopmentedStateProperty = new UIBinding.IntProperty();

        public int DevelopmentedState
        {
            get {
                return _privateDevelopmentedStateProperty.GetValue();
            }
            set {
                _privateDevelopmentedStateProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.IntProperty _privateItemPositionProperty = new UIBinding.IntProperty();

        public int ItemPosition
        {
            get {
                return _privateItemPositionProperty.GetValue();
            }
            set {
                _privateItemPositionProperty.SetValue(value);
            }
        }

        /// <summary>
        /// ParticleId and PaticleVisible further down are separate bindings. Setting an id does not
        /// make it visible, and the two must be set on their own.
        /// </summary>
        protected readonly UIBinding.Property<string> _privateParticleIdProperty = new UIBinding.Property<string>();

        public string ParticleId
        {
            get {
                return _privateParticleIdProperty.GetValue();
            }
            set {
                _privateParticleIdProperty.SetValue(value);
            }
        }


        protected readonly UIBinding.BoolProperty _privateCanReplaceProperty = new UIBinding.BoolProperty();

        public bool CanReplace
        {
            get {
                return _privateCanReplaceProperty.GetValue();
            }
            set {
                _privateCanReplaceProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();

        public bool Active
        {
            get {
                return _privateActiveProperty.GetValue();
            }
            set {
                _privateActiveProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.Property<string> _privateSubSloatTipsProperty = new UIBinding.Property<string>();

        public string SubSloatTips
        {
            get
            {
                return _privateSubSloatTipsProperty.GetValue();
            }
            set
            {
                _privateSubSloatTipsProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// Locked is not read anywhere in this class. OnTapLock shows its tip whatever this flag
        /// holds.
        /// </summary>
        protected readonly UIBinding.BoolProperty _privateLockedProperty = new UIBinding.BoolProperty();

        public bool Locked
        {
            get
            {
                return _privateLockedProperty.GetValue();
            }
            set
            {
                _privateLockedProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// LockBtnState is an int kept apart from the Locked bool, so the two can disagree. No code
        /// here keeps them consistent.
        /// </summary>
        protected readonly UIBinding.IntProperty _privateLockBtnStateProperty = new UIBinding.IntProperty();

        public int LockBtnState
        {
            get
            {
                return _privateLockBtnStateProperty.GetValue();
            }
            set
            {
                _privateLockBtnStateProperty.SetValue(value);
            }
        }
        
        protected readonly UIBinding.BoolProperty _privatePaticleVisibleProperty = new UIBinding.BoolProperty();

        public bool PaticleVisible
        {
            get
            {
                return _privatePaticleVisibleProperty.GetValue();
            }
            set
            {
                _privatePaticleVisibleProperty.SetValue(value);
            }
        }
        /// <summary>
        /// AlphaChange is passed through unclamped. Any float, including values outside 0 to 1, is
        /// stored as given.
        /// </summary>
        protected readonly UIBinding.FloatProperty _privateAlphaChangeProperty = new UIBinding.FloatProperty();

        public float AlphaChange
        {
            get
            {
                return _privateAlphaChangeProperty.GetValue();
            }
            set
            {
                _privateAlphaChangeProperty.SetValue(value);
            }
        }

        protected readonly UIBinding.IntProperty _privateContrast2OtherProperty = new UIBinding.IntProperty();

        public int Contrast2Other
        {
            get
            {
                return _privateContrast2OtherProperty.GetValue();
            }
            set
            {
                _privateContrast2OtherProperty.SetValue(value);
            }
        }
        
        protected readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();

        public int Level
        {
            get
            {
                return _privateLevelProperty.GetValue();
            }
            set
            {
                _privateLevelProperty.SetValue(value);
            }
        }

        /// <summary>
        /// None of the tap handlers check CanSetAlternative or CanAddAlternative. They open their
        /// pages whatever these flags hold.
        /// </summary>
        protected readonly UIBinding.BoolProperty _privateCanSetAlternativeProperty = new UIBinding.BoolProperty();

        public bool CanSetAlternative
        {
            get
            {
                return _privateCanSetAlternativeProperty.GetValue();
            }
            set
            {
                _privateCanSetAlternativeProperty.SetValue(value);
            }
        }
        
        protected readonly UIBinding.BoolProperty _privateCanAddAlternativeProperty = new UIBinding.BoolProperty();

        public bool CanAddAlternative
        {
            get
            {
                return _privateCanAddAlternativeProperty.GetValue();
            }
            set
            {
                _privateCanAddAlternativeProperty.SetValue(value);
            }
        }
        
        
        /// <summary>
        /// CharFullTypeId is a plain auto-property with no binding. Only OnTapAddAlternative reads
        /// it, passing it as "chaId".
        /// </summary>
        public string CharFullTypeId { get; set; }
        

        /// <summary>
        /// Shows a general bubble anchored top-left. The title and message are looked up through
        /// LanguageManager under the keys "Lock" and "TapTipLock". It only shows a message and
        /// changes no state on this item.
        /// </summary>
        public void OnTapLock() {
            MonoSingletonAC<BubbleManager>.Inst.Show(BubbleType.GeneralBubble, BubbleDirection.TopLeft, PageParam.Hash("title",
                LanguageManager.GetValue("Lock"), 
                "msg",
                LanguageManager.GetValue("TapTipLock")));
        }

        /// <summary>
        /// PageParam.Hash takes keys and values in alternating order. Here it sends planeCode,
        /// slotId and chaId from the fields as they stand at tap time. For example, with Sloat 2
        /// the page receives slotId 2.
        /// </summary>
        public void OnTapAddAlternative()
        {
            PageMgr.ShowPopPage<CharacterAlternativeConfirmPage>(PageParam.Hash("planeCode",
                CurPlaneCode, 
                "slotId",
                Sloat,
                "chaId", CharFullTypeId));
        }
        
        /// <summary>
        /// Unlike OnTapAddAlternative, this handler passes only planeCode and slotId. No character
        /// id reaches PopPage_SetAlternativeCharacter from here, even when CharFullTypeId is set.
        /// </summary>
        public void OnTapSetAlternative()
        {
            PageMgr.ShowPopPage<PopPage_SetAlternativeCharacter>(PageParam.Hash("planeCode",
                CurPlaneCode, 
                "slotId",
                Sloat));
        }
    }
}
