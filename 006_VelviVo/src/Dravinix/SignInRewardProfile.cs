/*
 * Tracks weekly sign-in reward progress: the last claimed day index, the reward scheme, the last
 * claim time and the week's start date. GetActiveRewardDayIdx combines this with the scheme length
 * and the server clock to give the next day to claim and any wait until tomorrow. HasReceivedToday
 * is built on that result. A successful ReceiveSignInRwd updates the claimed index and time
 * locally.
 */
using System;
using System.Collections.Generic;

namespace Dravinix {

    public class SignInRewardProfile : IProfile {

        private string _week;

        private int _receivedDayIdx;

        private double _lastReceiveTime;

        public int RewardScheme { get; private set; }

        public DateTime StartDate { get; private set; }

        public void LoadProfile(Dictionary<string, object> dict) {
            _receivedDayIdx = 0;
            RewardScheme = 0;
            _lastReceiveTime = 0;
            _week = string.Empty;
            try {
                if (dict != null) {
                    _receivedDayIdx = DataUtil.TryGetInt(dict, "day", 0);
                    RewardScheme = DataUtil.TryGetInt(dict, "sch", 0);
                    _lastReceiveTime = DataUtil.TryGetDouble(dict, "tm", 0d);
                    _week = DataUtil.TryGetString(dict, "week", string.Empty);
                    // An empty or unparsable week string throws here. The exception is swallowed,
                    // so the fields read above stay set and StartDate keeps its previous value.
                    StartDate = DateTime.Parse(_week);
                }
            } catch (Exception) { }
        }

        public int GetActiveRewardDayIdx(out double timeToWait) {
            timeToWait = 0;
            // The next day to claim follows the last claimed one. For example, 2 claimed out of a
            // 7-day scheme gives 3, and 7 claimed gives -1.
            int reveivingIdx = _receivedDayIdx + 1;
            var cfgData = CfgDataCollection.GetSignInRewardCfgData();
            var scheme = cfgData.GetWeeklyRewardScheme(RewardScheme);
            if (reveivingIdx > scheme.Count) {
                return -1;
            }

            var curTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Claiming is open only if the current time is later than the last claim and on a
            // different day in the user's zone offset. Otherwise the wait runs until the next day
            // starts.
            if (curTime > _lastReceiveTime && !TimeUtil.IsSameDay(curTime, _lastReceiveTime, Singleton<UserProfile>.Inst.Zoom)) {
                timeToWait = 0;
            } else {
                timeToWait = MonoSingleton<TimeManager>.Inst.SecondsToTomorrow;
            }
            return reveivingIdx;
        }

        public void ReceiveSignInRwd(int idx, Action onSuccess = null) {
            Client.BlockedRequest("OALogic:ReceiveSignInRwd", idx).OnRequestCompleted(t => {
                if (t != null && t.Success) {
                    // Local state moves forward only after the server confirms, so a failed
                    // request leaves the index and time unchanged.
                    _receivedDayIdx = idx;
                    _lastReceiveTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    onSuccess?.Invoke();
                }
            });
        }

        public bool HasReceivedToday() {
            double zeroTime;
            // Counts as received when every day is already claimed or the next claim has to wait
            // until tomorrow.
            if (GetActiveRewardDayIdx(out zeroTime) < 0 || zeroTime > 0) {
                return true;
            }
            return false;
        }
    }
}
