/*
 * Runs an air-base cloud-bomb turret. On the master client, Update looks for the nearest enemy in
 * the barrel's view with a clear terrain line, keeps aiming at it while it stays in range, and
 * fires on a hot/reload cycle. Each shot aims at a scattered point ahead of the target, is sent
 * through MsgBridge and is fired locally; other clients replay shots through
 * CloudBombFire(CloudBombFireData). The component stays disabled from Awake until InitUnitAction.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;

public class CloudBombAction : AirBaseFacilityAction, ICloudBombMirrorAction
{
    public UnitManager curTarget;
    public VirtualBarrel VirtualBarrel;
    
    /// <summary>
    /// Shared hit buffer for the terrain raycast; only whether anything was hit is used.
    /// </summary>
    private static readonly RaycastHit[] RaycastHits = new RaycastHit[5];

    /// <summary>
    /// Measured in Time.realtimeSinceStartup, for the SparkInterval spacing.
    /// </summary>
    public float _lastFireTime = 0;

    /// <summary>
    /// Id of the last shot, whether fired here or received; its parity also steers the scatter
    /// angle.
    /// </summary>
    public short _lastFireId = 0;

    public CloudBombProperty CloudBombProperty;
    private CloudBombFireData _fireData;

    /// <summary>
    /// 攻击辅助器攻击目标带来的增伤
    /// </summary>
    public bool DamageAddByAttackSupporter;
    //缓存数据用于比较
    private bool _preAddDamageByAS = false;
        
    private AirbaseCloudBombHierarchyKeeper _cloudBombKeeper;

    private float _lastCheckTime = 0;

    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        //读取属性
        UpdateUnitAction(parameters);
        enabled = true;

        _cloudBombKeeper = Keeper as AirbaseCloudBombHierarchyKeeper;
        IVirtualBarrelKeeper virtualBarrelKeeper = Keeper as IVirtualBarrelKeeper;
        if (virtualBarrelKeeper != null)
        {
            VirtualBarrel = virtualBarrelKeeper.VirtualBarrel;
        }

        // Starts in the cooling phase with _coolingCycle at 0, so the first Fire call switches
        // straight to the hot phase.
        _isCooling = true;
    }

    public override void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
        base.UpdateUnitAction(parameters);
        // The bomb property and fire data are set only when the key is sent; the fire data is
        // built once, when the property first arrives.
        if(parameters.ContainsKey((int)DynamicKey.CloudBombProperty))
        {
            CloudBombProperty = parameters.Get<CloudBombProperty>((int)DynamicKey.CloudBombProperty);
            if (_fireData == null)
            {
                _fireData = new CloudBombFireData
                {
                    HashCode = HashCode,
                    WeaponId = 0
                };
            }
        }
        
        // An absent key reads as false, so an update without it turns the bonus off.
        DamageAddByAttackSupporter = parameters.Get<bool>((int)DynamicKey.DamageAddByAttackSupporter, false);
        if(_preAddDamageByAS != DamageAddByAttackSupporter)
        {
            // The keeper is told only when the flag changes.
            if(Keeper is AirBaseFacilityHierarchyKeeper keeper)
            {
                keeper.OnDamageByAttackSupporter(DamageAddByAttackSupporter);
            }
            _preAddDamageByAS = DamageAddByAttackSupporter;
        }
    }
    
    public override float GetSpeed()
    {
        return CloudBombProperty.Speed;
    }

    protected void Awake()
    {
        // Keeps Update from running before InitUnitAction has read the properties and enabled the
        // component.
        enabled = false;
    }

    public void Update()
    {
        // Targeting and firing run only on the master client; other clients receive shots through
        // the message overload.
        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
        {
            return;
        }

        if (!IsAlive)
        {
            return;
        }

        // The terrain line to the current target is checked only every 3 seconds.
        if (Time.time - _lastCheckTime > 3f)
        {
            CheckObstacleBetweenTarget();
            _lastCheckTime = Time.time;
        }

        // A target whose GameObject was deactivated is dropped, and a new search runs in the same
        // frame.
        if (curTarget != null && curTarget.gameObject.activeSelf)
        {
            AimTarget();
            Fire();
        }
        else
        {
            curTarget = null;
            SearchTarget();
        }
    }

    private bool _targetAimed = false;
    private void AimTarget()
    {
        _targetAimed = false;
        if (curTarget != null)
        {
            Vector3 targetPos = curTarget.Keeper.Model.position;
            // Range is compared in squared distance against DistanceSqr, and a target beyond it is
            // dropped; _targetAimed becomes true only when the barrel reports that it is aimed.
            if ((targetPos - transform.position).sqrMagnitude <= CloudBombProperty.DistanceSqr)
            {
                _targetAimed = VirtualBarrel.AimAtTargetPos(targetPos);
            }
            else
            {
                curTarget = null;
            }
        }
    }

    public void CheckObstacleBetweenTarget()
    {
        var hasObstacle = false;
        if (curTarget != null)
        {
            hasObstacle = HasObstacle(curTarget.transform);
        }

        if (hasObstacle)
        {
            curTarget = null;
        }
    }
    
    private void SearchTarget()
    {
        var allUnits = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
        if (allUnits == null)
        {
            return;
        }

        // Starts at DistanceSqr so only units strictly nearer than the range can be picked, and
        // the nearest one wins; if none qualifies, curTarget stays null.
        float minDistance = CloudBombProperty.DistanceSqr;
        foreach (var t in allUnits)
        {
            // Units of this unit's own camp, including itself, and units outside the barrel's view
            // are skipped.
            if (UnitManager.Camp == t.Camp || !VirtualBarrel.IsInView(t.transform.position))
            {
                continue;
            }

            var targetRoot = t.Keeper.Root;
            if (HasObstacle(targetRoot))
            {
                continue;
            }

            var distance = Vector3.SqrMagnitude(targetRoot.position - transform.position);
            if (distance < minDistance)
            {
                minDistance = distance;
                curTarget = t;
            }
        }
    }

    private void Fire()
    {
        // The cycle timer runs only while Fire is called, that is while a target is held. It
        // counts down: in the cooling phase, reaching 0 starts a hot phase of HotTime; in the hot
        // phase, reaching 0 starts cooling for ReloadTime.
        _coolingCycle -= Time.deltaTime;
        if (_isCooling)
        {
            if (_coolingCycle <= 0)
            {
                _isCooling = false;
                _coolingCycle = CloudBombProperty.HotTime;
            }
        }
        else
        {
            if (_coolingCycle <= 0)
            {
                _isCooling = true;
                _coolingCycle = CloudBombProperty.ReloadTime;
            }

        }

        if (!_targetAimed || curTarget == null)
        {
            return;
        }

        var t = Time.realtimeSinceStartup;
        
        // Shots come only in the hot phase and at least SparkInterval apart, e.g. a last shot at
        // 10.0 with an interval of 0.5 allows the next one after 10.5.
        if (!_isCooling && (_lastFireTime + CloudBombProperty.SparkInterval < t))
        {
            CloudBombFire();
            _lastFireTime = t;
        }
    }

    private bool HasObstacle(Transform attackTarget)
    {
        if(attackTarget == null)
        {
            // A null target counts as blocked.
            return true;
        }

        Vector3 position = transform.position;
        Vector3 targetVector = attackTarget.position - position;
        var targetDistance = targetVector.magnitude;
        Ray ray = new Ray(position, targetVector);
        LayerMask hitLayerMask = LayerMgr.LayerMask_Terrain;
        // Only the terrain layer blocks, triggers are ignored, and the ray stops at the target's
        // distance.
        var result = Physics.RaycastNonAlloc(ray, RaycastHits, targetDistance, hitLayerMask, QueryTriggerInteraction.Ignore);
        return result >= 1;
    }

    /// <summary>
    /// 执行攻击
    /// </summary>
    private void Fire(Vector3 targetPos)
    {
        Transform firePoint = VirtualBarrel.muzzleTrans;
        CloudBombFire_Base(_lastFireId, targetPos, CloudBombProperty, VirtualBarrel, firePoint.position, firePoint.rotation, true);
        // The keeper is notified only when it is a cloud-bomb keeper.
        _cloudBombKeeper?.OnFire(VirtualBarrel.GetUsableFirePoint());
    }
    
    private bool IsValidAttack(out Vector3 aimedPosition)
    {
        Vector3 firePointPos = transform.position;
        Vector3 curTargetPos = curTarget.Keeper.Model.position;
        aimedPosition = curTargetPos;

        // Falls back to 180 when the target has no SpeedControl.
        ObscuredFloat moveSpeed = curTarget.GetComponent<SpeedControl>()?.playerSpeed ?? 180;
        Vector3 forward = curTarget.transform.forward;

        // Speed is clamped to at least 1 so the flight-time division cannot divide by zero.
        float cloudBombSpeed = Mathf.Max(1, CloudBombProperty.Speed);
        float distance = Vector3.Distance(curTargetPos, firePointPos);
        float cloudBombTime = distance / cloudBombSpeed;
        // Predicts where the target will be: a distance of 400 and a speed of 200 give a flight
        // time of 2, so a target at speed 180 is led by 180 × 4 × 2 = 1440 along its forward.
        Vector3 targetPredictiblePoint = curTargetPos + forward * moveSpeed * 4 * cloudBombTime;
        float limitationDistance = CloudBombProperty.Distance * 4;
        // The shot is dropped when the predicted point is more than four times Distance away.
        if (Vector3.Distance(targetPredictiblePoint, firePointPos) > limitationDistance)
        {
            return false;
        }

        // The scatter radius is a random 10% to 20% of the distance, so 40 to 80 for a distance of
        // 400.
        float offsetVectorLength = Random.Range(distance / 10, distance / 5);
        Vector3 v1 = (curTargetPos - firePointPos).normalized;
        // Even ids pick a new random angle, and odd ids turn 150° to 210° further, so paired shots
        // land on roughly opposite sides.
        if (_lastFireId % 2 == 0)
        {
            _lastRandomAngle = Random.Range(0f, 360f);
        }
        else
        {
            _lastRandomAngle += Random.Range(150f, 210f);
        }

        Quaternion rotationOffset = Quaternion.Euler(0, _lastRandomAngle, 0);
        Vector3 v2 = rotationOffset * Vector3.forward;
        // v2 lies in the horizontal plane, and rotating up onto the firing direction v1 turns it
        // perpendicular to the line of fire; the vector converts with w 0, so the matrix's
        // translation has no effect.
        Vector3 v = Matrix4x4.TRS(targetPredictiblePoint, Quaternion.FromToRotation(Vector3.up, v1),
            Vector3.one) * v2;
        Vector3 offset = v * offsetVectorLength;
        aimedPosition = targetPredictiblePoint + offset;
        return true;
    }

    private bool _isCooling = false;
    private float _coolingCycle = 0;
    
    private float _lastRandomAngle;
    private void CloudBombFire()
    {
        Vector3 targetPosition;
        // The scatter parity uses the id before it is raised.
        if (IsValidAttack(out targetPosition))
        {
            VirtualBarrel.AimAtTargetPos(targetPosition);

            // The id is raised before sending so the message and the local shot share it.
            _lastFireId++;
            _fireData.FireId = _lastFireId;
            _fireData.ClientTime = Time.realtimeSinceStartup;
            _fireData.TargetPos = targetPosition;
            Game.CloudContainer.MsgBridge.CloudBombFire(_fireData);
            // Fired locally with the flag true, while replayed shots pass false.
            Fire(targetPosition);
        }
    }

    public void CloudBombFire(CloudBombFireData data)
    {
        // Older ids are ignored, and an equal id is replayed.
        if (data.FireId < _lastFireId)
        {
            return;
        }
        _lastFireId = data.FireId;
        Transform firePoint = VirtualBarrel.muzzleTrans;
        CloudBombFire_Base(_lastFireId, data.TargetPos, CloudBombProperty, VirtualBarrel, firePoint.position, firePoint.rotation, false);
    }
}
