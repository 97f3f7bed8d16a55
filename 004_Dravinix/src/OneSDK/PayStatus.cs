
/*
 * Byte-backed payment states; default 0 reads as Unpaid, and Cancelled takes 255, the largest byte
 * value, apart from the 0-4 run.
 */
namespace Dravinix.OneSDK
{
    /// <summary>
    /// 订单支付状态
    /// </summary>
    [EnumGenerator]
    public enum PayStatus : byte
    {
        Unpaid = 0,
        Paid = 1,
        PaidButPriceNotMatch = 2,
        Refunded = 3,
        ParamInvalid = 4,
        Cancelled = 255,
    }
}
