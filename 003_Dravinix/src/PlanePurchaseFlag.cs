// The purchase route GetPurchaseInfo reports (project's own; values from the callers: >0 buys, 1 normal, 2 early).
namespace Dravinix
{
    public enum PlanePurchaseFlag
    {
        CanNotBuy = -1,
        Normal = 1,
        Upgrade = 2,
        Promoted = 3,
    }
}
