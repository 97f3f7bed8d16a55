// The game's own byte keys of a unit action's parameters (own code written from its users; values follow CloudMsgKey).
public static class DynamicKey
{
    public const byte AIBehaviorId = 89;
    public const byte AIId = 192;
    public const byte Bomb = 223;
    public const byte CannonProperty = 189;
    public const byte CloudBombProperty = 227;
    public const byte DamageAddByAttackSupporter = 233;
    public const byte EggPlaneCode = 56;
    public const byte FacilityType = 124;
    public const byte LastCannonFireId = 150;
    public const byte LastMissileFireId = 151;
    public const byte LastTargetHashCode = 127;
    public const byte MissileProperty = 190;
    public const byte NextShieldTime = 131;
    public const byte PlaneCharData = 133;
    public const byte PlaneCode = 149;
    public const byte SetModelCode = 135;
    public const byte ShieldEndTime = 138;
    public const byte UnitProperty = 122;
}
