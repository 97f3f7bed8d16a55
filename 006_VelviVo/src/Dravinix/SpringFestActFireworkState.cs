// A spring-festival reward's state, numbered as RewardTaskState (own code from the callers).
namespace Dravinix
{
    public enum SpringFestActFireworkState
    {
        UnReady = RewardTaskState.Unfinish,
        ReadyToReceive = RewardTaskState.CanReceive,
        Received = RewardTaskState.Received,
    }
}
