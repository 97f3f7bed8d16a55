/*
 * Drives one pooled missile from launch until removal. SetUp records the attacker and the target,
 * which is either a unit or another missile, then builds and configures a trace algorithm, sizes
 * the trigger collider and registers the missile with the radar and the battle context. Update
 * advances that algorithm each frame until FlyTime reaches LiveTime. The trigger handlers
 * (OnChildTriggerEnter, which takes an isAntiMissileSystem flag, plus OnTriggerStay and
 * OnTriggerExit) decide outcomes by layer and team: a missile-on-missile interception, a terrain,
 * ship or water impact, or a hit on an enemy unit, which computes damage and sends it through the
 * message bridge. Destroy ends every flight, and SetUp must run first because Update calls the
 * trace algorithm without a null check.
 */
using Photon;
using UnityEngine;
using UnityEngine.Rendering;
using Dravinix;
using Dravinix.Base.EF5;

public class MissileTrace : MonoBehaviour
{
    /// <summary>
    /// Launch effect, played in SetUp and stopped in OnDisable.
    /// </summary>
    public ParticleSystem FireParticle;
    public MissileModelManager ModelManager;
    /// <summary>
    /// The missile's own trigger box. SetUp resizes it on each launch, and ApplyDamage reports its
    /// x size.
    /// </summary>
    public BoxCollider MyCollider;
    /// <summary>
    /// Second collider used for interception. SetUp turns it on only while the target is a missile,
    /// and Start makes physics ignore contacts between it and MyCollider so the two never trigger
    /// each other.
    /// </summary>
    public BoxCollider AntiMissileSystemCollider;

    /// <summary>
    /// Trail effect. It is created from MissileChunkPool on first use and re-initialised on later
    /// launches. Destroy hands it to DelayDestroy and clears the field, so the next SetUp creates a
    /// new one.
    /// </summary>
    MissileChunk _chunk;
    public MirrorTrace MirrorTrace = new MirrorTrace();
    /// <summary>
    /// Message objects are refilled and reused for every send instead of being allocated per
    /// message.
    /// </summary>
    UnTrackData _unTrackData = new UnTrackData();
    MissileDamageData _damageData = new MissileDamageData();
    public MissileProperty MissileProperty;

    /// <summary>
    /// Seconds flown since SetUp. Update stops tracing and calls Destroy once this reaches
    /// LiveTime.
    /// </summary>
    public float FlyTime;
    public float LiveTime;
    public UnitManager Attacker;
    public UnitManager TargetUnitManager;
    public MissileTrace TargetMissile;

    /// <summary>
    /// Distance to the target unit at launch. It stays 0 for missile targets or no target, and it
    /// feeds rotateTime, the crit range check and the damage message.
    /// </summary>
    float _targetInitDistance;

    /// <summary>
    /// FireId together with the attacker's hash code identifies this missile in untrack and damage
    /// messages.
    /// </summary>
    public short FireId;
    public byte AttackerHashCode;

    Dravinix.SupplementPropertyData _supplementPropertyData;

    PlaneActionBase targetPlane;
    TraceAlgo traceAlgo; //追踪算法
    bool _isFleetStrikeMode;

    /// <summary>
    /// Set by the subclass before it calls SetUp. It skips the model swap and the trail.
    /// </summary>
    protected bool _isStunGrenades; //是否震荡手雷


    /// <summary>
    /// In the editor, fills unset references from components on the same GameObject.
    /// </summary>
    void OnValidate()
    {
        if (ModelManager == null)
        {
            ModelManager = GetComponent<MissileModelManager>();
        }
        if (MyCollider == null)
        {
            MyCollider = GetComponent<BoxCollider>();
        }
    }

    private void Start()
    {
        if (AntiMissileSystemCollider != null)
        {
            Physics.IgnoreCollision(MyCollider, AntiMissileSystemCollider);
        }
    }

    public PlaneActionBase TargetPlane
    {
        get
        {
            return targetPlane;
        }
    }

    //设置追踪对象为空
    public void SetTaregtNullFromTrace(bool needSendMsg)
    {
        // Acts only while a target is set, so repeated calls send at most one message. When
        // needSendMsg is false, the target is cleared locally without notifying anyone.
        if (TargetUnitManager != null || TargetMissile != null)
        {
            if (needSendMsg)
            {
                _unTrackData.FireId = FireId;
                _unTrackData.AttackerHashCode = Attacker.HashCode;
                Game.CloudContainer.MsgBridge.SetMissileTargetNull(_unTrackData);
            }
            TargetUnitManager = null;
            TargetMissile = null;
        }
    }

