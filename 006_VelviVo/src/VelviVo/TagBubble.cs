/*
 * Bubble exposing a single bindable string, PlayerTag, for its view to display.
 */
using UIBinding;

namespace VelviVo
{
    public class TagBubble : AbstractBubble
    {
        public string PlayerTag { get => _privatePlayerTagProperty.GetValue(); set => _privatePlayerTagProperty.SetValue(value, ignoreEvent: false); }

        private readonly Property<string> _privatePlayerTagProperty = new Property<string>();
    }
}
