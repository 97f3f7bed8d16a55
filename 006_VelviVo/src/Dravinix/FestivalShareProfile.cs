/*
 * Holds the festival share task counters from the profile and judges the daily share task against
 * the active share period's target count. The counts only hold while the last share was today and
 * the stored id matches the active period.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class FestivalShareProfile : IProfile
    {
        double lastShareTime;
        int id;
        int received;
        int count;
        int totalCount;

        /// <summary>
        /// A null dict or a parse exception leaves the fields as they were.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            try
            {
                if (dict != null)
                {
                    lastShareTime    = DataUtil.TryGetDouble(dict, "tm", 0);
                    id               = DataUtil.TryGetInt(dict, "id", 0);
                    received         = DataUtil.TryGetInt(dict, "rcv", 0);
                    count            = DataUtil.TryGetInt(dict, "amt", 0);
                    totalCount       = DataUtil.TryGetInt(dict, "tc", 0);
                }
            }
            catch (Exception)
            {
            }
        }

        public RewardTaskState GetActivePeriodTaskState()
        {
            DateTime now = TimeManager.Inst.ClientTrustyNowTime;
            RewardSharePeriod period = CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(now);
            DateTime lastTime = TimeManager.UNIX_START.AddSeconds(lastShareTime + Singleton<UserProfile>.Inst.Zoom);
            // Each of these conditions alone makes the task unfinished. For example, with target 3
            // and only 2 shares today the result is UnFinished.
            if (period == null || id != period.id || !TimeManager.IsSameDay(lastTime, now) || count < period.targetCount)
            {
                return RewardTaskState.UnFinished;
            }

            // The target was reached today in this period: rcv 0 means the reward is still
            // unclaimed, and any other value means it was claimed.
            if (received == 0)
            {
                return RewardTaskState.Accomplished;
            }

            return RewardTaskState.Finished;
        }

        public int GetTodaySharedCount()
        {
            DateTime now = TimeManager.Inst.ClientTrustyNowTime;
            DateTime lastTime = TimeManager.UNIX_START.AddSeconds(lastShareTime + Singleton<UserProfile>.Inst.Zoom);
            if (!TimeManager.IsSameDay(lastTime, now))
            {
                return 0;
            }

            // Today's count is reported only while the stored id matches the active period;
            // otherwise it is 0.
            RewardSharePeriod period = CfgDataCollection.GetFestivalShareRwdCfgData().GetActivePeriod(now);
            if (period == null || period.id != id)
            {
                return 0;
            }

            return count;
        }

        public void ReceiveActivePeriodReward()
        {
            if (GetActivePeriodTaskState() == RewardTaskState.Accomplished)
            {
                // The request is sent only in the Accomplished state; the local rcv field is not
                // updated here.
                Client.BlockedRequest("OALogic:ReceiveFestivalShareRwd");
            }
        }

        public int GetTotalSharedCount()
        {
            // The raw tc value, with no day or period check.
            return totalCount;
        }
    }
}
