/*
 * Shows a purchasable gift box selected by BoxIndex: its fixed rewards, three slots the player
 * fills, a daily purchase limit of two, the store price, and a countdown updated once per second.
 * OnBringIn starts on box 0, subscribes Refresh to profile updates and starts the repeating timer;
 * OnDismiss undoes both. Refresh rebuilds the reward rows from config and from the player's slot
 * choices. OnTapBuy checks the limit and that every slot is filled, then passes all rewards to the
 * overflow check before starting the store purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;
using UIBinding;
using VelviVo;

namespace VelviVo
{
public class Activity_CustomGift : AbstractPage
{
	[UIBindingName("time")]
	private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
	public string Time
	{
		get
		{
			return _privateTimeProperty.GetValue();
		}
		set
		{
			_privateTimeProperty.SetValue(value);
		}
	}
	[UIBindingName("boxIndex")]
	private readonly UIBinding.Property<int> _privateBoxIndexProperty = new UIBinding.Property<int>();
	public int BoxIndex
	{
		get
		{
			return _privateBoxIndexProperty.GetValue();
		}
		set
		{
			_privateBoxIndexProperty.SetValue(value);
		}
	}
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
    [UIBindingName("price")]
    private readonly UIBinding.Property<string> _privatePriceProperty = new UIBinding.Property<string>();
    public string Price
    {
        get
        {
            return _privatePriceProperty.GetValue();
        }
        set
        {
            _privatePriceProperty.SetValue(value);
        }
    }
	[UIBindingName("rewardList")]
	private readonly UIBinding.Collection<CustomGiftRewardItem> _privateRewardList = new UIBinding.Collection<CustomGiftRewardItem>();
	public UIBinding.Collection<CustomGiftRewardItem> RewardList
	{
		get
		{
			return _privateRewardList;
		}
	}

    /// <summary>
    /// The active time period, read once per bring-in and used only by the countdown; when it is
    /// null the countdown shows 0.
    /// </summary>
    CustomGiftPeriod _customGiftPeriod;
	CustomGiftCfgItem _customGiftCfgItem;

    public override void OnCreate() {}

    public override void OnBringIn()
    {
		_customGiftPeriod = CfgDataCollection.GetCustomGiftCfgData().GetActivePeriod();
		BoxIndex = 0;
        Messenger.AddListener("UserProfileUpdate", Refresh);
        Refresh();
        // Calls RefreshPerSec at once and then every second until CancelInvoke runs in OnDismiss.
        InvokeRepeating("RefreshPerSec", 0f, 1f);
    }

    public override void OnDismiss(bool destroyed)
	{
        Messenger.RemoveListener("UserProfileUpdate", Refresh);
        CancelInvoke();
	}

	void Refresh()
	{
		_customGiftCfgItem = CfgDataCollection.GetCustomGiftCfgData().GetItem(BoxIndex);

		// Rows are filled in order: fixed rewards first, then the three optional slots. With two
		// fixed rewards, rows 0 and 1 are fixed and rows 2 to 4 are slots, which is the layout
		// CustomGiftRewardItem expects.
		int itemIndex = 0;

		int i;
		for(i = 0; i < _customGiftCfgItem.RewardList.Count; i++)
		{
			UIBindingHelper.GetItem<CustomGiftRewardItem>(itemIndex++, RewardList).SetUp(BoxIndex, _customGiftCfgItem.RewardList[i]);
		}
		int j;
		for(j = 0; j < 3; j++)
		{
			var item = UIBindingHelper.GetItem<CustomGiftRewardItem>(itemIndex++, RewardList);
			int idx = ProfileMgr.CustomGiftProfile.GetRwdIdx(BoxIndex, j);
			// A slot index of -1 means nothing has been chosen yet, so the row gets null and shows
			// as an empty slot.
			item.SetUp(BoxIndex, idx == -1 ? null : _customGiftCfgItem.OptionalRewardList[idx]);
		}

		Tip = LanguageManager.GetValue("DailyPurchaseLimit", 2);
		// Once two purchases are recorded for this box, the price text is replaced and the product
		// lookup is skipped.
		if(ProfileMgr.CustomGiftProfile.GetBuyCnt(BoxIndex) >= 2)
		{
			Price = LanguageManager.GetValue("Purchased");
			return;
		}
        var iapId = CfgDataCollection.GetCustomGiftCfgData().IapArr[BoxIndex];
        IAPProduct iap = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(iapId);
        Price = iap.Price;
	}

	void OnTapBox(params object[] args)
	{
		// The argument is converted to text and parsed, so any value whose text is an integer
		// works.
		int index = int.Parse(args[0].ToString());
		BoxIndex = index;
		Refresh();
	}

	void OnTapInfo()
	{
		PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("GiftPackDes"),
			LanguageManager.GetValue("ActivityRule"), LanguageManager.GetValue("CustomGift_Msg"));
	}

	void OnTapBuy()
	{
		if(ProfileMgr.CustomGiftProfile.GetBuyCnt(BoxIndex) >= 2)
		{
			MonoSingletonAC<TipsMgr>.Inst.Create("PurchaseLimitReached");
			return;
		}
		int slotIdx;
		// If a slot is still empty, the chooser opens for the slot index reported by CheckAllSlot
		// instead of buying.
		if(!ProfileMgr.CustomGiftProfile.CheckAllSlot(BoxIndex, out slotIdx))
		{
			PageMgr.ShowPopPage<PopPage_CustomGiftChooseReward>(
                    PageParam.Hash("boxIdx", BoxIndex, "slotIdx", slotIdx));
			return;
		}
        var iapId = CfgDataCollection.GetCustomGiftCfgData().IapArr[BoxIndex];
        var productID = CfgDataCollection.GetProductIdCfgData().FindProductID(iapId.ToString());
        var rewardContentItem = new List<RewardContentItem>();
        // Every row's reward, fixed or chosen, goes into the overflow check, and the purchase
        // starts only from its callback.
        foreach (var x in RewardList.Items)
        {
            var customItem = x as CustomGiftRewardItem;
            rewardContentItem.Add(customItem._rwdItem);
        }

        PageHepler.CheckExceedBeforeAdds(rewardContentItem, () => {
            IAPManager.PurchaseProduct(productID);
        }, ResAddType.Buy);

	}

	void RefreshPerSec()
	{
		Time = TimeFormatter.FormatTime(_customGiftPeriod?.GetLeftTime() ?? 0);
	}
}
}
