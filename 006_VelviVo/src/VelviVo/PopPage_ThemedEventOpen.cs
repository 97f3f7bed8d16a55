/*
 * A popup announcing the themed event. On bring-in it fills Time from the start and end of the
 * active event period. Closing only hides the popup, and the go-to action opens the themed event
 * base page.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_ThemedEventOpen : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value, false);
        }
        public override void OnCreate()
        {

        }

        /// <summary>
        /// Reads the period on each bring-in, so the text follows whichever period is active at
        /// that moment.
        /// </summary>
        public override void OnBringIn()
        {
            ThemedEventPeriod period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            Time = ActivityInfo.GetTime(period.startTime, period.endTime);
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }

        private void OnTapGoto()
        {
            PageMgr.ShowBasePage("ThemedEventPage");
        }
    }
}
