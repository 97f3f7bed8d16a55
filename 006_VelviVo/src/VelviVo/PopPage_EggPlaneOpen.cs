/*
 * Announces the active egg plane event. On bring-in it fills the event id, the time text, the
 * plane's short name and whether the language is simplified Chinese from the active config. Go
 * hides this popup and opens EggPlanePage.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
	public class PopPage_EggPlaneOpen : AbstractPage
	{
		private readonly Property<int> _privateActIdProperty = new Property<int>();

		private readonly Property<string> _privateActTimeProperty = new Property<string>();

		private readonly Property<string> _privatePlaneNameProperty = new Property<string>();

		private readonly Property<bool> _privateIsChineseProperty = new Property<bool>();

		public int ActId
		{
			get
			{
				return _privateActIdProperty.GetValue();
			}
			set
			{
				_privateActIdProperty.SetValue(value, force: false);
			}
		}

		public string ActTime
		{
			get
			{
				return _privateActTimeProperty.GetValue();
			}
			set
			{
				_privateActTimeProperty.SetValue(value, force: false);
			}
		}

		public string PlaneName
		{
			get
			{
				return _privatePlaneNameProperty.GetValue();
			}
			set
			{
				_privatePlaneNameProperty.SetValue(value, force: false);
			}
		}

		public bool IsChinese
		{
			get
			{
				return _privateIsChineseProperty.GetValue();
			}
			set
			{
				_privateIsChineseProperty.SetValue(value, force: false);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			EggPlaneConfig activeConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
			// With no active config, the properties keep the values they had before.
			if (activeConfig != null)
			{
				ActId = activeConfig.Id;
				// The time text is the "ActivityTime" label with a colon added after it, followed
				// by the range built from the config's start and end times.
				ActTime = LanguageManager.GetAddColonValue("ActivityTime", AppendPos.After) + ActivityInfo.GetTime(activeConfig.StartTime, activeConfig.EndTime);
				PlaneName = LocalizeUtils.GetPlaneShortName(activeConfig.EggPlaneCode);
				IsChinese = LanguageManager.IsChineseSimplified();
			}
		}

		private void OnTapGo()
		{
			Hide(true);
			PageMgr.ShowBasePage("EggPlanePage");
		}
	}
}
