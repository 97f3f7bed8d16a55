/*
 * Holds one purchase record's key and times, and derives whether it can be bought, received today
 * or was already received.
 */
using System;

namespace Dravinix
{
    public class IAPRecord
    {
        public int primaryKey;
        public DateTime receiveTime;
        public DateTime endTime;
        public IAPRecord(int primaryKey, int receiveTicks, int endTicks)
        {
            this.primaryKey = primaryKey;
            // Unix seconds are shifted by UserProfile.Zoom before conversion, so both times carry
            // the same offset.
            receiveTime = TimeManager.UNIX_START.AddSeconds(receiveTicks + Singleton<UserProfile>.Inst.Zoom);
            endTime = TimeManager.UNIX_START.AddSeconds(endTicks + Singleton<UserProfile>.Inst.Zoom);
        }
        public IAPStatus GetIAPStatus()
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            // An expired record can be bought again; otherwise one receive is allowed per calendar
            // day.
            if(endTime < now)
            {
                return IAPStatus.CanBuy;
            }
            else if(!TimeUtil.IsSameDay(receiveTime, now))
            {
                return IAPStatus.CanReceive;
            }
            else
            {
                return IAPStatus.AlreadyReceived;
            }
        }
    }
}
