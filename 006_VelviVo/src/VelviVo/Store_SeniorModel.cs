/*
 * Acts as the bound data model for a store page: three item collections (VIP, monthly card, weekly
 * gift) plus flat properties for a BP panel and an airbase worker panel, each backed by a
 * UIBinding property the view observes. The constructor only hands the owning page to the base
 * model. The collections start empty and are filled in place by other code, because their getters
 * expose fixed readonly instances with no setter. BPClick and AirbaseWorkerClick turn taps into
 * claim or purchase actions through the player's purchase record and the IAP manager, reading
 * product data from the IAP config on every tap.
 */
namespace VelviVo
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::UnityEngine;
	using global::UnityEngine.EventSystems;
	using global::UnityEngine.UI;
	using global::System.Runtime.CompilerServices;
	using global::Dravinix;

	public class Store_SeniorModel : AbstractModel
	{
		public Store_SeniorModel(AbstractPage basePage) : base(basePage)
		{
		}

		/// <summary>
		/// Returns the same collection instance for the model's lifetime, so bound lists stay
		/// attached; callers add and remove items rather than replacing the collection.
		/// </summary>
		public UIBinding.Collection<VelviVo.StoreVipItem> VipList
		{
			get
			{
				return this._privateVipList;
			}
		}

		public UIBinding.Collection<VelviVo.MonthlyCardItem> MonthlyCardList
		{
			get
			{
				return this._privateMonthlyCardList;
			}
		}

		public UIBinding.Collection<VelviVo.WeeklyGiftItem> WeeklyGiftList
		{
			get
			{
				return this._privateWeeklyGiftList;
			}
		}

		/// <summary>
		/// The BP fields are plain display values and the model does no formatting of them, so
		/// prices and times arrive as ready strings.
		/// </summary>
		public string BPName
		{
			get
			{
				return this._privateBPNameProperty.GetValue();
			}
			set
			{
				this._privateBPNameProperty.SetValue(value, false);
			}
		}

		public string BPPrice
		{
			get
			{
				return this._privateBPPriceProperty.GetValue();
			}
			set
			{
				this._privateBPPriceProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Stored as an int rather than a bool, so the view can bind more than two states; nothing
		/// in this model assigns it.
		/// </summary>
		public int BPStatus
		{
			get
			{
				return this._privateBPStatusProperty.GetValue();
			}
			set
			{
				this._privateBPStatusProperty.SetValue(value, false);
			}
		}

		public string BPIcon1
		{
			get
			{
				return this._privateBPIcon1Property.GetValue();
			}
			set
			{
				this._privateBPIcon1Property.SetValue(value, false);
			}
		}

		public UnityEngine.Vector3 BPIconScale1
		{
			get
			{
				return this._privateBPIconScale1Property.GetValue();
			}
			set
			{
				this._privateBPIconScale1Property.SetValue(value, false);
			}
		}

		public int BPAmt1
		{
			get
			{
				return this._privateBPAmt1Property.GetValue();
			}
			set
			{
				this._privateBPAmt1Property.SetValue(value, false);
			}
		}

		public float BPScale
		{
			get
			{
				return this._privateBPScaleProperty.GetValue();
			}
			set
			{
				this._privateBPScaleProperty.SetValue(value, false);
			}
		}

		public string BPLeftTime
		{
			get
			{
				return this._privateBPLeftTimeProperty.GetValue();
			}
			set
			{
				this._privateBPLeftTimeProperty.SetValue(value, false);
			}
		}

		public string BPReduceTm
		{
			get
			{
				return this._privateBPReduceTmProperty.GetValue();
			}
			set
			{
				this._privateBPReduceTmProperty.SetValue(value, false);
			}
		}

		public int BPReceiveCnt
		{
			get
			{
				return this._privateBPReceiveCntProperty.GetValue();
			}
			set
			{
				this._privateBPReceiveCntProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// BPSCnt, BPACnt, BPBCnt and BPCCnt are strings, so any count formatting happens before
		/// assignment.
		/// </summary>
		public string BPSCnt
		{
			get
			{
				return this._privateBPSCntProperty.GetValue();
			}
			set
			{
				this._privateBPSCntProperty.SetValue(value, false);
			}
		}

		public string BPACnt
		{
			get
			{
				return this._privateBPACntProperty.GetValue();
			}
			set
			{
				this._privateBPACntProperty.SetValue(value, false);
			}
		}

		public string BPBCnt
		{
			get
			{
				return this._privateBPBCntProperty.GetValue();
			}
			set
			{
				this._privateBPBCntProperty.SetValue(value, false);
			}
		}

		public string BPCCnt
		{
			get
			{
				return this._privateBPCCntProperty.GetValue();
			}
			set
			{
				this._privateBPCCntProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Handles the BP panel tap using the weekly card product at config index 4, with the same
		/// status order as a weekly gift tap: claim, then the already-claimed tip, then purchase.
		/// The status lookup uses that product's PrimaryKey, so the panel always refers to this one
		/// fixed product, independent of the item collections.
		/// </summary>
		public void BPClick()
		{
			IAPProduct iAPProduct = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.WeeklyCard, 4);
			int passExpireKey = iAPProduct.PrimaryKey;
			if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(passExpireKey, IAPStatus.CanReceive))
			{
				// Claiming is delegated to the purchase record's ReceiveWeeklyGift with the same
				// key.
				ProfileMgr.IAPRecordProfile.ReceiveWeeklyGift(passExpireKey);
			}
			else if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(passExpireKey, IAPStatus.AlreadyReceived))
			{
				// Shows the same localized already-received text the monthly card uses, in red.
				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("MonthlyReceived"), UIDataUtils.RED_TXT_COLOR);
			}
			else if (ProfileMgr.IAPRecordProfile.WeeklyCardIsStatus(passExpireKey, IAPStatus.CanBuy))
			{
				// Unlike a weekly gift item, buying here skips the cost-category confirmation
				// dialog and starts the purchase directly.
				IAPManager.PurchaseProduct(iAPProduct.ProductId, null);
			}
		}

		public bool ShowAirbaseWorker
		{
			get
			{
				return this._privateShowAirbaseWorkerProperty.GetValue();
			}
			set
			{
				this._privateShowAirbaseWorkerProperty.SetValue(value, false);
			}
		}

		public string WorkerIcon
		{
			get
			{
				return this._privateWorkerIconProperty.GetValue();
			}
			set
			{
				this._privateWorkerIconProperty.SetValue(value, false);
			}
		}

		public string WorkerTime
		{
			get
			{
				return this._privateWorkerTimeProperty.GetValue();
			}
			set
			{
				this._privateWorkerTimeProperty.SetValue(value, false);
			}
		}

		public string WorkerPrice
		{
			get
			{
				return this._privateWorkerPriceProperty.GetValue();
			}
			set
			{
				this._privateWorkerPriceProperty.SetValue(value, false);
			}
		}

		public string WorkerTimeTip
		{
			get
			{
				return this._privateWorkerTimeTipProperty.GetValue();
			}
			set
			{
				this._privateWorkerTimeTipProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Buys the airbase worker product at config index 1, with no status check before the
		/// purchase call.
		/// </summary>
		private void AirbaseWorkerClick()
		{
			IAPManager.PurchaseProduct(CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.AirbaseWorker, 1).ProductId, null);
		}

		/// <summary>
		/// The backing instances are readonly and created together with the model, so the view
		/// binds to them once.
		/// </summary>
		private readonly UIBinding.Collection<StoreVipItem> _privateVipList = new UIBinding.Collection<VelviVo.StoreVipItem>();

		private readonly UIBinding.Collection<MonthlyCardItem> _privateMonthlyCardList = new UIBinding.Collection<VelviVo.MonthlyCardItem>();

		private readonly UIBinding.Collection<WeeklyGiftItem> _privateWeeklyGiftList = new UIBinding.Collection<VelviVo.WeeklyGiftItem>();

		private readonly UIBinding.Property<string> _privateBPNameProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBPPriceProperty = new UIBinding.Property<string>();

		private readonly UIBinding.IntProperty _privateBPStatusProperty = new UIBinding.IntProperty();

		private readonly UIBinding.Property<string> _privateBPIcon1Property = new UIBinding.Property<string>();

		private readonly UIBinding.Vector3Property _privateBPIconScale1Property = new UIBinding.Vector3Property();

		private readonly UIBinding.IntProperty _privateBPAmt1Property = new UIBinding.IntProperty();

		private readonly UIBinding.FloatProperty _privateBPScaleProperty = new UIBinding.FloatProperty();

		private readonly UIBinding.Property<string> _privateBPLeftTimeProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBPReduceTmProperty = new UIBinding.Property<string>();

		private readonly UIBinding.IntProperty _privateBPReceiveCntProperty = new UIBinding.IntProperty();

		private readonly UIBinding.Property<string> _privateBPSCntProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBPACntProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBPBCntProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateBPCCntProperty = new UIBinding.Property<string>();

		/// <summary>
		/// Visibility flag for the airbase worker panel; the Worker* strings below fill that panel.
		/// </summary>
		private readonly UIBinding.BoolProperty _privateShowAirbaseWorkerProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.Property<string> _privateWorkerIconProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateWorkerTimeProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateWorkerPriceProperty = new UIBinding.Property<string>();

		private readonly UIBinding.Property<string> _privateWorkerTimeTipProperty = new UIBinding.Property<string>();
	}
}
