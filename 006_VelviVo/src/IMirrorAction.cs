/// <summary>
/// Each weapon interface takes one fire-data object. ICloudMsgBridge declares the same five fire
/// calls plus calls for damage, clearing missile targets and auto repair, so a single implementer
/// can receive all of them.
/// </summary>
public interface IBombMirrorAction
{
    void BombFire(BombFireData data);
}

public interface ICannonMirrorAction
{
    void CannonFire(CannonFireData data);
}

public interface ICloudBombMirrorAction
{
    void CloudBombFire(CloudBombFireData data);
}

public interface ICloudMsgBridge
{
    void MissileFire(MissileFireData fireData);
    void CannonFire(CannonFireData fireData);
    void BombFire(BombFireData fireData);
    void LaserFire(LaserFireData fireData);
    void CloudBombFire(CloudBombFireData fireData);
    void ApplyDamage(DamageData data);
    void SetMissileTargetNull(UnTrackData data);
    void SetHavTargetMissileOnDestroy(UnTrackData data);
    void ApplyAutoRepairData(AutoRepairData data);
}

public interface ILaserMirrorAction
{
    void LaserFire(LaserFireData data);
}

public interface IMissileMirrorAction
{
    void MissileFire(MissileFireData data);
}
