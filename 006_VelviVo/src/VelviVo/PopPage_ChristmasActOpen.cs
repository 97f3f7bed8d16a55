/*
 * Announcement popup for the holiday activity. Each showing formats the active period's start and
 * end times and a plane name into bound text. The goto button opens the activity's base page, and
 * close hides this popup.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChristmasActOpen : AbstractPage
    {
        public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }

        public string PlaneName { get { return _privatePlaneNameProperty.GetValue(); } set { _privatePlaneNameProperty.SetValue(value); } }
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // The period is looked up on every showing, so the displayed times follow whichever
            // period the config reports as active.
            ChristmasActPeriod period = CfgDataCollection.GetChristmasActCfgData().GetActivePeriod();
            Time = ActivityInfo.GetTime(period.startTime, period.endTime, true);

            PlaneName = LocalizeUtils.GetPlaneFullName("S123");
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }

        void OnTapGoto()
        {
            PageMgr.ShowBasePage("ChristmasActPage");
        }

        readonly Property<string> _privateTimeProperty = new Property<string>();
        readonly Property<string> _privatePlaneNameProperty = new Property<string>();
    }
}