    //本地玩家从远程玩家收到信息-设置追踪对象为空
    public void SetTaregtNullFromRemote()
    {
        // traceAlgo is null until the first SetUp. It is called with needSendMsg false.
        if (traceAlgo != null)
        {
            traceAlgo.SetTargetNull(false);
        }
    }

    //通过设置导弹飞行初始速度，绕弹体自身轴旋转速度，目标位置，开火世界坐标
    public void SetUp(short fireId, UnitManager attackerUnitManager, MissileProperty missileProperty, float startSpeed, Vector3 rotateSpeed,
        UnitManager targetUnitManager, MissileTrace targetMissile)
    {
        _isFleetStrikeMode = Dravinix.Base.EF5.GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
        FireId = fireId;
        Attacker = attackerUnitManager;
        AttackerHashCode = Attacker.HashCode;
        TargetUnitManager = targetUnitManager;
        TargetMissile = targetMissile;
        // Drops any missile being watched from a previous pooled launch.
        _observeMissileCollider = null;
        if (!_isStunGrenades)
        {
            ModelManager.SetMissileModel(missileProperty.GetWeaponName());
        }
        if (FireParticle != null)
        {
            FireParticle.Play();
        }

        // Assigned before SetChunk, because the chunk's Init reads MissileProperty.
        this.MissileProperty = missileProperty;

        if (!_isStunGrenades) //震荡手雷不用显示轨迹效果
        {
            SetChunk();
        }

        // Stays 0 unless a unit target is given below.
        _targetInitDistance = 0;

        Transform targetTrans = null;
        targetPlane = null;
        float interMTraceAbility = 0;
        if (targetUnitManager != null)
        {
            targetTrans = targetUnitManager.Keeper.Model;
            interMTraceAbility = targetUnitManager.Action.UnitProperty.InterferMTraceAbility;

            // DontRequireReceiver keeps this from raising an error when no component handles
            // SetBeFiring.
            targetUnitManager.SendMessage("SetBeFiring", SendMessageOptions.DontRequireReceiver); //角色被锁定
            _targetInitDistance = Vector3.Distance(targetTrans.position, transform.position);
            // targetPlane is set only when the target's action is a PlaneActionBase. It is exposed
            // through TargetPlane.
            if (targetUnitManager.Action is PlaneActionBase planeAction)
            {
                targetPlane = planeAction;
            }
        }
        else if (targetMissile != null)
        {
            targetTrans = targetMissile.transform;
        }

        // The target's InterferMTraceAbility scales tracking down, clamped so the result never
        // goes negative. Versus mode also adds TraceAbilityAdd. Example: TraceAbility 10, add 2,
        // interference 0.25 gives 12 × 0.75 = 9. Interference 1.5 gives 0.
        float traceAbility = 0;
        if (BattleContext.IsVersusMode)
        {
            traceAbility = (missileProperty.TraceAbility + missileProperty.TraceAbilityAdd) * Mathf.Max(1 - interMTraceAbility, 0);
        }
        else
        {
            traceAbility = missileProperty.TraceAbility * Mathf.Max(1 - interMTraceAbility, 0);
        }

        float rotateTime = 0, upTime = 0;
        // rotateTime and upTime stay 0 for virtual attackers and missile targets. Otherwise
        // rotateTime = (distance − FormulaParamX) / ParamY, clamped to [RotateMinTime,
        // RotateMaxTime]. Example: distance 800, X 200, Y 100 gives 6 before the clamp. With no
        // unit target the distance is 0, so RotateMaxTime is used, and a distance below X gives a
        // negative value that clamps to the minimum.
        if (!attackerUnitManager.IsVirtual && TargetMissile == null)
        {
            float rotateMinTime = MissileComAttr.RotateMinTime;
            float rotateMaxTime = MissileComAttr.RotateMaxTime;
            float formulaParamX = MissileComAttr.FormulaParamX;
            float formulaParamY = missileProperty.ParamY;
            rotateTime = rotateMaxTime;
            if (_targetInitDistance > 0)
            {
                rotateTime = (_targetInitDistance - formulaParamX) / formulaParamY;
            }
            rotateTime = Mathf.Clamp(rotateTime, rotateMinTime, rotateMaxTime);
            upTime = MissileComAttr.MissileDownTime;
        }
        if (AntiMissileSystemCollider)
        {
            AntiMissileSystemCollider.gameObject.SetActive(TargetMissile != null);
        }

        // The collider is re-enabled on each launch as a trigger cube whose side is ColliderSize.
        // Fleet strike mode then replaces it with a 1×1×5 box that is long along local z.
        MyCollider.enabled = true;
        MyCollider.isTrigger = true;
        MyCollider.size = Vector3.one * missileProperty.ColliderSize;

        if (_isFleetStrikeMode)
        {
            MyCollider.size = new Vector3(1f, 1f, 5f);
        }

        FlyTime = 0;
        // Lifetime is at least 7 seconds, even when the property gives less.
        LiveTime = Mathf.Max(7, missileProperty.LiveTime);
        //运行追踪算法
        traceAlgo = GetTraceAlgo();

        // A new algorithm is created on every launch. The warship variant receives no rotate or up
        // times, start speed or spin. Only LocalTrace uses those.
        switch (traceAlgo)
        {
            case TraceAlgoWarship traceAlgoWarship:
                traceAlgoWarship.SetUp(missileProperty, attackerUnitManager, transform, targetTrans, _targetInitDistance,
                    traceAbility, this);
                break;
            case LocalTrace localTrace:
                localTrace.SetUp(missileProperty, attackerUnitManager, transform, targetTrans, _targetInitDistance,
                    rotateTime, upTime, startSpeed, rotateSpeed, traceAbility, this);
                break;
        }
        // Update runs only from here on, after the algorithm is configured. Destroy sets it back
        // to false.
        enabled = true;

        MissileRadar.Inst.RegisterMissile(this);

        // Own missiles play a weapon-specific clip. Other attackers get a generic clip, or a ship
        // clip in fleet strike mode when the attacker has a parent hash code above 0.
        if (attackerUnitManager.IsMyself)
        {
            UnitsAudioHelper.PlayClip("Missile_fire_" + missileProperty.WeaponName, transform.position);
        }
        else
        {
            if (_isFleetStrikeMode && Attacker.ParentHashCode > 0)
            {
                UnitsAudioHelper.PlayClip("Missile_fire_enemy_ship", transform.position);
            }
            else
            {
                UnitsAudioHelper.PlayClip("Missile_fire_enemy", transform.position);
            }
        }

        // Paired with RemoveMissile in Destroy.
        BattleContext.AddMissile(this);
    }

