namespace Dravinix
{
    public enum StageRewardStatus
    {
        /// <summary>
        /// NotAchieve is 0, the default of an unset stage.
        /// </summary>
        NotAchieve,
        Achieved,
        Received
    }
}
