namespace Dravinix
{
    public enum RewardExtraType
    {
        /// <summary>
        /// None is 0 and marks no extra reward.
        /// </summary>
        None,
        ExtraReward,
        // Named by the game's files; not listed above.
        DoubleBonus = 2,
        RewardExtra_BalkenTrigger = 3,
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
        InProgress = Unfinish, Receivable = CanReceive, Max = NotOpen,
        // Other names the profiles and pages use for the same states.
        Unfinished = Unfinish, UnFinished = Unfinish, NotComplete = Unfinish, NotCompleted = Unfinish, NOT_COMPLETED = Unfinish, Uncomplete = Unfinish, Uncompleted = Unfinish, Incompleted = Unfinish, Undone = Unfinish, NOT_REACH = Unfinish, NOT_FINISH = Unfinish, STATE_IMCOMPLETE = Unfinish, RewardStateUnfinished = Unfinish, Idle = Unfinish, Playing = Unfinish, Ongoing = Unfinish, CanGo = Unfinish, Activating = Unfinish, CannotReceive = Unfinish, CanNotBeReceived = Unfinish, UnReceivable = Unfinish, Conditionless = Unfinish, 进行中 = Unfinish,
        ReceivAble = CanReceive, ReceiveAble = CanReceive, CanRecive = CanReceive, CanBeReceived = CanReceive, ReadyToReceive = CanReceive, Receive = CanReceive, Rewardable = CanReceive, Acceptable = CanReceive, CanGet = CanReceive, Pick = CanReceive, Done = CanReceive, Complete = CanReceive, Completed = CanReceive, COMPLETED = CanReceive, Completable = CanReceive, Accomplished = CanReceive, Finish = CanReceive, Activated = CanReceive, LEFT = CanReceive, STATE_IN_PROGRESS = CanReceive, FINISH_NOT_RECEIVED = CanReceive, RewardStateUnreceived = CanReceive, Unreceived = CanReceive, UnReceived = CanReceive, 可领取 = CanReceive,
        RECEIVED = Received, HaveReceived = Received, HasBeenReceived = Received, Rewarded = Received, RewardStateReceived = Received, STATE_COMPLETED = Received, REACHED = Received, Finished = Received,
        TimeOut = Expired, OutOfDate = Expired, Ended = Expired, NotStarted = NotOpen, Wait = NotOpen, Locked = NotOpen, LevelLock = NotOpen, NotReached = NotOpen,
        // Named by the game's files; not listed above.
        Forbid = 5,
        Normal = 6,
    }
}
