/*
 * Robot counterpart of the AI missile state. It turns predictively and may fire a pair of
 * missiles; otherwise it fires one when AIUtilities allows, then hands off by distance. Unlike
 * MissileFireStateAI, it rolls for double fire first without consulting CanFireMissile, so a pair
 * can start without that check.
 */
using UnityEngine;

public class MissileFireStateRobot : FireState {

    // 机器人发射双导弹的参数
    private float eachMissileInterval = 1f;
    private const float doubleFireProb = 0.7f;
    private const float doubleFireInterval = 10f;
    private bool isDoubleFire;

    public override void AIEnter(AIEntity entity) {
        
        isDoubleFire = false;
    }

    public override bool AIExcute(ref AIEntity entity) {
        doRobotFireRotate (entity);
        if (isDoubleFire) {
            // A pending second missile keeps the state here until the interval since the first has
            // passed.
            if (entity.lastFireMissileTime + eachMissileInterval < Time.time) {
                FireMissile (entity);
                isDoubleFire = false;
            }
            return true;
        }

        if (NeedDoubleFire (entity)) {
            isDoubleFire = true;
            eachMissileInterval = GetEachMissileInterval ();
            FireMissile (entity);
            return true;
        } else {
            if (AIUtilities.CanFireMissile(entity))
            {
                FireMissile (entity);
            }
        }
        AIUtilities.ChangeStateByDistance (entity);
        return true;
    }

    public override void AIExit(AIEntity entity) { }

    private void FireMissile(AIEntity entity)
    {
        entity.lastFireMissileTime = Time.time;
        entity.aiPlaneAction.MissileFire();
    }

    private void doRobotFireRotate(AIEntity entity)
    {
        AIUtilities.setRotateDirection_predict(ref entity, entity.searchRotateSpeed);
    }

    private bool NeedDoubleFire(AIEntity entity)
    {
        bool res = false;
        // About a 70% chance, because only values above 0.3 pass. It also requires at least 10
        // seconds since the last missile.
        if (UnityEngine.Random.value > 0.3f && entity.lastFireMissileTime + doubleFireInterval < Time.time)
        {
            res = true;
        } 
        return res;
    }
    
    private float GetEachMissileInterval()
    {
        float interval = 0f;
        if (UnityEngine.Random.value > 0.5f)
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
