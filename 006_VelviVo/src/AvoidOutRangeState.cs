/*
 * Turns a plane back toward a fixed centre point when it climbs above a configured height or
 * strays beyond a configured horizontal radius from that point. Once triggered, the chosen heading
 * is held for a configured sustain time regardless of position. After that the bounds are checked
 * again. If the plane is back inside and had been avoiding, control passes to AIMoveStateBeta.
 */
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;

// 如果离场景中心点的水平距离超过一定距离时，飞机处于规避状态（掉头回来）
public class AvoidOutRangeState : AIGlobalState
{
    private Quaternion targetRotation = Quaternion.identity;
    private const float rotateSpeed = 40f;

    /// <summary>
    /// Aim point for the turn. Only its x and z are used in the range test, while the turn heads
    /// toward its full position, including its height.
    /// </summary>
    public static readonly Vector3 centerPoint = new Vector3(0, 1500, 0);
    private float avoidStartTime;
    private float sustain; // 处于掉头状态的时间
    private bool isAvoiding = false; // 是否处于躲避环境的状态中？

    public override void AIEnter(AIEntity entity)
    {
        sustain = CfgDataCollection.GetEtcParamCfgData().aiAvoidOutRangeSustain;
        isAvoiding = false;
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        // 表演阶段飞机不需要躲避
        if (entity.isInAerobatic) return false;

        if (InAvoidTimeInterval(ref entity))
        {
            DoAvoidOutRangeXZ(ref entity);
            isAvoiding = true;
            return true;
        }
        else
        {
            // Outside the sustain window the start time is cleared, which lets the next bounds
            // violation start a new turn.
            avoidStartTime = 0;
        }

        var transform = entity.AIObj.transform;

        bool isAvoidState = false;
        float limitY = CfgDataCollection.GetEtcParamCfgData().aiLimitY;
        if (transform.position.y > limitY)
        {
            isAvoidState = true;
        }
        else
        {
            var pos2D = new Vector2(transform.position.x - centerPoint.x, transform.position.z - centerPoint.z);
            float limitXZ;
            // The airbase mode uses its own horizontal limit.
            if (BattleContext.GameMode == GameMode.AIRBASE_RenYehun)
            {
                limitXZ = CfgDataCollection.GetEtcParamCfgData().aiLimitRangeXZAirBase;
            }
            else
            {
                limitXZ = CfgDataCollection.GetEtcParamCfgData().aiLimitRangeXZ;
            }
            // Squared values are compared, so no square root is needed; a limit of 8000 becomes
            // 64,000,000.
            float limitSqrXZ = limitXZ * limitXZ;
            if (pos2D.sqrMagnitude > limitSqrXZ)
            {
                isAvoidState = true;
            }
        }

        if (isAvoidState && Mathf.Approximately(avoidStartTime, 0))
        {
            avoidStartTime = Time.time;
            targetRotation = Quaternion.LookRotation(centerPoint - transform.position, Vector3.up);
        }

        if (!isAvoidState && isAvoiding)
        {
            isAvoiding = false;
            AIMoveStateBeta.SwitchState(entity);
        }

        return isAvoidState;
    }
    public override void AIExit(AIEntity entity) { }

    // 执行躲避环境
    private void DoAvoidOutRangeXZ(ref AIEntity entity)
    {
        AIUtilities.setRotateDirection_new2(ref entity, targetRotation, rotateSpeed);
    }

    // 是否处于躲避时间间隔
    private bool InAvoidTimeInterval(ref AIEntity entity)
    {
        if (avoidStartTime + sustain > Time.time)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
