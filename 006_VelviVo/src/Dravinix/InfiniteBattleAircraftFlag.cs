// The game's own unit flag of an infinite-battle plane: NPC wingmen carry 1.
namespace Dravinix
{
    public enum InfiniteBattleAircraftFlag
    {
        NPC = 1,
    }
}
