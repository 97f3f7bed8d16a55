// The game's own byte keys of an anti-air gun's unit data (own code written from its users; values follow CloudMsgKey).
namespace Dravinix.Network
{
    public static class ObjParamId
    {
        public const byte AngleInMission = 164;
        public const byte CoordInBattle = 163;
        public const byte CoordInMission = 162;
        public const byte OwnedPlayer = 52;
        public const byte SpecificType = 165;
    }
}
