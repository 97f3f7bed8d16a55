/*
 * Describes a coupon activity: a tag, start and end times held as long values, and the list of
 * coupon items it offers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dravinix.OneSDK
{
    public class CouponActivityData
    {
        public string Tag { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public List<CouponActivityItem> CouponItems { get; set; }
    }
}
