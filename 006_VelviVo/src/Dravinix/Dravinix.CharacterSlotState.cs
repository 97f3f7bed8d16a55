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
        // Named by the game's files; not listed above.
        Unlocked = 4,
    }
}
