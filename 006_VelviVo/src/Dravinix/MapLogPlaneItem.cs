/*
 * Holds one plane row of an airbase battle log entry as two bindable values, an icon path and a
 * destroyed flag. PopPage_MapLog_Airbase.Init fetches these rows from its PlaneList by index and
 * fills both values from each plane in the log.
 */
using UIBinding;

namespace Dravinix
{
    public class MapLogPlaneItem : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        
        private readonly Property<bool> _privateIsDestroyedProperty = new BoolProperty();
        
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
        
        public bool IsDestroyed
        {
            get
            {
                return _privateIsDestroyedProperty.GetValue();
            }
            set
            {
                _privateIsDestroyedProperty.SetValue(value);
            }
        }
    }
}
