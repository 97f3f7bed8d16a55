/*
 * One coupon offered by an activity, with value, minimum order amount, acquisition order amount
 * and expiry; Currency is a fixed constant.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class CouponActivityItem
    {
        public const string Currency = "CNY";
        public decimal CouponValue { get; set; }
        public decimal MinOrderAmount { get; set; }
        public decimal AcquisitionOrderAmount { get; set; }
        public long ExpireAt { get; set; }
    }
}
