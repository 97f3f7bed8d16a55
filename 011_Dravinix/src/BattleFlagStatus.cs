namespace Dravinix
{
    /// <summary>
    /// Byte-backed so the status stays one byte when stored or sent.
    /// </summary>
    public enum BattleFlagStatus : byte
    {
        AtTheBase = 0,
        /// <summary>
        /// Values are fixed explicitly; renumbering would misread saved or synced data.
        /// </summary>
        ReviveIng = 1,
        // Named by the game's files; not listed above.
        Capture = ReviveIng,
        Dying = ReviveIng,
        Flying = AtTheBase,
        Free = AtTheBase,
        Normal = AtTheBase,
    }
}
