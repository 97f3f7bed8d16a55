/*
 * Abstract base for the behaviour component of a battlefield unit. UnitManager passes it the
 * creation parameter dictionary in InitUnitAction, which copies identity, camp, type, property and
 * life data from numeric keys. Later HP changes arrive through ApplyDamage or UpdateUnitData.
 * Health and energy ratios feed the special-attribute checks, the *_Base helpers spawn pooled
 * projectiles for subclasses, and Born, Revive and Die broadcast lifecycle messages chosen by the
 * unit type read at init.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;


/// <summary>
/// 飞机行为组件
/// </summary>
public abstract class UnitActionBase : MonoBehaviour
{
    protected UnitActionBase() { }

    #region	Public Fields 公共栏

    #region	Business Methods . 业务函数
    /// <summary>
    /// Read from key 186 in InitUnitAction; UnitManager.HashCode is filled from the same key.
    /// </summary>
    public byte HashCode { get; private set; }
    public UnitManager UnitManager;
    public UnitProperty UnitProperty;

    public Camp Camp;
    public int InfiniteBattleCamp;
    /// <summary>
    /// Private and used only to choose which messages Born, Revive and Die broadcast; it defaults
    /// to PlayerPlane when key 168 is absent.
    /// </summary>
    private UnitType _unitType;
    public SpecificType SpecificType;
    public string UnitAlias;
    public string UserAvatar;
    public Transform target;

    public ObscuredByte LifeCount;
    public ObscuredFloat HP;

    /// <summary>
    /// True only while the hierarchy root is active and HP is above zero. Keeper is assigned in
    /// InitUnitAction, so reading this before that call dereferences a null Keeper.
    /// </summary>
    public bool IsAlive => Keeper.RootObj.activeInHierarchy && (float)HP > 0;

    protected UnitHierarchyKeeper Keeper;
    #endregion

    #endregion

    #region MonoBehaviour

    #endregion

    #region	Public Methods 共有栏_Get,Set

    #endregion

    #region	Private Methods 私有栏_Set, Get  

    #endregion

    #region Business Methods .业务函数
    /// <summary>
    /// Must run before anything that uses Keeper or UnitProperty. Key 0 holds a nested user
    /// dictionary: without it UserAvatar is null, and with it but lacking key 177 the configured
    /// default avatar is used. UnitProperty comes from key 122 and is null when that key is absent.
    /// </summary>
    public virtual void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        var userInfo = parameters.Get((byte)0, (Dictionary<byte, object>)null);
        UnitManager = unitManager;
        // Taken from the owning UnitManager, so that manager's Keeper must already be set.
        Keeper = unitManager.Keeper;
        HashCode = parameters.Get((byte)186, (byte)0);
        UnitAlias = parameters.Get((byte)7, string.Empty);
        UserAvatar = userInfo != null ? userInfo.Get((byte)177, CfgDataCollection.GetAvatarCfgData().DefaultAvatar) : null;
        Camp = parameters.Get((byte)37, Camp.Null);
        InfiniteBattleCamp = parameters.GetInt((byte)77);
        _unitType = parameters.Get((byte)168, UnitType.PlayerPlane);
        SpecificType = parameters.Get((byte)165, SpecificType.PlayerPlane);
        UnitProperty = parameters.Get((byte)122,(UnitProperty)null);
        LifeCount = parameters.Get((byte)121, (byte)0);
        DieCount = parameters.Get((byte)129, (byte)0);
    }

    /// <summary>
    /// 死亡次数
    /// </summary>
    public byte DieCount { get; private set; }

    public virtual void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
    }

    /// <summary>
    /// 执行伤害
    /// </summary>
    /// <param name="attackActorNr">攻击者</param>
    /// <param name="damage">伤害数值</param>
    /// <param name="damageSource">伤害类型</param>
    public virtual void ApplyDamage(byte attackActorNr, float damage, DamageSource damageSource = DamageSource.Invalid)
    {
        // Hits on a unit at or below zero HP are dropped entirely: they are neither reported nor
        // subtracted.
        if (HP <= 0)
        {
            return;
        }

        // 计算伤害
        UnitManager attacker = BattlefieldUnitsMgr.Inst.GetUnitManager(attackActorNr);
        if (attacker != null)
        {
            // 统计输出
            if (attacker.IsMyself)
            {
                // Only damage dealt by the local player's unit is reported, and it is capped at
                // the remaining HP. With HP 30 and damage 50, 30 is reported and HP ends at -20.
                BattleEventsCollector.Inst.OnOutputDamage(Mathf.Min(damage, HP), damageSource);
            }
        }

        HP -= damage;
    }

    public virtual void UpdateUnitData(Dictionary<byte, object> data)
    {
        // Overwrites HP and lives with the received values; a missing key resets the value to 0
        // instead of keeping the current one.
        HP = data.Get((byte)103, 0f);
        LifeCount = data.Get((byte)121, (byte)0);
    }

    /// <summary>
    /// These base versions only store the property; subclasses override them to derive their own
    /// settings from it.
    /// </summary>
    protected virtual void InitUnitProperty(UnitProperty unitProperty)
    {
        UnitProperty = unitProperty;
    }

    protected virtual void UpdateUnitProperty(UnitProperty unitProperty)
    {
        UnitProperty = unitProperty;
    }

    /// <summary>
    /// Maps an attribute condition to a threshold test on the 0 to 1 ratios, either below 0.3 or
    /// above 0.7. Types not listed in the switch return false.
    /// </summary>
    public bool IsSpecialAttrActive(PlaneAttrType attrType)
    {
        var attrActive = false;
        switch (attrType)
        {
            case PlaneAttrType.EnergySmallerThanX:
                attrActive = GetEnergyProgress() < 0.3f;
                break;
            case PlaneAttrType.EnergyBiggerThanX:
                attrActive = GetEnergyProgress() > 0.7f;
                break;
            case PlaneAttrType.HPLessThanX:
                attrActive = GetHpProgress() < 0.3f;
                break;
            case PlaneAttrType.NotNeedEnergy:
                attrActive = GetEnergyProgress() > 0.7f;
                break;
            case PlaneAttrType.HPBiggerThanX:
                attrActive = GetHpProgress() > 0.7f;
                break;
        }

        return attrActive;
    }

    public float GetHpProgress()
    {
        // HP divided by TotalHP and clamped to 0 to 1, so HP 150 of 200 gives 0.75 and negative HP
        // after overkill gives 0.
        return Mathf.Clamp01((float)HP / UnitProperty.TotalHP);
    }

    public bool IsFullHp()
    {
        return (float)HP >= UnitProperty.TotalHP;
    }

    public bool IsHalfHp()
    {
        return (float)HP <= UnitProperty.TotalHP / 2;
    }

    public abstract float GetSpeed();
    /// <summary>
    /// Units without energy report a full bar, so for them EnergyBiggerThanX and NotNeedEnergy hold
    /// and EnergySmallerThanX does not, unless a subclass overrides this.
    /// </summary>
    public virtual float GetEnergyProgress() => 1;

    #region 武器发射
    protected void StunGrenadesFire_Base(short fireId, UnitManager unitManager, MissileProperty missileProperty, float startSpeed,
        Vector3 rotateSpeed, Vector3 postion, Quaternion rotation, UnitManager missileTarget, bool isLoacl)
    {
        var stunGrenadesMissile = StunGrenadesPool.CreatePooled(postion, rotation);
        stunGrenadesMissile.SetUpStunGrenades(fireId, unitManager, missileProperty, startSpeed, rotateSpeed, missileTarget, null, isLoacl);
    }
    /// <summary>
    /// The two missile overloads differ only in target kind. This one passes a unit and leaves the
    /// MissileTrace slot of SetUp null; the next passes a trace and leaves the unit slot null.
    /// </summary>
    protected void MissileFire_Base(short fireId, UnitManager unitManager, MissileProperty missileProperty, float startSpeed,
        Vector3 rotateSpeed, Vector3 postion, Quaternion rotation, UnitManager missileTarget, bool isLoacl)
    {
        var missile = MissilePool.CreatePooled(postion, rotation);
        missile.SetUp(fireId, unitManager, missileProperty, startSpeed, rotateSpeed, missileTarget, null);
    }

    protected void MissileFire_Base(short fireId, UnitManager unitManager, MissileProperty missileProperty, float startSpeed,
        Vector3 rotateSpeed, Vector3 postion, Quaternion rotation, MissileTrace missileTarget, bool isLoacl)
    {
        var missile = MissilePool.CreatePooled(postion, rotation);
        missile.SetUp(fireId, unitManager, missileProperty, startSpeed, rotateSpeed, null, missileTarget);
    }

    protected void CannonFire_Base(UnitManager attacker, CannonProperty cannonProperty, Vector3 postion, Quaternion rotation,
        short fireId, bool isLocal,bool randomRotation = true)
    {
        // Random.insideUnitSphere gives each axis a value within -1 to 1, used here as Euler
        // degrees, so each bullet strays by up to about one degree per axis. Pass false to fire
        // exactly along the given rotation.
        var rot = randomRotation ? rotation * Quaternion.Euler(Random.insideUnitSphere) : rotation;
        var bullet = BulletPool.CreatePooled(postion, rot);
        bullet.InitBullet(attacker, cannonProperty,fireId, isLocal);
    }

    protected void GuardGunFire_Base(UnitManager attacker, CannonProperty cannonProperty, Vector3 postion, Quaternion rotation,
        short fireId, bool isLocal)
    {
        var bullet = GuardGunBulletPool.CreatePooled(postion, rotation);
        bullet.InitBullet(attacker, cannonProperty, fireId, isLocal);
    }

    protected void SuperCannonFire_Base(UnitManager attacker, CannonProperty cannonProperty, Vector3 postion, Quaternion rotation,
        short fireId, bool isLocal)
    {
        var bullet = SuperCannonBulletPool.CreatePooled(postion, rotation);
        bullet.InitBullet(attacker, cannonProperty, fireId, isLocal);
    }

    protected void ElectroGunFire_Base(UnitManager attacker, CannonProperty cannonProperty, Vector3 postion, Quaternion rotation,
        short fireId, bool isLocal)
    {
        var bullet = ElectroGunBulletPool.CreatePooled(postion, rotation);
        bullet.InitBullet(attacker, cannonProperty, fireId, isLocal);
    }

    protected void BombFire_Base(short fireId, UnitActionBase player, BombProperty bombProperty,
        Vector3 position, Quaternion rotation, Vector3 speed, bool isLoacl)
    {
        var bomb = BombPool.CreatePooled(position, new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w));
        bomb.SetUp(fireId, player, bombProperty, speed);
    }

    /// <summary>
    /// The owner is always this unit's own UnitManager, not a parameter. The reach comes from
    /// laserProperty.Distance, and the laser is returned so the caller keeps a handle on the beam.
    /// </summary>
    protected Laser LaserFire_Base(short fireId, Vector3 targetPos, LaserProperty laserProperty, VirtualBarrel virtualBarrel,
        Vector3 position, Quaternion rotation)
    {
        var bullet = LaserPool.CreatePooled(position, rotation);
        bullet.FireId = fireId;
        bullet.Fire(UnitManager, targetPos, virtualBarrel, laserProperty.Distance);
        return bullet;
    }

    protected CloudBomb CloudBombFire_Base(short fireId, Vector3 targetPos, CloudBombProperty bombProperty, VirtualBarrel virtualBarrel,
        Vector3 position, Quaternion rotation, bool isLocal)
    {
        // Also owned by this unit's UnitManager. Unlike the other pools, the cloud-bomb pool is
        // reached through its Inst singleton, and the bomb is returned to the caller.
        var bullet = CloudBombPool.Inst.CreatePooled(position, rotation);
        bullet.InitBullet(UnitManager, bombProperty, targetPos, fireId, isLocal);
        return bullet;
    }

    #endregion

    #region 技能相关
    /// <summary>
    /// 判断是否是加速
    /// </summary>
    public virtual bool IsSpeedUp()
    {
        return false;
    }

    /// <summary>
    /// 判断是否是减速
    /// </summary>
    public virtual bool IsSpeedDown()
    {
        return false;
    }

    /// <summary>
    /// 判断是否被技能停住
    /// </summary>
    public virtual bool IsSpeedStop()
    {
        return false;
    }
    #endregion


    #region 生命周期
    /// <summary>
    /// 出生
    /// </summary>
    public virtual void Born()
    {
        // Players raise PlayerInit and every other unit type raises AIUnitInit; all units then
        // raise MSG_UnitInit. Revive sends the same pair.
        Messenger<UnitManager>.Broadcast(_unitType == UnitType.PlayerPlane ? "PlayerInit" : "AIUnitInit", UnitManager);
        Messenger<UnitManager>.Broadcast("MSG_UnitInit", UnitManager);
    }

    /// <summary>
    /// 重生
    /// </summary>
    public virtual void Revive()
    {
        Messenger<UnitManager>.Broadcast(_unitType == UnitType.PlayerPlane ? "PlayerInit" : "AIUnitInit", UnitManager);
        Messenger<UnitManager>.Broadcast("MSG_UnitInit", UnitManager);
    }

    /// <summary>
    /// 死亡
    /// </summary>
    public virtual void Die()
    {
        // A player's death sends PlayerDestroy and hides the HUD. Any other unit reports itself
        // through AIDestroyByMission and then AIDestroy. Both paths clear the target.
        if (_unitType == UnitType.PlayerPlane)
        {
            Messenger.Broadcast("PlayerDestroy");
            Messenger<bool>.Broadcast("ToggleHUD", false);
        }
        else
        {
            Messenger<UnitManager>.Broadcast("AIDestroyByMission", UnitManager);
            Messenger.Broadcast("AIDestroy");
        }
        target = null;
    }
    #endregion
    #endregion
}
