// The game's own sub game type sent with an airbase challenge (own code from AirbaseProfile's calls).
namespace Dravinix
{
    public enum SubGameType : byte
    {
        NormalPVE = 1,
    }
}
