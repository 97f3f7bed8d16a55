/*
 * Lets an AI plane go after neutral flags in the camp-flag battle mode. On entering, it records
 * whether the mode applies and schedules the first check. When the time comes, it finds the
 * nearest active free flag within 5000 units and commits to it with a chance that shrinks with
 * distance. While committed, it recomputes turn speed from move-state config each frame and steers
 * toward the flag. It gives up as soon as the flag is hidden or no longer free.
 */
using Photon;
using Dravinix;
using Dravinix.Base.EF5;
using UnityEngine;

public class AICaptureFlagState : AIGlobalState
{
    private bool needCheckThisState;
    private GameController.InfiniteBattleCampFlagController campFlagController;

    private float nextStateTime;

    private bool Move2FlagIng;

    private FlagHierarchyKeeper curFlagHierarchyKeeper;

    protected float rotateSpeed;

    public override void AIEnter(AIEntity entity)
    {
        // In any other mode AIExcute returns false at once and the controller is never fetched.
        needCheckThisState = BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG;
        if (needCheckThisState)
        {
            campFlagController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleCampFlagController;
            // Random.Range with int arguments excludes the upper bound, so the delay is a whole 3
            // to 7 seconds.
            nextStateTime = Time.timeSinceLevelLoad + Random.Range(3, 8);
            Move2FlagIng = false;
        }
    }

    /// <summary>
    /// Requires curFlagHierarchyKeeper to be set, because it overwrites targetTransform with the
    /// flag before measuring distance.
    /// </summary>
    protected void ResetRotateSpeed(AIEntity entity)
    {
        // 重新计算一下转向速度
        entity.targetTransform = curFlagHierarchyKeeper.transform;
        float disSqr = AIUtilities.GetSqrDisToTarget(entity);

        int targetArea = AIMoveStateBeta.DetectTargetArea(entity);
        float height = AIUtilities.GetHeight(entity);

        // Picks a move-state type from intelligence, squared distance, target area and height,
        // then looks up its parameters.
        AIMoveStateType stateType = CfgDataCollection.GetAIMoveStateParamCfgData().GetParamWithout(null, entity.intelligent, disSqr, targetArea, height).msType;

        AIMoveStateParam ms = CfgDataCollection.GetAIMoveStateParamCfgData().GetParam(stateType);

        if (ms == null)
        {
            rotateSpeed = entity.otherRotateSpeed;
            return;
        }

        // Only planes with dynamic agility scale search speed by the state's agility factor.
        if (entity.dynamicAgility)
        {
            rotateSpeed = entity.searchRotateSpeed * ms.agilityScale;
        }
        else
        {
            rotateSpeed = entity.otherRotateSpeed;
        }
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        if (!needCheckThisState)
        {
            return false;
        }

        if (Move2FlagIng)
        {
            if (GiveUpMove2Flag(ref entity))
            {
                // Setting the time to now lets a new flag search run on the next frame.
                nextStateTime = Time.timeSinceLevelLoad;
                return false;
            }
            else
            {
                Move2Flag(ref entity);
                return true;
            }
        }

        if (Time.timeSinceLevelLoad < nextStateTime) return false;

        // 距离自己最近的中立旗子
        nextStateTime = Time.timeSinceLevelLoad;
        FlagHierarchyKeeper toCaptureFlag = null;
        // Flags farther than 5000 units are never chosen.
        float dis = 5000;
        foreach (var acc in campFlagController.FlagKeepers)
        {
            if (((Component)acc.Renderer).gameObject.activeSelf)
            {
                if (acc.BattleFlag.flagStatus == BattleFlagStatus.Free)
                {
                    float flagDis = Vector3.Distance(acc.transform.position, entity.aiPlaneAction.transform.position);
                    if (flagDis <= dis)
                    {
                        toCaptureFlag = acc;
                        dis = flagDis;
                    }
                }
            }
        }

        if (toCaptureFlag != null)
        {
            // Example: a flag 1000 units away gives (5000 - 1000) / 20000 = 0.2, and the chance
            // peaks at 0.25 at zero distance.
            float prob = (5000 - dis) / 20000f;
            if (Random.Range(0f, 1f) <= prob)
            {
                Move2FlagIng = true;
                curFlagHierarchyKeeper = toCaptureFlag;
                return true;
            }
        }

        return false;
    }

    private void Move2Flag(ref AIEntity entity)
    {
        ResetRotateSpeed(entity);
        // This overload turns toward targetTransform, which ResetRotateSpeed has just set to the
        // flag.
        AIUtilities.setRotateDirection_new2(ref entity, rotateSpeed);
    }

    private bool GiveUpMove2Flag(ref AIEntity entity)
    {
        if (!((Component)curFlagHierarchyKeeper.Renderer).gameObject.activeSelf ||
            curFlagHierarchyKeeper.BattleFlag.flagStatus != BattleFlagStatus.Free)
        {
            Move2FlagIng = false;
            curFlagHierarchyKeeper = null;
            entity.targetTransform = null;
            return true;
        }

        return false;
    }

    public override void AIExit(AIEntity entity)
    {
    }
}
