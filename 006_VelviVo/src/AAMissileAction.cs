/*
 * Runs a stationary missile launcher. It picks a target from enemy units or, for anti-missile
 * systems, from enemy missiles, and turns the virtual barrel toward it. Once a random reload time
 * has passed and the target is within lock distance, it launches. Each local launch sends the fire
 * point position and rotation that were actually used as MissileFireData.
 * MissileFire(MissileFireData) re-launches a received shot at those values.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;
using Dravinix.Base.EF5;
using Random = UnityEngine.Random;

public class AAMissileAction : UnitActionBase, INpcAction
    , IMissileMirrorAction
{
    private IAAMissileHierarchyKeeper _keeper;
    public AAMissileProperty _aaMissileProperty;

    /// <summary>
    /// Makes SearchTarget look at enemy missiles first and gives CalcMissileRotation a zero
    /// sideways offset.
    /// </summary>
    [Header("是否为反导")]
    public bool IsAntiMissileSystem = false;
    /// <summary>
    /// Stops the anti-missile system from falling back to unit targets when no missile is found.
    /// </summary>
    [Header("反导是否只搜索导弹")]
    public bool IsOnlySearchMissile = false;
    /// <summary>
    /// Routes unit-target launches and mirrored launches to StunGrenadesFire_Base instead of
    /// MissileFire_Base.
    /// </summary>
    [Header("是否为震爆弹")]
    public bool IsStunGrenades = false;
    /// <summary>
    /// Unit-target launches start at a quarter of the missile's max speed instead of zero.
    /// </summary>
    [Header("是否远程导弹")]
    public bool IsFarAirDefenseMissile = false;
    public float aimThresholdAngle = 10;
    //--------------------
    [ShowInInspector] protected float _coolingCycle = 0;
    protected float _lastFireMissileTime = 0;

    public VirtualBarrel VirtualBarrel;
    public MissileProperty _missileProperty;
    /// <summary>
    /// Incremented per local launch and overwritten by each received launch.
    /// </summary>
    private short _lastMissileFireId = 0;
    public bool DamageAddByAttackSupporter = false;
    private bool _preAddDamageByAS = false;
    private MissileFireData _missileFireData;
    private bool _isAirbaseMode;


    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        // UpdateUnitAction runs before HP is set, because it assigns _aaMissileProperty from the
        // parameters.
        base.InitUnitAction(parameters, unitManager);

        UpdateUnitAction(parameters);

        _keeper = Keeper as IAAMissileHierarchyKeeper;
        _keeper.Control.Action = this;
        VirtualBarrel = _keeper.VirtualBarrel;

        // 初始化血量
        HP = _aaMissileProperty.TotalHP;
        AIId = parameters.Get((byte)OperationCode.AIId, 0);
        _isAirbaseMode = BattleContext.GameMode == GameMode.Airbase;
    }

    protected override void InitUnitProperty(UnitProperty unitProperty)
    {
        base.InitUnitProperty(unitProperty);
        _aaMissileProperty = (AAMissileProperty)unitProperty;
        // Draws a new random reload time each time the property is applied.
        _coolingCycle = _aaMissileProperty.GetRandomReloadSpd();
    }

    /// <summary>
    /// A property is replaced only when its key is present. DamageAddByAttackSupporter falls back
    /// to false when absent, and the keeper is told only when the flag changes.
    /// </summary>
    public override void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
        base.UpdateUnitAction(parameters);

        if (parameters.ContainsKey((byte)UnitProperyDictData.CodeAAMissileProperty))
        {
            _aaMissileProperty = parameters.Get((byte)UnitProperyDictData.CodeAAMissileProperty,
                                                (AAMissileProperty)null);
            InitUnitProperty(_aaMissileProperty);
        }

        if (parameters.ContainsKey((byte)UnitProperyDictData.CodeMissileProperty))
        {
            _missileProperty = parameters.Get((byte)UnitProperyDictData.CodeMissileProperty,
                                              (MissileProperty)null);
            if (_missileFireData == null)
            {
                // Created only once. MissileFire rewrites WeaponId on each launch.
                _missileFireData = new MissileFireData { HashCode = HashCode, WeaponId = _missileProperty.WeaponId };
            }
        }

        DamageAddByAttackSupporter = parameters.Get((byte)UnitProperyDictData.CodeDamageAddByAttackSupporter, false);

        if (_preAddDamageByAS != DamageAddByAttackSupporter)
        {
            if (Keeper is AirBaseFacilityHierarchyKeeper baseFacilityHierarchyKeeper)
            {
                baseFacilityHierarchyKeeper.OnDamageByAttackSupporter(DamageAddByAttackSupporter);
            }

            _preAddDamageByAS = DamageAddByAttackSupporter;
        }
    }

    /// <summary>
    /// Resolves the target's root to a unit, or failing that to a missile. Missile targets launch
    /// at full max speed. Unit targets launch at 0, or at max/4 for far air defense, so a max of
    /// 800 gives 200. The by-ref position and rotation are overwritten with the fire point actually
    /// used, and those values are what gets sent.
    /// </summary>
    private void MissileFire(bool isAntiMissileSystem)
    {
        _lastMissileFireId++;

        UnitManager missileTarget = target != null ? target.root.GetComponent<UnitManager>() : null;
        MissileTrace missileTarget1 = null;
        if (missileTarget == null)
        {
            missileTarget1 = target != null ? target.root.GetComponent<MissileTrace>() : null;
        }

        Vector3 muzzlePos = VirtualBarrel.muzzleTrans.position;

        // Placeholder only. Both DoMissileFire overloads replace it before it is sent.
        Quaternion rot = Quaternion.Euler(-90f, 0, 0f);

        if (missileTarget1 == null)
        {
            float startSpeed = 0f;
            if (IsFarAirDefenseMissile)
            {
                startSpeed = LocalTrace.GetMissileMaxSpeed(_missileProperty, 0f) / 4f;
            }

            DoMissileFire(startSpeed, Vector3.zero, missileTarget, true, isAntiMissileSystem, ref muzzlePos, ref rot);
        }
        else
        {
            float startSpeed = LocalTrace.GetMissileMaxSpeed(_missileProperty, 0f);
            DoMissileFire(startSpeed, Vector3.zero, missileTarget1, true, isAntiMissileSystem, ref muzzlePos, ref rot);
        }


        _missileFireData.FireId = _lastMissileFireId;
        _missileFireData.ClientTime = Time.realtimeSinceStartup;
        _missileFireData.WeaponId = _missileProperty.WeaponId;
        // Zero when the target is a missile or absent, since only unit targets carry a hash code
        // here.
        _missileFireData.TargetHashCode = missileTarget ? missileTarget.HashCode : (byte)0;
        _missileFireData.Position = muzzlePos;
        _missileFireData.EulerAngles = rot.eulerAngles;

        Game.CloudContainer.MsgBridge.MissileFire(_missileFireData);
    }

    /// <summary>
    /// Picks a usable fire point, lets an airbase facility keeper play its fire effect there, and
    /// computes the launch rotation from that point.
    /// </summary>
    private void DoMissileFire(float startSpeed, Vector3 rotateSpeed, UnitManager missileTarget, bool isLocal,
                               bool isAntiMissileSystem, ref Vector3 pos, ref Quaternion rot)
    {
        var firePointTransform = _keeper.VirtualBarrel.GetUsableFirePoint();

        // 开炮
        if (_keeper is AirBaseFacilityHierarchyKeeper keeper)
        {
            keeper.OnFire(firePointTransform);
        }

        pos = firePointTransform.position;
        rot = CalcMissileRotation(pos, isAntiMissileSystem);

        if (IsStunGrenades)
        {
            StunGrenadesFire_Base(_lastMissileFireId, UnitManager, _missileProperty, startSpeed, rotateSpeed, pos, rot,
                                  missileTarget, isLocal);
        }
        else
        {
            MissileFire_Base(_lastMissileFireId, UnitManager, _missileProperty, startSpeed, rotateSpeed, pos, rot,
                             missileTarget, isLocal);
        }
    }

    /// <summary>
    /// Missile-target variant. It does not notify the keeper and always uses MissileFire_Base, even
    /// when IsStunGrenades is set.
    /// </summary>
    private void DoMissileFire(float startSpeed, Vector3 rotateSpeed, MissileTrace missileTarget, bool isLocal,
                               bool isAntiMissileSystem, ref Vector3 pos, ref Quaternion rot)
    {
        var firePointTransform = _keeper.VirtualBarrel.GetUsableFirePoint();

        pos = firePointTransform.position;
        rot = CalcMissileRotation(pos, isAntiMissileSystem);

        MissileFire_Base(_lastMissileFireId, UnitManager, _missileProperty, startSpeed, rotateSpeed, pos, rot,
                         missileTarget, isLocal);
    }
    /// <summary>
    /// Aims at a point beside the target. The side direction is perpendicular to the
    /// launcher-to-target line and spun by a random angle around it. Its length is the distance
    /// times tan of 10–14° (the integer Range excludes 15). At a distance of 1000 and 10°, the
    /// offset is about 176 units. It needs target to be non-null. If the target lies straight above
    /// or below, the cross product is zero and no offset is applied.
    /// </summary>
    private Quaternion CalcMissileRotation(Vector3 muzzlePos, bool isAntiMissileSystem)
    {
        var cenPos = target.position;
        var dis = cenPos - transform.position;
        var distance = dis.magnitude;
        dis = dis.normalized;
        var perpendicular = Vector3.Cross(dis, Vector3.up);
        perpendicular = Quaternion.AngleAxis(Random.Range(0f, 360f), dis) * perpendicular;
        perpendicular = perpendicular.normalized;
        float randomOffSet = distance * (isAntiMissileSystem ? 0 : Mathf.Tan(Random.Range(10, 15) * Mathf.Deg2Rad));
        return Quaternion.LookRotation(cenPos + perpendicular * randomOffSet - muzzlePos);
    }
    

    public int AIId { get; private set; }

    public override float GetSpeed()
    {
        return 0;
    }

    /// <summary>
    /// Only terrain blocks missiles, so a blocked target is simply dropped.
    /// </summary>
    public void CheckObstacleBetweenTarget()
    {
        bool hasObstacle = false;
        if (target != null)
        {
            hasObstacle = HasObstacle(target);
        }

        if (hasObstacle)
        {
            target = null;
        }
    }

    /// <summary>
    ///     检查目标到开火位置之间是否有障碍物
    /// </summary>
    /// <returns></returns>
    private bool HasObstacle(Transform targetTrans)
    {
        // false 代表 无障碍物  true 代表 有障碍物
        var hasObstacle = true;

        // A null target counts as blocked.
        if (targetTrans != null)
        {
            var firePos = transform.position;
            // Unlike the gun, only terrain blocks missiles, and the ray is limited to the
            // distance to the target.
            var toTarget = targetTrans.position - firePos;
            hasObstacle = Physics.Raycast(firePos, toTarget, toTarget.magnitude, LayerMgr.LayerMask_Terrain);
        }

        return hasObstacle;
    }

    /// <summary>
    /// Drops a target beyond lock distance. The barrel's AimAtTargetPos result is ignored, so
    /// firing does not wait for the barrel to reach the target.
    /// </summary>
    public void AimTarget()
    {
        if (target != null)
        {
            if ((VirtualBarrel.muzzleTrans.position - target.position).sqrMagnitude <=
                _missileProperty.LockDistanceSqr)
            {
                VirtualBarrel.AimAtTargetPos(target.position);
            }
            else
            {
                target = null;
            }
        }
    }


    /// <summary>
    /// If no missile is found and IsOnlySearchMissile is set, the current target is left unchanged
    /// rather than cleared.
    /// </summary>
    public void SearchTarget()
    {
        var gameMode = BattleContext.GameMode;
        if (IsAntiMissileSystem)
        {
            MissileTrace missileTrace = SearchMissile();
            if (missileTrace != null)
            {
                target = missileTrace.transform;
            }
            else if (!IsOnlySearchMissile)
            {
                // 只能搜索到导弹的反导系统有单独的逻辑判断
                SearchTargetNormal();
            }
        }
        else
        {
            SearchTargetNormal();
        }
    }

    /// <summary>
    /// Skips null, inactive and same-camp missiles and those outside the barrel view. The first
    /// candidate is taken without an obstacle check. A missile aimed at a unit replaces one that is
    /// not, regardless of distance and without updating minValue. Otherwise a nearer unblocked
    /// missile wins, so the result depends on list order.
    /// </summary>
    private MissileTrace SearchMissile()
    {
        var missileTraceList = BattleContext.GetMissileList();

        MissileTrace missileTrace = null;
        var minValue = float.MaxValue;
        foreach (MissileTrace missile in missileTraceList)
        {
            if (missile == null)
            {
                continue;
            }

            if (!missile.gameObject.activeSelf)
            {
                continue;
            }

            if (missile.Attacker.Camp == Camp)
            {
                continue;
            }

            var isInView = VirtualBarrel.IsInView(missile.transform.position);
            if (!isInView)
            {
                continue;
            }

            if (missileTrace == null)
            {
                missileTrace = missile;
                minValue = (missile.transform.position - transform.position).sqrMagnitude;
            }
            else if (missileTrace.TargetUnitManager == null && missile.TargetUnitManager != null)
            {
                missileTrace = missile;
            }
            else
            {
                var dis = (missile.transform.position - transform.position).sqrMagnitude;
                if (dis < minValue && !HasObstacle(missile.transform))
                {
                    minValue = dis;
                    missileTrace = missile;
                }
            }
        }

        return missileTrace;
    }

    private void SearchTargetInfinite()
    {
        if (MonoSingleton<Photon.BattlefieldMgr>.Inst.GameController is not GameController.InfiniteBattleCampFlagController
            controller)
        {
            SearchTargetNormal();
            return;
        }

        var aliveCampList = controller.GetAliveCampList(InfiniteBattleCamp);
        if (aliveCampList.Count <= 0)
        {
            return;
        }

        var targetCampId = aliveCampList[UnityEngine.Random.Range(0, aliveCampList.Count)];
        var aliveCampUnits = controller.GetAliveCampUnits(targetCampId);
        if (aliveCampUnits.Count <= 0)
        {
            return;
        }

        target = aliveCampUnits[UnityEngine.Random.Range(0, aliveCampUnits.Count)].transform;
    }

    private bool IsValidTarget(SpecificType specificType)
    {
        // Excludes these five specific types. Every other type is a valid target.
        return specificType != SpecificType.NaiTong && specificType != SpecificType.Xiabiao &&
               specificType != SpecificType.HaiYun && specificType != SpecificType.StaticUnit &&
               specificType != SpecificType.StaticUnitDestroyed;
    }

    /// <summary>
    /// Unlike the gun's search, there is no view or range check here; range is enforced later by
    /// AimTarget and IsTargetInMissileRange. When the list exists, target is overwritten even if
    /// nothing qualifies, which leaves it null.
    /// </summary>
    private void SearchTargetNormal()
    {
        List<UnitManager> enemyList = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();

        if (enemyList != null)
        {
            Transform res = null;
            var minValue = float.MaxValue;
            for (var i = 0; i < enemyList.Count; i++)
            {
                UnitManager enemy = enemyList[i];
                if (enemy == null || BattleContext.IsTeammate(enemy.Action, this) || !IsValidTarget(enemy.SpecificType))
                {
                    continue;
                }

                var dis = (enemy.transform.position - transform.position).sqrMagnitude;
                if (dis < minValue && !HasObstacle(enemy.transform))
                {
                    minValue = dis;
                    res = enemy.transform;
                }
            }

            target = res;
        }
    }

    public void FireToTarget()
    {
        // With a reload of 4 s and a last launch at 10 s, the next launch is allowed from 14 s,
        // provided the target is still within lock distance.
        if (target != null && _lastFireMissileTime + _coolingCycle <= Time.time && IsTargetInMissileRange())
        {
            MissileFire(IsAntiMissileSystem);

            _lastFireMissileTime = Time.time;
            _coolingCycle = _aaMissileProperty.GetRandomReloadSpd();
        }
    }

    private bool IsAimedTarget()
    {
        if (target == null)
        {
            return false;
        }

        if (!_isAirbaseMode)
        {
            return true;
        }

        var targetPosition = target.position;
        var barrel = VirtualBarrel.barrelTrans;
        var dir = (targetPosition - barrel.position).normalized;
        var forward = barrel.forward;
        dir.y = forward.y;
        var val = Vector3.Angle(dir, forward);
        return val < aimThresholdAngle;
    }

    private bool IsTargetInMissileRange()
    {
        if (target == null)
        {
            return false;
        }

        // A target exactly at lock distance counts as in range.
        return !((VirtualBarrel.muzzleTrans.position - target.position).sqrMagnitude > _missileProperty.LockDistanceSqr);
    }
    /// <summary>
    /// Takes the sender's fire id without an ordering check and launches at the sent position and
    /// angles with a start speed of zero. The target is looked up from the sent hash code.
    /// </summary>
    public void MissileFire(MissileFireData data)
    {
        _lastMissileFireId = data.FireId;

        UnitManager missileTarget = Dravinix.MonoSingleton<BattlefieldUnitsMgr>.Inst.GetUnitManager(data.TargetHashCode);

        if (IsStunGrenades)
        {
            StunGrenadesFire_Base(_lastMissileFireId, UnitManager, _missileProperty, 0f, Vector3.zero,
                                  data.Position,
                                  Quaternion.Euler(data.EulerAngles), missileTarget, true);
        }
        else
        {
            MissileFire_Base(_lastMissileFireId, UnitManager, _missileProperty, 0f, Vector3.zero, data.Position,
                             Quaternion.Euler(data.EulerAngles), missileTarget, true);
        }
    }

}
