/*
 * Spirals at near range: step one for 3 seconds, then step two until 8 seconds after entry, then
 * ChangeStateByDistance. Step one calls the setRotateDirection_new2 overload that takes no
 * rotation. Robot AIs at or above the configured intelligence threshold also refresh
 * lastRunAwayQuaternion there every frame. In step two only the other entities keep refreshing it,
 * so high-level robots hold the heading left from step one.
 */
using UnityEngine;
using Dravinix;

public class AIMs_near_leftSpiral : AIMs_near
{
    private const float stepOneSustain = 3;
    private const float stepTwoSustain = 5;

    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);
        entity.lastEnterStateTime = Time.time;
    }


    public override bool AIExcute(ref AIEntity entity)
    {
        if (AIUtilities.canSearchTime(ref entity))
        {
            entity.sm.EnterSearchTargetState();
            return false;
        }

        if (!IsStepOneOver(ref entity))
        {
            doStepOne(ref entity);
            return true;
        }

        if (!IsStepTwoOver(ref entity))
        {
            doStepTwo(ref entity);
            return true;
        }

        AIUtilities.ChangeStateByDistance(entity);
        return false;
    }

    private bool IsStepOneOver(ref AIEntity entity)
    {
        if ((entity.lastEnterStateTime + stepOneSustain) < Time.time)
        {
            return true;
        }

        return false;
    }

    private bool IsStepTwoOver(ref AIEntity entity)
    {
        // Both step limits are measured from entry, so step two ends at entry + 8 seconds.
        if (entity.lastEnterStateTime + stepOneSustain + stepTwoSustain < Time.time)
        {
            return true;
        }

        return false;
    }

    private void doStepOne(ref AIEntity entity)
    {
        // This overload is given no target rotation, unlike step two.
        AIUtilities.setRotateDirection_new2(ref entity, rotateSpeed);

        if (UseFixedRotation(entity))
        {
            entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity); //给个新的runawayQuaternion，为第二阶段目标变化时的转弯做准备
        }
    }

    private void doStepTwo(ref AIEntity entity)
    {
        if (!UseFixedRotation(entity))
        {
            entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity); //给个新的runawayQuaternion，为目标变化时的转弯做准备
        }
        AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);
    }

    // 目前代码的实现只使用了高阶机器人
    private bool UseFixedRotation(AIEntity entity)
    {
        // A null entity, a non-robot AI or an intelligence below the threshold returns false. The
        // threshold itself counts as reaching it.
        bool useFixed = false;
        if (entity != null && entity.isRobotAI 
            && entity.intelligent >= CfgDataCollection.GetEtcParamCfgData().robotFixedRotateThreshold)
        {
            useFixed = true;
        }
        return useFixed;
    }

    public override void AIExit(AIEntity entity)
    {
        base.AIExit(entity);
    }
}
