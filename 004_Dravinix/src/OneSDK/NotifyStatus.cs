/*
 * Byte-backed delivery state; the default 0 means Unnotified, so a new value starts unnotified.
 */
namespace Dravinix.OneSDK
{
    /// <summary>
    /// 订单发货状态
    /// </summary>
    public enum NotifyStatus : byte
    {
        Unnotified = 0,
        Notified = 1,
    }
}
