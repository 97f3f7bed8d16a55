namespace Dravinix
{
    public enum AirbaseViewState
    {
        /// <summary>
        /// Myself is 0, the default view.
        /// </summary>
        Myself, Enemy, Other, Challenge
    }
}
