/*
 * Row model for one gift reward. SetUp sets the icon and amount, and sets State to 1 for the first
 * two positions, 2 for later ones, or 0 when the reward is null. Tapping an empty row opens the
 * reward chooser for slot PositionIndex - 2, so row 2 is slot 0; tapping a filled row shows the
 * reward bubble.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using UIBinding;
using VelviVo;

namespace VelviVo
{
public class CustomGiftRewardItem : UIBinding.ItemContext
{
	[UIBindingName("state")]
	private readonly UIBinding.Property<int> _privateStateProperty = new UIBinding.Property<int>();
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
	[UIBindingName("icon")]
	private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
	public string Icon
	{
		get
		{
			return _privateIconProperty.GetValue();
		}
		set
		{
			_privateIconProperty.SetValue(value);
		}
	}
	[UIBindingName("amount")]
	private readonly UIBinding.Property<int> _privateAmountProperty = new UIBinding.Property<int>();
	public int Amount
	{
		get
		{
			return _privateAmountProperty.GetValue();
		}
		set
		{
			_privateAmountProperty.SetValue(value);
		}
	}

	public RewardContentItem _rwdItem;
	private int _boxIdx;

	public void SetUp(int boxIdx, RewardContentItem rwdItem)
	{
		if(rwdItem != null)
		{
			Icon = UIDataUtils.GetRewardIcon(rwdItem);
			Amount = rwdItem.amount;
			State = PositionIndex < 2 ? 1 : 2;
		}
		else
		{
			State = 0;
		}

		// The reward and box index are stored even when the reward is null, so a tap can still
		// reopen the chooser for this box.
		_rwdItem = rwdItem;
		_boxIdx = boxIdx;
	}

	void OnTapRwd()
	{
		if(State == 0)
		{
			OnTapChoose();
			return;
		}
        MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(_rwdItem, BubbleDirection.RB);
	}

	void OnTapChoose()
    {
        PageMgr.ShowPopPage<PopPage_CustomGiftChooseReward>(
            PageParam.Hash("boxIdx", _boxIdx, "slotIdx", PositionIndex - 2));
    }
}
}