    //光柱轨迹效果
    void SetChunk()
    {
        // Created once at the missile's position. Init then rebinds it to this transform and the
        // current property.
        if (_chunk == null)
        {
            _chunk = MissileChunkPool.CreatePooled(transform.position, Quaternion.identity);
        }

        _chunk.Init(transform, MissileProperty);
    }

    private void Update()
    {
        if (FlyTime < LiveTime)
        {
            if (_isFleetStrikeMode)
            {
                // In fleet strike mode, once the target is gone or inactive, the missile leaves
                // the radar every frame but keeps flying until its lifetime ends.
                if (TargetUnitManager == null || TargetUnitManager.gameObject.activeSelf == false)
                {
                    MissileRadar.Inst.UnRegisterMissile(this);
                }
            }

            float deltaTime = Time.deltaTime;

            // The algorithm receives FlyTime before it is incremented, so the first call sees 0.
            traceAlgo.Trace(FlyTime, deltaTime);

            FlyTime += deltaTime;
        }
        else
        {
            // Destroy disables the component, so this branch is reached only once per flight.
            Destroy();
        }
    }

    /// <summary>
    /// In versus mode, ordinary missiles pass through each other, and only the anti-missile
    /// collider can intercept.
    /// </summary>
    static bool IsIgnoreMissileHitMissile => (BattleContext.IsVersusMode);

