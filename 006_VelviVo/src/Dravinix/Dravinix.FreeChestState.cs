/*
 * Free chest states; WaitReceive, not Idle, is the zero default.
 */
namespace Dravinix
{
    public enum FreeChestState
    {
        WaitReceive,
        Received,
        Waiting,
        Idle,
    }
}
