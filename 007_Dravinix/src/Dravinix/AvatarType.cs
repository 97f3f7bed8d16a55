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
        Activity,
        // Named by the game's files; not listed above.
        Default = 6,
        Default2 = 7,
        Font = 8,
        Portait3d = 9,
        PortaitFrame = 10,
        Recomend = 11,
        VIP = 12,
        Vip = 13,
    }
}
