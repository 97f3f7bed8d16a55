namespace Dravinix
{
    public enum BattleChestState
    {
        /// <summary>
        /// Empty is 0, the default of an unset chest.
        /// </summary>
        Empty,      // 空（未开始或者已结束）
        Got,        // 可领取
        Timing,     // 倒计时中
        // Named by the game's files; not listed above.
        Unlocked = 3,
    }
}
