/*
 * Sits on a player unit and owns a TargetLocker, which it feeds the plane's MissileGlobalTarget
 * every frame. SetPara supplies the plane and missile property and must be called before locking
 * starts. Until then, Update does nothing and GetTargets has no locker to read. Canlock decides
 * lockability from game mode, range, view cone and terrain line of sight. A destroy message
 * removes a destroyed target from the locker.
 */
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

public class TargetLockerManager : MonoBehaviour
{
    private TargetLocker _targetLocker;
    private float _lockDistance;
    private PlayerPlaneAction _playerPlaneAction;

    /// <summary>
    /// Its model's position and forward are the origin for range and angle checks.
    /// </summary>
    public UnitManager UnitManager;


    private void OnValidate()
    {
        if (UnitManager == null)
            UnitManager = GetComponent<UnitManager>();
    }

    private bool _enableLocker = true;

    /// <summary>
    /// Subscribed here and unsubscribed in OnDestroy, so a destroyed manager leaves no callback
    /// registered.
    /// </summary>
    private void Awake()
    {
        AddListener();
    }

    private void Update()
    {
        if (_enableLocker && _targetLocker != null && _playerPlaneAction != null)
        {
            _targetLocker.SearchTargets(_playerPlaneAction.MissileGlobalTarget);
        }
    }

    private void OnDestroy()
    {
        RemoveListener();
    }

    private void AddListener()
    {
        Messenger<MissileTarget>.AddListener("MissileTargetManagerDestroy", OnMissileTargetManagerDestroy);
    }

    private void RemoveListener()
    {
        Messenger<MissileTarget>.RemoveListener("MissileTargetManagerDestroy", OnMissileTargetManagerDestroy);
    }

    private void OnEnableLocker(bool val)
    {
        _enableLocker = val;
        if (_enableLocker == false && _targetLocker != null)
        {
            _targetLocker.AllUnlock();
        }
    }

    //目标单位被销毁
    private void OnMissileTargetManagerDestroy(MissileTarget missileTarget)
    {
        if (missileTarget != null && _targetLocker != null)
        {
            _targetLocker.NotifyDestroy(missileTarget);
        }
    }

    public void SetPara(PlayerPlaneAction playerPlaneAction, MissileProperty airMissileProperty)
    {
        _playerPlaneAction = playerPlaneAction;
        _lockDistance = airMissileProperty.LockDistance;


        if (_targetLocker == null)
        {
            // The first call creates the locker. Later calls update it in place and keep its
            // current lists.
            _targetLocker = new TargetLocker(this, (float)airMissileProperty.LockTime);
        }
        else
        {
            _targetLocker.SetPara(this, airMissileProperty.LockTime);
        }
    }

    /// <summary>
    /// 可以锁定返回 true，不可以锁定返回 false
    /// </summary>
    public bool Canlock(MissileTarget tgt)
    {
        if (tgt == null || tgt.UnitManager.Action.IsAlive == false)
        {
            return false;
        }
        // Fleet strike modes never allow locking ground or sea attack planes, battleships or
        // AircraftCarrierSearCon units.
        if (GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode))
        {
            if (tgt.UnitManager.SpecificType == SpecificType.GroundAttackPlane
                || tgt.UnitManager.SpecificType == SpecificType.SeaAttackPlane
                || tgt.UnitManager.SpecificType == SpecificType.BattleShip
                || tgt.UnitManager.SpecificType == SpecificType.AircraftCarrierSearCon)
            {
                return false;
            }
        }
        float lockDistance = _lockDistance;

        //闪电无锁范围提升
        if (BattleContext.GameMode == GameMode.AirFleet)
        {
            var infiniteBattleCamp = _playerPlaneAction.InfiniteBattleCamp;
            var campFlagController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleCampFlagController;
            if (campFlagController.HavLockRngAdd())
            {
                if (campFlagController.IsCampAAMissileAlive(infiniteBattleCamp))   //我的阵营   一定要置前面判断阵营逻辑，因为我们一审放宽锁定距离就触发了
                {
                    lockDistance *= 1.18f;
                }
            }
        }

        if (tgt.CanBeLook() == false)
        {
            return false;
        }
        // The target's InterferMLockRng shrinks the range. Example: 1180 × (1 − 0.2) = 944.
        float realLockDistance = lockDistance * (1 - tgt.InterferMLockRng);
        Vector3 targetPos = tgt.UnitManager.Keeper.Model.position;
        Vector3 myPos = UnitManager.Keeper.Model.position;
        float distance = Vector3.Distance(myPos, targetPos);
        // All three conditions must hold: within range, within an angle of the model forward
        // smaller than the current camera's fieldOfView, and in front of the model (local z > 0).
        if (distance < realLockDistance &&
            Vector3.Angle(targetPos - myPos, UnitManager.Keeper.Model.forward) <
            CameraManager.Inst.CurrentCamera.fieldOfView &&
            UnitManager.Keeper.Model.InverseTransformPoint(targetPos).z > 0f)
        {
            // Terrain between the two units blocks the lock, except for GroundEMInterferencePlane
            // targets.
            if (Physics.Raycast(new Ray(myPos, targetPos - myPos), distance, LayerMgr.LayerMask_Terrain))
            {
                //判断目标单位是否为防空系统设施(防空系统可以不遮挡锁定);
                if (tgt.UnitManager.SpecificType != SpecificType.GroundEMInterferencePlane) //点攻系统特殊处理
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public float GetDistance(UnitManager unitManager)
    {
        if (unitManager == null)
        {
            // A null unit reports float.MaxValue as its distance.
            return float.MaxValue;
        }
        return Vector3.Distance(UnitManager.Keeper.Model.position, unitManager.Keeper.Model.position);
    }

    /// <summary>
    /// 获取当前周围锁定中的所有目标
    /// </summary>
    /// <returns></returns>
    public List<MissileTarget> GetTargets()
    {
        return _targetLocker.GetTargets();
    }
}
