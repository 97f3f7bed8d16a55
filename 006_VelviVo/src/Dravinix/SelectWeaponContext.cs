/*
 * Holds one weapon slot of the airbase attack lineup page. For a filled slot, WeaponIcon and
 * WeaponName are shown and EmptyIcon is cleared; for an empty slot, WeaponIcon is cleared and
 * EmptyIcon shows a placeholder for RequiredWeaponType. weaponCode and RequiredWeaponType are
 * plain fields, not bound properties, and PopPage_ChooseAirbaseAttackPlane sets them on each
 * refresh.
 */
using UIBinding;

namespace Dravinix
{
    public class SelectWeaponContext : ItemContext
    {
        private readonly Property<string> _privateWeaponIconProperty = new Property<string>();
        
        private readonly Property<string> _privateEmptyIconProperty = new Property<string>();
        
        private readonly Property<string> _privateWeaponNameProperty = new Property<string>();
        
        public string weaponCode;
        
        public string WeaponIcon
        {
            get
            {
                return _privateWeaponIconProperty.GetValue();
            }
            set
            {
                _privateWeaponIconProperty.SetValue(value);
            }
        }
        
        public string EmptyIcon
        {
            get
            {
                return _privateEmptyIconProperty.GetValue();
            }
            set
            {
                _privateEmptyIconProperty.SetValue(value);
            }
        }
        
        /// <summary>
        /// Stays None until the page assigns the slot's type by index.
        /// </summary>
        public WeaponType RequiredWeaponType = WeaponType.None;
        
        public string WeaponName
        {
            get
            {
                return _privateWeaponNameProperty.GetValue();
            }
            set
            {
                _privateWeaponNameProperty.SetValue(value);
            }
        }
    }
}
