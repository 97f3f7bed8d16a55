// A reward's state in the activity pages, numbered as RewardTaskState (own code from the callers).
namespace Dravinix
{
    public enum ActivityRewardState
    {
        UN_FINISH = RewardTaskState.Unfinish,
        CanReceive = RewardTaskState.CanReceive,
        RECIEVED = RewardTaskState.Received,
        /// <summary>The reward's level or day is not reached yet.</summary>
        UN_ARRIVED = RewardTaskState.NotOpen,
    }

    /// <summary>The airbase season pass's stage reward, as AirBaseStarManualPage sets it through ActivityRewardState.</summary>
    public enum AirBaseSznStageRewardState
    {
        NonReceive = ActivityRewardState.UN_FINISH,
        Received = ActivityRewardState.RECIEVED,
    }
}