    //触发碰撞器接触事件
    public void OnChildTriggerEnter(Collider other, bool isAntiMissileSystem)
    {
        if (BattleManager.IsGameOver)
        {
            return;
        }

        // Ignores contacts that arrive after Destroy has disabled the component.
        if (enabled == false)
        {
            return;
        }

        // Contacts with anything under the attacker's own root are ignored.
        if (Attacker != null && Attacker.transform.root == other.transform.root)
        {
            return;
        }
        // Passed to the terrain explosion as its inverted second argument.
        bool isMyWeapon = Attacker == BattleContext.CurrentPlayer; //我的导弹

        //触碰了导弹，根据模式判定
        if (other.gameObject.layer == LayerMgr.Layer_Weapon)
        {
            if (!IsIgnoreMissileHitMissile || isAntiMissileSystem) //防空系统可以打其他导弹
            {
                // Looks up the missile first among the collider's parents, then through a
                // MissileBoxCollider on the collider itself.
                MissileTrace missileTrace = other.transform.GetComponentInParent<MissileTrace>();
                if (missileTrace == null)
                {
                    missileTrace = other.transform.GetComponent<MissileBoxCollider>()?.MissileTrace;
                }
                if (missileTrace != null)
                {
                    if (BattleContext.IsTeammate(missileTrace.Attacker, Attacker) == false)
                    {
                        // Squared distance is compared against M2MTriggerSqrDis to avoid a square
                        // root. Anti-missile contacts explode regardless of distance.
                        if ((other.transform.position - transform.position).sqrMagnitude <=
                            MissileComAttr.M2MTriggerSqrDis || isAntiMissileSystem)
                        {
                            // Between two missiles, the long explosion is shown only by the
                            // missile with the larger instance ID. This missile is destroyed
                            // either way.
                            if (gameObject.GetInstanceID() > other.gameObject.GetInstanceID())
                            {
                                MissileExplosionLong();
                            }
                            Destroy();
                        }
                        else
                        {
                            // Still too far apart. The collider is remembered so OnTriggerStay can
                            // explode once the two close in.
                            _observeMissileCollider = other;
                        }
                    }
                }
            }
            return;
        }
        //导弹爆炸-碰撞地形
        if (other.gameObject.layer == LayerMgr.Layer_Terrain || other.gameObject.layer == LayerMgr.Layer_Ship)
        {
            // Terrain and ship layers both count as ground impacts.
            ExplosionManager.Inst.MissileToTerrainExplosion(transform.position, !isMyWeapon);
            Destroy();
            return;
        }
        //导弹爆炸-水（音效）
        if (other.gameObject.layer == LayerMgr.Layer_Water)
        {
            Vector3 pos = transform.position;
            ExplosionManager.Inst.MissileToWaterExplosion(pos);
            UnitsAudioHelper.PlayClip("MissileWater_exp", pos);
            Destroy();
            return;
        }

        UnitManager targetUnitManager = other.transform.GetComponentInParent<UnitManager>();
        if (targetUnitManager != null)
        {
            // Enemy hit: the local player gets a short explosion bound to their model, and anyone
            // else gets a long explosion at the missile. Damage is sent before Destroy releases
            // the missile.
            if (!BattleContext.IsTeammate(targetUnitManager, Attacker))
            {
                if (targetUnitManager.IsMyself)
                {
                    MissileExplosionShort(targetUnitManager.Keeper.Model);
                }
                else
                {
                    MissileExplosionLong();
                }

                ApplyDamage(targetUnitManager);
                Destroy();
            }
            else
            {
                // Teammates' colliders are passed through, except on the building layer.
                if (other.gameObject.layer == LayerMgr.Layer_Building)
                {
                    ExplosionManager.Inst.MissileToTerrainExplosion(transform.position, !isMyWeapon);
                    Destroy();
                }
            }
        }
    }

