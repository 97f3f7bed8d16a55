namespace Dravinix
{
    /// <summary>
    /// Implicit values from 0; the order is the numeric id, so add new kinds at the end.
    /// </summary>
    public enum AvatarType
    {
        Free,
        Recommend,
        Advanced,
        Flag,
        SeasonManual,
        Activity
    }
}
