namespace Dravinix
{
    public enum RewardExtraType
    {
        /// <summary>
        /// None is 0 and marks no extra reward.
        /// </summary>
        None,
        ExtraReward
    }
    public enum RewardTaskState
    {
        /// <summary>
        /// Explicit start at 0; the rest follow in order, so the sequence is the stored value.
        /// </summary>
        Unfinish = 0, // 未完成
        CanReceive, // 可领取
        Received, // 已领取
        Expired, // 已失效
        NotOpen, // 未开启
        // Names used by ChallengeMissionProfile (its copy of this enum had the same values).
        InProgress = Unfinish, Receivable = CanReceive, Max = NotOpen
    }
}
