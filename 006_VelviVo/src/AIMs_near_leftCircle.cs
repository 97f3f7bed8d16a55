/*
 * Flies a near-range loop in two steps. Step one lasts 8 seconds from entry and follows a ring of
 * six waypoints built on entry. It moves to the next point within 150 units and re-aims every 0.3
 * seconds. Step two lasts 8 more seconds, holds a heading from GetRotationByMoveStateType at
 * Param.speedScale, and then ChangeStateByDistance takes over. The waypoints and index live on the
 * entity, and the step-two flag and times live on the instance, so AIEnter resets both.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class AIMs_near_leftCircle : AIMs_near
{
    /// <summary>
    /// doStepTwo restarts stepTwoStartChangeTime once this many seconds have passed.
    /// </summary>
    private float nearStepTwoChangeTime = 2.5f;

    /// <summary>
    /// This is a squared distance (150² = 22500), so it can be compared with sqrMagnitude without a
    /// square root.
    /// </summary>
    private readonly float pickNextWaypointDistance = Mathf.Pow(150, 2);
    private readonly float changeRotateTime = 0.3f;

    /// <summary>
    /// Step one runs from entry, and step two runs from the first frame after step one, so the
    /// whole state lasts about 16 seconds.
    /// </summary>
    private const float STEP_ONE_SUSTAIN = 8;
    private const float STEP_TWO_SUSTAIN = 8;

    /// <summary>
    /// Set on the first frame of step two so that its start time and heading are taken only once.
    /// </summary>
    private bool isStepTwoStart = false;
    private float stepTwoStartTime;
    private float stepTwoStartChangeTime;

    public override void AIEnter(AIEntity entity)
    {
        ResetDirection(entity);
        entity.lastEnterStateTime = Time.time;
        isStepTwoStart = false;
        // entity.nearCirclePoints must already hold at least six entries. With no target the
        // previous points are kept.
        getCirclePoints(ref entity);

        // With index 0 the first destination is point 1.
        entity.currentNearIndex = 0;

        // Step one flies at full scale, and doStepTwo later switches to Param.speedScale.
        speedScale = 1.0f;

        ResetRotateSpeed(entity);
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

        // Step two's timer starts here rather than at entry, so its 8 seconds follow step one.
        if (!isStepTwoStart)
        {
            isStepTwoStart = true;
            stepTwoStartTime = Time.time;
            stepTwoStartChangeTime = Time.time;

            entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity);
        }

        if (!IsStepTwoOver(ref entity))
        {
            doStepTwo(ref entity);
        }
        else
        {
            AIUtilities.ChangeStateByDistance(entity);
        }

        return true;
    }

    public override void AIExit(AIEntity entity)
    {
    }

    protected virtual void ResetDirection(AIEntity entity)
    {
        entity.nearDirectionLeft = true;
    }

    private bool IsStepOneOver(ref AIEntity entity)
    {
        if (entity.lastEnterStateTime + STEP_ONE_SUSTAIN < Time.time)
        {
            return true;
        }

        return false;
    }

    private bool IsStepTwoOver(ref AIEntity entity)
    {
        if (stepTwoStartTime + STEP_TWO_SUSTAIN < Time.time)
        {
            return true;
        }

        return false;
    }

    private void doStepOne(ref AIEntity entity)
    {
        Vector3 myPosition = entity.AIObj.transform.position;
        Vector3 destPosition = getDestPosition(ref entity);

        // On reaching a waypoint, advance and aim at the new one at once, and restart the re-aim
        // timer.
        if ((destPosition - myPosition).sqrMagnitude < pickNextWaypointDistance)
        {
            updateIndex(ref entity);
            destPosition = getDestPosition(ref entity);
            entity.lastRunAwayQuaternion = Quaternion.LookRotation(destPosition - myPosition, Vector3.up);
            entity.lastRotateTime = Time.time;
        }

        AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);

        // Between waypoints the aim is refreshed from the current position only every 0.3 seconds.
        // The new aim is applied on the next frame.
        if (entity.lastRotateTime + changeRotateTime < Time.time)
        {
            entity.lastRunAwayQuaternion = Quaternion.LookRotation(destPosition - myPosition, Vector3.up);
            entity.lastRotateTime = Time.time;
        }
    }

    private void doStepTwo(ref AIEntity entity)
    {
        if (stepTwoStartChangeTime + nearStepTwoChangeTime < Time.time)
        {
            stepTwoStartChangeTime = Time.time;
        }

        // Param.speedScale is read on every step-two frame.
        speedScale = Param.speedScale;
        AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);
    }

    private void getCirclePoints(ref AIEntity entity)
    {
        Transform selfTransform = entity.AIObj.transform;
        Transform targetTransform = entity.targetTransform;
        List<Vector3> circlePoints = entity.nearCirclePoints;

        if (targetTransform == null)
        {
            return;
        }

        // The horizontal vector from the target to this plane; the ring is built from its
        // direction.
        Vector3 distance = selfTransform.position - targetTransform.position;
        distance.y = 0;
        float height = (selfTransform.position.y + targetTransform.position.y) / 2;

        //圆心：目标自己后面一定的距离，然后取到和谁的距离相同的高度去
        circlePoints[0] = new Vector3(selfTransform.position.x, height, selfTransform.position.z);
        int RHOMBUS_EDGE = CfgDataCollection.GetEtcParamCfgData().aiRhombusEdge;
        // The ring centre lies RHOMBUS_EDGE units from the plane toward the target, so point 0
        // (the plane's own spot) lies on the ring. If the plane is directly above or below the
        // target, the normalised vector is zero and every point collapses onto the plane.
        Vector3 picoPoint = selfTransform.position - (distance.normalized) * (float)RHOMBUS_EDGE;
        picoPoint.y = height;
        // Points 1 to 5 step 60 degrees around the centre, which gives a regular hexagon. The sign
        // sets the turning side.
        float degreeDelta = entity.nearDirectionLeft ? -60 : 60;

        for (int i = 1; i<6; i++)
        {
            Vector3 distanceTemp = MathUtil.RotateVector3(distance, Vector3.up, degreeDelta * i);
            circlePoints[i] = picoPoint + (distanceTemp.normalized) * (float)RHOMBUS_EDGE;
        }
    }

    private Vector3 getDestPosition(ref AIEntity entity)
    {
        Vector3 destPosition = Vector3.zero;

        // Index 5 wraps to point 0, closing the six-point loop.
        if (entity.currentNearIndex == 5)
        {
            destPosition = entity.nearCirclePoints[0];
        }
        else
        {
            destPosition = entity.nearCirclePoints[entity.currentNearIndex + 1];
        }

        return destPosition;
    }

    private void updateIndex(ref AIEntity entity)
    {
        if (entity.currentNearIndex == 5)
        {
            entity.currentNearIndex = 0;
        }
        else
        {
            entity.currentNearIndex++;
        }
    }

    /// <summary>
    /// Draws the ring for debugging, green for left and red for right. The colour is scaled by 0.2
    /// to 1.2 as the index grows.
    /// </summary>
    private void drawCircleLine(ref AIEntity entity)
    {
        List<Vector3> circlePoints = entity.nearCirclePoints;

        for (int i = 0; i < 6; ++i)
        {
            Color color = entity.nearDirectionLeft ? Color.green : Color.red;
            color = color * 0.2f * (i + 1);
            if (i == 5)
            {
                Debug.DrawLine(circlePoints[i], circlePoints[0], color);
            }
            else
            {
                Debug.DrawLine(circlePoints[i], circlePoints[i+1], color);
            }
        }
    }
}
