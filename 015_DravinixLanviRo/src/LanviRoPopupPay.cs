/*
 * Builds the checkout popup. Awake shows only the payment toggles the SDK supports. UpdateItem
 * then fills in role, item and price and starts the balance and coupon refreshes. The balance
 * refresh queries the SDK for the selected pay way and recomputes the amount still due, while the
 * coupon refresh preselects the best eligible coupon and lists activity coupons. OnTapPay closes
 * the popup and hands the chosen PayWay and coupon id to the caller's action; the selected
 * toggle's GameObject name must match a PayWay member name, compared without case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using Application = UnityEngine.Application;
using static Dravinix.LanviRo.LanviRoBasePage;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupPay : LanviRoBasePopup
	{
		public CouponItem CouponItemPrefab;
		public Transform CouponItemParent;
		public Text RoleId;
		public Text ItemName;
		public Text CouponPrice;
		public Text ItemPrice;
		public Text PayPrice;
		public Text BalanceText;
		public Text PayText;
		public GameObject CouponObj;
		public GameObject CouponActivity;
		public ToggleGroup PayTypeGroup;
		public GameObject NoVoucherAvailable;
		
		//Pay Toggles
		public GameObject EditorTestPayToggle;
		public GameObject BalancePayToggle;
		public GameObject WechatPayToggle;
		public GameObject AliPayToggle;
		public GameObject HuaweiPayToggle;
		public GameObject HuaweiHarmonyPayToggle;
		public GameObject MiPayToggle;
		public GameObject MeizuPayToggle;
		public GameObject OppoPayToggle;
		public GameObject SelvabexPayToggle;
		public GameObject GooglePayToggle;
		public GameObject QQPayToggle;
		public GameObject DouyinPayToggle;
		public GameObject DouyinMiniPayToggle;
		public GameObject HonorPayToggle;
		public GameObject YYBPayToggle;
		public GameObject UcPayToggle;
		public GameObject RustorePayToggle;
		public GameObject SamsungPayToggle;
		public GameObject ApplePayToggle;
		public GameObject WechatMiniPayToggle;
		public GameObject WechatJSAPIPayToggle;
		public GameObject DownjoyPayToggle;
		public GameObject QihooPayToggle;
		public GameObject LenovoPayToggle;
		public GameObject BaiduPayToggle;
		public GameObject DuokuPayToggle;
		public GameObject AmazonPayToggle;

		private readonly List<CouponItem> _couponList = new List<CouponItem>();
		/// <summary>
		/// Supplied by UpdateItem; it receives the pay way, an extra-parameter dictionary and the
		/// selected coupon id, which is 0 when none is selected.
		/// </summary>
		private Action<PayWay, Dictionary<string, string>, int> _payAction;

		/// <summary>
		/// Raw price used for balance and coupon comparisons; the display strings come from the
		/// caller.
		/// </summary>
		private decimal _orderPrice;
		private string _currency;

		/// <summary>
		/// Null when no coupon applies, in which case OnTapPay sends id 0.
		/// </summary>
		private CouponInfo _selectedCouponInfo;


		private void Awake()
		{
			// The balance toggle is always hidden here; the balance text appears only when the
			// account already has a balance record.
			BalancePayToggle.SetActive(false);
			if (OneSDKAccountMgr.AccountBalance != null)
			{
				BalanceText.gameObject.SetActive(true);
			}
			else
			{
				BalanceText.gameObject.SetActive(false);
			}

			// The test toggle exists only in the Unity editor; each of the other toggles follows
			// the SDK's IsPayWaySupport check.
			EditorTestPayToggle.SetActive(Application.isEditor);
			WechatPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.WechatPayV2));
			AliPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.AliPay));
			HuaweiPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Huawei));
			HuaweiHarmonyPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.HuaweiHarmony));
			MiPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Mi));
			MeizuPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Meizu));
			QihooPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Qihoo));
			LenovoPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Lenovo));
			OppoPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Oppo));
			SelvabexPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Selvabex));
			GooglePayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Google));
			DouyinPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.DouyinPay));
			DouyinMiniPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.DouyinMiniPay));
			QQPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.QQPay));
			HonorPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Honor));
			YYBPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.YYB));
			UcPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Uc));
			RustorePayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.RuStore));
			SamsungPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Samsung));
			ApplePayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.ApplePay));

			WechatMiniPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.WechatMiniPay));
			WechatJSAPIPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.WechatJSAPIPay));
			DownjoyPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Downjoy));
			BaiduPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Baidu));
			DuokuPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Duoku));
			AmazonPayToggle.SetActive(OneSDKMgr.IsPayWaySupport(PayWay.Amazon));
			
			CouponObj.SetActive(Utils.IsSupportCoupon());
			CouponActivity.SetActive(Utils.IsSupportCoupon());
		}

		public void UpdateItem(string roleId, string itemName, string displayPrice, string currency, decimal price,
			Action<PayWay, Dictionary<string, string>,int> btnAction)
		{
			Log.Debug("UpdateItem : {roleId} {itemName} {displayPrice} {currency} {price}", roleId, itemName,
				displayPrice, currency, price);
			RoleId.text = LanguageMgr.GetValue("RoleIdLabel", roleId);
			ItemName.text = itemName;
			ItemPrice.text = displayPrice;
			// PayPrice starts at the full price and may be overwritten by SetBalanceAndPrice.
			PayPrice.text = displayPrice;
			_orderPrice = price;
			_currency = currency;
			_payAction = btnAction;
			PayText.text = LanguageMgr.GetValue("PayNow");
			if (OneSDKAccountMgr.AccountBalance != null)
			{
				RefreshBalance();
			}

			if (Utils.IsSupportCoupon())
			{
				RefreshCoupon();
			}
		}

		private async void RefreshBalance()
		{
			// Shows the cached balance at once, then again after the query if the query returned
			// data.
			SetBalanceAndPrice();
			var payType = GetSelectedPayType();
			// No balance query is made when no pay toggle is selected.
			if (payType != null)
			{
				var payWay = (PayWay)Enum.Parse(typeof(PayWay), payType, true);
				await OneSDKMgr.Inst.QueryBalance(payWay);
				if (OneSDKAccountMgr.AccountBalance != null)
				{
					SetBalanceAndPrice();
				}
			}
		}

		private void SetBalanceAndPrice()
		{
			BalanceText.text = LanguageMgr.GetAddColonValue("Balance") +
			                   string.Format("{0:F2}", OneSDKAccountMgr.AccountBalance.Balance);
			// A zero or negative order price leaves only the balance text updated.
			if (_orderPrice > decimal.Zero)
			{
				// The balance covers the order, so the remaining amount shown is the currency
				// symbol plus 0.
				if (OneSDKAccountMgr.AccountBalance.Balance >= _orderPrice)
				{
					PayText.text = LanguageMgr.GetValue("BalancePay");
					PayPrice.text = (_currency != null ? Utils.GetCurrencySymbol(_currency): string.Empty) + "0";
				}
				else
				{
					BalanceText.text = LanguageMgr.GetAddColonValue("Balance") + Utils.SetColor(string.Format("{0:F2}", OneSDKAccountMgr.AccountBalance.Balance), Color.red, true);
					PayText.text = LanguageMgr.GetValue("RechargeAndPay");
					// Shows the shortfall with up to six decimals: a price of 30 and a balance of
					// 12.5 give 17.5 after the symbol.
					PayPrice.text = (_currency != null ? Utils.GetCurrencySymbol(_currency): string.Empty) + ( _orderPrice - OneSDKAccountMgr.AccountBalance.Balance).ToString("0.######", CultureInfo.InvariantCulture);;
				}
			}
		}

		private async void RefreshCoupon()
		{
			// Placeholder shown until the coupon fetch finishes.
			CouponPrice.text = LanguageMgr.GetValue(LanviRoLanguageKey.暂无可用优惠券);
			await OneSDKMgr.Inst.UpdateCouponInfo();
			if (this == null) // 检查 MonoBehaviour 是否已被销毁
			{
				Debug.Log("LanviRoPopupPay 已被销毁，无法继续操作。");
				return;
			}
			if (OneSDKAccountMgr.Coupons != null)
			{
				CouponInfo coupon = null;
				// Keeps the highest-value coupon that is unused and whose minimum order amount
				// does not exceed the order price; on equal values the earlier coupon stays.
				// Example: coupons worth 5 (minimum 20) and 10 (minimum 50) on an order of 30
				// select the coupon worth 5.
				foreach (var item in OneSDKAccountMgr.Coupons)
				{
					if (coupon == null || item.CouponValue > coupon.CouponValue)
					{
						if (item.CouponState == CouponState.Unused && item.MinOrderAmount <= _orderPrice)
						{
							coupon = item;
						}
					}
				}

				// Null when nothing qualifies, which resets the label and clears the selection.
				UpdateCouponSelected(coupon);
			}

			foreach (var item in _couponList)
			{
				item.gameObject.SetActive(false);
			}

			// Activity coupons are a separate list from the account coupons used for the selection
			// above.
			var couponList = OneSDKAccountMgr.CouponActivityData?.CouponItems;
			if (couponList == null || couponList.Count == 0)
			{
				NoVoucherAvailable.SetActive(true);
				return;
			}
			NoVoucherAvailable.SetActive(false);
			for (int i = 0; i < couponList.Count; i++)
			{
				// The pool grows by one item only at its end; surplus items stay hidden by the
				// loop above.
				if (_couponList.Count == i)
				{
					var couponItem = Instantiate(CouponItemPrefab, CouponItemParent).GetComponent<CouponItem>();
					_couponList.Add(couponItem);
				}
				_couponList[i].UpdateItemByActivity(OneSDKAccountMgr.CouponActivityData, couponList[i]);
			}
		}

		[CanBeNull]
		private string GetSelectedPayType()
		{
			var toggle = PayTypeGroup.GetFirstActiveToggle();
			return toggle == null ? null : toggle.name;
		}

		public void UpdateCouponSelected(CouponInfo couponInfo)
		{
			if (couponInfo != null)
			{
				// The coupon value is always formatted as CNY, whatever _currency holds.
				CouponPrice.text = LocalizeUtils.GetPriceString("CNY", couponInfo.CouponValue);
				_selectedCouponInfo = couponInfo;
			}
			else
			{
				CouponPrice.text = LanguageMgr.GetValue(LanviRoLanguageKey.暂无可用优惠券);
				_selectedCouponInfo = null;
			}
		}
		
		public async void OnPaySelectCoupon()
		{
			var popCouponList = await ShowPop<LanviRoPopupCouponList>();
			// The chosen coupon, or null when the user submits without one, replaces the current
			// selection.
			popCouponList.OnCouponSelected = UpdateCouponSelected;
			// The list uses this value to disable selection of coupons whose minimum exceeds the
			// order.
			popCouponList.OrderValue = _orderPrice;
		}		
		
		public void OnTapPay()
		{
			var payType = GetSelectedPayType();
			if (payType == null) return;
			// The popup closes before the pay action runs.
			Close();
			var payWay = (PayWay)Enum.Parse(typeof(PayWay), payType, true);
			Log.Information("选择支付方式: {PayWay}", payWay);
			_payAction?.Invoke(payWay, new Dictionary<string, string>(), _selectedCouponInfo?.Id??0);
		}
	}
}
