/*
 * Task states; None comes last at 3, not at the zero default.
 */
namespace Dravinix
{
    public enum CommonTaskState
    {
        ToBeDone,
        WaitReceive,
        Timing,
        None,
    }
}
