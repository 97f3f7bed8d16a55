/*
 * Tracks the daily reward offered after registration. LoadProfile reads the registration time, the
 * last receive time and the number of days received. It then derives an expiry moment: midnight of
 * the registration day, in the user's zoom, plus the configured number of appearance days.
 * GetNextRewardDayIdx is the central check, and HasReceivedToday and IsOpenDailyLoginReward both
 * build on its result. ReceiveRegisterReward changes this local state only after the server
 * reports success.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class RegisterRewardProfile : IProfile
    {
        double _registerTime;
        double _lastReceiveTime;
        double _outDateTime;
        public int ReceivedDay { get; private set; }

        /// <summary>
        /// Registration time, receive time and day count are zeroed first, and any exception while
        /// reading is swallowed, so a bad record leaves those defaults instead of failing the load.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            _registerTime = 0;
            _lastReceiveTime = 0;
            ReceivedDay = 0;
            try
            {
                if (dict != null)
                {
                    _registerTime = DataUtil.TryGetDouble(dict, "reg", 0);

                    _lastReceiveTime = DataUtil.TryGetDouble(dict, "rcv", 0);
                    ReceivedDay = DataUtil.TryGetInt(dict, "day", 0);
                    _outDateTime = TimeUtil.GetOclock00ByTimestamp(_registerTime, UserProfile.Inst.Zoom);
                    // Example: registering at 15:00 with MaxAppearDays 7 expires at the
                    // registration day's midnight plus seven days, whatever the hour of
                    // registration.
                    _outDateTime += CfgDataCollection.GetRegisterRewardCfgData().MaxAppearDays * TimeUtil.ONE_DAY;
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Returns -1 once every configured day is received, -2 after expiry, otherwise the 1-based
        /// next day. Example: ReceivedDay 2 of 7 with a receive earlier today returns 3, and
        /// timeToWait is the seconds left until tomorrow.
        /// </summary>
        public int GetNextRewardDayIdx(out double timeToWait)
        {
            timeToWait = 0;

            int totalDays = CfgDataCollection.GetRegisterRewardCfgData().RewardDays;
            if (ReceivedDay >= totalDays)
            {
                return -1;
            }

            double now = TimeManager.Inst.ServerTimestamp;
            if (now >= _outDateTime) //已过期
            {
                return -2;
            }

            if (TimeUtil.IsSameDay(now, _lastReceiveTime, UserProfile.Inst.Zoom))
            {
                timeToWait = TimeManager.Inst.SecondsToTomorrow;
            }
            else
            {
                timeToWait = 0;
            }
            return ReceivedDay + 1;
        }

        public void ReceiveRegisterReward(int dayIdx, Action onSuccess = null)
        {
            Client.BlockedRequest("OALogic:ReceiveRegisterReward", dayIdx).OnRequestCompleted(t =>
            {
                if (t != null && t.Success)
                {
                    // ReceivedDay takes the sent index directly rather than being incremented, so
                    // sending the value from GetNextRewardDayIdx keeps it one past the previous
                    // count.
                    ReceivedDay = dayIdx;
                    _lastReceiveTime = TimeManager.Inst.ServerTimestamp;
                    onSuccess?.Invoke();
                }
            }); ;
        }

        public double GetRegisterTime()
        {
            return _registerTime;
        }

        public bool HasReceivedToday()
        {
            double timeToWait;
            // Also true when the reward is finished or expired, because a negative index means
            // nothing is left to take today.
            if (GetNextRewardDayIdx(out timeToWait) < 0 || timeToWait > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsOutOfDate()
        {
            return TimeManager.Inst.ServerTimestamp > _outDateTime;
        }

        public double GetLeftTime()
        {
            return _outDateTime - TimeManager.Inst.ServerTimestamp;
        }

        public bool IsOpenDailyLoginReward
        {
            get
            {
                double timeToWait;
                // True only after the registration reward is finished or expired and the last
                // receive was not today.
                if (GetNextRewardDayIdx(out timeToWait) < 0 && !TimeUtil.IsSameDay(TimeManager.Inst.ServerTimestamp, _lastReceiveTime, UserProfile.Inst.Zoom))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
