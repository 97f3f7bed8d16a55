/*
 * Fills the festival overview page each time it is shown. It picks the festival that is active at
 * ActivityManager.Now and derives every text and image name from that festival's tag. The title
 * keys are ActHead_ and ActSubHead1_ to ActSubHead3_, and the sprite names are ActBanner_ and
 * ActIcon_, each followed by the tag, so a festival tag needs all six entries. The time text comes
 * from the activity manager for the Overview activity type rather than from the festival config.
 */
using Dravinix;

namespace VelviVo{
    public class Activity_Overview : AbstractPage{
        /// <summary>
        /// The four subtitles are localized from keys built on the festival tag in OnBringIn.
        /// </summary>
        private readonly UIBinding.Property<string> _privateSubTitle1Property = new UIBinding.Property<string>();
        public string SubTitle1 { get => _privateSubTitle1Property.GetValue(); set=> _privateSubTitle1Property.SetValue(value); }
        private readonly UIBinding.Property<string> _privateSubTitle2Property = new UIBinding.Property<string>();
        public string SubTitle2 { get => _privateSubTitle2Property.GetValue(); set=> _privateSubTitle2Property.SetValue(value); }
        private readonly UIBinding.Property<string> _privateSubTitle3Property = new UIBinding.Property<string>();
        public string SubTitle3 { get => _privateSubTitle3Property.GetValue(); set=> _privateSubTitle3Property.SetValue(value); }
        private readonly UIBinding.Property<string> _privateSubTitle4Property = new UIBinding.Property<string>();
        public string SubTitle4 { get => _privateSubTitle4Property.GetValue(); set=> _privateSubTitle4Property.SetValue(value); }
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        public string Icon { get => _privateIconProperty.GetValue(); set=> _privateIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateSubIconProperty = new UIBinding.Property<string>();
        public string SubIcon { get => _privateSubIconProperty.GetValue(); set=> _privateSubIconProperty.SetValue(value); }
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        public string Time { get => _privateTimeProperty.GetValue(); set=> _privateTimeProperty.SetValue(value); }
        public override void OnCreate()
        {
        }      
        /// <summary>
        /// Runs on every bring-in, returns included, so the texts follow whichever festival is
        /// active at that moment; OnCreate caches nothing.
        /// </summary>
        public override void OnBringIn()
        {
            var config = CfgDataCollection.GetFestivalOverviewCfgData().GetActiveFestival(Dravinix.ActivityManager.Now);
            Time = MonoSingletonAC<Dravinix.ActivityManager>.Inst.GetActivityTime(Dravinix.ActivityType.Overview);
            SubTitle1 = LanguageManager.GetValue("ActHead_"+ config.tag);
            SubTitle2 = LanguageManager.GetValue("ActSubHead1_" + config.tag);
            SubTitle3 = LanguageManager.GetValue("ActSubHead2_" + config.tag);
            SubTitle4 = LanguageManager.GetValue("ActSubHead3_" + config.tag);
            // Icon and SubIcon are sprite names built from the tag, not localized values.
            Icon = "ActBanner_" + config.tag;
            SubIcon = "ActIcon_" + config.tag;
        }
    }   
}
