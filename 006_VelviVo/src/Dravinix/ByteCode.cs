// The game's own byte keys of the parameters a created unit gets (own code written from its users; values follow CloudMsgKey).
namespace Dravinix
{
    public static class ByteCode
    {
        public const byte AAGunHost = 119;
        public const byte AirbaseCenter_BuildingType = 120;
        public const byte FireWeaponBombType = 223;
        public const byte FireWeaponCannonType = 189;
        public const byte FireWeaponMissileType = 190;
        public const byte InitOrientation = 164;
        public const byte InitPosition = 163;
        public const byte OnShip = 139;
        public const byte PlaneCode = 149;
        public const byte PlaneSkin = 56;
        public const byte SpecificType = 165;
        public const byte UnitForceType = 123;
        public const byte UnitType = 168;
    }
}
