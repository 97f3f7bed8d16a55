/*
 * A coupon held by the account, where the raw byte State is exposed as CouponState through a plain
 * cast.
 */
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class CouponInfo
    {
        public const string Currency = "CNY";
        public int Id { get; set; }
        public decimal CouponValue { get; set; }
        public decimal MinOrderAmount { get; set; }
        public long ExpireAt { get; set; }
        public byte State { get; set; }

        /// <summary>
        /// Both JSON libraries skip this property, so only State is serialized; any byte casts,
        /// even one with no named member.
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public CouponState CouponState => (CouponState)State;
    }
}
