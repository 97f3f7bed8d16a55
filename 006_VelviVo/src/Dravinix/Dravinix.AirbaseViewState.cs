namespace Dravinix
{
    public enum AirbaseViewState
    {
        /// <summary>
        /// Myself is 0, the default view.
        /// </summary>
        Myself, Enemy, Other, Challenge,
        // Named by the game's files; not listed above.
        Level0 = 4,
        Level1 = 5,
        Level2 = 6,
    }
}
