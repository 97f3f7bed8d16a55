/*
 * Eases an AI plane's current speed each frame toward one of several target speeds. It caches the
 * target's UnitManager whenever the target changes. With no target it drifts back to normal speed
 * over 2 seconds. Otherwise the first matching case wins. A close target behind means full speed.
 * A close target ahead on a similar heading means minimum speed. A boosting non-Etc unit behind on
 * a close heading also means full speed. A speed-up flag from the current move state scales normal
 * speed. Anything else returns to normal speed.
 */
using UnityEngine;
using Dravinix;

public class AdjustSpeedState : AIGlobalState
{
    private Transform preTarget;
    private UnitManager preUnitManager;

    // 判定与目标距离过近的距离（平方）
    private readonly static float closeDistance = Mathf.Pow(200f, 2f);

    public override void AIEnter(AIEntity entity)
    {
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        autoAdjustSpeed(entity);
        return false;
    }

    public override void AIExit(AIEntity entity)
    {
    }

    // 根据机头朝向和目标的朝向调整本机的速度
    private void autoAdjustSpeed(AIEntity entity)
    {
        Transform srcTF = entity.AIObj.transform;

        // The component lookup runs only when the target changes. preUnitManager is left as it was
        // when the new target is null.
        if (this.preTarget != entity.targetTransform)
        {
            this.preTarget = entity.targetTransform;
            if (this.preTarget != null)
            {
                // 缓存一下之前目标飞机上的UnitManager
                this.preUnitManager = preTarget.GetComponent<UnitManager>();
            }
        }

        PlaneProperty planeProperty = entity.aiPlaneAction.PlaneProperty;

        if (preTarget == null)
        {
            entity.aiPlaneAction.NowSpeed =
                Mathf.SmoothDamp(entity.aiPlaneAction.NowSpeed, planeProperty.NormalSpeed, ref entity.speedUpVelocity, 2.0f);
            return;
        }

        // 要修改速度0：None 1：被目标加速 -1：被目标减速 2：被空域加速
        int speedChange = 0;
        float speedScale = 1f;

        // 根据目标的朝向和自己的机头朝向设置加速和减速
        if ((srcTF.position - preTarget.position).sqrMagnitude < closeDistance)
        {
            // 目标已经跑到自己的身后了
            if (srcTF.InverseTransformPoint(preTarget.position).z < 0)
            {
                speedChange = 1;
            }
            // 目标已经跑到自己的身前了
            else if (Vector3.Angle(srcTF.forward, preTarget.forward) < 60)
            {
                speedChange = -1;
            }
        }

        // Reacts to a boosting enemy plane tailing on a close heading, but only if nothing above
        // has already set speedChange.
        if (speedChange == 0 &&
            !BattlefieldUnitsMgr.Inst.IsTeammate(entity.aiPlaneAction.Camp, entity.aiPlaneAction.InfiniteBattleCamp))    // 敌方
        {
            if (this.preUnitManager != null &&                                              // 目标
                this.preUnitManager.UnitType != UnitType.Etc &&                    // 飞机
                this.preUnitManager.Action.IsSpeedUp() &&                                   // 正在加速
                srcTF.InverseTransformPoint(preTarget.position).z < 0 &&                    // 目标在身后
                Vector3.Angle(srcTF.forward, preTarget.forward) < 30)
            {
                speedChange = 1;
            }
        }

        // The move state's speed-up is the lowest-priority override and is used only when no
        // target-based rule matched.
        if ( speedChange == 0 &&
             entity.sm != null)
        {
            AIMoveStateBeta moveState = entity.sm.getCurrentState() as AIMoveStateBeta;
            if ( moveState != null && 
                 moveState.IsSpeedUp)
            {
                speedChange = 2;
                speedScale = moveState.SpeedScale;
            }
        }

        // All targeted changes share speedUpVelocity and ease over 0.5 s, except the no-target
        // return, which takes 2 s.
        if (speedChange == 1)
        {
            entity.aiPlaneAction.NowSpeed =
                Mathf.SmoothDamp(entity.aiPlaneAction.NowSpeed, planeProperty.MaxSpeed, ref entity.speedUpVelocity, 0.5f);
        }
        else if (speedChange == -1)
        {
            entity.aiPlaneAction.NowSpeed =
                Mathf.SmoothDamp(entity.aiPlaneAction.NowSpeed, planeProperty.MinSpeed, ref entity.speedUpVelocity, 0.5f);
        }
        else if (speedChange == 2)
        {
            float targetSpeed = planeProperty.NormalSpeed * speedScale;
            entity.aiPlaneAction.NowSpeed =
                Mathf.SmoothDamp(entity.aiPlaneAction.NowSpeed, targetSpeed, ref entity.speedUpVelocity, 0.5f);
        }
        else
        {
            entity.aiPlaneAction.NowSpeed =
                Mathf.SmoothDamp(entity.aiPlaneAction.NowSpeed, planeProperty.NormalSpeed, ref entity.speedUpVelocity, 0.5f);
        }
    }
}
