// The game's own byte keys of mission progress in the battlefield info (own code written from its users; values follow CloudMsgKey).
namespace Launch
{
    public static class UserDataKey
    {
        public const byte BlueScore = 137;
        public const byte CurrentWave = 143;
        public const byte EndWave = 144;
        public const byte RedScore = 136;
    }
}
