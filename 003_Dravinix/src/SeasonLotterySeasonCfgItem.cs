/*
 * Holds one lottery season's times and reports, against server time, whether it is open for the
 * lottery itself or open at all.
 */
using System;
using Dravinix.Common;
using Dravinix;

namespace Dravinix {
    public struct SeasonLotterySeasonCfgItem {
        public int Id;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime CloseTime;

        public bool IsOpen(bool forLottery) {
            // A non-positive Id is never open. forLottery uses EndTime and otherwise CloseTime is
            // used; the start is inclusive and the end exclusive.
            if (Id <= 0)
                return false;

            var now = MonoSingleton<TimeManager>.Inst.ServerNowTime;
            if (forLottery) {
                return now >= StartTime && now < EndTime;
            }

            return now >= StartTime && now < CloseTime;
        }
    } 
}
