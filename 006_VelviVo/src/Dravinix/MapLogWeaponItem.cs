/*
 * Holds one weapon row of an airbase battle log entry as a bindable icon path.
 * PopPage_MapLog_Airbase.Init sets it from each logged weapon code.
 */
using UIBinding;

namespace Dravinix
{
    public class MapLogWeaponItem : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        
        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value);
            }
        }
    }
}
