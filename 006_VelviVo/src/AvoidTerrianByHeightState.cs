/*
 * Pulls a plane into a climb when its world height drops below 500, and holds the climb for a
 * configured time before checking again. The tick that detects low height only records the start
 * time and target rotation. Steering starts on the next tick, inside the sustain window. Once
 * height is regained after avoiding, control passes to AIMoveStateBeta.
 */
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;

// 当飞机的真实高度低到一定程度时进入该状态
// 该状态下朝上方飞行。
public class AvoidTerrianByHeightState : AIGlobalState
{

    private float avoidStartTime;
    private const float awareHeight = 500; // 当飞机低过该高度时触发
    private Quaternion targetRot = Quaternion.identity;
    private bool isAvoiding = false; // 是否处于躲避状态
    private float sustain;

    public override void AIEnter(AIEntity entity)
    {
        sustain = CfgDataCollection.GetEtcParamCfgData().aiAvoidTerrainHeightStateSustain;
        isAvoiding = false;

        // Speed below NormalSpeed is raised to it; a higher speed is kept.
        if (entity.aiPlaneAction.NowSpeed < entity.aiPlaneAction.PlaneProperty.NormalSpeed)
        {
            entity.aiPlaneAction.NowSpeed = entity.aiPlaneAction.PlaneProperty.NormalSpeed;
        }
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        if (InAvoidTimeInterval(ref entity))
        {
            DoAvoidOutRangeXZ(ref entity);
            isAvoiding = true;
            return true;
        }
        else
        {
            avoidStartTime = 0;
        }

        Transform transform = entity.AIObj.transform;
        bool isAwareHeight = transform.position.y < awareHeight;

        if (isAwareHeight)
        {
            if (avoidStartTime <= 0)
            {
                avoidStartTime = Time.time;
                // A pitch of -90 about x points the nose straight up while keeping the current yaw
                // and roll.
                targetRot = Quaternion.Euler(new Vector3(-90f, transform.eulerAngles.y, transform.eulerAngles.z));
            }
            return true;
        }
        else
        {
            if (isAvoiding)
            {
                AIMoveStateBeta.SwitchState(entity);
                isAvoiding = false;
            }
        }

        return false;
    }

    public override void AIExit(AIEntity entity) { }

    // 执行躲避
    private void DoAvoidOutRangeXZ(ref AIEntity entity)
    {
        AIUtilities.setRotateDirection_new2(ref entity, targetRot, entity.searchRotateSpeed);
    }

    // 是否处于躲避时间间隔
    private bool InAvoidTimeInterval(ref AIEntity entity)
    {
        if (avoidStartTime + sustain > Time.time)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
