namespace Dravinix
{
    /// <summary>
    /// 无主领地赛季状态
    /// </summary>
    public enum AirBaseSeasonState
    {
        /// <summary>
        /// NotSeason is 0, the default value of an unset field.
        /// </summary>
        NotSeason,
        OngoIng,
        // Named by the game's files; not listed above.
        WaitStart = 2,
    }
}
