
/*
 * Fills a themed-event activity page with the event's time text, a localized description and an
 * exchange-visibility flag each time the page is brought in, and opens the themed event page when
 * the player taps go.
 */
namespace VelviVo
{
    public class Activity_ThemedEvent : AbstractPage
    {
        public override void OnCreate()
        {
           
        }
        public override void OnBringIn()
        {
            // Time, description and the exchange flag are read again on every bring-in, so a page
            // shown again shows the current values rather than those from its first showing.
            Time = Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetActivityTime(Dravinix.ActivityType.ThemedEvent);
            Des = Dravinix.LocalizeUtils.GetActivityDes("NewVersionMission");
            ShowExchange = Dravinix.CfgDataCollection.GetThemedEventCfgData().IsActive();
        }

        public void OnTapGo()
        {
            PageMgr.ShowBasePage(nameof(ThemedEventPage), null);
        }

        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, false); }
        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, false); }
        public bool ShowExchange { get => _privateShowExchangeProperty.GetValue(); set => _privateShowExchangeProperty.SetValue(value, false); }
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateShowExchangeProperty = new UIBinding.Property<bool>();
    }
}
