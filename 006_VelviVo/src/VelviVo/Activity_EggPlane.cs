/*
 * Shows the banner of the active egg plane event: its id, a language-specific title image, the
 * time and the description. OnBringIn sets all of these from the active config each time the page
 * is shown. No profile listener is registered, and the Go button opens the "EggPlanePage" base
 * page.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Activity_EggPlane : AbstractPage
    {
		public string Des
		{
			get { return _privateDesProperty.GetValue(); }
			set { _privateDesProperty.SetValue(value, false); }
		}

		public string Time
		{
			get { return _privateTimeProperty.GetValue(); }
			set { _privateTimeProperty.SetValue(value, false); }
		}

		public string TitleIcon
		{
			get { return _privateTitleIconProperty.GetValue(); }
			set { _privateTitleIconProperty.SetValue(value, false); }
		}
		public int ActId
		{
			get { return _privateActIdProperty.GetValue(); }
			set { _privateActIdProperty.SetValue(value, false); }
		}
		
		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			EggPlaneConfig config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();

			ActId = config.Id;
			// With a prefix of "Egg" in Simplified Chinese this gives "Egg_Pop_Title_CH_02"; every
			// other language uses EN.
			TitleIcon = config.ImgPrefix + "_Pop_Title_" +
			            (LanguageManager.IsChineseSimplified() ? "CH" : "EN")
			            + "_02";
			Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.EggPlane);
			// The description key depends on the event id; for example, id 3 gives "EggPlane_3".
			Des = LocalizeUtils.GetActivityDes("EggPlane_" + config.Id.ToString() );
		}

		public void OnTapGo() 
		{
			PageMgr.ShowBasePage("EggPlanePage");
		}

		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateTitleIconProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<int> _privateActIdProperty = new UIBinding.Property<int>();
    }
}
