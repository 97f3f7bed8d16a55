/*
 * Four purchase or receive states, with CanReceive as the zero default.
 */
using ObscuredTypes;

namespace Dravinix
{
    public enum IAPStatus
    {
        CanReceive,
        AlreadyReceived,
        CanBuy,
        Purchased
    }
}
