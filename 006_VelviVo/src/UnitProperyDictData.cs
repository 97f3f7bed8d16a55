// The game's own byte keys of a unit's property parameters (own code written from its users; values follow DynamicKey).
public static class UnitProperyDictData
{
    public const byte CodeAAGunProperty = DynamicKey.UnitProperty;
    public const byte CodeAAMissileProperty = DynamicKey.UnitProperty;
    public const byte CodeCannonProperty = DynamicKey.CannonProperty;
    public const byte CodeMissileProperty = DynamicKey.MissileProperty;
    public const byte CodeDamageAddByAttackSupporter = DynamicKey.DamageAddByAttackSupporter;
}
