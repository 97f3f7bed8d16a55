namespace Dravinix
{
    public enum CharacterSlotState
    {
        /// <summary>
        /// Locked is 0, the default of an unset slot.
        /// </summary>
        Locked,
        CanActivate,
        Activated,
        Developmented,
    }
}
