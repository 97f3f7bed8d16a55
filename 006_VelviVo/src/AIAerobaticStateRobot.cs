/*
 * Decides the robot AI's reactions to incoming missiles and cannon timing. While a manoeuvre is
 * active it keeps it going, and it also aims the cannon with lead when the target is close and in
 * front. Otherwise it clears a stale first-cannon-shot flag, then handles missile threats. On the
 * first lock it records awareness data. Once a short interval has passed and the missile is near
 * and ahead of the nose, it starts a left or right break through the base class.
 */
using UnityEngine;
using Photon;

public class AIAerobaticStateRobot : AIAerobaticState
{
    /// <summary>
    /// Squared distance, 1500 units, so it can be compared directly with the squared missile
    /// distance.
    /// </summary>
    private static readonly float judgeRotateTargetDistance = Mathf.Pow(1500f, 2);

    public override void AIEnter(AIEntity entity)
    {
    }

    /// <summary>
    /// Returns true only while a manoeuvre is active. The missile branch's result is not used here.
    /// </summary>
    public override bool AIExcute(ref AIEntity entity)
    {
        if (entity.isInAerobatic)
        {
            if (AIUtilities.isInCannonCondition(ref entity))
            {
                CannonFireRotate(ref entity);
            }

            DoAerobaticMove(ref entity);
            return true;
        }

        // JudgeCannonFire returns false on every path, so the missile check runs every frame with
        // no active manoeuvre.
        if (JudgeCannonFire(ref entity))
        {
            return false;
        }

        JudgeMissileFire(ref entity);

        return false;
    }

    public override void AIExit(AIEntity entity)
    {
    }

    // 机炮首次射击超时后重置
    private bool JudgeCannonFire(ref AIEntity entity)
    {
        // Resets the cannon state once more than 2 seconds have passed since cannonFireFirstTime
        // while isCannonFireFirst is false.
        if (entity.isCannonFireFirst == false && entity.cannonFireFirstTime + 2f < Time.time)
        {
            AIUtilities.beCannonFireReset(ref entity);
        }

        return false;
    }

    private bool JudgeMissileFire(ref AIEntity entity)
    {
        // No incoming missile transform means there is nothing to react to.
        if (!entity.beFiringMissileTF)
        {
            return false;
        }

        if (AIUtilities.BeLocked(ref entity))
        {
            RecordBeFiringInfo(ref entity);
        }

        if (entity.isBeLocked)
        {
            Transform srcTF = entity.AIObj.transform;
            // Waits at least aerobaticAwareIntervalTime after awareness, which is 0.1 s as set in
            // RecordBeFiringInfo, and requires the missile distance below beFiringAwareDistance.
            if (entity.aerobaticAwareTime + entity.aerobaticAwareIntervalTime < Time.time &&
                 entity.beFiringDistanceSqrm < entity.beFiringAwareDistance)
            {
                // 导弹在机头方向
                if (srcTF.InverseTransformPoint(entity.beFiringMissileTF.position).z > 0)
                {
                    StartAerobatic(ref entity);
                }
            }

            return true;
        }

        return false;
    }

    private void RecordBeFiringInfo(ref AIEntity entity)
    {
        // A zero distance is treated as no data, and the already-locked check records awareness
        // only once per lock.
        if (entity.beFiringDistanceSqrm != 0f &&
            entity.isBeLocked == false)
        {
            entity.isBeLocked = true;
            entity.aerobaticAwareTime = Time.time;
            entity.aerobaticAwareIntervalTime = 0.1f;
            entity.isFiringRotateTarget = IsRotateTarget(entity);
        }
    }

    private bool IsRotateTarget(AIEntity entity)
    {
        bool result = true;

        // Missiles farther than 1500 units leave the result true.
        if (entity.beFiringDistanceSqrm < judgeRotateTargetDistance)
        {
            Transform srcTF = entity.AIObj.transform;
            Transform missileTF = entity.beFiringMissileTF;
            if (missileTF == null)
            {
                return result;
            }

            // This vector points from the missile to the plane. A positive dot with forward means
            // the missile is behind. A dot in (0, 0.4), about 66° to 90° off the tail, gives
            // false.
            Vector3 srcToMissile = srcTF.position - missileTF.position;
            Vector3 forward = srcTF.forward;
            float dotValue = Vector3.Dot(srcToMissile.normalized, forward.normalized);
            if (dotValue > 0 && dotValue < 0.4f)
                result = false;
        }

        return result;
    }

    /// <summary>
    /// 根据导弹来袭的方向开始向左或向右机动
    /// </summary>
    private void StartAerobatic(ref AIEntity entity)
    {
        Transform srcTF = entity.AIObj.transform;
        Transform target = entity.targetTransform;
        Transform missileTF = entity.beFiringMissileTF;
        if (target == null || missileTF == null)
        {
            return;
        }

        Vector3 missileToSrcPos = missileTF.position - srcTF.position;
        Vector3 srcRight = srcTF.right;
        // A positive dot means the missile is on the plane's right side, so the plane breaks left,
        // and the other way round.
        if (Vector3.Dot(missileToSrcPos, srcRight) > 0f)
        {
            AIAerobaticState.StartAerobaticMove(entity, AIAerobaticType.left);
        }
        else
        {
            AIAerobaticState.StartAerobaticMove(entity, AIAerobaticType.right);
        }
    }

    private void DoAerobaticMove(ref AIEntity entity)
    {
        AIAerobaticTool.DoAerobatic(ref entity, entity.currentSpecialBehaviour.command);
    }

    /// <summary>
    /// 机炮射击转向（目标预判）
    /// </summary>
    private void CannonFireRotate(ref AIEntity srcEntity)
    {
        // Uses the lead-predicting turn at search rotate speed so cannon fire aims ahead of the
        // target.
        AIUtilities.setRotateDirection_predict(ref srcEntity, srcEntity.searchRotateSpeed);
    }
}
