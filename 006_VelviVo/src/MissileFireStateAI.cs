/*
 * Fires one or two missiles, then lets AIUtilities.ChangeStateByDistance choose the next state,
 * and turns predictively toward the target on every tick. A pending second shot holds the state
 * until the interval since the first has passed. FireMissile, NeedDoubleFire and
 * GetEachMissileInterval are static, and CannonFireState also calls them.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

public class MissileFireStateAI : FireState
{
    private float eachMissileInterval = 1f;
    private bool isDoubleFire;

    public override void AIEnter(AIEntity entity)
    {
        isDoubleFire = false;
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        doRobotFireRotate(entity);
        // While a second missile is pending, the state stays here and skips the fire check. The
        // shot goes out once eachMissileInterval has passed since the first.
        if (isDoubleFire)
        {
            if (entity.lastFireMissileTime + eachMissileInterval < Time.time)
            {
                FireMissile(entity);
                isDoubleFire = false;
            }
            return true;
        }

        if (AIUtilities.CanFireMissile(entity))
        {
            if (NeedDoubleFire(entity))
            {
                isDoubleFire = true;
                eachMissileInterval = GetEachMissileInterval();
                FireMissile(entity);
                return true;
            }
            else
            {
                FireMissile(entity);
            }
        }
        AIUtilities.ChangeStateByDistance(entity);
        return true;
    }

    public override void AIExit(AIEntity entity)
    {

    }

    public static void FireMissile(AIEntity entity)
    {
        // The double-fire timers read the time stamped here.
        entity.lastFireMissileTime = Time.time;
        entity.aiPlaneAction.MissileFire();
    }

    private void doRobotFireRotate(AIEntity entity)
    {
        AIUtilities.setRotateDirection_predict(ref entity, entity.searchRotateSpeed);
    }

    // 随机算法为是否发射两枚导弹
    public static bool NeedDoubleFire(AIEntity entity)
    {
        if (entity.targetUnitManager != null && entity.targetUnitManager.SpecificType == SpecificType.AIRBASE_ROBOT
            && BattleContext.GameMode == GameMode.MISSION_BattlefieldDefend)
        {
            // 目标为机器人时必然发射两枚导弹
            return true;
        }
        else
        {
            // Otherwise a roll between 0 and 1 is compared with doubleFireProb, so a probability
            // of 0.3 gives double fire about 30% of the time.
            return Random.Range(0, 1.0f) <= entity.doubleFireProb;
        }
    }

    public static float GetEachMissileInterval()
    {
        float interval = 0f;
        // 随机两种间隔时间
        if (Random.value > 0.5f)
        {
            interval = 0.5f;
        }
        else
        {
            interval = 1.0f;
        }
        return interval;
    }
}
