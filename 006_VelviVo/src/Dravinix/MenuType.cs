// The game's own menu ids for red-dot refreshes (LocalUserProfile broadcasts MenuType.Merit's id).
namespace Dravinix
{
    public enum MenuType
    {
        Merit,
        // Named by the game's files; not listed above.
        Avatar_new = 1,
        PlayBtnBubble = 2,
    }
}
