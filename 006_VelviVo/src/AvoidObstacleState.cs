/*
 * Steers a plane upward when ray casts find terrain, combat units or water near it. After the last
 * detection it keeps the state active for six seconds, then hands control to AIMoveStateBeta.
 * Detection runs at most every half second and its result is cached in isFindObstacle, so the
 * ticks in between reuse the last decision. While an obstacle is found, DoAvoidTerrian turns
 * toward the direction GetAvoidDir produced. Once detection clears, isAvoiding moves the state
 * into the timed hold phase.
 */
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;

// 躲避障碍物的状态
public class AvoidObstacleState : AIGlobalState
{
    private Vector3 targetDir = Vector3.zero;
    private Quaternion targetRot = Quaternion.identity;
    private const float rotateSpeed = 45f;
    private const float raycastDistance = 500f;

    private const float detectObstacleIntervalTime = 0.5f;
    private float lastDetectTime = 0f;
    private bool isFindObstacle = false;

    /// <summary>
    /// Bit mask that combines the three layers the ray casts may hit.
    /// </summary>
    private int avoidLayer = (1 << LayerMgr.Layer_Terrain) | (1 << LayerMgr.Layer_FightUnit) | (1 << LayerMgr.Layer_Water);

    private bool isAvoiding = false; // 当前是否处于躲避环境

    private bool sustainAfterAvoiding = false; // 是否处于在躲避障碍物后保持一定时间
    private float sustainAfterAvoidingTo; // 在躲避障碍物后保持一定时间直到此时间点

    public override void AIEnter(AIEntity entity)
    {
        isAvoiding = false;

        if (entity.aiPlaneAction.NowSpeed < entity.aiPlaneAction.PlaneProperty.NormalSpeed)
        {
            entity.aiPlaneAction.NowSpeed = entity.aiPlaneAction.PlaneProperty.NormalSpeed;
        }
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        // Checks run at most once per 0.5 s. lastDetectTime is kept across entries, so the timer
        // continues from the previous check.
        if (lastDetectTime + detectObstacleIntervalTime < Time.time)
        {
            lastDetectTime = Time.time;

            if (IsInAvoidTerrianCondition(ref entity, ref targetDir))
            {
                isFindObstacle = true;
            }
            else
            {
                isFindObstacle = false;
            }
        }

        if (isFindObstacle)
        {
            DoAvoidTerrian(entity);
            isAvoiding = true;
            return true;
        }
        else
        {
            // Leaving avoidance starts a 6 second hold. During the hold the state stays active but
            // does not steer, and when the hold expires control switches to AIMoveStateBeta.
            if (isAvoiding)
            {
                isAvoiding = false;
                sustainAfterAvoiding = true;
                sustainAfterAvoidingTo = Time.time + 6f;
            }

            if (sustainAfterAvoiding)
            {
                if (Time.time > sustainAfterAvoidingTo)
                {
                    sustainAfterAvoiding = false;
                    AIMoveStateBeta.SwitchState(entity);
                }

                return true;
            }
        }

        // Reached only when no obstacle is found and no hold is pending.
        return false;
    }
    public override void AIExit(AIEntity entity) { }

    // 判断是否应处于躲避环境
    private bool IsInAvoidTerrianCondition(ref AIEntity srcEntity, ref Vector3 dir)
    {
        Vector3 myForward = srcEntity.AIObj.transform.forward;
        dir = GetAvoidDir(ref srcEntity);
        // GetAvoidDir returns forward unless a ray hits, so an obstacle is reported when a ray hit
        // and the returned up differs from forward. A plane already pointing straight up gets no
        // report.
        return dir != myForward;
    }

    // 执行躲避环境
    private void DoAvoidTerrian(AIEntity entity)
    {
        targetRot = Quaternion.LookRotation(targetDir, Vector3.up);
        AIUtilities.setRotateDirection_new2(ref entity, targetRot, rotateSpeed);
    }

    // 射线检测左右前方是否存在障碍物
    private Vector3 GetAvoidDir(ref AIEntity srcEntity)
    {
        // Six rays of 500 units start 10 units from the plane's centre. Two point forward from the
        // left and right offset points, and four point outward: up, left, right and down. Every
        // hit yields world up, so the side the obstacle is on never changes the escape direction.
        // With no hit, the current forward comes back.
        Transform srcTransform = srcEntity.AIObj.transform;
        RaycastHit hit;

        Vector3 dir = srcTransform.forward;
        Vector3 srcPos = srcTransform.position;
        // 左方有物体
        if (Physics.Raycast(srcPos + srcTransform.right * -10f, srcTransform.forward, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        // 右方有物体
        if (Physics.Raycast(srcPos + srcTransform.right * 10f, srcTransform.forward, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        // 上方有物体
        if (Physics.Raycast(srcPos + srcTransform.up * 10f, srcTransform.up, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        // 左侧有物体
        if (Physics.Raycast(srcPos + srcTransform.right * -10f, -srcTransform.right, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        // 右侧有物体
        if (Physics.Raycast(srcPos + srcTransform.right * 10f, srcTransform.right, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        // 下方有物体
        if (Physics.Raycast(srcPos + srcTransform.up * -10f, -srcTransform.up, out hit, raycastDistance, avoidLayer))
        {
            return Vector3.up;
        }

        return dir;
    }
}
