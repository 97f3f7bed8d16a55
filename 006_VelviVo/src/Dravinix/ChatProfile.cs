/*
 * Holds per-type chat ban end times from the server's "FBT" list and checks them against server
 * time, showing a red tip with the remaining time while a type is still banned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelviVo;

namespace Dravinix
{
    public class ChatProfile : IProfile
    {
        #region 字段

        private double[] _forbiddenTime;

        #endregion

        public void LoadProfile(JsonRPCResult result)
        {
            if (result.ContainsKey("FBT"))
            {
                var time = result["FBT"] as List<object>;
                // A non-list value becomes three zero entries, which read as no ban.
                _forbiddenTime = time == null
                    ? new double[3]
                    : time.Select(Convert.ToDouble).ToArray();
            }
        }

        public void UpdateForbiddenTextTime(double time, long type)
        {
            _forbiddenTime[type] = time;
        }

        public bool IsForbidden(int type)
        {
            var stopTime = _forbiddenTime[type];
            // A ban has ended once server time reaches its stored end time.
            if (MonoSingleton<TimeManager>.Inst.ServerTime >= stopTime)
            {
                return false;
            }

            var remainTime = stopTime - MonoSingleton<TimeManager>.Inst.ServerTime;

            // The tip shows the time left until the ban ends.
            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ForbiddenTextMsg", TimeFormatter.FormatTime(remainTime)),
                UnityEngine.Color.red);

            return true;
        }
    }
}
