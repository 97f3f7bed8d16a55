/*
 * Tracks the daily share task from a profile dictionary: LoadProfile fills four fields, and the
 * other methods compare the stored last share time with the current trusted client time to decide
 * whether today's shares count and whether the reward can be claimed.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class DailyShareProfile : IProfile
    {
        #region Profile
        /// <summary>
        /// Seconds since TimeManager.UNIX_START, read from key "tm"; UserProfile.Inst.Zoom is added
        /// to it before it is turned into a date.
        /// </summary>
        private double lastShareTime;
        private int received;
        private int count;
        private int totalCount;
        
        #endregion

        public void LoadProfile(Dictionary<string, object> dict)
        {
            try
            {
                // A null dictionary leaves every field at its previous value, and each absent key
                // gives 0.
                if (dict != null)
                {
                    lastShareTime = dict.TryGetDouble("tm", 0);
                    received = dict.TryGetInt("rcv", 0);
                    count = dict.TryGetInt("amt", 0);
                    totalCount = dict.TryGetInt("tc", 0);
                }
            }
            catch (System.Exception e)
            {
            }
        }

        public RewardTaskState GetActivePeriodTaskState()
        {
            var now = TimeManager.Inst.ClientTrustyNowTime;

            var lastShare = TimeManager.UNIX_START;
            lastShare = lastShare.AddSeconds(lastShareTime + UserProfile.Inst.Zoom);

            // A share from an earlier day, or no recorded share (count below 1), means the task is
            // not yet met; e.g. same day, count 2, received 0 gives ReceiveAble, and received 1
            // gives Received.
            if (!TimeManager.IsSameDay(lastShare, now) || count < 1)
            {
                return RewardTaskState.Conditionless;
            }
            if (received == 0)
            {
                return RewardTaskState.ReceiveAble;
            }
            else
            {
                return RewardTaskState.Received;
            }
        }

        public int GetTodaySharedCount()
        {
            var now = TimeManager.Inst.ClientTrustyNowTime;

            var lastShare = TimeManager.UNIX_START;
            lastShare = lastShare.AddSeconds(lastShareTime + UserProfile.Inst.Zoom);

            if (!TimeManager.IsSameDay(lastShare, now))
            {
                return 0;
            }

            return count;
        }
        
        public void ReceiveActivePeriodReward()
        {
            if (GetActivePeriodTaskState() == RewardTaskState.ReceiveAble)
            {
                // The claim is sent only while the state is ReceiveAble, and no local field is
                // changed here.
                Client.BlockedRequest("OALogic:ReceiveDailyShareRwd");
            }
        }

        public int GetTotalSharedCount()
        {
            return totalCount;
        }
    }
}
