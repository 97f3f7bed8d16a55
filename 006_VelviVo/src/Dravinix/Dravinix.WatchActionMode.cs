namespace Dravinix
{
    /// <summary>
    /// 观战模式
    /// </summary>
    public enum WatchActionMode
    {
        /// <summary>
        /// 死观战
        /// </summary>
        DeadWatch,

        /// <summary>
        /// 自由观战
        /// </summary>
        SpectatorOnlyView,

        /// <summary>
        /// 自由观战 + 操作
        /// </summary>
        SpectatorSyncAndManual,
        // Named by the game's files; not listed above.
        Fixture = 3,
        Follow = 4,
        Normal = 5,
    }
}
