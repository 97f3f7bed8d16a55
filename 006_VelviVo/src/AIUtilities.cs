/*
 * Provides static helpers that the AI states share for distance, visibility and angle tests,
 * timing checks, and steering. Most read the plane's transform and targetTransform from the entity
 * and return false when no target is set. The steering methods yaw and pitch the root transform at
 * a fixed rate, then smooth a visual roll on the fighter model from how far the turn still has to
 * go.
 */
using UnityEngine;
using Dravinix;

public class AIUtilities
{
    public static bool showDebug = false; // 是否打开Debug

    /// <summary>
    /// Logs only in development builds and only when showDebug is switched on.
    /// </summary>
    public static void debugInfo(string info)
    {
        if (Debug.isDebugBuild && showDebug)
        {
            Debug.Log(info);
        }
    }

    #region targetDistance

    // 获取当前高度
    public static float GetHeight(AIEntity entity)
    {
        if (entity.AIObj.transform == null)
        {
            return 0f;
        }

        return entity.AIObj.transform.position.y;
    }

    // 获取当前玩家和目标的距离
    public static float GetSqrDisToTarget(AIEntity entity)
    {
        Transform srcTF = entity.AIObj.transform;
        Transform target = entity.targetTransform;
        if (srcTF == null || target == null)
        {
            // Returns float.MaxValue when either transform is missing, so GetDisToTarget then
            // gives about 1.8e19 rather than failing.
            return float.MaxValue;
        }

        float distance = (target.position - srcTF.position).sqrMagnitude;

        return distance;
    }

    public static float GetDisToTarget(AIEntity entity)
    {
        float distance = (float)Mathf.Sqrt(GetSqrDisToTarget(entity));

        return distance;
    }

    #endregion

    #region bool

    // 距离过进是是否满足条件
    public static bool IsNearTarget(ref AIEntity entity)
    {
        Transform srcTF = entity.AIObj.transform;
        Transform target = entity.targetTransform;
        if (target == null)
        {
            return false;
        }

        float distance = (target.position - srcTF.position).sqrMagnitude;
        // The configured near range is squared to match the squared distance.
        float nearValue = CfgDataCollection.GetEtcParamCfgData().aiNearRange * CfgDataCollection.GetEtcParamCfgData().aiNearRange;

        if (distance < nearValue)
        {
            return true;
        }

        return false;
    }

    public static bool IsInAwareDistance(ref AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return false;
        }

        float sqrAwareD = CfgDataCollection.GetEtcParamCfgData().aiAwareRange * CfgDataCollection.GetEtcParamCfgData().aiAwareRange;

        if ((srcTF.position - target.position).sqrMagnitude <= sqrAwareD) return true;

