/*
 * Row data for one reward in the exchange gift confirmation list: the gift page sets Icon from the
 * reward's icon and Time from the reward amount, and the binding properties push both to the row's
 * view.
 */
namespace VelviVo
{
    public class ExchangeGiftConfirmContext : UIBinding.ItemContext
    {
        readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateTimeProperty = new UIBinding.IntProperty();
        public int Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);
        }
    }
}
