/*
 * Defines four recurrence kinds, with Unknown at zero so it is the default value.
 */
namespace Dravinix.OneSDK
{
    public enum RecurrenceType
    {
        Unknown = 0,
        Infinite = 1,
        Finite = 2,
        NonRecurring = 3,
    }
}
