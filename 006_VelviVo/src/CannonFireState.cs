/*
 * Runs a cannon pass. Entering may launch a missile, and a one-second turn buffer follows. The
 * cannon then fires for the heat time before the state hands off through
 * AIUtilities.ChangeStateByDistance. On every tick RotateTowardCannonTarget steers, either
 * predictively or toward a head-on heading that is fixed once per close approach. In the
 * battlefield defend mode a second missile may be queued on entry and launched from AIExcute after
 * a random interval.
 */
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;

public class CannonFireState : State
{
    private const float rotateTimeBeforeFire = 1.0f; // 开炮前的转弯缓冲时间
    private float lastCannonFireTime;
    private float cannonHotTime; // 加热时间
    private float sparkInterval; // 开炮间隔
    private Quaternion veryNearRotation = Quaternion.identity;
    private bool isVeryNear = false;
    private bool isVeryNearRotating = false;
    private bool isDoingCannonFire;

    // 发射第二发导弹的标记
    private bool _needDoubleFireMissile;
    // 来回切换发射的间隔时间
    private float _eachMissileInterval;

    public void AIEnter(AIEntity entity)
    {
        isDoingCannonFire = false;
        lastCannonFireTime = Time.time;
        entity.lastEnterStateTime = Time.time;
        cannonHotTime = entity.aiPlaneAction.CannonProperty.HotTime;
        sparkInterval = entity.aiPlaneAction.CannonProperty.SparkInterval;

        // 发射导弹
        _needDoubleFireMissile = false;
        if (AIUtilities.CanFireMissile(entity))
        {
            MissileFireStateAI.FireMissile(entity);

            if (BattleContext.GameMode == GameMode.MISSION_BattlefieldDefend)
            {
                _needDoubleFireMissile = MissileFireStateAI.NeedDoubleFire(entity);
                _eachMissileInterval = MissileFireStateAI.GetEachMissileInterval();
                // Clamped to the heat time: an interval of 1.0 with a heat time of 0.8 becomes
                // 0.8.
                _eachMissileInterval = Mathf.Clamp(_eachMissileInterval, 0f, cannonHotTime);
            }
        }
    }

    public bool AIExcute(ref AIEntity entity)
    {
        RotateTowardCannonTarget(ref entity);
        if (entity.lastEnterStateTime + rotateTimeBeforeFire < Time.time)
        {
            // 开始射击过程中才会判断
            if (!AIUtilities.isInCannonCondition(ref entity))
            {
                AIUtilities.ChangeStateByDistance(entity);
            }

            cannonFire(ref entity);
        }

        // 发射第二枚导弹
        if (_needDoubleFireMissile && entity.lastFireMissileTime + _eachMissileInterval < Time.time)
        {
            _needDoubleFireMissile = false;
            MissileFireStateAI.FireMissile(entity);
        }
        return true;
    }

    public void AIExit(AIEntity entity)
    {
        if (isDoingCannonFire)
        {
            entity.aiPlaneAction.CannonFireStop();
        }
    }

    private void cannonFire(ref AIEntity entity)
    {
        // The firing window runs from 1 s to 1 s plus the heat time after entering. With a heat
        // time of 3 that is seconds 1 to 4, after which the state hands off.
        if (entity.lastEnterStateTime + cannonHotTime + rotateTimeBeforeFire > Time.time)
        {
            if (lastCannonFireTime + sparkInterval < Time.time)
            {
                lastCannonFireTime = Time.time;
                entity.aiPlaneAction.CannonFire();
                if (!isDoingCannonFire)
                {
                    isDoingCannonFire = true;
                    entity.aiPlaneAction.CannonFireContinues(cannonHotTime, sparkInterval);
                    return;
                }
            }
        }
        else
        {
            AIUtilities.ChangeStateByDistance(entity);
        }
    }

    private void RotateTowardCannonTarget(ref AIEntity entity)
    {
        float sqrDisToTarger = AIUtilities.GetSqrDisToTarget(entity);
        // 40000 is 200 squared, so this branch covers targets closer than 200 units.
        if (sqrDisToTarger < 40000f)
        {
            // The head-on decision is made once on entering close range. isVeryNear stays set
            // until the target is farther than 200 units again.
            if (!isVeryNear)
            {
                if (entity.targetTransform != null)
                {
                    isVeryNear = true;
                    isVeryNearRotating = false;
                    UnitManager unit = entity.targetTransform.GetComponent<UnitManager>();
                    if (unit != null)
                    {
                        float targetSpeed = unit.Action.GetSpeed();
                        if (targetSpeed != 0f)
                        {
                            float mySpeed = entity.aiPlaneAction.GetSpeed();
                            // Closing time assumes both planes fly straight at each other: 150
                            // units at speeds of 100 and 200 gives 0.5 s. With a rotate speed of
                            // 60 that allows 30 degrees of turn, so an angle of 45 to the target's
                            // reversed forward selects the fixed opposite heading.
                            float timeFromAtoB = AIUtilities.GetDisToTarget(entity) / (targetSpeed + mySpeed);
                            float angle = Vector3.Angle(-entity.targetTransform.forward, entity.AIObj.transform.forward);
                            if (timeFromAtoB * entity.searchRotateSpeed < angle)
                            {
                                Vector3 predictTargetForward = -entity.targetTransform.forward;
                                veryNearRotation = Quaternion.LookRotation(predictTargetForward);
                                isVeryNearRotating = true;
                            }
                        }
                    }
                }
            }

            if (isVeryNearRotating)
            {
                AIUtilities.setRotateDirection_new2(ref entity, veryNearRotation, entity.searchRotateSpeed);
            }
            else
            {
                // Otherwise the plane steers predictively, with 20 added to the rotate speed.
                AIUtilities.setRotateDirection_predict(ref entity, entity.searchRotateSpeed + 20);
            }
        }
        else
        {
            isVeryNear = false;
            AIUtilities.setRotateDirection_predict(ref entity, entity.searchRotateSpeed + 20);
        }
    }
}
