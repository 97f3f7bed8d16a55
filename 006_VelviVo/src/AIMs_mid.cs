/*
 * Holds one mid-range heading for a random time, then asks the move-state config for the next
 * state. On entry it draws sustainTime, records the entry time and stores a heading from
 * GetRotationByMoveStateType. Each frame it steers toward that stored heading. When picking the
 * next state, a static ignore list of the nine move types on the current type's side is excluded.
 * Ground targets also exclude the near and cross types.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class AIMs_mid : AIMoveStateGen
{
    /// <summary>
    /// This list is static, so every AIMs_mid instance and every entity reads and overwrites the
    /// same list.
    /// </summary>
    private static List<AIMoveStateType> ignoreStateList = new List<AIMoveStateType>();

    private static AIMoveStateType[] leftSideCategory = new AIMoveStateType[]
    {
        AIMoveStateType.MID_BIG_CROSS_PLUS,
        AIMoveStateType.MID_BIG_VERTICAL_PLUS,
        AIMoveStateType.MID_BIG_HORIZONTAL_FRONTPLUS,
        AIMoveStateType.MID_MEDIUM_CROSS_PLUS,
        AIMoveStateType.MID_MEDIUM_VERTICAL_PLUS,
        AIMoveStateType.MID_MEDIUM_HORIZONTAL_FRONTPLUS,
        AIMoveStateType.MID_SMALL_CROSS_PLUS,
        AIMoveStateType.MID_SMALL_VERTICAL_PLUS,
        AIMoveStateType.MID_SMALL_HORIZONTAL_FRONTPLUS,
    };

    private static AIMoveStateType[] rightSideCategory = new AIMoveStateType[]
    {
        AIMoveStateType.MID_BIG_CROSS_MINUS,
        AIMoveStateType.MID_BIG_VERTICAL_MINUS,
        AIMoveStateType.MID_BIG_HORIZONTAL_FRONTMINUS,
        AIMoveStateType.MID_MEDIUM_CROSS_MINUS,
        AIMoveStateType.MID_MEDIUM_VERTICAL_MINUS,
        AIMoveStateType.MID_MEDIUM_HORIZONTAL_FRONTMINUS,
        AIMoveStateType.MID_SMALL_CROSS_MINUS,
        AIMoveStateType.MID_SMALL_VERTICAL_MINUS,
        AIMoveStateType.MID_SMALL_HORIZONTAL_FRONTMINUS,
    };

    /// <summary>
    /// Scans the nine left-side types linearly. Any type not listed, including MID_STRAIGHT,
    /// MID_VERTICAL and the BACK variants, counts as right side.
    /// </summary>
    protected static bool IsLeftSideMoveType(AIMoveStateType msType)
    {
        bool isLeftSide = false;
        foreach (var leftType in leftSideCategory)
        {
            if (leftType == msType)
            {
                isLeftSide = true;
                break;
            }
        }
        return isLeftSide;
    }

    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);

        sustainTime = GetRandomSustainTime();
        // AIExcute measures sustainTime from this entry time.
        entity.lastEnterStateTime = Time.time;
        entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity);

        // This runs on entry as well as on each switch, so the direction-change timer is checked
        // both times.
        ResetIgnoreStateList(entity);
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        if (AIUtilities.canSearchTime(ref entity))
        {
            entity.sm.EnterSearchTargetState();
            return false;
        }

        // Example: entered at t=10 with sustainTime 3, the switch fires on the first frame after
        // t=13. Steering below still runs this frame, using whatever lastRunAwayQuaternion the
        // entity holds after the new state's entry.
        if (Time.time > entity.lastEnterStateTime + sustainTime)
        {
            SwitchToNextState(entity);
        }

        AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);

        return true;
    }

    private void SwitchToNextState(AIEntity entity)
    {
        ResetIgnoreStateList(entity);

        // GetNextState
        float dist2Target = AIUtilities.GetSqrDisToTarget(entity);
        int relativeArea = DetectTargetArea(entity);
        float height = AIUtilities.GetHeight(entity);
        // Ground targets get a copy of the list, so the extra exclusions never reach the shared
        // static list.
        if (AIUtilities.IsGroundTarget(entity))
        {
            List<AIMoveStateType> groundIgnoreStatelist = new List<AIMoveStateType>(ignoreStateList);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_LEFTCIRCLE);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_LEFTSPIRAL);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_RIGHTSPIRAL);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_RIGHTFLEE);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_STRAIGHT);
            groundIgnoreStatelist.Add(AIMoveStateType.NEAR_VERTICAL);
            groundIgnoreStatelist.Add(AIMoveStateType.ETC_LEFTCROSS);
            groundIgnoreStatelist.Add(AIMoveStateType.ETC_RIGHTCROSS);

            AIMoveStateParam nextState = CfgDataCollection.GetAIMoveStateParamCfgData().GetParamWithout(groundIgnoreStatelist, entity.intelligent, dist2Target, relativeArea, height);
            entity.sm.ChangeMoveToState(nextState.msType);
        }
        else
        {
            AIMoveStateParam nextState = CfgDataCollection.GetAIMoveStateParamCfgData().GetParamWithout(ignoreStateList, entity.intelligent, dist2Target, relativeArea, height);
            entity.sm.ChangeMoveToState(nextState.msType);
        }
    }

    /// <summary>
    /// Refills the list when it is empty. Otherwise, once changeDirectionTime has passed since the
    /// last check, it refills with a 50% chance. Example: last check at 5, changeDirectionTime 4,
    /// now 9.5 and Random.value 0.3 keeps the old list, and the next check waits until 13.5.
    /// </summary>
    private void ResetIgnoreStateList(AIEntity entity)
    {
        bool reset = false;
        if (ignoreStateList.Count == 0)
        {
            reset = true;
        }
        else if (entity.lastChangeDirectionTime + entity.changeDirectionTime < Time.time)
        {
            // 一定机率出现方向变化
            if (UnityEngine.Random.value > 0.5f)
            {
                reset = true;
            }

            entity.lastChangeDirectionTime = Time.time;
        }

        if (reset)
        {
            ignoreStateList.Clear();
            // The side excluded is taken from this instance's own MSType.
            if (IsLeftSideMoveType(MSType))
            {
                ignoreStateList.AddRange(leftSideCategory);
            }
            else
            {
                ignoreStateList.AddRange(rightSideCategory);
            }
        }
    }
}
