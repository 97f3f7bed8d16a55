/*
 * A list-item view model for a chest or reward entry with no logic of its own. Each public
 * property wraps a private UIBinding property, so a setter call pushes the new value to whatever
 * view is bound to it. Icon, Num and FJIcon also expose their backing Property object publicly, so
 * a view can bind to or observe it directly. The other values are reachable only through their
 * typed wrappers.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.LanviRo;
using VelviVo;
using static VelviVo.BubbleStyleInfo;


namespace VelviVo
{
    public class ChestBalanceItemModel : ItemContext
    {
        /// <summary>
        /// The raw Property object is exposed, not only the string, so binding code can subscribe
        /// to it; Icon reads and writes through this same object.
        /// </summary>
        public UIBinding.Property<string> IconProperty => _privateIconProperty;

        public string Icon
        {
            get => IconProperty.GetValue();
            set => IconProperty.SetValue(value);
        }

        /// <summary>
        /// Unlike most backing fields here this one is not readonly, but it is only assigned at its
        /// declaration.
        /// </summary>
        private UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        /// <summary>
        /// The raw Property is exposed for direct binding, as with IconProperty.
        /// </summary>
        public UIBinding.Property<string> NumProperty => _privateNumProperty;

        public string Num
        {
            get => NumProperty.GetValue();
            set => NumProperty.SetValue(value);
        }

        private UIBinding.Property<string> _privateNumProperty = new UIBinding.Property<string>();
        /// <summary>
        /// IsBlueprint uses BoolProperty while IsLotteryEquip and IsEquip use Property&lt;bool&gt;;
        /// the wrappers read and write them the same way.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateIsBlueprintProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateCategorySpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsFJProperty = new UIBinding.BoolProperty();
        /// <summary>
        /// The raw Property is exposed for direct binding; FJIcon reads and writes through it.
        /// </summary>
        public UIBinding.Property<string> FJIconProperty => _privateFJIconProperty;

        public string FJIcon
        {
            get => FJIconProperty.GetValue();
            set => FJIconProperty.SetValue(value);
        }

        private UIBinding.Property<string> _privateFJIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateParticleNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsLotteryEquipProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateEquipNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateEquipAttrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsEquipProperty = new UIBinding.Property<bool>();
        /// <summary>
        /// Type is stored as a plain int, so any enum meaning is left to the code that sets and
        /// reads it.
        /// </summary>
        private readonly UIBinding.Property<int> _privateTypeProperty = new UIBinding.Property<int>();
        public bool IsBlueprint
        {
            get => _privateIsBlueprintProperty.GetValue();
            set => _privateIsBlueprintProperty.SetValue(value);
        }
        public string CategorySprite
        {
            get => _privateCategorySpriteProperty.GetValue();
            set => _privateCategorySpriteProperty.SetValue(value);
        }
        public bool IsFJ
        {
            get => _privateIsFJProperty.GetValue();
            set => _privateIsFJProperty.SetValue(value);
        }

        public string ParticleName
        {
            get => _privateParticleNameProperty.GetValue();
            set => _privateParticleNameProperty.SetValue(value);
        }
        public bool IsLotteryEquip
        {
            get => _privateIsLotteryEquipProperty.GetValue();
            set => _privateIsLotteryEquipProperty.SetValue(value);
        }

        public string EquipName
        {
            get => _privateEquipNameProperty.GetValue();
            set => _privateEquipNameProperty.SetValue(value);
        }

        public string EquipAttr
        {
            get => _privateEquipAttrProperty.GetValue();
            set => _privateEquipAttrProperty.SetValue(value);
        }

        public bool IsEquip
        {
            get => _privateIsEquipProperty.GetValue();
            set => _privateIsEquipProperty.SetValue(value);
        }
        
        /// <summary>
        /// The getter returns the value last set, or the default of Property&lt;int&gt; if it was
        /// never set.
        /// </summary>
        public int Type
        {
            get => _privateTypeProperty.GetValue();
            set => _privateTypeProperty.SetValue(value);
        }
        
    }
}
