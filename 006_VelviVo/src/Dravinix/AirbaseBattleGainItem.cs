/*
 * Holds one row of a battle reward list for UI binding: a resource icon and an amount text, each
 * kept in a bindable property. The airbase pages fill these rows and reuse them by index.
 */
using UIBinding;

namespace Dravinix
{
    public class AirbaseBattleGainItem : ItemContext
    {
        private readonly Property<string> _privateResIconProperty = new();
        private readonly Property<string> _privateResAmtProperty = new();

        public string ResIcon
        {
            get => _privateResIconProperty.GetValue();
            set => _privateResIconProperty.SetValue(value, false);
        }

        public string ResAmt
        {
            get => _privateResAmtProperty.GetValue();
            set => _privateResAmtProperty.SetValue(value, false);
        }
    }
}
