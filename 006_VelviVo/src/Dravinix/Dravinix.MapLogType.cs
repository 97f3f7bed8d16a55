namespace Dravinix
{
    public enum MapLogType
    {
        /// <summary>
        /// None is 0, the default of an unset log.
        /// </summary>
        None,
        NormalLevel,
        BossLevel,
        AirBaseDefense,
        FindAirBaseEnemy,
        AirbaseChallenge,
        ScoreLimitedTime,
        LevelLimitedTime,
        CaolSato,
        LtGenVictor,
        Infinite,
        // Named by the game's files; not listed above.
        ActivityAirbase = 11,
        Airbase = 12,
    }
}