    float GetDamage(Vector3 missileForward, UnitManager targetUnitManager, out float critMultiplier)
    {
        // With no target, the result is the plain Damage with multiplier 1.
        critMultiplier = 1;
        var damage = MissileProperty.Damage;
        if (targetUnitManager == null)
        {
            return damage;
        }

        // Crit applies only when the launch distance is below CritBasicDis + X2DamageProbability ×
        // CritAddDis, capped at CritMaxDis, and the target type does not ignore crits. A launch
        // distance of 0 always passes the distance part.
        var absoluteDis = SupplementPropertyData.CritBasicDis + MissileProperty.X2DamageProbability * SupplementPropertyData.CritAddDis;

        Vector3 targetForard = targetUnitManager.Keeper.Model.forward;
        var SupplementMaxDis = SupplementPropertyData.CritMaxDis;
        if (absoluteDis > SupplementMaxDis)
        {
            absoluteDis = SupplementMaxDis;
        }

        bool ignoreCrit = UnitTypeUtils.IsIgnoreMissileCrit(targetUnitManager.Action.SpecificType);
        if (_targetInitDistance < absoluteDis && !ignoreCrit)
        {
            // Crit cone in degrees is X2DamageProbability × 90. The angle is measured against the
            // reversed target forward, so 0 means a head-on hit. Example: probability 0.5 gives a
            // 45° cone. 20° doubles the damage, 30° gives 1.5×, and 50° gives no crit.
            float range = MissileProperty.X2DamageProbability * 0.9f * 100f;
            float angle = Vector3.Angle(missileForward, -targetForard);
            if (angle <= range) //判断夹角-大于一定角度无效
            {
                //伤力:导弹原始攻击力2倍、1.5倍
                if (angle <= range * 0.5f)
                {
                    critMultiplier = 2;
                }
                else
                {
                    critMultiplier = 1.5f;
                }

                damage *= critMultiplier;
            }
        }

        // Electric damage is added after the multiplier, so it is never multiplied. It applies
        // with chance ElecDamageProb.
        if (MissileProperty.ElecDamage > 0)
        {
            var isCrit = UnityEngine.Random.Range(0, 1f) < MissileProperty.ElecDamageProb;
            if (isCrit)
            {
                damage += MissileProperty.ElecDamage;
            }
        }

        // The high-energy bonus uses base Damage, not the crit total. Example: Damage 100, crit 2,
        // electric 30, HightEnergy_Atk 0.2 gives 200 + 30 + 20 = 250.
        if (Attacker != null && Attacker.Action.IsSpecialAttrActive(Dravinix.PlaneAttrType.HighEnergyATK))
        {
            damage += MissileProperty.Damage * (float)Attacker.Action.UnitProperty.HightEnergy_Atk;
        }

        return damage;
    }

    /// <summary>
    /// Static, so one setting applies to every missile. It is read only in online games.
    /// </summary>
    public static int ApplyDamageWhere; //0:不区分; 1:不能打死人机; 2:不能打死电脑

    void ApplyDamage(UnitManager targetUnitManager)
    {
        // Ship keepers take no damage through this path.
        if (targetUnitManager.Keeper is ShipHierarchyKeeper)
        {
            return;
        }

        if (targetUnitManager.SpecificType == SpecificType.GroundAttackPlane ||
            targetUnitManager.SpecificType == SpecificType.SeaAttackPlane)
        {
            if (BattleContext.GameMode == GameMode.AirFleet || BattleContext.GameMode == GameMode.SeaFleet)
            {
                return;
            }
        }

        // Mode 1 spares remote player planes whose agent is found and active. Mode 2 spares local
        // bots.
        if (BattleContext.IsOnlineGame() && ApplyDamageWhere != 0)
        {
            if (ApplyDamageWhere == 1)
            {
                if (targetUnitManager.UnitType == UnitType.RemotePlayerPlane)
                {
                    var remotePlayerAgent = BattlefieldMgr.Inst.GetUnit(targetUnitManager.HashCode)  as PlayerAgent;
                    if (remotePlayerAgent != null && remotePlayerAgent.IsInactive == false)
                    {
                        return;
                    }
                }
            }
            else if (ApplyDamageWhere == 2)
            {
                if (targetUnitManager.UnitType == UnitType.LocalBot)
                {
                    return;
                }
            }
        }

        //在地面发射-攻击敌机动画特效
        PlayerPlaneAction playerPlaneAction = null;
        // For ground, sea and anti-aircraft attackers hitting the local player,
        // CurDamagedByGroundOrSea is true only around the damage send below. IntervalUpdate runs
        // on both sides of it.
        if (Attacker.SpecificType == SpecificType.GroundAttackPlane
            || Attacker.SpecificType == SpecificType.SeaAttackPlane
            || Attacker.SpecificType == SpecificType.AntiAircraftGun)
        {
            if (BattleContext.IsLocaPlayer(targetUnitManager.HashCode))
            {
                playerPlaneAction = targetUnitManager.Action as PlayerPlaneAction;
                if (playerPlaneAction != null)
                {
                    playerPlaneAction.CurDamagedByGroundOrSea = true;
                }
            }

            if (playerPlaneAction != null && playerPlaneAction.PlaneCharManager != null)
            {
                playerPlaneAction.PlaneCharManager.IntervalUpdate();
            }
        }

        // Refills the shared _damageData with the damage, crit multiplier and hit geometry, then
        // sends it.
        var damage = GetDamage(transform.forward, targetUnitManager, out float critMultiplier);
        _damageData.HashCode = targetUnitManager.HashCode;
        _damageData.AttackerHashCode = Attacker.HashCode;
        _damageData.Damage = damage;
        _damageData.CritMultiplier = critMultiplier;
        _damageData.ClientTime = Time.realtimeSinceStartup;

        _damageData.TargetInitDistance = _targetInitDistance;
        _damageData.MissileForward = transform.forward;
        _damageData.TargetForward = targetUnitManager.Keeper.Model.forward;
        _damageData.FireId = FireId;
        _damageData.WeaponColliderSize = MyCollider.size.x;
        _damageData.ExplodePosition = transform.position;
        _damageData.TargetPosition = targetUnitManager.Keeper.GetPosition();
        _damageData.WeaponId = MissileProperty.WeaponId;

        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);

