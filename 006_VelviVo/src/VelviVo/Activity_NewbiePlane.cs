/*
 * Shows the newbie plane offer: five plane names from config, the activity time and description,
 * whether the reward can be received, and a button that opens the selection page. OnBringIn fills
 * the plane names, the language flag and CanReceive once per showing. Refresh updates only the
 * time and description, both on bring-in and on each "UserProfileUpdate" while the page is shown.
 */
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
	public class Activity_NewbiePlane: AbstractPage
	{
		public string Time
		{
			get
			{
				return this._privateTimeProperty.GetValue();
			}
			set
			{
				this._privateTimeProperty.SetValue(value, false);
			}
		}

		public string Des
		{
			get
			{
				return this._privateDesProperty.GetValue();
			}
			set
			{
				this._privateDesProperty.SetValue(value, false);
			}
		}

		public bool CanReceive
		{
			get
			{
				return this._privateCanReceiveProperty.GetValue();
			}
			set
			{
				this._privateCanReceiveProperty.SetValue(value, false);
			}
		}

		public string Plane1
		{
			get
			{
				return this._privatePlane1Property.GetValue();
			}
			set
			{
				this._privatePlane1Property.SetValue(value, false);
			}
		}

		public string Plane2
		{
			get
			{
				return this._privatePlane2Property.GetValue();
			}
			set
			{
				this._privatePlane2Property.SetValue(value, false);
			}
		}

		public string Plane3
		{
			get
			{
				return this._privatePlane3Property.GetValue();
			}
			set
			{
				this._privatePlane3Property.SetValue(value, false);
			}
		}

		public string Plane4
		{
			get
			{
				return this._privatePlane4Property.GetValue();
			}
			set
			{
				this._privatePlane4Property.SetValue(value, false);
			}
		}

		public string Plane5
		{
			get
			{
				return this._privatePlane5Property.GetValue();
			}
			set
			{
				this._privatePlane5Property.SetValue(value, false);
			}
		}

		public bool IsChinese
		{
			get
			{
				return this._privateIsChineseProperty.GetValue();
			}
			set
			{
				this._privateIsChineseProperty.SetValue(value, false);
			}
		}

		public override void OnCreate()
		{

		}

		public override void OnBringIn()
		{
			// NewbieOptionalPlane is split on commas and needs at least five entries, or the
			// indexing below throws. Any entries after the fifth are ignored.
			var arr = CfgDataCollection.GetMiscCfgData().NewbieOptionalPlane.Split(',');
			Plane1 = LocalizeUtils.GetPlaneShortName(arr[0]);
			Plane2 = LocalizeUtils.GetPlaneShortName(arr[1]);
			Plane3 = LocalizeUtils.GetPlaneShortName(arr[2]);
			Plane4 = LocalizeUtils.GetPlaneShortName(arr[3]);
			Plane5 = LocalizeUtils.GetPlaneShortName(arr[4]);
			IsChinese = LanguageManager.IsChineseSimplified();
			// Read only here, not in Refresh, so a profile update while the page is open leaves
			// CanReceive unchanged.
			CanReceive = ProfileMgr.IAPRecordProfile.CanReceiveNewbiePlane();
			Refresh();
			// OnDismiss removes this same delegate.
			Messenger.AddListener("UserProfileUpdate", Refresh);
		}

		public override void OnDismiss(bool destroyed)
		{
			Messenger.RemoveListener("UserProfileUpdate", Refresh);
		}

		private void Refresh()
		{
			Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.NewbiePlane);
			Des = LocalizeUtils.GetActivityDes("NewbiePlane");
		}

		public void OnTapBtn()
		{
			// Opens the selection page by name. The tap itself does not check CanReceive.
			PageMgr.ShowBasePage("NewbiePlaneSelectPage");
		}

		private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

		private readonly UIBinding.BoolProperty _privateCanReceiveProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.Property<string> _privatePlane1Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privatePlane2Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privatePlane3Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privatePlane4Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privatePlane5Property = new UIBinding.Property<string>();

		private readonly UIBinding.BoolProperty _privateIsChineseProperty = new UIBinding.BoolProperty();
	}
}
