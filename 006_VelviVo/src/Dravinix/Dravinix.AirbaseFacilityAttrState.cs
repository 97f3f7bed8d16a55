namespace Dravinix
{
    public enum AirbaseFacilityAttrState
    {
        /// <summary>
        /// None is 0, the default of an unset field.
        /// </summary>
        None, Buff, Add, Name,
        // Named by the game's files; not listed above.
        Constant = 4,
        Cur = 5,
        Next = 6,
    }
}
