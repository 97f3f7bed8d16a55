/*
 * Shows the equipment lottery activity's time text from ActivityManager on bring-in; Go hides this
 * popup and opens that activity.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
	public class PopPage_EquipLotteryTip : AbstractPage
	{
		private readonly Property<string> _privateTimeProperty = new Property<string>();

		public string Time
		{
			get
			{
				return _privateTimeProperty.GetValue();
			}
			set
			{
				_privateTimeProperty.SetValue(value, force: false);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.EquipLottery);
		}

		public void OnTapGo()
		{
			// The popup is hidden before the activity page is opened.
			Hide(true);
			PageHepler.ToActivity(ActivityType.EquipLottery);
		}
	}
}
