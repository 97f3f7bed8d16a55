namespace Dravinix
{
    /// <summary>
    /// States follow the declared order from 0; stored or compared values shift if members are
    /// reordered.
    /// </summary>
    public enum AcePlaneState
    {
        Lock,
        Finish,
        HasReward,
        Fighting,
        // Named by the game's files; not listed above.
        None = 4,
    }
}
