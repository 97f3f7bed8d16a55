/*
 * Pairs a reward item with its transfer count.
 */
namespace Dravinix
{
    public struct SeasonLotteryRewardInfo
    {
        public RewardContentItem Reward;
        public int TransferCount;
    }
}
