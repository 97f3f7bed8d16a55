/*
 * Records one lottery entry: its time, a list of rewards and a count.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public struct SeasonLotteryLogInfo
    {
        public System.DateTime LotteryTime;
        public List<SeasonLotteryRewardInfo> RewardsInfo;
        public int Count;
    }
}
