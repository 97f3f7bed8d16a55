/*
 * Drives an AI-controlled plane on top of the mirror plane behaviour. InitUnitAction reads the AI
 * and behaviour ids, sets up AiKeeper.Control (behaviour, turning agility from RotateSpeed, lock
 * range from LockDistance) and builds two reusable fire-data objects. Each fire method first fires
 * locally through a base *_Base helper and then reports the shot through
 * Game.CloudContainer.MsgBridge, so the local shot and the message carry the same LastCannonFireId
 * or LastMissileFireId. Revive repeats the control setup and restores NowSpeed.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Object = System.Object;

public class AIPlaneAction : MirrorPlaneAction, INpcAction
{
    [ShowInInspector]
    public int AIId { get; private set; }
    [ShowInInspector] 
    public int AIBehaviorId { get; private set; }

    private CannonFireData _cannonFireData;
    private MissileFireData _missileFireData;
    
    public AIPlaneHierarchyKeeper AiKeeper { get; private set; }

    
    public override void InitUnitAction(Dictionary<byte, Object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);
        
        // AiKeeper must be set before InitUnitProperty and UpdateMissileProperty below, because
        // their overrides call AiKeeper.Control; a Keeper of another type leaves it null.
        AiKeeper = Keeper as AIPlaneHierarchyKeeper;
        AiKeeper.Control.Init();

        AIId = parameters.Get<int>((byte)DynamicKey.AIId);
        // When no behaviour id is sent, the AI id doubles as the behaviour id, e.g. AIId 12 with
        // no AIBehaviorId gives AIBehaviorId 12.
        AIBehaviorId = parameters.Get((byte)DynamicKey.AIBehaviorId, AIId);

            
        // Only the two bomb boss types start the control in bomb mode.
        bool isBombInit = (SpecificType == SpecificType.LaserBombBoss ||
                           SpecificType == SpecificType.RocketBombBoss);

        // A rescue instructor keeps the control as Init left it, with no behaviour set.
        if (SpecificType != SpecificType.RescueInstructor)
        {
            AiKeeper.Control.SetIntelligent(AIBehaviorId, isBombInit);
        }
            

        //读取属性
        InitUnitProperty(PlaneProperty);
        UpdateMissileProperty(MissileProperty);
        // HP restarts at full TotalHP on every init.
        HP = PlaneProperty.TotalHP;
            
        //初始化机炮和导弹的射击数据
        if (_cannonFireData == null)
        {
            // Built only once; on a later init the existing object is reused, so HashCode and
            // WeaponId keep the values from the first init.
            _cannonFireData = new CannonFireData
            {
                HashCode = HashCode,
                WeaponId = CannonProperty.WeaponId
            };
        }
        if (_missileFireData == null)
        {
            _missileFireData = new MissileFireData
            {
                HashCode = HashCode,
                WeaponId = MissileProperty.WeaponId
            };
        }

    }

    public override void UpdateUnitAction(IDictionary<byte, Object> parameters)
    {
        // AIId is applied before AIBehaviorId so that an update with no behaviour id falls back to
        // the new AIId.
        if (parameters.ContainsKey((byte) DynamicKey.AIId))
        {
            AIId = parameters.Get<int>((byte) DynamicKey.AIId);
        }

        if (parameters.ContainsKey((byte) DynamicKey.AIBehaviorId))
        {
            AIBehaviorId = parameters.Get((byte) DynamicKey.AIBehaviorId, AIId);
        }
            
        // The base update runs last; when it applies a new missile property, the
        // UpdateMissileProperty override passes the new lock range to the control.
        base.UpdateUnitAction(parameters);
    }

    protected override void InitUnitProperty(UnitProperty unitProperty)
    {
        base.InitUnitProperty(unitProperty);
        // Every unit-property change also refreshes the control's agility from RotateSpeed.
        AiKeeper.Control.SetAgility(PlaneProperty.RotateSpeed);
    }

    public override void UpdateMissileProperty(MissileProperty missileProperty)
    {
        base.UpdateMissileProperty(missileProperty);
        // Keeps the control's lock range in step with the current missile property, at init and on
        // later updates.
        AiKeeper.Control.SetLockRange(MissileProperty.LockDistance);
    }

    #region action
    public void CannonFire()
    {
        // The id is raised before firing so the local shot and the sent message share it.
        LastCannonFireId++;
        //开始射击
        CannonFire_Base(UnitManager, CannonProperty, transform.position, 
            transform.rotation, LastCannonFireId, true, true);

        // The shared fire-data object is overwritten in place for every message; 1 marks the
        // trigger pressed with one round consumed.
        _cannonFireData.IsCannonPressed = 1;
        _cannonFireData.ClientTime = Time.realtimeSinceStartup;
        _cannonFireData.CannonLeftTime = CannonProperty.HotTime;
        _cannonFireData.FireId = LastCannonFireId;
        _cannonFireData.ConsumeCount = 1;
        Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);
    }
    
    public void CannonFireContinues(float leftTime, float interval)
    {
        //do nothing
    }
    
    public void CannonFireStop()
    {
        // Sends the same message type with pressed 0 and nothing consumed, reusing the last fire
        // id, to mark the stop.
        _cannonFireData.IsCannonPressed = 0;
        _cannonFireData.ClientTime = Time.realtimeSinceStartup;
        _cannonFireData.CannonLeftTime = CannonProperty.HotTime;
        _cannonFireData.FireId = LastCannonFireId;
        _cannonFireData.ConsumeCount = 0;
        Game.CloudContainer.MsgBridge.CannonFire(_cannonFireData);
    }
    
    public override void Revive()
    {
        base.Revive();
        // After Init the behaviour, agility and lock range are set again, in the same way as
        // InitUnitAction.
        AiKeeper.Control.Init();
        
        bool isBombInit = (SpecificType == SpecificType.LaserBombBoss ||
                           SpecificType == SpecificType.RocketBombBoss);
        AiKeeper.Control.SetIntelligent(AIBehaviorId, isBombInit);
        AiKeeper.Control.SetAgility(PlaneProperty.RotateSpeed);
        AiKeeper.Control.SetLockRange(MissileProperty.LockDistance);
        
        // Speed returns to NormalSpeed, which GetSpeed reports.
        NowSpeed = PlaneProperty.NormalSpeed;
    }
    
    public void MissileFire()
    {
        // The lock target is resolved before the id is raised; it is null when no UnitManager is
        // found.
        var lockTargetUnitManager = GetTargetUnitManager(target);
        LastMissileFireId++;
        MissileFire_Base(LastMissileFireId, UnitManager, MissileProperty, 0f, Vector3.zero,
            transform.position, transform.rotation, lockTargetUnitManager, true);
        
        _missileFireData.ClientTime = Time.realtimeSinceStartup;
        _missileFireData.IsLeft = 1;
        _missileFireData.FireId = LastMissileFireId;
        // A hash code of 0 is sent when there is no locked target.
        _missileFireData.TargetHashCode = lockTargetUnitManager != null ? lockTargetUnitManager.HashCode : (byte)0;
        Game.CloudContainer.MsgBridge.MissileFire(_missileFireData);
    }
    

    public override float GetSpeed()
    {
        return NowSpeed;
    }

    private UnitManager GetTargetUnitManager(Transform target)
    {
        // Walks from the given transform up through its parents and returns the first UnitManager
        // found, so a hit on a child part still maps to its unit; returns null for a null start or
        // when no ancestor has one.
        for (Transform tf = target; tf != null; tf = tf.parent)
        {
            UnitManager unitManager = tf.GetComponent<UnitManager>();
            if (unitManager != null)
            {
                return unitManager;
            }
        }

        return null;
    }
    #endregion
}
