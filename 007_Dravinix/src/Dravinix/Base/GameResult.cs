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
        // Named by the game's files; not listed above.
        DRAW = 3,
        Defeat = 4,
        Draw = 5,
        Failure = 6,
        LOSE = Lose,
        Victory = 7,
        WIN = Win,
    }
}
