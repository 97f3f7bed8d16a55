/*
 * Reward states for a daily period, ordered 0 to 3.
 */
namespace Dravinix
{
    public enum DailyPeriodRwdState
    {
        TimeNotArrived,
        CanReceive,
        Received,
        Passed,
    }
}
