// The game's own keys of Photon event parameters and unit data (own code written from its users; values follow CloudMsgKey, Data is Photon's 245).
namespace Dravinix
{
    public static class ParameterKey
    {
        public const byte CampIndex = 37;
        public const byte ActiveId = 217;
        public const byte IsMyself = 196;
        public const byte IsVirtual = 197;
        public const byte LaserProp = 226;
        public const byte DamageAddByAttackSupporter = 233;
        public const byte Data = 245;
    }
}
