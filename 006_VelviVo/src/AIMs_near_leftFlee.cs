/*
 * Flees at near range in two 5-second steps, both timed from entry. Step one aims at a point 1500
 * units ahead of the target along its horizontal forward, turned 30 to 69 degrees toward
 * nearDirectionLeft's side. Step two steers to GetRotationByMoveStateType's heading. After 10
 * seconds ChangeStateByDistance picks the next state and AIExcute returns false.
 */
using UnityEngine;

public class AIMs_near_leftFlee : AIMs_near
{
    private const float stepOneSustain = 5f;
    private const float stepTwoSustain = 5f;

    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);
        entity.lastEnterStateTime = Time.time;
        // The right-flee subclass overwrites this after calling base.
        entity.nearDirectionLeft = true;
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
        // This is also measured from entry, so step two ends at entry + 10 seconds.
        if (entity.lastEnterStateTime + stepOneSustain + stepTwoSustain < Time.time)
        {
            return true;
        }

        return false;
    }

    private void doStepOne(ref AIEntity entity)
    {
        Transform selfTransform = entity.AIObj.transform;
        Transform targetTransform = entity.targetTransform;

        // With no target, step one does not steer this frame.
        if (targetTransform == null)
        {
            return;
        }

        Vector3 targetForward = targetTransform.forward.normalized;
        // The target's forward is flattened but not renormalised. A steeply pitched target
        // therefore places the point nearer than 1500 units.
        Quaternion targetRotation = Quaternion.LookRotation((targetTransform.position + new Vector3(targetForward.x, 0, targetForward.z) * 1500) - selfTransform.position, Vector3.up);

        // The integer Range excludes 70, giving 30 to 69 degrees. It is redrawn every frame, so
        // the aim jitters within that band.
        float degreeDelta = (float)Random.Range(30, 70);

        if (entity.nearDirectionLeft)
        {
            // Multiplying on the right applies the yaw in the look rotation's own frame.
            targetRotation = targetRotation * Quaternion.Euler(0, -degreeDelta, 0);
        }
        else
        {
            targetRotation = targetRotation * Quaternion.Euler(0, degreeDelta, 0);
        }

        AIUtilities.setRotateDirection_new2(ref entity, targetRotation, rotateSpeed);
    }

    private void doStepTwo(ref AIEntity entity)
    {
        entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity);
        AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);
    }

    public override void AIExit(AIEntity entity)
    {
        base.AIExit(entity);
    }
}
