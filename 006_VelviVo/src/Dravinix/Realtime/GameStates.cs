// The game's own online states sent to the realtime server (OnlineStateMgr: 1 in the hangar, 2 in a group, 3 in battle).
namespace Dravinix.Realtime
{
    public enum GameStates
    {
        Hangar = 1,
        Battle = 3,
    }
}
