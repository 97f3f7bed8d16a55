/*
 * Anniversary activity page that, each time it is brought in, fills its time text, description and
 * exchange flag from the activity manager, localized text and the anniversary party config, and
 * whose go button opens the AnniversaryPage base page.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Activity_Anniversary8 : AbstractPage
    {
        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, ignoreEvent: false); }

        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value, ignoreEvent: false); }
        public bool ShowExchange { get => _privateShowExchangeProperty.GetValue(); set => _privateShowExchangeProperty.SetValue(value, ignoreEvent: false); }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Filled on every bring-in rather than in the empty OnCreate, so reopening the page
            // reads current values.
            Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.Anniversary8);
            Des = LocalizeUtils.GetActivityDes("9AnniversaryMission");
            // ShowExchange follows whether the anniversary party config reports itself open.
            ShowExchange = CfgDataCollection.GetAnniversaryPartyCfgData().IsOpen();
        }

        public void OnTapGo()
        {
            PageMgr.ShowBasePage("AnniversaryPage");
        }

        private readonly Property<string> _privateDesProperty = new Property<string>();
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<bool> _privateShowExchangeProperty = new Property<bool>();
    }
}
