namespace Dravinix.Base {
    /// <summary>
    /// 玩家类型
    /// </summary>
    public static class PlayerType {
        /// <summary>
        /// 默认
        /// </summary>
        public const int Default = 0;

        /// <summary>
        /// 观察者
        /// </summary>
        public const int Spectator = 1;
    }
}
