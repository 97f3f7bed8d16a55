/*
 * Flies a two-stage crossing manoeuvre around the target. Stage 1 heads for a point 300 units off
 * the target's left side (right when leftSide is false) and moves on or ends based on
 * DetectTargetArea and a 12-second limit. Stage 2 holds a heading turned 45 degrees from the
 * target's forward for 4 seconds. Both stages end through SwitchState, and the search check runs
 * first on every frame. The state machine reuses instances, so AIEnter must reset the stage and
 * timer before AIExcute runs.
 */
using UnityEngine;

public class AIMs_etc_leftCross : AIMoveStateGen
{
    /// <summary>
    /// Seconds that stage 1 may last, built up from Time.deltaTime.
    /// </summary>
    private const float STATGE1_SUSTAIN = 12;
    private const float STATGE2_SUSTAIN = 4;

    private int stage;
    private float stageSustain;
    /// <summary>
    /// AIEnter sets this true, and the right-cross subclass clears it after calling base.
    /// </summary>
    protected bool leftSide;

    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);
        leftSide = true;
        stage = 1;
        stageSustain = 0;
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        if (AIUtilities.canSearchTime(ref entity))
        {
            entity.sm.EnterSearchTargetState();
            return false;
        }

        if (stage == 1)
        {
            entity.lastRunAwayQuaternion = GetMoveDirStage1(entity);
            AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);

            int relativeArea = DetectTargetArea(entity);
            // The left side moves on at area 7 and the right side at area 2, and the timer
            // restarts for stage 2.
            if (IsAreaToStage2(relativeArea))
            {
                stage = 2;
                stageSustain = 0;
            }
            else
            {
                stageSustain += Time.deltaTime;
                // At 60 fps each frame adds about 0.0167, so without a stage-2 or break area stage
                // 1 ends after roughly 720 frames.
                if (stageSustain > STATGE1_SUSTAIN || IsAreaToBreak(relativeArea))
                {
                    SwitchState(entity);
                }
            }
        }
        else if (stage == 2)
        {
            stageSustain += Time.deltaTime;
            entity.lastRunAwayQuaternion = GetMoveDirStage2(entity);
            AIUtilities.setRotateDirection_new2(ref entity, entity.lastRunAwayQuaternion, rotateSpeed);

            if (stageSustain > STATGE2_SUSTAIN)
            {
                SwitchState(entity);
            }
        }

        return true;
    }

    private bool IsAreaToStage2(int area)
    {
        if (!leftSide)
        {
            return area == 2;
        }

        return area == 7;
    }

    /// <summary>
    /// The break sets mirror each other: 1, 2 and 8 for the left side, and 1, 7 and 8 for the
    /// right. So each side breaks on the other side's stage-2 area.
    /// </summary>
    private bool IsAreaToBreak(int area)
    {
        if (leftSide)
        {
            if (area == 1 || area == 2 || area == 8)
            {
                return true;
            }
        }
		else
		{
			if (area == 1 || area == 7 || area == 8)
			{
				return true;
			}
        }

        return false;
    }

    protected Quaternion GetMoveDirStage1(AIEntity entity)
    {
        Transform selfTransform = entity.AIObj.transform;
        Transform targetTransform = entity.targetTransform;
        //直接绕敌方飞机的水平轴飞的话，飞机视角会水平倾斜，射击部位会经常打到地面，而且飞机容易撞到山。
        //所以修改为向左（右）侧飞300米，用飞向该点的方法逼近真正要飞的轨迹，应该还是绕圈圈
        if (targetTransform == null)
        {
            return Quaternion.identity;
        }

        const float MOVE_DIST = 300; //这个值应确保飞机不是瞬间转过去的
        int moveDir = leftSide ? -1 : 1;
        // Example: a target at the origin with right (1,0,0) and leftSide true gives the aim point
        // (-300,0,0). From (0,0,-500) the look direction is (-300,0,500). Normalising right keeps
        // the offset at exactly 300 units.
        return Quaternion.LookRotation((targetTransform.position + ((float)moveDir * targetTransform.right).normalized * MOVE_DIST) - selfTransform.position);
    }

    protected Quaternion GetMoveDirStage2(AIEntity entity)
    {
        Transform targetTransform = entity.targetTransform;
        if (targetTransform == null)
        {
            return Quaternion.identity;
        }
        int dir = leftSide ? -1 : 1;
        // leftSide gives +45 degrees and the right side gives -45. The heading depends only on the
        // target's forward, not on this plane's position.
        return Quaternion.LookRotation(MathUtil.RotateVector3(targetTransform.forward, Vector3.up, -dir * 45));
    }
}
