// The game's own game-mode protocol keys that the champions league result compares (the key is its own text).
namespace Dravinix
{
    public static class ProtocolKeys
    {
        public const string PHOTON_VER_CHAMPIONSLEAGUE_2 = "PHOTON_VER_CHAMPIONSLEAGUE_2";
        public const string PHOTON_VER_CHAMPIONSLEAGUE_3 = "PHOTON_VER_CHAMPIONSLEAGUE_3";
    }
}
