using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// 春节活动开启弹窗
    /// </summary>
    public class PopPage_SpringFestActOpen : AbstractPage
    {
        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        public string PlaneName
        {
            get { return _privatePlaneNameProperty.GetValue(); }
            set { _privatePlaneNameProperty.SetValue(value); }
        }
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            SpringFestActPeriod period = CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod();
            // With no active period, Time keeps its previous value.
            if(period != null)
            {
                Time = ActivityInfo.GetTime(period.startTime, period.endTime);
            }

            // The featured plane is always "S138".
            PlaneName = LocalizeUtils.GetPlaneFullName("S138");
        }

        protected override void OnTapClose()
        {
            Hide(true);
        }

        /// <summary>
        /// Opens the festival page. This popup is not hidden here.
        /// </summary>
        void OnTapGoto()
        {
            PageMgr.ShowBasePage("SpringFestActPage");
        }
    }
}
