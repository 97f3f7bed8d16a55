namespace Dravinix
{
    public enum StageRewardStatus
    {
        /// <summary>
        /// NotAchieve is 0, the default of an unset stage.
        /// </summary>
        NotAchieve,
        Achieved,
        Received,
        // Named by the game's files; not listed above.
        Idle = 3,
        NotAchieved = 4,
    }
}
