/*
 * Holds the bindable display values for one weekly gift entry: up to three reward icons with
 * amounts and scales, plus an extra reward line. It turns a tap into a claim, a tip or a purchase.
 * Click relies on four plain fields set by whoever fills the list: weeklyIdx picks the product in
 * the IAP config, and primaryKey finds the gift's status in the player's purchase record. tip and
 * subTip are the texts of the confirmation dialog shown before some purchases.
 */
namespace VelviVo
{
	using global::UnityEngine;
	using global::Dravinix;

	public class WeeklyGiftItem : UIBinding.ItemContext
	{
		public string Name
		{
			get
			{
				return this._privateNameProperty.GetValue();
			}
			set
			{
				this._privateNameProperty.SetValue(value, false);
			}
		}

		public string Price
		{
			get
			{
				return this._privatePriceProperty.GetValue();
			}
			set
			{
				this._privatePriceProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Status is an int for the view to switch on; Click does not read it and asks the purchase
		/// record instead.
		/// </summary>
		public int Status
		{
			get
			{
				return this._privateStatusProperty.GetValue();
			}
			set
			{
				this._privateStatusProperty.SetValue(value, false);
			}
		}

		public string Icon1
		{
			get
			{
				return this._privateIcon1Property.GetValue();
			}
			set
			{
				this._privateIcon1Property.SetValue(value, false);
			}
		}

		public UnityEngine.Vector3 Icon1Scale
		{
			get
			{
				return this._privateIcon1ScaleProperty.GetValue();
			}
			set
			{
				this._privateIcon1ScaleProperty.SetValue(value, false);
			}
		}

		public string Amt1
		{
			get
			{
				return this._privateAmt1Property.GetValue();
			}
			set
			{
				this._privateAmt1Property.SetValue(value, false);
			}
		}

		public string Icon2
		{
			get
			{
				return this._privateIcon2Property.GetValue();
			}
			set
			{
				this._privateIcon2Property.SetValue(value, false);
			}
		}

		public UnityEngine.Vector3 Icon2Scale
		{
			get
			{
				return this._privateIcon2ScaleProperty.GetValue();
			}
			set
			{
				this._privateIcon2ScaleProperty.SetValue(value, false);
			}
		}

		public string Amt2
		{
			get
			{
				return this._privateAmt2Property.GetValue();
			}
			set
			{
				this._privateAmt2Property.SetValue(value, false);
			}
		}

		public string ExtraTitle
		{
			get
			{
				return this._privateExtraTitleProperty.GetValue();
			}
			set
			{
				this._privateExtraTitleProperty.SetValue(value, false);
			}
		}

		public string Icon3
		{
			get
			{
				return this._privateIcon3Property.GetValue();
			}
			set
			{
				this._privateIcon3Property.SetValue(value, false);
			}
		}

		public bool IsKey
		{
			get
			{
				return this._privateIsKeyProperty.GetValue();
			}
			set
			{
				this._privateIsKeyProperty.SetValue(value, false);
			}
		}

		public string ExtraAmt
		{
			get
			{
				return this._privateExtraAmtProperty.GetValue();
			}
			set
			{
				this._privateExtraAmtProperty.SetValue(value, false);
			}
		}

		public string Scale
		{
			get
			{
				return this._privateScaleProperty.GetValue();
			}
			set
			{
				this._privateScaleProperty.SetValue(value, false);
			}
		}

		public string LeftTime
		{
			get
			{
				return this._privateLeftTimeProperty.GetValue();
			}
			set
			{
				this._privateLeftTimeProperty.SetValue(value, false);
			}
		}

		public string BaseName
		{
			get
			{
				return this._privateBaseNameProperty.GetValue();
			}
			set
			{
				this._privateBaseNameProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Statuses are checked in the order can-receive, already-received, can-buy, and a gift in
		/// none of them ignores the tap. The product is looked up by weeklyIdx while the status
		/// uses primaryKey, so the two fields must describe the same gift.
		/// </summary>
		public override void Click()
		{
			IAPProduct iAPProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.WeeklyCard, this.weeklyIdx);
			if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(this.primaryKey, IAPStatus.CanReceive))
			{
				// Claiming is delegated to the purchase record, with no reward popup from this
				// item.
				ProfileMgr.IAPRecordProfile.ReceiveWeeklyGift(this.primaryKey);
			}
			else if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(this.primaryKey, IAPStatus.AlreadyReceived))
			{
				// Reuses the monthly card's localized already-received text, shown in red.
				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("MonthlyReceived"), UIDataUtils.RED_TXT_COLOR);
			}
			else if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(this.primaryKey, IAPStatus.CanBuy))
			{
				// The gift's effect decides a cost category; a category of None skips the
				// captured-building check below.
				CostCategory costCategory = LocalizeUtils.GetCostCategory(Dravinix.IAP.IAPProductHelper.GetWeeklyGiftEffect(iAPProduct));
				// If the gift has a category and the player has captured no map building of that
				// category, the purchase waits behind a dialog showing tip and subTip, and only OK
				// buys. So a gift whose category has no captured building asks first, while a
				// None-category gift buys at once.
				if (costCategory != CostCategory.None && !ProfileMgr.MapBuildingProfile.AnyCaptured(costCategory))
				{
					DialogPage.Show("Tip", this.tip, this.subTip, "Cancel", null, "Ok", delegate()
					{
						IAPManager.PurchaseProduct(iAPProduct.ProductId, null);
					}, true, true, null, "H_BTN_Red_S");
				}
				else
				{
					// Every other can-buy case starts the purchase directly.
					IAPManager.PurchaseProduct(iAPProduct.ProductId, null);
				}
			}
		}

		/// <summary>
		/// Index of this gift among the weekly card products in the IAP config.
		/// </summary>
		public int weeklyIdx;

		public int primaryKey;

		/// <summary>
		/// Message and sub-message of the pre-purchase dialog, used only when the captured-building
		/// check fails.
		/// </summary>
		public string tip;

		public string subTip;

		private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privatePriceProperty = new UIBinding.Property<string>();

		private readonly UIBinding.IntProperty _privateStatusProperty = new UIBinding.IntProperty();

		private readonly UIBinding.Property<string> _privateIcon1Property = new UIBinding.Property<string>();

		private readonly UIBinding.Vector3Property _privateIcon1ScaleProperty = new UIBinding.Vector3Property();

		private readonly UIBinding.Property<string> _privateAmt1Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateIcon2Property = new UIBinding.Property<string>();

		private readonly UIBinding.Vector3Property _privateIcon2ScaleProperty = new UIBinding.Vector3Property();

		private readonly UIBinding.Property<string> _privateAmt2Property = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateExtraTitleProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateIcon3Property = new UIBinding.Property<string>();

		private readonly UIBinding.BoolProperty _privateIsKeyProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.Property<string> _privateExtraAmtProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBaseNameProperty = new UIBinding.Property<string>();
	}
}
