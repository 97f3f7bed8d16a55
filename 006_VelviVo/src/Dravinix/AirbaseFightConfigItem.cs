/*
 * Describes one loadout slot for UI binding: an icon, a placeholder icon and a lock flag. The
 * pages set either Icon or EmptyIcon and leave the other empty, so a slot shows the chosen plane
 * or weapon or a placeholder. IsLock marks slots past the unlocked count.
 */
using UIBinding;

namespace Dravinix
{
    public class AirbaseFightConfigItem : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new();
        private readonly Property<string> _privateEmptyIconProperty = new();
        private readonly BoolProperty _privateIsLockProperty = new();

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value, false);
        }

        public string EmptyIcon
        {
            get => _privateEmptyIconProperty.GetValue();
            set => _privateEmptyIconProperty.SetValue(value, false);
        }

        public bool IsLock
        {
            get => _privateIsLockProperty.GetValue();
            set => _privateIsLockProperty.SetValue(value, false);
        }
    }
}
