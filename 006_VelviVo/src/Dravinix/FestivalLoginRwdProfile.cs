/*
 * Tracks the festival login reward: the active festival's id, the last day index received and when
 * it was received. GetActiveRewardDayIdx works out the next day to claim and how long to wait.
 * ReceiveFestivalLoginRwd records the claim locally and sends the request.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class FestivalLoginRwdProfile : IProfile
    {
        private int _id;
        private double _lastReceiveTime;
        private int _receivedDayIdx;

        public void LoadProfile(Dictionary<string, object> dict)
        {
            // A null dict leaves the previous values in place; parse exceptions are swallowed.
            try
            {
                if (dict != null)
                {
                    _id                       = DataUtil.TryGetInt(dict, "id", 0);
                    _lastReceiveTime = DataUtil.TryGetDouble(dict, "tm", 0);
                    _receivedDayIdx           = DataUtil.TryGetInt(dict, "day", 0);
                }
            }
            catch (Exception)
            {
            }

            // A negative stored day index is clamped to 0, so day 1 is the next to claim.
            if (_receivedDayIdx < 0)
            {
                _receivedDayIdx = 0;
            }
        }

        /// <summary>
        /// 获得活动中可领取的天数
        /// </summary>
        /// <param name="timeToWait">下一次可以领取的时间间隔</param>
        /// <returns></returns>
        public int GetActiveRewardDayIdx(out double timeToWait)
        {
            // Returns -1 when no festival is active and -2 when every day has been received. This
            // getter also resets the stored progress when a different festival becomes active.
            timeToWait = 0;

            var now = TimeManager.Inst.ClientTrustyNowTime;
            FestivalLoginCfgItem festival = CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(now);
            if (festival == null)
            {
                return -1;
            }

            if (festival.id != _id)
            {
                _id = festival.id;
                _lastReceiveTime = 0;
                _receivedDayIdx = 0;
            }

            // 当前天数
            int curDayIdx = _receivedDayIdx + 1;
            // With 7 rewards and 7 received, curDayIdx is 8, which is over 7, so -2.
            if (curDayIdx > festival.rewardList.Count)
            {
                return -2;
            }
            DateTime last = TimeManager.UNIX_START.AddSeconds(_lastReceiveTime + Singleton<UserProfile>.Inst.Zoom);
            // The last receive time is shifted by the user's Zoom offset before the same-day
            // check. A claim made today means waiting until tomorrow; otherwise the day can be
            // claimed now.
            if (!TimeManager.IsSameDay(last, now))
            {
                timeToWait = 0;
            }
            else
            {
                timeToWait = TimeManager.Inst.SecondsToTomorrow;
            }

            return curDayIdx;
        }

        public void ReceiveFestivalLoginRwd(int dayIdx)
        {
            var now = TimeManager.Inst.ClientTrustyNowTime;
            FestivalLoginCfgItem festival = CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(now);
            if (festival == null)
            {
                return;
            }

            // The day index and server timestamp are stored before the request is sent. dayIdx is
            // not checked against GetActiveRewardDayIdx here.
            _receivedDayIdx  = dayIdx;
            _lastReceiveTime = TimeManager.Inst.ServerTimestamp;
            Client.BlockedRequest("OALogic:ReceiveFestivalLoginRwd", festival.id, dayIdx).OnRequestSuccess((t) =>
            {
                GA.GameAnalysis.GA_ReceiveFestivalLoginRwd(festival.id, dayIdx);
            });
        }
    }
}