        //在地面发射-攻击敌机动画特效
        if (playerPlaneAction != null && playerPlaneAction.PlaneCharManager != null)
        {
            playerPlaneAction.CurDamagedByGroundOrSea = false;
            playerPlaneAction.PlaneCharManager.IntervalUpdate();
        }
    }

    Collider _observeMissileCollider;

    private void OnTriggerStay(Collider other)
    {
        if (BattleManager.IsGameOver)
        {
            return;
        }

        if (enabled == false)
        {
            return;
        }

        if (IsIgnoreMissileHitMissile)
        {
            return;
        }

        // Only the missile remembered by OnChildTriggerEnter is checked. Once it is in range, this
        // side always shows the long explosion, and the watch is cleared after Destroy.
        if (_observeMissileCollider != null && other == _observeMissileCollider)
        {
            if ((other.transform.position - transform.position).sqrMagnitude <=
                MissileComAttr.M2MTriggerSqrDis)
            {
                MissileExplosionLong();
                Destroy();
                _observeMissileCollider = null;
            }
        }
    }

    #region 爆炸位置,音效,爆炸特效处理

    void MissileExplosionLong()
    {
        ExplosionManager.Inst.MissileExplosionLong(transform.position);
    }

    void MissileExplosionShort(Transform bindTrans)
    {
        ExplosionManager.Inst.MissileExplosionShort(bindTrans);
    }

    #endregion //爆炸位置,音效,爆炸特效处理

    private void OnTriggerExit(Collider other)
    {
        if (BattleManager.IsGameOver)
        {
            return;
        }

        if (enabled == false)
        {
            return;
        }

        // A watched missile leaving the trigger is no longer tracked.
        if (other == _observeMissileCollider)
        {
            _observeMissileCollider = null;
        }
    }

    protected virtual void Destroy()
    {
        // Sends the untrack notice only while a target is still set.
        if (TargetUnitManager != null || TargetMissile != null)
        {
            _unTrackData.FireId = FireId;
            _unTrackData.AttackerHashCode = Attacker.HashCode;
            Game.CloudContainer.MsgBridge.SetHavTargetMissileOnDestroy(_unTrackData);
        }
        // Disabled first, so Update and the trigger handlers ignore this missile from now on.
        enabled = false;
        if (_chunk != null)
        {
            // The trail is handed off with the missile speed and detached, so the next launch
            // builds a new one.
            _chunk.DelayDestroy(MissileProperty.Speed);
            _chunk = null;
        }

        // Returns the object to the pool matching its runtime type.
        if (this is StunGrenadesTrace stunGrenadesTrace)
        {
            StunGrenadesPool.DestroyPooled(stunGrenadesTrace);
        }
        else
        {
            MissilePool.DestroyPooled(this);
        }
        MissileRadar.Inst.UnRegisterMissile(this);
        BattleContext.RemoveMissile(this);
    }

    public void RoundReset()
    {
        Destroy();
    }

    void OnDisable()
    {
        if (FireParticle != null)
        {
            // true also stops child particle systems.
            FireParticle.Stop(true);
        }
    }

    /// <summary>
    /// TraceAlgoWarship is used only for a GroundEMInterferencePlane attacker whose keeper is an
    /// AirbaseAntiMissileSystemHierarchyKeeper. Every other attacker gets LocalTrace.
    /// </summary>
    TraceAlgo GetTraceAlgo()
    {
        //针对电磁干扰机的点防御系统，需要有地点防御系统的表现
        if (Attacker.SpecificType == SpecificType.GroundEMInterferencePlane)
        {
            if (Attacker.Keeper is AirbaseAntiMissileSystemHierarchyKeeper airbaseAntiMissileSystem)
            {
                return new TraceAlgoWarship();
            }
        }

        return new LocalTrace();
    }
}
