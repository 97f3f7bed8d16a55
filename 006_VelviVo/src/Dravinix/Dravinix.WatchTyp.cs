namespace Dravinix
{
    /// <summary>
    /// 观战模式
    /// </summary>
    public enum WatchTyp
    {
        /// <summary>
        /// Manual is 0, the default.
        /// </summary>
        Manual,
        WatchAni,
        SwitchAni, // 外部切视角
    }
}
