namespace Dravinix
{
    /// <summary>
    /// Values run 0, 1, 2 in order; new states belong at the end to keep saved values.
    /// </summary>
    public enum AchievementState
    {
        Working,
        WaitReceive,
        Received,
        // Named by the game's files; not listed above.
        received = Received,
        waitReceive = WaitReceive,
    }
}
