/*
 * Row model for a daily recharge reward, with tip text, state, progress bar and reward list bound
 * to the view. Its button acts according to State: 0 sends the player to the diamond store and
 * closes the activity page, 1 claims the reward for this row, and any other value does nothing.
 */
using Dravinix;
using UIBinding;
using VelviVo;

namespace VelviVo
{
public class DailyChargeModel : UIBinding.ItemContext
{
	[UIBindingName("tip")]
	private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
	public string Tip
	{
		get
		{
			return _privateTipProperty.GetValue();
		}
		set
		{
			_privateTipProperty.SetValue(value);
		}
	}
	[UIBindingName("state")]
	private readonly UIBinding.IntProperty _privateStateProperty = new UIBinding.IntProperty();
	public int State
	{
		get
		{
			return _privateStateProperty.GetValue();
		}
		set
		{
			_privateStateProperty.SetValue(value);
		}
	}
	[UIBindingName("progress")]
	private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
	public float Progress
	{
		get
		{
			return _privateProgressProperty.GetValue();
		}
		set
		{
			_privateProgressProperty.SetValue(value);
		}
	}
	[UIBindingName("progressStr")]
	private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
	public string ProgressStr
	{
		get
		{
			return _privateProgressStrProperty.GetValue();
		}
		set
		{
			_privateProgressStrProperty.SetValue(value);
		}
	}
	[UIBindingName("rewardList")]
	private readonly UIBinding.Collection<ActivityRewardModel> _privateRewardList = new UIBinding.Collection<ActivityRewardModel>();
	public UIBinding.Collection<ActivityRewardModel> RewardList
	{
		get
		{
			return _privateRewardList;
		}
	}

	public void OnTapBtn()
	{
		if(State == 0)
		{
			PageHepler.ToStore(PageHepler.StoreType.Diamond);
            MonoSingletonAC<ActivityManager>.Inst.CloseOAPage();
            return;
        }
        if(State == 1)
        {
            // PositionIndex, the row's place in its list, selects which reward of the active
            // period is claimed.
            ProfileMgr.DailyRechargeRwdProfile.ReceiveActivePeriodReward(PositionIndex);
        }
	}
}
}
