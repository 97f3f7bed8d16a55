/*
 * Damage records for each weapon kind, each extending DamageData with the fields that kind needs,
 * such as a FireId and impact or target positions. Every constructor stamps its own DamageSource
 * code, and the seven codes set here are all distinct, so a record's kind can be read from that
 * byte alone.
 */
using UnityEngine;

public class CannonDamageData : DamageData           //机炮砸到地面目标
{
    public CannonDamageData()
    {
        DamageSource = 1;
    }

    public short FireId;                 //这个暗指机炮的射击物的Index
    //考虑炸地模型的炸不完整，555
    public float WeaponColliderSize;     //用于检测 WeaponId 的合理性。此值为发射武器的大小，。如炮弹为半径
    public Vector3 TargetPosition;       //验证轨迹
    public Vector3 ExplodePosition;          //弹药爆炸点
    public byte WeaponId;                //precent memory cheater
}

public class MissileDamageData : DamageData          //导弹砸到地面目标
{
    public MissileDamageData()
    {
        DamageSource = 2;
    }
    public short FireId;
    //用于检测 WeaponId 的合理性。此值为发射武器的大小，。如炮弹为半径
    public float WeaponColliderSize;
    //记录两者距离
    public float TargetInitDistance;
    //目标飞机的向前朝向方向
    public Vector3 TargetForward;
    //导弹的飞行方向
    public Vector3 MissileForward;
    //导弹记录
    public Vector3 TargetPosition;
    public Vector3 ExplodePosition;          //导弹爆炸后，在地形或者建筑物附近时，此时弹着点与建筑的最近距离
    //用于查找CalCheckTable中对应数据
    public byte WeaponId;                //precent memory cheater
}

public class BombDamageData : DamageData             //炸弹砸到地面目标
{
    public BombDamageData()
    {
        DamageSource = 3;
    }

    public short FireId;
    public float WeaponColliderSize;     //用于检测 WeaponId 的合理性。此值为发射武器的大小，。如炮弹为半径
    public Vector3 DamagePosition;

}

public class CloudBombDamageData : DamageData        //集束炸弹
{
    public CloudBombDamageData()
    {
        DamageSource = 9;
    }
    public short FireId;
    public Vector3 ExplodeCenter;        //集束在地面的爆炸中心点
}

/// <summary>
/// Adds only FireId to the base fields; no position is recorded.
/// </summary>
public class LaserDamageData : DamageData            //激光LaserGun
{
    public LaserDamageData()
    {
        DamageSource = 8;
    }
    public short FireId;
}

/// <summary>
/// Adds no fields; only its DamageSource code sets it apart from the base record.
/// </summary>
public class CollisionDamageData : DamageData
{
    public CollisionDamageData()
    {
        DamageSource = 10;
    }
}

public class TerrainDamageData : DamageData
{
    public TerrainDamageData()
    {
        DamageSource = 5;
        // Starts at float.MaxValue, so unless a caller overwrites it, this damage is larger than
        // any finite value it is compared with.
        Damage = float.MaxValue;
    }
}
