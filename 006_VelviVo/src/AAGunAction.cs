/*
 * Runs a stationary anti-air cannon. It reads its properties from a byte-keyed parameter
 * dictionary and turns a virtual barrel toward a lead-corrected aim point. While a target is held
 * it alternates between a cooling phase and a firing phase, and it reports every shot or stop to
 * the network bridge as CannonFireData. AimTarget writes _aimTargetPos and _aimAtTarget, and
 * FireToTarget and CannonWithFirePoint read them, so aiming has to run before firing in a frame
 * for shots to use the current lead. Incoming CannonFireData from the mirrored side lands in
 * CannonFire(CannonFireData), and Update then replays shots at SparkInterval until the reported
 * time runs out.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;
using Dravinix.Base.EF5;

public class AAGunAction : UnitActionBase,INpcAction
    ,ICannonMirrorAction
{
    public AAGunProperty AAGunProperty;
    /// <summary>
    /// Angle in degrees. IsAimedTarget counts the barrel as on target only below this, and only in
    /// airbase mode.
    /// </summary>
    public float aimThresholdAngle = 10;

    private bool _aimAtTarget = false;
    /// <summary>
    /// Seconds left in the current phase. FireToTarget counts it down and refills it with HotTime
    /// when firing starts or with GetCcoolingCycle when cooling starts.
    /// </summary>
    private float _coolingCycle = 0;
    private bool _displayFakeBullet;
    /// <summary>
    /// Holds the squared range so it can be compared directly with sqrMagnitude.
    /// </summary>
    private float _fakeBulletRange;
    private Transform _fakeBulletTarget;
    private bool _isCooling = false;
    private float _lastFireCannonTime = 0;
    private float _nextSpawnFakeBulletTime;
    private Transform _preTarget;
    /// <summary>
    /// Target position from the previous sample. AimTarget divides the change since then by
    /// deltaTime to estimate velocity.
    /// </summary>
    private Vector3 _preTargetPos;
    public VirtualBarrel VirtualBarrel;
    private IAAGunHierarchyKeeper _keeper;

    private bool _isAirbaseMode;
    public int AIId { get; private set; }

    public CannonProperty CannonProperty;
    public bool DamageAddByAttackSupporter = false;
    /// <summary>
    /// Incremented once per local shot and sent with each message. Incoming pressed messages with a
    /// smaller id are dropped. In C#'s default unchecked context, going past 32767 wraps to -32768.
    /// </summary>
    private short _lastCannonFireId = 0;
    /// <summary>
    /// Last value passed to the keeper, so OnDamageByAttackSupporter is called only when the flag
    /// changes.
    /// </summary>
    private bool _preAddDamageByAS = false;
    private CannonFireData _cannonFireData;
    [Header("每轮开火，随机一个开火点")]
    public bool RandomOneFirePointEachRound = false;
    /// <summary>
    /// Fire point kept for the whole firing round when RandomOneFirePointEachRound is set.
    /// FireToTarget clears it when a new round begins.
    /// </summary>
    private Transform _firePointThisRound;
    private Vector3 _aimTargetPos;

    #region Remote

    /// <summary>
    /// Set by incoming CannonFireData. While true, Update replays shots locally.
    /// </summary>
    [ShowInInspector] private bool _isRemoteCannonPressed = false;
    /// <summary>
    /// Replay duration in seconds taken from the last incoming message, which the sender fills with
    /// HotTime.
    /// </summary>
    [ShowInInspector] private float _cannonLeftTime;
    private float _lastCannonLanchTime;
    /// <summary>
    /// Seconds of replay elapsed since the last incoming message. Update stops replay once this
    /// exceeds _cannonLeftTime.
    /// </summary>
    [ShowInInspector] private float _cannonContinueTime;

    #endregion

    
    
    //==============================================================
    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        // UpdateUnitAction must run before HP is read, because it is what assigns AAGunProperty
        // from the parameters.
        base.InitUnitAction(parameters, unitManager);

        // 储存分层树
        _keeper = Keeper as IAAGunHierarchyKeeper;
        
        // 更新属性
        UpdateUnitAction(parameters);

        // 初始化虚拟炮管
        VirtualBarrel = _keeper.VirtualBarrel;

        // 是否显示假弹效果
        _displayFakeBullet = CfgDataCollection.GetAppCfgData().DisplayFakeBullet;
        // Squared once here, so 300 becomes 90000 and later checks avoid a square root.
        _fakeBulletRange = CfgDataCollection.GetAppCfgData().FakeBulletRange * CfgDataCollection.GetAppCfgData().FakeBulletRange;

        // 初始化AI和敌我对应的参数
        AIId = parameters.Get((byte)OperationCode.AIId, 0);
        HP = AAGunProperty.TotalHP;
        // Registers this action with the keeper's control component.
        _keeper.Control.Action = this;

        // 初始化是否冷却
        _isCooling = true;

        _isAirbaseMode = BattleContext.GameMode == GameMode.Airbase;
        // Overwrites any inspector value. Only the super cannon and airbase anti-air gun keepers
        // fire from one random point per round.
        RandomOneFirePointEachRound = Keeper is AirbaseSuperCannonHierarchyKeeper || Keeper is AirbaseAntiAirGunHierarchyKeeper;
    }

    /// <summary>
    /// Each property is replaced only when its key is present, so missing keys keep earlier values.
    /// DamageAddByAttackSupporter is the exception and falls back to false when absent.
    /// </summary>
    public override void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
        base.UpdateUnitAction(parameters);

        if (parameters.ContainsKey((byte)UnitProperyDictData.CodeAAGunProperty))
        {
            AAGunProperty = parameters.Get((byte)UnitProperyDictData.CodeAAGunProperty,
                                           (AAGunProperty)null);
            InitUnitProperty(AAGunProperty);
        }

        if (parameters.ContainsKey((byte)UnitProperyDictData.CodeCannonProperty))
        {
            CannonProperty = parameters.Get((byte)UnitProperyDictData.CodeCannonProperty,
                                            (CannonProperty)null);
            if (_cannonFireData == null)
            {
                // Created only once, so its WeaponId comes from the first CannonProperty received.
                _cannonFireData = new CannonFireData { HashCode = HashCode, WeaponId = CannonProperty.WeaponId };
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
    /// Chooses fire points. With no fire point list it uses the single muzzle. A guard gun fires
    /// from every point at once, but only when IsAimedTarget passes. Random-per-round guns reuse
    /// one point until FireToTarget starts a new round. All others ask for a usable point on every
    /// shot.
    /// </summary>
    private void CannonFire()
    {
        if (VirtualBarrel.FirePointTransforms != null && VirtualBarrel.FirePointTransforms.Length > 0)
        {
            if (_keeper is AirbaseGuardGunHierarchyKeeper keeper)
            {
                if (IsAimedTarget())
                {
                    foreach (Transform muzzleTrans in VirtualBarrel.FirePointTransforms)
                    {
                        CannonWithFirePoint(muzzleTrans);
                    }

                    keeper.OnFire(VirtualBarrel.muzzleTrans);
                }
            }
            else
            {
                if (RandomOneFirePointEachRound)
                {
                    if (_firePointThisRound == null)
                    {
                        _firePointThisRound = VirtualBarrel.GetUsableFirePoint();
                    }

                    CannonWithFirePoint(_firePointThisRound);
                }
                else
                {
                    Transform firePointTrans = VirtualBarrel.GetUsableFirePoint();
                    CannonWithFirePoint(firePointTrans);
                }
            }
        }
        else
        {
            CannonWithFirePoint(VirtualBarrel.muzzleTrans);
        }
    }

    private void CannonWithFirePoint(Transform muzzleTrans)
    {
        // Unity's bool conversion also catches destroyed transforms, and the early return leaves
        // the fire id unchanged.
        if (!muzzleTrans)
        {
            return;
        }
        _lastCannonFireId++;
        // With a target, the shot heads from this muzzle to the lead point computed by AimTarget.
        // Without one, it follows the muzzle's own rotation.
        var fireRot = target != null ? Quaternion.LookRotation(_aimTargetPos - muzzleTrans.position)
                          : muzzleTrans.rotation;
        // 开火
        if (Keeper is AirbaseGuardGunHierarchyKeeper guardGunKeeper)
        {
            GuardGunFire_Base(UnitManager, CannonProperty, muzzleTrans.position, fireRot, _lastCannonFireId, true);
        }
        else if (Keeper is AirbaseSuperCannonHierarchyKeeper airbaseSuperCannonHierarchyKeeper)
        {
            SuperCannonFire_Base(UnitManager, CannonProperty, muzzleTrans.position, fireRot, _lastCannonFireId, true);
            airbaseSuperCannonHierarchyKeeper.OnFire(muzzleTrans);
        }
        else if (Keeper is AirbaseElectroGunHierarchyKeeper electroGunHierarchyKeeper)
        {
            ElectroGunFire_Base(UnitManager,CannonProperty, muzzleTrans.position, fireRot, _lastCannonFireId, true);
            electroGunHierarchyKeeper.OnFire(muzzleTrans);
        }
        else
        {
            // Only the generic path passes a last flag, and it is false for airbase facility
            // keepers.
            var isAirbaseFacility = Keeper is AirBaseFacilityHierarchyKeeper;
            CannonFire_Base(UnitManager, CannonProperty, muzzleTrans.position, fireRot, _lastCannonFireId, true,
                            !isAirbaseFacility);
            if (Keeper is AirBaseFacilityHierarchyKeeper keeper)
            {
                keeper.OnFire(muzzleTrans);
            }
        }


        // 同步开火

        _cannonFireData.IsCannonPressed = 1;
        // Sends pressed = 1 with HotTime as the remaining time. The receiver replays shots for
        // that long unless a stop or a newer message arrives.
        _cannonFireData.ClientTime = Time.realtimeSinceStartup;
        _cannonFireData.FireId = _lastCannonFireId;
        _cannonFireData.CannonLeftTime = CannonProperty.HotTime;
        _cannonFireData.ConsumeCount = 0;
        Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);
    }

    private void CannonFireStop()
    {
        // Sends pressed = 0 with the current id. The receiver accepts stop messages without
        // checking the id.
        _cannonFireData.IsCannonPressed = 0;
        _cannonFireData.ClientTime = Time.realtimeSinceStartup;
        _cannonFireData.CannonLeftTime = CannonProperty.HotTime;
        _cannonFireData.FireId = _lastCannonFireId;
        _cannonFireData.ConsumeCount = 0;
        Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);
    }
    //==============================================================

    /// <summary>
    ///     设定单位属性对象
    /// </summary>
    /// <param name="unitProperty"></param>
    protected override void InitUnitProperty(UnitProperty unitProperty)
    {
        base.InitUnitProperty(unitProperty);
        AAGunProperty = (AAGunProperty)unitProperty;
        // Seeds the first cooling phase, which starts right after init because _isCooling begins
        // true.
        _coolingCycle = AAGunProperty.GetCcoolingCycle();
    }

    /// <summary>
    ///     获取单位的航速 (僵尸机根据航速判断行走方向，普通NPC航速为0则是让僵尸机成为障碍物)
    /// </summary>
    /// <returns></returns>
    public override float GetSpeed()
    {
        return 0;
    }

    /// <summary>
    /// Aims ahead of the target. Velocity is the position change over one deltaTime, flight time is
    /// distance divided by shell speed, and the aim point is position plus velocity times flight
    /// time. For example, a 2-unit move in 0.02 s gives 100 units/s; at 500 units with speed 1000,
    /// t = 0.5, so the lead is 50 units.
    /// </summary>
    public void AimTarget()
    {
        if (target != null)
        {
            // 预判
            if (_preTarget != target)
            {
                // On a new target the previous position is reset to the current one, so its first
                // velocity estimate is zero instead of a jump between two targets.
                _preTarget = target;
                _preTargetPos = _preTarget.position;
            }
            var targetPosition = target.position;
            if (IsInAttackRange(targetPosition))
            {
                var vel = (targetPosition - _preTargetPos) / Time.deltaTime;
                _preTargetPos = targetPosition;
                var t = Vector3.Distance(targetPosition, transform.position) / CannonProperty.Speed;
                var realTarget = targetPosition + vel * t;
                _aimTargetPos = realTarget;
                _aimAtTarget = VirtualBarrel.AimAtTargetPos(realTarget);
                if (_aimAtTarget)
                {
                    // The previous position advances every frame, so the velocity is measured over
                    // a single deltaTime.
                    _preTargetPos = _preTarget.position;
                }

                _fakeBulletTarget = target;
                return;
            }

            // Leaving range clears the target and the aim flag. The fake-bullet target is cleared
            // only in airbase mode.
            _aimAtTarget = false;
            target = null;
            if (_isAirbaseMode)
            {
                _fakeBulletTarget = null;
            }
        }
    }

    /// <summary>
    /// Drops a blocked target and also the fake-bullet target if it is the same transform. A
    /// separately held fake-bullet target is raycast on its own.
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
            _aimAtTarget = false;
            if (_fakeBulletTarget == target)
            {
                _fakeBulletTarget = null;
            }
            target = null;
        }

        if (_fakeBulletTarget != null && _fakeBulletTarget != target)
        {
            if (HasObstacle(_fakeBulletTarget))
            {
                _fakeBulletTarget = null;
            }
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

        // A null target yields true, so callers treat a missing transform as blocked.
        if (targetTrans != null)
        {
            var firePos = transform.position;
            // Ships as well as terrain block the gun's line of fire, and the ray is limited to the
            // distance to the target; a hit on the target itself does not count.
            var toTarget = targetTrans.position - firePos;
            hasObstacle = Physics.Raycast(firePos, toTarget, out RaycastHit hit,
                                          toTarget.magnitude, LayerMgr.LayerMask_Terrain | LayerMgr.LayerMask_Ship)
                          && !hit.transform.IsChildOf(targetTrans);
        }

        return hasObstacle;
    }

    private bool IsValidTarget(SpecificType specificType)
    {
        // Excludes these five specific types. Every other type is a valid target.
        return specificType != SpecificType.NaiTong && specificType != SpecificType.Xiabiao &&
               specificType != SpecificType.HaiYun && specificType != SpecificType.StaticUnit &&
               specificType != SpecificType.StaticUnitDestroyed;
    }

    private bool IsInAttackRange(Vector3 pos)
    {
        // Measured from the muzzle, not the unit origin, and the boundary distance counts as in
        // range.
        return (VirtualBarrel.muzzleTrans.position - pos).sqrMagnitude <= CannonProperty.DistanceSqr;
    }

    /// <summary>
    ///     锁敌
    /// </summary>
    /// <returns></returns>
    public Transform SearchNearestTarget()
    {
        // Skips null units, teammates, excluded types, units outside the barrel view and units out
        // of range, then keeps the smallest squared distance from the unit origin. The obstacle
        // raycast runs only for a candidate nearer than the current best. Returns null when
        // nothing qualifies.
        List<UnitManager> enemyList = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
        Transform res = null;
        if (enemyList != null)
        {
            var minValue = float.MaxValue;

            foreach (UnitManager enemyManager in enemyList)
            {
                if (enemyManager == null)
                {
                    continue;
                }


                var friendly = BattleContext.IsTeammate(enemyManager.Action, this);
                if (friendly)
                {
                    continue;
                }

                if (IsValidTarget(enemyManager.SpecificType))
                {
                    Vector3 targetPosition = enemyManager.transform.position;

                    var isInView = VirtualBarrel.IsInView(targetPosition);
                    if (!isInView)
                    {
                        continue;
                    }

                    if (!IsInAttackRange(targetPosition))
                    {
                        continue;
                    }

                    float dis = (targetPosition - transform.position).sqrMagnitude;
                    if (dis < minValue && !HasObstacle(enemyManager.transform))
                    {
                        minValue = dis;
                        res = enemyManager.transform;
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Two-phase timer that advances only while a target is held. With a cooling cycle of 3 s and a
    /// HotTime of 2 s, firing opens after 3 s, lasts 2 s with shots at least SparkInterval apart,
    /// then cooling resumes. Each phase switch happens on the frame the timer reaches zero or
    /// below.
    /// </summary>
    public void FireToTarget()
    {
        if (target != null)
        {
            if (_isCooling)
            {
                if (_coolingCycle > 0)
                {
                    _coolingCycle -= Time.deltaTime;
                }
                else
                {
                    _isCooling = false;
                    _coolingCycle = CannonProperty.HotTime; //开火时间周期
                    if (RandomOneFirePointEachRound)
                    {
                        _firePointThisRound = null;
                    }
                }
            }
            else
            {
                if (_coolingCycle > 0)
                {
                    _coolingCycle -= Time.deltaTime;
                }
                else
                {
                    _isCooling = true;
                    _coolingCycle = AAGunProperty.GetCcoolingCycle(); //冷却周期
                }
            }

            // In the firing phase, each elapsed SparkInterval produces either a shot, if the
            // barrel is aimed, or a stop message.
            if (!_isCooling && _lastFireCannonTime + CannonProperty.SparkInterval <= Time.time) // 开火
            {
                if (_aimAtTarget)
                {
                    CannonFire();
                    _lastFireCannonTime = Time.time;

                    // These keepers fire one volley per round, then cool right away and tell the
                    // mirror to stop.
                    if (Keeper is AirbaseSuperCannonHierarchyKeeper or AirbaseElectroGunHierarchyKeeper)
                    {
                        _isCooling = true;
                        _coolingCycle = AAGunProperty.GetCcoolingCycle();
                        CannonFireStop();
                    }
                }
                else
                {
                    // 停止同步开火
                    CannonFireStop();
                }
            }
        }
    }

    /// <summary>
    /// Outside airbase mode any target counts as aimed. In airbase mode the direction's vertical
    /// component is replaced with the barrel's before measuring the angle, so the check largely
    /// compares heading.
    /// </summary>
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

        var targetPosition = _aimTargetPos;
        var barrel = VirtualBarrel.barrelTrans;
        var dir = (targetPosition - barrel.position).normalized;
        var forward = barrel.forward;
        dir.y = forward.y;
        var val = Vector3.Angle(dir, forward);
        return val < aimThresholdAngle;
    }

    /// <summary>
    /// Spawns a visual-only tracer through FakeBullet.Spawn; no damage call is made here. It
    /// returns early for barrels with two or more fire points, for super and electro guns, when the
    /// effect is off or not yet due, and when not aimed. Because IsAimedTarget needs a target,
    /// tracers appear only while a real target is held.
    /// </summary>
    public void TrySpawnFakeBullet()
    {
        // 单位正在使用火控时，限制假弹效果
        if (VirtualBarrel.FirePointTransforms != null && VirtualBarrel.FirePointTransforms.Length >= 2)
        {
            return;
        }

        if (Keeper is AirbaseSuperCannonHierarchyKeeper or AirbaseElectroGunHierarchyKeeper)
        {
            return;
        }

        if (!_displayFakeBullet || Time.time <= _nextSpawnFakeBulletTime)
        {
            return;
        }

        if (!IsAimedTarget())
        {
            return;
        }

        // 间隔一定时间开火
        _nextSpawnFakeBulletTime = Time.time + UnityEngine.Random.Range(CfgDataCollection.GetAppCfgData().FakeBulletMinItv,
                                                                       CfgDataCollection.GetAppCfgData().FakeBulletMaxItv);

        // 如果没有锁定目标，尝试寻找最近的目标进行火炮开火(假火炮)
        if (_fakeBulletTarget == null)
        {
            // Keeps the current fake-bullet target if one exists; otherwise it takes the nearest
            // valid enemy.
            _fakeBulletTarget = SearchNearestTarget();
        }

        var useMuzzlePos = _isAirbaseMode;
        var firePos = useMuzzlePos ? VirtualBarrel.muzzleTrans.position : transform.position;

        // 优先开火目标锁定的目标
        if (_fakeBulletTarget != null && (_fakeBulletTarget.position - firePos).sqrMagnitude < _fakeBulletRange)
        {
            // 使用假弹线
            var fakeTargetPos = _fakeBulletTarget.position +
                                UnityEngine.Random.onUnitSphere * CfgDataCollection.GetAppCfgData().FakeBulletRandomArea;
            // The end point is scattered by a random unit-sphere offset scaled by
            // FakeBulletRandomArea.
            FakeBullet.Spawn(CannonProperty.WeaponName, firePos, fakeTargetPos);
        }
        else
        {
            // A target beyond the squared fake range is dropped, so the next spawn searches again.
            _fakeBulletTarget = null;
        }
    }

    /// <summary>
    /// Handles only mirrored replay. Dying ends replay. Each SparkInterval it fires from every fire
    /// point, or the muzzle, along the muzzle's own rotation, passing false where the local path
    /// passes true. For example, with HotTime 2 and SparkInterval 0.1, about 20 replay shots follow
    /// one message.
    /// </summary>
    private void Update()
    {
        if (!IsAlive)
        {
            _isRemoteCannonPressed = false;
            return;
        }

        if (_isRemoteCannonPressed)
        {
            if (_cannonContinueTime > _cannonLeftTime)
            {
                _isRemoteCannonPressed = false;
                return;
            }

            if (Time.time - _lastCannonLanchTime > CannonProperty.SparkInterval)
            {
                _lastCannonLanchTime = Time.time;

                if (_keeper.VirtualBarrel.FirePointTransforms is { Length: > 0 })
                {
                    foreach (var muzzleTrans in _keeper.VirtualBarrel.FirePointTransforms)
                    {
                        CannonFire_Base(UnitManager, CannonProperty, muzzleTrans.position,
                                        muzzleTrans.rotation, _lastCannonFireId, false, !_isAirbaseMode);
                    }
                }
                else
                {
                    var muzzleTrans = _keeper.VirtualBarrel.muzzleTrans;
                    CannonFire_Base(UnitManager, CannonProperty, muzzleTrans.position, muzzleTrans.rotation,
                                    _lastCannonFireId, false, !_isAirbaseMode);
                }

            }

            // Every frame adds deltaTime, so replay lasts CannonLeftTime in real time.
            _cannonContinueTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// A pressed message older than the last seen id is ignored, while a stop message always
    /// applies. Every accepted message restarts the replay clock at zero.
    /// </summary>
    public void CannonFire(CannonFireData fireData)
    {
        var isCannonPressed = fireData.IsCannonPressed.IsTrue();

        if (isCannonPressed)
        {
            var lastFireId = fireData.FireId;
            if (lastFireId < _lastCannonFireId)
            {
                return;
            }

            _lastCannonFireId = lastFireId;
        }
        _isRemoteCannonPressed = isCannonPressed;

        _cannonLeftTime = fireData.CannonLeftTime;
        _cannonContinueTime = 0;
    }
}