        return false;
    }

    public static bool CanSeeTarget(ref AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return false;
        }

        // AI受影响模式
        if( BattleContext.GameMode == Dravinix.Base.EF5.GameMode.InfiniteBattle &&              // 无缝大战模式
            srcEntity.targetUnitManager != null &&
            srcEntity.targetUnitManager.SpecificType == SpecificType.FIGHTER_THUNDER)       // 低速机
        {
            return false;
        }

        Vector3 tarVec = target.position - srcTF.position;
        MissileProperty missileProperty = srcEntity.aiPlaneAction.MissileProperty;

        float missileMaxSpeed = 200f;
        float targetDis = (srcTF.position - target.position).magnitude;
        float missileSpeed = missileProperty.Speed;
        float missileTraceAbility = missileProperty.TraceAbility; // 追踪能力 1-5
        float missileMaxRotateAngle = missileProperty.MaxRotateAngle;
        float missileColliderSize = missileProperty.ColliderSize;

        // Example: distance 1000, missile speed 300, trace 3, collider 5, max angle 60: 1000 / 500
        // × 0.5 × 3 = 3, raised to 5, capped at 30, so the cone is 5°.
        float missileRotateAngle = Mathf.Min(Mathf.Max(targetDis / (missileMaxSpeed + missileSpeed) * 0.5f * missileTraceAbility, missileColliderSize), missileMaxRotateAngle * 0.5f);

        float lockRadius = srcEntity.lockDistance;
        float influenceRatio = GetTargetInterferMLockRng(srcEntity);

        // Example: lock distance 2000 with interference 0.25 shrinks the lock radius to 1500.
        float finalScaleLockRadius = lockRadius * (1 - influenceRatio);
        float sqrLockDistance = finalScaleLockRadius * finalScaleLockRadius;

        if ((srcTF.position - target.position).sqrMagnitude <= sqrLockDistance && Vector3.Angle(srcTF.forward, tarVec) <= missileRotateAngle)
        {
            return true;
        }

        return false;
    }

    // 获取目标当前的干扰锁定范围
    public static float GetTargetInterferMLockRng(AIEntity srcEntity)
    {
        if (srcEntity.targetUnitManager == null)
        {
            return 0f;
        }

        if (srcEntity.targetUnitManager.Action == null)
        {
            return 0f;
        }

        if (srcEntity.targetUnitManager.Action.UnitProperty == null)
        {
            return 0f;
        }

        // 无人机默认为0
        return (float)srcEntity.targetUnitManager.Action.UnitProperty.InterferMLockRng;
    }

    #endregion

    #region angle

    /// <summary>
    /// 目标朝向与本机指向目标的向量夹角 小于90度为true
    /// </summary>
    public static bool isBackOfTarget(ref AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
            return false;

        Vector3 tarVec = target.position - srcTF.position;

        // A positive dot means the target faces away from us, which puts us behind it.
        float angle = Vector3.Dot(target.forward, tarVec);

        if (angle > 0)
            return true;

        return false;
    }

    /// <summary>
    /// 目标在本机身后且与本机朝向夹角小于55度为true
    /// </summary>
    public static bool isFrontOfTarget(ref AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
            return false;

        Vector3 tarVec = target.position - srcTF.position;

        // A dot below -0.5 means the target lies more than 120° from our nose; the heading check
        // then requires both planes to fly within 55° of each other.
        float dotVal = Vector3.Dot(srcTF.forward, tarVec.normalized);

        float angle = Vector3.Angle(srcTF.forward, target.forward);

        if (dotVal < -0.5f && angle < 55f)
            return true;

        return false;
    }

    // 是否面对目标
    public static bool IsFaceTarget(AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return false;
        }

        Vector3 tarVec = target.position - srcTF.position;

        // A positive dot means the target is in the forward half-space.
        float angel = Vector3.Dot(srcTF.forward, tarVec);
        if (angel > 0)
        {
            return true;
        }

        return false;
    }

    #endregion

    public static bool IsGroundTarget(AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return false;
        }

        // The target counts as ground only if it carries an anti-air gun or anti-air missile
        // component.
        AAGunControl aaGunControl = target.GetComponent<AAGunControl>();

        if (aaGunControl != null)
            return true;

        AAMissileControl aaMissileControl = target.GetComponent<AAMissileControl>();

        if (aaMissileControl != null)
            return true;

        return false;
    }

    // 根据距离以及情报水平来切换行动模式
    public static void ChangeStateByDistance(AIEntity entity)
    {
        AIMoveStateBeta.SwitchState(entity);
    }
    
    /// <summary>
    /// 是否到了可搜索的时间
    /// </summary>
    public static bool canSearchTime(ref AIEntity entity)
    {
        // Becomes true once canSearchTime seconds have passed since lastEnterTime.
        if (entity.lastEnterTime + entity.canSearchTime < Time.time)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 重置机炮第一次射击
    /// </summary>
    public static void beCannonFireReset(ref AIEntity entity)
    {
        entity.isCannonFireFirst = true;
        entity.cannonFireCount = 0;
    }

    /// <summary>
    /// 检测是否被锁定
    /// </summary>
    public static bool BeLocked(ref AIEntity srcEntity)
    {
        if (srcEntity.isBeFiring)
        {
            return true;
        }

        return false;
    }

    #region IsInCondition

    /// <summary>
    /// 判读是否进入机炮模式
    /// </summary>
    public static bool isInCannonCondition(ref AIEntity srcEntity)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return false;
        }

        Vector3 tarVec = target.position - srcTF.position;

        float sqr = tarVec.sqrMagnitude;
        float angle = Vector3.Angle(srcTF.forward, tarVec);

        // enterCannonDistance is compared with a squared length, and the target must be within 15°
        // of the nose.
        if (sqr < srcEntity.enterCannonDistance && angle < 15f)
            return true;

        return false;
    }

    /// <summary>
    /// 是否能发射导弹
    /// </summary>
    public static bool CanFireMissile(AIEntity srcEntity)
    {
        bool judgeFireMissile = false;
        // Fires with probability fireProb, and only after fireMissileInterval seconds since the
        // last missile.
        if (UnityEngine.Random.value > (1f - srcEntity.fireProb) &&
            srcEntity.lastFireMissileTime + srcEntity.fireMissileInterval < Time.time)
        {
            judgeFireMissile = true;
        }

        return judgeFireMissile;
    }

    #endregion

    #region RotateDirection

    /// <summary>
    /// 转向
    /// </summary>
    public static void setRotateDirection_new2(ref AIEntity srcEntity, float rotateSpeed)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return;
        }

        Transform fighterTF = srcEntity.fighterTF;

        Quaternion preRotate = srcTF.rotation;

        Vector3 tarPos = target.position;
        Vector3 srcPos = srcTF.position;

        Quaternion targetRotate = Quaternion.LookRotation(tarPos - srcPos, Vector3.up);

        // rotateSpeed is in degrees per second, so each frame turns at most deltaTime ×
        // rotateSpeed degrees.
        Quaternion newRotate = Quaternion.RotateTowards(preRotate, targetRotate, Time.deltaTime * rotateSpeed);

        srcTF.rotation = newRotate;

        // The roll target comes from the remaining yaw between the old rotation and the goal, not
        // from the step just taken.
        float newZ = getRotateZ_new(srcTF, preRotate, targetRotate);
        float nowZ = fighterTF.localEulerAngles.z;

        // The roll eases over about 0.6 s using rotateZVelocity stored on the entity, which keeps
        // the easing continuous across frames.
        nowZ = Mathf.SmoothDampAngle(nowZ, newZ, ref srcEntity.rotateZVelocity, 0.6f);

        // Only the fighter model's local roll is kept; its local pitch and yaw are set to zero.
        fighterTF.localEulerAngles = new Vector3(0, 0, nowZ);
    }

    /// <summary>
    /// This overload does not read targetTransform, so it works without a target.
    /// </summary>
    public static void setRotateDirection_new2(ref AIEntity srcEntity, Quaternion destQua, float rotateSpeed)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform fighterTF = srcEntity.fighterTF;

        Quaternion preRotate = srcTF.rotation;

        Quaternion newRotate = Quaternion.RotateTowards(preRotate, destQua, Time.deltaTime * rotateSpeed);

        srcTF.rotation = newRotate;

        float newZ = getRotateZ_new(srcTF, preRotate, destQua);
        float nowZ = fighterTF.localEulerAngles.z;

        nowZ = Mathf.SmoothDampAngle(nowZ, newZ, ref srcEntity.rotateZVelocity, 0.6f);

        fighterTF.localEulerAngles = new Vector3(0, 0, nowZ);
    }

    /// <summary>
    /// 机炮射击转向（目标预判）
    /// </summary>
    public static void setRotateDirection_predict(ref AIEntity srcEntity, float rotateSpeed)
    {
        Transform srcTF = srcEntity.AIObj.transform;
        Transform target = srcEntity.targetTransform;
        if (target == null)
        {
            return;
        }

        Transform fighterTF = srcEntity.fighterTF;

        Quaternion preRotate = srcTF.rotation;

        Vector3 tarPos = target.position;
        Vector3 srcPos = srcTF.position;

        // Example: 1000 units away with CannonMoveSpeed 500 gives 2 s, so the aim point leads the
        // target 400 units along its forward direction.
        float time = Vector3.Distance(tarPos, srcPos) / srcEntity.CannonMoveSpeed;

        Vector3 predictPos = target.position + target.forward * 200f * time;

        Quaternion targetRotate = Quaternion.LookRotation(predictPos - srcPos, Vector3.up);

        Quaternion newRotate = Quaternion.RotateTowards(preRotate, targetRotate, Time.deltaTime * rotateSpeed);

        srcTF.rotation = newRotate;

        float newZ = getRotateZ_new(srcTF, preRotate, targetRotate);
        float nowZ = fighterTF.localEulerAngles.z;
        nowZ = Mathf.SmoothDampAngle(nowZ, newZ, ref srcEntity.rotateZVelocity, 0.6f);
        fighterTF.localEulerAngles = new Vector3(0, 0, nowZ);
    }

    /// <summary>
    /// 计算Z轴转角
    /// </summary>
    /// <returns>感觉并不科学</returns>
    private static float getRotateZ_new(Transform srcTF, Quaternion preQua, Quaternion destQua)
    {
        float result = 0f;

        Quaternion value = Quaternion.Inverse(preQua) * destQua;
        // DeltaAngle gives the negative of the remaining yaw, wrapped into -180 to 180.
        float angle = Mathf.DeltaAngle(value.eulerAngles.y, 0);

        // Under 10° gives no roll, and 30° or more gives a fixed ±45°.
        if (Mathf.Abs(angle) < 10f)
        {
            result = 0f;
        }
        else if (Mathf.Abs(angle) < 30f)
        {
            // -1 ~ -30
            if (angle < 0f)
                result = -210f / angle - 52f;
            // 1 ~ 30
            else
                result = -210f / angle + 52f;
        }
        else if (angle < 0)
        {
            result = -45f;
        }
        else
        {
            result = 45f;
        }

        return result;
    }

    #endregion
}
