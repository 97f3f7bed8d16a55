/*
 * Runs a three-step state machine that sends an AI plane toward an enemy capital ship. Step 0
 * waits for a random trigger time, then rolls a 70% chance, forcing success after two failures.
 * Step 1 looks for the nearest live enemy part whose root unit is an independent carrier, falling
 * back to a fortress island, and sets it as the chase target. Step 2 turns toward that part until
 * within 800 units, then resets. State lives in instance fields and survives AIExit; only
 * Interrupt or a reset clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon;
using Dravinix;

/// <summary>
/// AI 攻击大船状态
/// </summary>
public class AIAttackShip : AIGlobalState
{
    // 状态步骤：0-初始化 1-选择大船 2-向大船移动
    private int _step;

    // 触发概率
    private float _triggerProb;

    // 触发间隔
    private float _nextTriggerTime;

    // 失败计数
    private int _failCount;

    // 选中目标
    private UnitManager _targetShipIsland;

    // 临近敌方大船距离
    private const float ArriveSqtDistance = 800 * 800;

    /// <summary>
    /// Exposes the current step (0, 1 or 2) to outside code.
    /// </summary>
    public int Step => _step;

    public float NextTriggerTime
    {
        get => _nextTriggerTime;
        set => _nextTriggerTime = value;
    }

    public int FailCount
    {
        get => _failCount;
        set => _failCount = value;
    }

    /// <summary>
    /// Starts at step 0 with the first trigger 10 to 20 seconds away.
    /// </summary>
    public override void AIEnter(AIEntity entity)
    {
        _step = 0;
        _triggerProb = 0.7f;
        GenNextTriggerTime();
        _failCount = 0;
    }

    private void GenNextTriggerTime()
    {
        _nextTriggerTime = Time.time + Random.Range(10f, 20f);
    }

    /// <summary>
    /// Step 0 returns false so other states keep running; steps 1 and 2 return true while this
    /// state steers the plane.
    /// </summary>
    public override bool AIExcute(ref AIEntity entity)
    {
        if (_step == 0)
        {
            HandleStep0(entity);
            return false;
        }

        if (_step == 1)
        {
            HandleStep1(entity);
            return true;
        }

        if (_step == 2)
        {
            HandleStep2(entity);
            return true;
        }

        return false;
    }

    // 步骤0：初始化检测
    private void HandleStep0(AIEntity entity)
    {
        // 判断是否到了下一次触发时间
        if (Time.time < _nextTriggerTime)
        {
            return;
        }

        bool isTrigger = false;

        // 已经失败两次，则必定触发
        if (_failCount >= 2)
        {
            isTrigger = true;
        }
        // 判断概率，触发概率0.7
        else if (Random.Range(0f, 1f) <= _triggerProb)
        {
            isTrigger = true;
        }

        if (isTrigger)
        {
            _step = 1;
            _failCount = 0;
            // A successful trigger clears failures and schedules the next trigger 10 s ahead.
            _nextTriggerTime = Time.time + 10f;
            return;
        }

        // A failed roll counts toward the forced trigger and waits another 10 to 20 seconds.
        _failCount++;

        // 生成下次触发时间
        GenNextTriggerTime();
    }

    // 步骤1：选择大船
    private void HandleStep1(AIEntity entity)
    {
        // 安全校验：BattlefieldUnitsMgr单例不存在（场景切换导致单例被销毁）
        if (!BattlefieldUnitsMgr.Exist())
        {
            _step = 0;
            return;
        }

        int curInfiniteBattleCamp = entity.aiPlaneAction.InfiniteBattleCamp;
        List<UnitManager> allUnits = BattlefieldUnitsMgr.Inst.GetAllUnits();
        Vector3 curPos = entity.AIObj.transform.position;

        // 优先找独立航母
        UnitManager targetIsland = FindNearestShipIsland(allUnits, curPos, curInfiniteBattleCamp, SpecificType.SHIP_ISLAND);

        // 独立航母没找到，找炮舰岛屿
        if (targetIsland == null)
        {
            targetIsland = FindNearestShipIsland(allUnits, curPos, curInfiniteBattleCamp, SpecificType.FORTRESS_ISLAND);
        }

        // 兼容异常
        if (targetIsland == null)
        {
            // No eligible ship of either type means it waits 15 s before trying again.
            ResetStep();
            return;
        }

        // 选择成功，进入步骤2
        _step = 2;
        _targetShipIsland = targetIsland;

        // 设置追踪目标
        entity.targetTransform = targetIsland.transform;
        entity.aiPlaneAction.target = entity.targetTransform;
    }

    // 步骤2：向大船移动
    private void HandleStep2(AIEntity entity)
    {
        // 目标为空，复位
        if (_targetShipIsland == null)
        {
            ResetStep();
            return;
        }

        Vector3 destPos = _targetShipIsland.transform.position;
        Vector3 curPos = entity.AIObj.transform.position;
        Vector3 dir = destPos - curPos;

        // 已到达
        if (dir.sqrMagnitude <= ArriveSqtDistance)
        {
            ResetStep();
            return;
        }

        // 计算目标方向，转弯移动
        Quaternion targetQua = Quaternion.LookRotation(dir);
        // Turns at otherRotateSpeed; this overload takes a rotation directly rather than using
        // targetTransform.
        AIUtilities.setRotateDirection_new2(ref entity, targetQua, entity.otherRotateSpeed);
    }

    // 复位步骤
    private void ResetStep()
    {
        _step = 0;
        _failCount = 0;
        _nextTriggerTime = Time.time + 15f;
    }

    // 查找最近的大船
    private UnitManager FindNearestShipIsland(List<UnitManager> allUnits,Vector3 curPos,int curInfiniteBattleCamp,SpecificType rootSpecificType)
    {
        // 目标大船
        UnitManager targetShipIsland = null;

        // 最近距离
        float nearestDist = float.MaxValue;

        for (int i = 0; i < allUnits.Count; i++)
        {
            UnitManager tempUnitManager = allUnits[i];

            if (tempUnitManager == null)
            {
                continue;
            }

            // Only living combat parts held by another camp are candidates.
            if (!tempUnitManager.Action.IsAlive ||                  // 已死亡
                curInfiniteBattleCamp == tempUnitManager.Action.InfiniteBattleCamp || // 已经收复
                tempUnitManager.SpecificType != SpecificType.UNIT_PART)     // 非组合部件
            {
                continue;
            }

            float tempDist = (tempUnitManager.transform.position - curPos).sqrMagnitude;
            // Equal distances do not skip, so a later unit at the same distance replaces the
            // earlier one.
            if (tempDist > nearestDist)
            {
                continue;
            }

            // 根结点校验
            UnitManager backCoreUnitManager = BattlefieldUnitsMgr.Inst.GetUnitManager(tempUnitManager.ParentHashCode);
            if (backCoreUnitManager == null || backCoreUnitManager.SpecificType != rootSpecificType)
            {
                continue;
            }

            nearestDist = tempDist;
            targetShipIsland = tempUnitManager;
        }

        return targetShipIsland;
    }

    public override void AIExit(AIEntity entity)
    {
        // 状态保持不重置
    }

    /// <summary>
    /// Unlike AIExit, an interrupt sends the state back to step 0 with a 15 s wait.
    /// </summary>
    public override void Interrupt(AIEntity entity)
    {
        // 重置状态
        ResetStep();
    }
}
