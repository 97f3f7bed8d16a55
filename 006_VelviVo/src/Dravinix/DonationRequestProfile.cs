/*
 * Holds the player's current donation request loaded from JSON and works out whether a new request
 * may be made and how long until it can. CanRequest and RequestCoolingTime both combine two waits:
 * the team join time plus NewTeamRequestLimit, and RequestTime plus the duration from
 * ProgressAccProfile.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class DonationRequestProfile : IProfile
    {
        public long RequestTime { get; private set; }//请求对应的时间戳
        public string PlaneCode { get; private set; }//请求项
        public int ReceiveNum { get; private set; }//已领取数量
        public int LimitNum { get; private set; }//总共需要的数量
        public int TeamId { get; private set; }
        
        public void LoadProfile(string content)
        {
            var dict = Dravinix.MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
            if (dict != null)
            {
                RequestTime = dict.TryGetLong("rt", 0);
                PlaneCode = dict.TryGetString("pcode", "");
                ReceiveNum = dict.TryGetInt("rn", 0);
                LimitNum = dict.TryGetInt("lt", 0);
                TeamId = dict.TryGetInt("tmid", 0);
            }
        }

        //定义请求准则：符合此条件时不允许请求
        public bool CanRequest(out int reason)
        {
            reason = 0;
            // Reason 1 (joined too recently) is checked before reason 2 (previous request still
            // cooling), so when both hold only 1 is reported.
            if (TimeManager.Inst.ServerTimestamp < ProfileMgr.TeamProfile.GetJoinTime(UserProfile.Inst.id) + CfgDataCollection.GetMiscCfgData().NewTeamRequestLimit)
            {
                reason = 1;
                return false;
            }
            
            bool recovered;
            float coef;
            // Only the returned duration is used; the recovered flag and the coefficient are
            // discarded.
            int duration = ProfileMgr.ProgressAccProfile.GetRealDonationRequestDuration(out recovered, out coef);
            if (TimeManager.Inst.ServerTimestamp < RequestTime + duration)
            {
                reason = 2;
                return false;
            }
            
            return true;
        }

        //冷却时间
        public long RequestCoolingTime
        {
            get
            {
                bool recovered;
                float coef;
                int duration = ProfileMgr.ProgressAccProfile.GetRealDonationRequestDuration(out recovered, out coef);
                // The cooldown is the longer of the two waits, floored at 0; e.g. RequestTime
                // 1000, duration 600, now 1300 gives 300 once the join wait has already ended.
                var res = System.Math.Max(RequestTime + duration - (long) TimeManager.Inst.ServerTimestamp,
                    (long) ProfileMgr.TeamProfile.GetJoinTime(UserProfile.Inst.id) 
                    + CfgDataCollection.GetMiscCfgData().NewTeamRequestLimit - (long) TimeManager.Inst.ServerTimestamp);
                if (res < 0)
                {
                    res = 0;
                }

                return res;
            }
        }

        public bool IsValid()
        {
            // A request stays valid until the received count reaches the needed total, so with
            // LimitNum 0, its value when nothing was loaded, it is never valid.
            return ReceiveNum < LimitNum;
        }
    }
}
