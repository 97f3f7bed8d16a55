/*
 * Tracks which daily time-window rewards were claimed today, using a bitmask and the last claim
 * timestamp. GetPeriodState compares the current time of day with each period's configured window.
 * ReceiveDailyPeriodRwd updates this local state before it sends the server request.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix;

namespace Dravinix
{
    public class DailyPeriodRwdProfile : IProfile
    {
        private double _lastReceiveTime;
        private int _receiveMask;

        public void LoadProfile(Dictionary<string, object> content)
        {
            _lastReceiveTime = 0;
            _receiveMask = 0;
            try
            {
                var data = content;
                if (data != null)
                {
                    _lastReceiveTime = DataUtil.TryGetDouble(data, "tm", 0);
                    _receiveMask = DataUtil.TryGetInt(data, "rcv", 0);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public DailyPeriodRwdState GetPeriodState(int periodId)
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            
            var periodCfg = CfgDataCollection.GetDailyPeriodRwdCfgData().GetPeriod(periodId);
            if(periodCfg == null)
                return DailyPeriodRwdState.TimeNotArrived;

            // Converts the stored timestamp plus the user's Zoom seconds into a DateTime. When
            // that falls on an earlier day, this getter clears the mask and time, so the daily
            // reset happens on the first query of a new day.
            var lastReceiveDateTime = TimeManager.UNIX_START.AddSeconds(_lastReceiveTime + Singleton<UserProfile>.Inst.Zoom);
            if(!TimeManager.IsSameDay(lastReceiveDateTime, now))
            {
                _receiveMask = 0;
                _lastReceiveTime = 0;
            }

            // Seconds since midnight; 01:02:03 gives 3723. The window runs from startOffset to
            // startOffset plus sustain, inclusive.
            var nowSeconds = now.Hour * 3600 + now.Minute * 60 + now.Second;
            if (nowSeconds < periodCfg.startOffset)
                return DailyPeriodRwdState.TimeNotArrived;
            // The bit is chosen by the config id, while ReceiveDailyPeriodRwd sets the bit by its
            // periodId argument, so the two must match.
            var mask = 1 << periodCfg.id;
            var rcvd = (_receiveMask & mask) > 0;
            
            if (nowSeconds > (periodCfg.startOffset + periodCfg.sustain))
            {
                if (!rcvd)
                    return DailyPeriodRwdState.Passed;
                else
                    return DailyPeriodRwdState.Received;
            }
            else
            {
                if (!rcvd)
                    return DailyPeriodRwdState.CanReceive;
                else
                    return DailyPeriodRwdState.Received;
            }
        }

        public void ReceiveDailyPeriodRwd(int periodId)
        {
            // Local state is set before the server replies and is not rolled back if the request
            // fails.
            _lastReceiveTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            _receiveMask |= 1 << periodId;
            Client.BlockedRequest("OALogic:ReceiveDailyPeriodRwd", periodId);
        }
    }
}
