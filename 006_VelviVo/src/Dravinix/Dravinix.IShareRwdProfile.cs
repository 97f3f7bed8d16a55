/*
 * Extends IProfile with loading from a string-keyed dictionary, daily and total share counts, and
 * an active-period reward.
 */
namespace Dravinix
{
    public interface IShareRwdProfile : IProfile
    {
        void LoadProfile(System.Collections.Generic.Dictionary<string, object> dict);
        RewardTaskState GetActivePeriodTaskState();
        void ReceiveActivePeriodReward();
        int GetTodaySharedCount();
        int GetTotalSharedCount();
    }
}
