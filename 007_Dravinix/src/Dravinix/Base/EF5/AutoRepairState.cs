namespace Dravinix.Base.EF5
{
    /// <summary>
    /// 自动维修状态
    /// </summary>
    public enum AutoRepairState
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 自动维修 排队等待中
        /// </summary>
        Waiting,

        /// <summary>
        /// 正在维修
        /// </summary>
        Fixing,

        /// <summary>
        /// 维修中断的中间状态
        /// </summary>
        SoftInterrupt,

        /// <summary>
        /// 维修完成
        /// </summary>
        Completed,

        /// <summary>
        /// 异常
        /// </summary>
        Exception,
        // Named by the game's files; not listed above.
        Destroy = 6,
        EndRepair = 7,
        Finish = 8,
        Interrupt = 9,
        Normal = 10,
        Repair = 11,
        RepairCompleted = 12,
        SelfRepairing = 13,
        Sinked = 14,
        StartRepair = 15,
        VerificationTimeout = 16,
        Working = 17,
        complete = 18,
        none = None,
    }
}
