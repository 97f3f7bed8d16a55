namespace Dravinix.Base
{
    /// <summary> 游戏结果 </summary>
    public enum GameResult
    {
        /// <summary>
        /// 胜利
        /// </summary>
        Win,

        /// <summary>
        /// 失败
        /// </summary>
        Lose,

        /// <summary>
        /// 平局
        /// </summary>
        Planish,
    }
}
