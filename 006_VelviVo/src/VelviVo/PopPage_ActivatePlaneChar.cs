/*
 * Declares the bound values of the slot activation popup, all written by the Activation half: the
 * title in OnCreate, and the two costs and their enough flags in OnBringIn.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;
    using UIBinding;

    [EnumGenerator]
    [BindClass("PopPage_ActivatePlaneChar")]
    public partial class PopPage_ActivatePlaneChar : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        /// <summary>
        /// Gold cost taken from the unlock requirement list; OnTapActivate builds its gold ResCost
        /// from this value.
        /// </summary>
        public int RequireCoin
        {
            get => _privateRequireCoinProperty.GetValue();
            set => _privateRequireCoinProperty.SetValue(value);
        }
        public int RequireChip
        {
            get => _privateRequireChipProperty.GetValue();
            set => _privateRequireChipProperty.SetValue(value);
        }
        /// <summary>
        /// Results of ResHelper.IsResEnough for gold and T1, computed in OnBringIn from RequireCoin
        /// and RequireChip.
        /// </summary>
        public bool CoinEnough
        {
            get => _privateCoinEnoughProperty.GetValue();
            set => _privateCoinEnoughProperty.SetValue(value);
        }
        public bool ChipEnough
        {
            get => _privateChipEnoughProperty.GetValue();
            set => _privateChipEnoughProperty.SetValue(value);
        }


        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly IntProperty _privateRequireCoinProperty = new IntProperty();
        private readonly IntProperty _privateRequireChipProperty = new IntProperty();
        private readonly BoolProperty _privateCoinEnoughProperty = new BoolProperty();
        private readonly BoolProperty _privateChipEnoughProperty = new BoolProperty();

    }
}
