/*
 * Bound list entry for the experience bubble, carrying an icon sprite name and a display name;
 * ExpBubble fills three of these.
 */
using UIBinding;

namespace VelviVo
{
    public class ExpBubbleItem: ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();

        [UIProperty]
        public string Icon { get => this._privateIconProperty.GetValue(); set => this._privateIconProperty.SetValue(value); }
        private readonly Property<string> _privateNameProperty = new Property<string>();

        [UIProperty]
        public string Name { get => this._privateNameProperty.GetValue(); set => this._privateNameProperty.SetValue(value); }
    }
}
