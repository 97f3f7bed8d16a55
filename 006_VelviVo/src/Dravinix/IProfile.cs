// The game's own marker for a player-data profile that ProfileMgr creates, holds and unloads (own code written from its users).
namespace Dravinix
{
    public interface IProfile
    {
    }
}
