namespace Dravinix.Base.EF5
{
    /// <summary>
    /// 战斗模式 采用的1v1 2v2 4v4标准
    /// 库中V代表2个玩家，2则是1队
    /// 换算过自己游戏的“机体数量”后，筛选匹配池中的玩家
    /// 也就是说，自己方用了4台机子，而局域网玩家则显示为 “2v8(卡）”之类的
    /// </summary>
    public enum ActMode
    {
        /// <summary>
        /// Zero is the default of an unset ActMode, so an unassigned field reads as invalid.
        /// </summary>
        None = 0, //无效值
        /// <summary>
        /// This is the only mode used when configuring single-player lessons. It shares the 2v2
        /// size with the regular modes.
        /// </summary>
        C_2v2 = 1, //配置单机课程时用

        // 常规模式
        B_2v2 = 2,
        /// <summary>
        /// Regular modes are listed B, A, S with rising values. Any code that compares ActMode
        /// numerically depends on that order.
        /// </summary>
        A_2v2 = 3,
        /// <summary>
        /// This is the highest ActMode value. A new regular mode needs a value that is not already
        /// taken.
        /// </summary>
        S_2v2 = 4
    }
}
