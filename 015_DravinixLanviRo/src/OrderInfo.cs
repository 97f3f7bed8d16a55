/*
 * Fills the order detail panel from a DisplayOrderData and uses PayStatus to pick which price
 * rows, pay time and buttons to show. The supplement button sends the paid order to
 * OneSDKMgr.SupplyOrder and re-renders on success. The update button queries the payment channel
 * for uncompleted purchases and passes them on for verification. UpdateInfo must run before any
 * button handler, because they all read _orderData.
 */
using System;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;
using Debug = UnityEngine.Debug;

namespace Dravinix.LanviRo
{
    public class OrderInfo : MonoBehaviour
    {
        private DisplayOrderData _orderData;

        public Text TState;
        public Text Price;

        public Text AppName;
        public Text ItemName;
        public Text OrderNo;
        public Text PayTime;
        
        

        public Text PriceProduct;
        public Text PriceCoupon;
        public Text PriceNeed;

        public Button CancelButton;
        public Button SupplementButton;
        public Button UpdateOrderButton;

        private void Awake()
        {
            // The cancel button starts hidden, and nothing in this class shows it again.
            CancelButton.gameObject.SetActive(false);
            SupplementButton.onClick.AddListener(OnTapSupplementOrder);
            UpdateOrderButton.onClick.AddListener(OnTapUpdateOrder);
            
        }

        public void UpdateInfo(DisplayOrderData data)
        {
            Log.Debug("DisplayOrderData : {@Data}", data);
            _orderData = data;
            Price.text = LocalizeUtils.GetPriceString(data.Currency, data.Price);
            // The app name comes from LanviRoMgr.GameSymbol, not from the order.
            AppName.text = LocalizeUtils.GetAppName(LanviRoMgr.GameSymbol);
            ItemName.text = data.ProductName;


            // Test orders get a suffix on the name only; price and status are unaffected.
            if (data.IsTest)
            {
                ItemName.text = data.ProductName + " [Test]"; 
            }
            

            OrderNo.text = data.OrderNo;

            TState.text = LocalizeUtils.GetPayStatus(data.PayStatus);


            // Each row is toggled through its Text's parent, so the label and value hide together.
            // Refunded, PaidButPriceNotMatch and ParamInvalid match no branch, so visibility stays
            // as the prefab or a previous call set it.
            if (data.PayStatus == PayStatus.Unpaid)
            {
                PriceProduct.text = LocalizeUtils.GetPriceString(data.Currency, data.Price);
                PriceProduct.transform.parent.gameObject.SetActive(true);

                // The coupon row shows only for a positive coupon; zero or negative hides it.
                if (data.CouponPrice > 0)
                {
                    PriceCoupon.text = LocalizeUtils.GetPriceString(data.Currency, data.CouponPrice);
                    PriceCoupon.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    PriceCoupon.transform.parent.gameObject.SetActive(false);
                }

                // The amount due is price minus coupon: Price 9.99 and CouponPrice 2 show 7.99.
                PriceNeed.text = LocalizeUtils.GetPriceString(data.Currency,data.Price - data.CouponPrice);
                PriceNeed.transform.parent.gameObject.SetActive(true);

                PayTime.transform.parent.gameObject.SetActive(false);

                    
                SupplementButton.gameObject.SetActive(false);
                UpdateOrderButton.gameObject.SetActive(true);
            }
            else if (data.PayStatus == PayStatus.Paid)
            {
                // Only this branch sets the status color.
                TState.color = Color.gray;
                
                PayTime.text = TimeUtils.ConvertTimestampToLocalDateTime(data.PayAt).ToString("yyyy/MM/dd HH:mm:ss");
                PayTime.transform.parent.gameObject.SetActive(true);

                PriceProduct.text = LocalizeUtils.GetPriceString(data.Currency, data.Price);
                PriceProduct.transform.parent.gameObject.SetActive(true);

                if (data.CouponPrice > 0)
                {
                    PriceCoupon.text = LocalizeUtils.GetPriceString(data.Currency, data.CouponPrice);
                    PriceCoupon.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    PriceCoupon.transform.parent.gameObject.SetActive(false);
                }

                PriceNeed.transform.parent.gameObject.SetActive(false);


                UpdateOrderButton.gameObject.SetActive(false);
                
                //0=游戏发货中，1=游戏已发货，2=发货异常  NotificationStatus

                if (data.NotifyStatus != NotifyStatus.Notified)
                {
                    SupplementButton.gameObject.SetActive(true);
                }
                else if (data.NotifyStatus == NotifyStatus.Notified)
                {
                    SupplementButton.gameObject.SetActive(false);
                }
                
            }
            else if (data.PayStatus == PayStatus.Cancelled)
            {
                PriceProduct.transform.parent.gameObject.SetActive(true);
                PriceProduct.text = LocalizeUtils.GetPriceString(data.Currency, data.Price);
                SupplementButton.gameObject.SetActive(false);
                UpdateOrderButton.gameObject.SetActive(false);
                PayTime.transform.parent.gameObject.SetActive(false);
                PriceCoupon.transform.parent.gameObject.SetActive(false);
                PriceNeed.transform.parent.gameObject.SetActive(false);
            }
        }

        private async void OnTapSupplementOrder()
        {
            // The tip is shown before the request, so it appears even when the call later fails.
            LanviRoBasePage.ShowTips(LanguageMgr.GetValue("SupplementOrderTip"));
            var result = await OneSDKMgr.Inst.SupplyOrder(_orderData);
            if (result.Successful)
            {
                LanviRoBasePage.ShowTips(LanguageMgr.GetValue("CheckSupplementOrderLaterTip"));
                // Re-renders from the same cached _orderData, not from fresh server data.
                UpdateInfo(_orderData);
            }
            else
            {
                LanviRoBasePage.ErrTips(result);
            }
        }

        private async void OnTapUpdateOrder()
        {
            LanviRoBasePage.ShowTips(LanguageMgr.GetValue("UpdatingOrderTip"));
            // Queries uncompleted orders for this order's PayWay. When data comes back, it is
            // serialized to JSON and passed with the current RoleId for verification.
            var result = await OneSDKBinding.QueryUncompletedOrders(_orderData.PayWay);

            if (result.Success && result.Data!=null)
            {
                await OneSDKMgr.Inst.VerifySDKPayData(_orderData.PayWay, JsonConvert.SerializeObject(result.Data), null, LanviRoMgr.RoleId);
            }
            
        }

        public void CopyOrderNo()
        {
            GUIUtility.systemCopyBuffer = _orderData.OrderNo;
            LanviRoBasePage.ShowTips(LanguageMgr.GetValue(LanviRoLanguageKey.复制成功));
        }
    }
}
