/*
 * One VIP entry in a bindable list: its day, icon, cost and money-enough flag are bound properties
 * the view reads, and a tap opens the VIP purchase popup for this entry.
 */
namespace VelviVo
{
	using global::UnityEngine;
	using global::Dravinix;

	public class StoreVipItem : UIBinding.ItemContext
	{
		public string Day
		{
			get
			{
				return this._privateDayProperty.GetValue();
			}
			set
			{
				this._privateDayProperty.SetValue(value, false);
			}
		}

		public string Icon
		{
			get
			{
				return this._privateIconProperty.GetValue();
			}
			set
			{
				this._privateIconProperty.SetValue(value, false);
			}
		}

		public int CostVal
		{
			get
			{
				return this._privateCostValProperty.GetValue();
			}
			set
			{
				this._privateCostValProperty.SetValue(value, false);
			}
		}

		public bool MoneyEnough
		{
			get
			{
				return this._privateMoneyEnoughProperty.GetValue();
			}
			set
			{
				this._privateMoneyEnoughProperty.SetValue(value, false);
			}
		}

		public override void Click()
		{
			base.Click();
			// Passes id as the popup's "id" parameter, so id must be set when the item is filled
			// or the popup receives the default 0.
			PageMgr.ShowPopPage("PopPage_BuyVip", PageParam.Hash(new object[]
			{
				"id",
				this.id
			}));
		}

		public int id;

		private readonly UIBinding.Property<string> _privateDayProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();

		private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();

		private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
	}
}
