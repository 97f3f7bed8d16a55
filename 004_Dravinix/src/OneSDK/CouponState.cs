/*
 * Byte-backed coupon states; default(CouponState) is 0, which reads as Unused.
 */
namespace Dravinix.OneSDK
{
    /// <summary>
    /// 优惠券状态
    /// </summary>
    public enum CouponState : byte
    {
        Unused = 0,
        Using = 1,
        Used = 2,
        Expired = 3,
    }
}
