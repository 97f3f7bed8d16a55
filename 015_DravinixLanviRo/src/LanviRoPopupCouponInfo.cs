/*
 * Shows one coupon's card and a localized description built from its minimum order amount, value
 * and expiry time.
 */
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
	public class LanviRoPopupCouponInfo : LanviRoBasePopup
	{
		public CouponItem CouponItem;
		public Text CouponDescription;

		public void UpdateInfo(CouponInfo info)
		{
			CouponItem?.UpdateItem(info, null);
			CouponDescription.text = LanguageMgr.GetValue<decimal,decimal, long>("VoucherDesc",info.MinOrderAmount, info.CouponValue, info.ExpireAt);
		}
	}
}
