/*
 * Renders one coupon card in one of two modes. UpdateItem shows a coupon the user owns, and
 * UpdateItemByActivity shows a coupon an activity hands out. Both fill the minimum-order, date,
 * and value texts, pick a background colour tier from the coupon value, and activate the object.
 * Owned coupons join a ToggleGroup for selection, and their toggle is disabled unless the coupon
 * is unused. OnTapToUse destroys the current page and then invokes the shared UseCouponAction
 * callback.
 */
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class CouponItem : MonoBehaviour
    {
        public RawImage Bg;

        public Text NeedBuyCount;
        public Text MaxTime;
        public CouponInfo CouponInfo;
        public Text TValue;
        public Toggle SelectToggle;
        public Text TState;

        public void UpdateItem(CouponInfo couponInfo, ToggleGroup toggleGroup)
        {
            CouponInfo = couponInfo;
            SelectToggle.group = toggleGroup;

            // The minimum order amount is truncated to an int for display, so 99.9 shows as 99.
            NeedBuyCount.text =
                LanguageMgr.GetValue(LanviRoLanguageKey.满X可用, (int)CouponInfo.MinOrderAmount);

            // An ExpireAt of zero or less means no expiry date, so the text is cleared.
            if (couponInfo.ExpireAt > 0)
            {
                MaxTime.text =
                    LanguageMgr.GetValue(LanviRoLanguageKey.有效期至X,TimeUtils.ConvertTimestampToLocalDateTime(couponInfo.ExpireAt)
                        .ToString("yyyy/MM/dd"));
            }
            else
            {
                MaxTime.text = string.Empty;
            }

            // "0.######" with the invariant culture drops trailing zeros, keeps up to six
            // decimals, and always uses a dot: 5.50 shows as "5.5" and 10 shows as "10".
            TValue.text = Utils.GetCurrencySymbol("CNY") +
                          CouponInfo.CouponValue.ToString("0.######", CultureInfo.InvariantCulture);

            if ( TState != null )
            {
                // A state outside these four cases leaves whatever text was there before.
                switch ((CouponState)couponInfo.State)
                {
                    case CouponState.Unused:
                        TState.text = LanguageMgr.GetValue("未使用");
                        break;
                    case CouponState.Using:
                        TState.text = LanguageMgr.GetValue("使用中");
                        break;
                    case CouponState.Used:
                        TState.text = LanguageMgr.GetValue("已使用");
                        break;
                    case CouponState.Expired:
                        TState.text = LanguageMgr.GetValue("已过期");
                        break;
                }
            }

            // Only unused coupons stay selectable. Nothing here re-enables the toggle, so an item
            // reused for a later unused coupon keeps it disabled.
            if (SelectToggle && couponInfo.State != (int)CouponState.Unused)
            {
                SelectToggle.enabled = false;
            }

            gameObject.SetActive(true);
            UpdateBg((int)couponInfo.CouponValue);
        }

        /// <summary>
        /// The value is already truncated by the caller, so 10.9 arrives as 10 and gets blue. Tiers
        /// are 1–10 blue, 11–50 purple, 51–100 yellow, and above 100 red. A value of zero or less
        /// leaves the path empty. The texture is assigned only after the async load returns.
        /// </summary>
        private async void UpdateBg(int v)
        {
            string bgImagePath = "";
            if (v > 0 && v <= 10)
            {
                bgImagePath = "LanviRo_Ticket_Blue";
            }
            else if (v > 10 && v <= 50)
            {
                bgImagePath = "LanviRo_Ticket_Purple";
            }
            else if (v > 50 && v <= 100)
            {
                bgImagePath = "LanviRo_Ticket_Yellow";
            }
            else if (v > 100)
            {
                bgImagePath = "LanviRo_Ticket_Red";
            }

            Bg.texture = await Loader.LoadLanviRoAssetAsync<Texture>(bgImagePath);
        }

        public void UpdateItemByActivity(CouponActivityData data, CouponActivityItem config)
        {
            NeedBuyCount.text = LanguageMgr.GetValue("VoucherSendRequirement", config.AcquisitionOrderAmount.ToString("0.######"));
            // The date range is shown as start-end in local time, e.g. "2024/01/01-2024/01/31",
            // after the localized "EventTime" label with its colon.
            MaxTime.text = LanguageMgr.GetAddColonValue("EventTime", LanguageMgr.ColonAppendPos.Rear) +
                           TimeUtils.ConvertTimestampToLocalDateTime(data.StartTime).ToString("yyyy/MM/dd")
                           +"-"+ TimeUtils.ConvertTimestampToLocalDateTime(data.EndTime).ToString("yyyy/MM/dd");

            TValue.text = LocalizeUtils.GetPriceString("CNY",config.CouponValue);
            UpdateBg((int)config.CouponValue);
            gameObject.SetActive(true);
        }

        public void OnTapInfo()
        {
        }

        public void OnTapToUse()
        {
            // Acts only when State is 0. The current page object is destroyed before the callback
            // runs.
            if (CouponInfo.State == 0)
            {
                Destroy(LanviRoBasePage.Page_Cur); 
                LanviRoBasePage.UseCouponAction?.Invoke();
            }
        }

        public bool IsSelect()
        {
            return SelectToggle.isOn;
        }
    }
}
