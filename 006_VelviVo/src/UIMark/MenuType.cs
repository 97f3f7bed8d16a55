// The game's own menu ids for red-dot refreshes (LocalUserProfile broadcasts MenuType.Merit's id).
namespace Dravinix
{
    public enum MenuType
    {
        Merit,
    }
}
