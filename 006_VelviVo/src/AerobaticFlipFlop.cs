/*
 * Runs a timed back-flip for the player plane, one frame at a time. Prepare must run first: it
 * clears all counters, detaches the camera offset transform from the plane, and records the
 * plane's start position and rotation. Each Update moves the plane forward and drags the detached
 * camera along by the plane's displacement. It then advances exactly one of four stages: steps 1–2
 * roll the plane about X while the camera yaws aside, step 3 lets the camera yaw drive the rest of
 * the plane's turn and the camera's slide, and step 4 reattaches the camera and hands control
 * back.
 */
using Dravinix;
using UnityEngine;

/// <summary>
/// 后翻
/// </summary>
public class AerobaticFlipFlop : BaseAerobatics
{
    #region 表现时间参数
    /// <summary>
    /// Stage durations, filled by CalStepTime; a stage runs while its used time is below its
    /// duration.
    /// </summary>
    private float flipFlopStep1Time = 0; //  第一步右转
    private float flipFlopStep2Time = 0; //  第二步后退
    private float flipFlopStep3Time = 0; //  第三步左转
    private float flipFlopStep4Time = 0; //  第四步减速归零
    #endregion

    #region 计时
    /// <summary>
    /// Time already spent in each stage, added after that stage's work for the frame and cleared by
    /// ClearAllUsedViriable.
    /// </summary>
    private float step1UsedTime = 0;
    private float step2UsedTime = 0;
    private float step3UsedTime = 0;
    private float step4UsedTime = 0;
    /// <summary>
    /// Frame delta read once at the start of DoFlipFlop and used by both integrators, so every
    /// motion in a frame uses the same step.
    /// </summary>
    private float smoothDeltaTime = 0;
    #endregion

    #region 表现参数-步骤1：后退，向右横转
    /// <summary>
    /// Negated, this is the full 188-degree X roll of steps 1–2. The part past 180 goes to
    /// aeroRotate with negative sign, and step 3 then eases aeroRotate by those 8 degrees in the
    /// positive direction.
    /// </summary>
    private float planeStep1And2RotX = -188f; //  飞机绕X轴横旋
    /// <summary>
    /// Z tilt reached at the end of the roll; it grows linearly from 0 once the roll passes 90 and
    /// is negated for a right flip.
    /// </summary>
    private float planeStep2RotZ = 11f; //  飞机绕Z轴偏角,X轴大于90度后开始增加
    /// <summary>
    /// Z offset that step 3 adds to the aero camera; it is reached when the camera yaw hits the
    /// turn point and then held.
    /// </summary>
    private float aeroCameraStep3PosZ = -6f; //  步骤二结束位置Z

    /// <summary>
    /// Negated, 25 degrees of camera yaw for steps 1–2; the step-3 value adds 155 more, so the
    /// accumulated yaw ends near 180.
    /// </summary>
    private float cameraStep1And2RotY = -25f; //  步骤1、2相机旋转角度
    private float cameraStep3RotY = -155f; //  步骤3相机旋转角度
    #endregion

    #region 表现参数-步骤2：后翻

    /// <summary>
    /// Final Z turn of the plane in step 3; its last 60 degrees happen while the camera yaw goes
    /// from 145 to 180.
    /// </summary>
    private float planeStep3RotZ = 169f; //  飞机左转半圈：修改后翻翻转角度

    /// <summary>
    /// Z target handed to SmoothDamp for the aero camera during steps 1–2.
    /// </summary>
    private float aeroCameraStep2PosZ = -16f; //  步骤1结束位置 和 步骤二开始

    /// <summary>
    /// Peak sideways offset of the aero camera, reached at 130 degrees of camera yaw and eased back
    /// to 0 after it.
    /// </summary>
    private float
        aeroCameraStep2And3PosX = 9f; // stop the camera movement on X axis at the 90/0f degree, just to equal when f(90-M)=f(90+M),it is easy to calc

    #endregion

    #region 表现参数-步骤3：后翻其他阶段
    /// <summary>
    /// Negated, 130 degrees of camera yaw: before it the camera slides out on X and moves on Z,
    /// after it X returns to 0 while Z is held.
    /// </summary>
    private float step3TurnPointCameraRotY = -130f; //  相机X轴位移的转折角度
    #endregion

    #region 表现-过度段：飞机
    /// <summary>
    /// Accumulated X roll and Z tilt for steps 1–2; the plane's rotation is rebuilt from
    /// initPlaneRot and this value each frame.
    /// </summary>
    private Vector3 planeStep1And2Roted = Vector3.zero; //  步骤1、2飞机当前旋转

    /// <summary>
    /// Accumulated step-3 angles; only their change since the last frame is applied.
    /// </summary>
    private Vector3 planeStep3Roted = Vector3.zero; //  步骤3飞机当前旋转
    #endregion

    #region 表现-过度段：相机
    /// <summary>
    /// Accumulated camera yaw across steps 1–3, from 0 to about 180; its per-frame change is
    /// applied to cameraOffsetTF.
    /// </summary>
    private Vector3 cameraStep1And2And3Roted = Vector3.zero; //  步骤1 2 3 ，当前相机旋转

    private Vector3 aeroCameraStep1And2Posed = Vector3.zero; // 步骤1到步骤2，相机旋转左右横向位移

    /// <summary>
    /// Step-3 offset target from the last frame, so only the change in Z is added to the camera.
    /// </summary>
    private Vector3 aerocameraStep3Posed = Vector3.zero; // 步骤3结束aerocamera的位置

    /// <summary>
    /// Camera yaw when step 2 ends, about 25; step 3 measures its progress from this value up to
    /// 180.
    /// </summary>
    private float cameraStep2EndRotY = 0; //  步骤2结束时相机的Y轴角度
    #endregion

    #region 表现参数-其他
    /// <summary>
    /// Aero camera local position captured when step 4 reattaches the camera; canDoNextAerobatic
    /// compares against its Z.
    /// </summary>
    private Vector3 aeroCameraStep4InitPos = Vector3.zero;

    /// <summary>
    /// Fraction of step 1 before the camera starts to yaw and slide; the reset broadcasts in
    /// Prepare use the same delay. Example: a 0.5 s step 1 gives 0.3 s.
    /// </summary>
    private float step1CameraStartRotTimePro = 0.6f; //  步骤1中相机开始旋转的时间比例

    /// <summary>
    /// Example: if the aero camera's Z was -22 when step 4 began, the next maneuver may start once
    /// Z rises to -9.9 or above.
    /// </summary>
    private readonly float canDoNextAeroPosZ = 0.45f; //  后翻步骤4能够开始下个特技的位置

    /// <summary>
    /// Chooses the sign of the plane's Z tilt and turn, the camera's yaw delta and its X slide.
    /// </summary>
    private bool isLeftFlipFlop = true; // 是否左侧后翻 ？否则右侧

    /// <summary>
    /// True from Prepare until step 4 re-parents the camera; while set, the camera follows only the
    /// plane's translation.
    /// </summary>
    private bool cameraDivorced = false; //  相机是否已与飞机断开
    #endregion

    //  记录翻滚之前的位置
    private Vector3 planeLastPosition = Vector3.zero;

    //  完成步骤计算需要的时间
    private void CalStepTime()
    {
        // Each duration passes through CalTime; Prepare calls this again after it updates
        // aeroTimePro.
        flipFlopStep1Time = CalTime(CfgDataCollection.GetEtcParamCfgData().flipFlopStep1Time);
        flipFlopStep2Time = CalTime(CfgDataCollection.GetEtcParamCfgData().flipFlopStep2Time);
        flipFlopStep3Time = CalTime(CfgDataCollection.GetEtcParamCfgData().flipFlopStep3Time);
        flipFlopStep4Time = CalTime(CfgDataCollection.GetEtcParamCfgData().flipFlopStep5Time);
    }

    //  初始化本体的轴和角度
    private Quaternion initPlaneRot;

    #region 在Update中计算的临时变量
    /// <summary>
    /// Current velocities written through ref: x for the plane roll, y for the camera yaw.
    /// </summary>
    private Vector3 tempV = Vector3.zero;

    /// <summary>
    /// Step-3 camera offset at the last frame before the turn point; after the turn point, X eases
    /// back from this value.
    /// </summary>
    private Vector3 aeroCameraStep3FirstPos = Vector3.zero;  // 上一点的位置
    #endregion

    public override void Init(ExecuteOrder executeOrderPara)
    {
        base.Init(executeOrderPara);
        // Durations are computed here and again on every Prepare.
        CalStepTime();
    }

    public void Prepare(bool isLeft)
    {
        // Animation time is the inverse of the plane's dodge speed, and aeroTimePro is its ratio
        // to basicHorizRollTime. Example: a speed of 2 gives 0.5 s.
        var aeroAnimationTime =
            1f / (float)executeOrder.playerPlaneAction.PlaneProperty.DodgeMotionSpd;
        aeroTimePro = aeroAnimationTime / basicHorizRollTime;

        //  重新计算步骤时间
        CalStepTime();

        //  默认方向
        isLeftFlipFlop = CfgDataCollection.GetEtcParamCfgData().defaultFlipFlopDir;
        //  是否使用外部设置的方向
        if (CfgDataCollection.GetEtcParamCfgData().disFlipFlopDir)
        {
            // The caller's direction is used only when the config's disFlipFlopDir is true;
            // otherwise defaultFlipFlopDir stands.
            isLeftFlipFlop = isLeft;
        }

        // Clearing stateRest lets DoFlipFlop translate the plane forward again.
        stateRest = false;
        ClearAllUsedViriable();
        // Sent with the offset transform's local angles, read while it is still parented to the
        // plane, over the full step-1 time.
        Messenger<Vector3, float, bool>.Broadcast("ResetCameraoffsetTFRot", cameraOffsetTF.localEulerAngles,
            flipFlopStep1Time, true);
        //  相机父级先断掉
        cameraOffsetTF.parent = null;
        // From here until step 4, updateCameraPosition moves the detached transform;
        // planeLastPosition, set next, is the start point for the first displacement.
        cameraDivorced = true;
        //  记录翻滚之前的位置
        planeLastPosition = thisTransform.position;
        //  设置本体的变换
        initPlaneRot = thisTransform.rotation;
        currentCamera = CameraManager.Inst.MainCamera.transform;
        //  广播，复位飞行控制
        Messenger
            <float>.Broadcast("ResetFlyControl"
                , step1CameraStartRotTimePro *
                  flipFlopStep1Time);
        //  广播：复位特技摄像机旋转
        Messenger<float>
            .Broadcast("ResetAeroRotate"
                , step1CameraStartRotTimePro *
                  flipFlopStep1Time);
        // All three resets run over 0.6 × the step-1 time, the same delay after which
        // step1And2CameraRotAeroCameraPos starts the camera yaw.
        Messenger<float, EasingCurvesUtil.EaseType>.Broadcast("ResetCameraAero",
            step1CameraStartRotTimePro * flipFlopStep1Time,
            EasingCurvesUtil.EaseType.softlinearToEaseInQuad);
    }

    public void Update()
    {
        DoFlipFlop();
    }

    private void DoFlipFlop()
    {
        smoothDeltaTime = Time.smoothDeltaTime;

        // Forward motion stops once step 4 sets stateRest after handing control back.
        if (stateRest == false)
        {
            thisTransform.Translate(0, 0, playerControl.speedControl.GetSpeed() * smoothDeltaTime);
        }

        // Runs before the stages so the camera offset keeps up with this frame's translation.
        if (cameraDivorced)
        {
            updateCameraPosition();
        }

        #region STEP1：后退，并且相机往右看

        // Each stage returns after its work, so only one stage runs per frame. Time is added after
        // the work, so a stage's last frame may run past its duration; the integrators split such
        // a frame at their phase boundaries.
        if (step1UsedTime < flipFlopStep1Time)
        {
            planeStep1And2Rotation();
            step1And2CameraRotAeroCameraPos();
            step1UsedTime += smoothDeltaTime;
            return;
        }

        #endregion

        #region STEP2：继续横转

        // Same work as step 1, kept separate so the camera yaw can be recorded on the frame step 2
        // finishes.
        if (step2UsedTime < flipFlopStep2Time)
        {
            planeStep1And2Rotation();
            step1And2CameraRotAeroCameraPos();
            step2UsedTime += smoothDeltaTime;
            if (step2UsedTime >= flipFlopStep2Time)
            {
                //  记录步骤2结束时相机的角度
                cameraStep2EndRotY = cameraStep1And2And3Roted.y;
            }
            return;
        }

        #endregion

        #region STEP3：后翻其他阶段

        if (step3UsedTime < flipFlopStep3Time)
        {
            // Yaw is advanced first; the camera position and plane rotation then read the new yaw,
            // so all three stay matched.
            cameraStep1And2And3Rotation();
            aeroCameraStep3Positon(cameraStep1And2And3Roted);
            planeStep3Rotation(cameraStep1And2And3Roted);
            step3UsedTime += smoothDeltaTime;
            if (step3UsedTime >= flipFlopStep3Time && FightOperateController.Exist())
            {
                FightOperateController.Inst.PlaySpecialMoveAudioClip("SpecialMove_BackRoll2");
            }
            return;
        }

        #endregion

        #region STEP4：减速归零

        if (step4UsedTime < flipFlopStep4Time)
        {
            // Only on the first frame of step 4. The aero camera position is captured before the
            // broadcasts start moving it; the rotation resets use 20% of step 4 and the push-back
            // uses all of it.
            if (cameraDivorced)
            {
                //  相机跟着飞机走
                cameraOffsetTF.parent = thisTransform;
                //  更新摄像机aero的初始位置
                aeroCameraStep4InitPos = cameraAero.localPosition;
                cameraDivorced = false;
                //  复位camera的旋转动作:归零
                Messenger<float>.Broadcast("ResetAeroRotate", flipFlopStep4Time * 0.2f);
                Messenger<Vector3, float, bool>.Broadcast("ResetCameraoffsetTFRot", cameraOffsetTF.localEulerAngles,
                    flipFlopStep4Time * 0.2f, false);
                //  复位特技摄像机 前推效果
                Messenger<float, EasingCurvesUtil.EaseType>.Broadcast("ResetCameraAero", flipFlopStep4Time,
                    EasingCurvesUtil.EaseType.easeoutQuad);
            }

            //  特技阶段是否可以开始下个
            if (canDoNextAerobatic() && stateRest == false)
            {
                // Runs once, because stateRest blocks re-entry. It also stops forward translation,
                // while step 4 keeps counting until its duration ends.
                SendMsgEndingForTrail(playerControl.AerobaticType, 0f);
                stateRest = true;
                ResetAfterFlipFlop();
            }

            step4UsedTime += smoothDeltaTime;
            return;
        }

        #endregion

        // Reached once all four durations have passed; clears the counters and zeroes the aero
        // camera.
        ResetEnd(true);
        SendMsgEndForTrail();
    }

    //  飞机步骤1、2 横转
    private float planeStep1And2XRot(float distance, float curpos, ref float curV, float usedtime, float needtime)
    {
        //  计算加速时间
        float easein1 = needtime * 0.2f;
        //  相机归零时间
        float usedTime1 = needtime - easein1;
        //  计算最大转速度
        float maxV1 = 2 * distance / (easein1 + 2 * usedTime1);
        //  计算加速度
        float accelerate1 = 2 * maxV1 / easein1;
        // Integrates one frame of a trapezoidal speed profile: speed rises for easein1/2, holds at
        // maxV1, and falls over the last easein1/2, so the area equals distance. Example: needtime
        // 1 and distance 188 give maxV1 = 376/1.8 ≈ 208.9 deg/s and an acceleration of about 2089.
        // Each ramp then covers 10.4 degrees and the steady part 167.1, for 188 in all. The result
        // is curpos plus this frame's travel.
        float total1 = curpos;
        //  这个点开始匀速
        float point1 = easein1 / 2;
        //  这个点飞机开始减速
        float point2 = needtime - easein1 / 2;
        //  开始计算
        if (usedtime < point1)
        {
            curV = accelerate1 * usedtime;
            // A frame that crosses into the next phase is split: time up to the boundary uses this
            // phase's formula, the rest uses the next phase's.
            if (usedtime + smoothDeltaTime <= point1)
            {
                total1 += curV * smoothDeltaTime + 0.5f * accelerate1 * Mathf.Pow(smoothDeltaTime, 2);
            }
            else
            {
                total1 += curV * (point1 - usedtime) + 0.5f * accelerate1 * Mathf.Pow(point1 - usedtime, 2);
                total1 += maxV1 * (smoothDeltaTime + usedtime - point1);
            }
        }
        else if (usedtime < point2)
        {
            curV = maxV1;
            if (usedtime + smoothDeltaTime <= point2)
            {
                total1 += curV * smoothDeltaTime;
            }
            else
            {
                total1 += curV * (point2 - usedtime);
                total1 += maxV1 * (smoothDeltaTime + usedtime - point2) -
                          0.5f * accelerate1 * Mathf.Pow(smoothDeltaTime + usedtime - point2, 2);
            }
        }
        else if (usedtime < needtime)
        {
            curV = accelerate1 * (needtime - usedtime);
            if (usedtime + smoothDeltaTime <= needtime)
            {
                total1 += curV * smoothDeltaTime - 0.5f * accelerate1 * Mathf.Pow(smoothDeltaTime, 2);
            }
            else
            {
                total1 += curV * (needtime - usedtime) - 0.5f * accelerate1 * Mathf.Pow(needtime - usedtime, 2);
            }
        }
        else
        {
            // Past needtime nothing is added, so the angle stays where it is.
            curV = 0;
        }

        return total1;
    }

    //  飞机步骤1、2 横转 ,按X轴
    private void planeStep1And2Rotation()
    {
        //  已用时间
        var usedTimes = step1UsedTime + step2UsedTime;
        //  总需要时间
        var totaltime = flipFlopStep1Time + flipFlopStep2Time;
        //  初始飞机角度
        var initPlaneRot1 = planeStep1And2Roted;

        // Steps 1 and 2 are treated as one span of time, and the integrator is given the positive
        // 188.
        planeStep1And2Roted.x =
            planeStep1And2XRot(-planeStep1And2RotX,
                planeStep1And2Roted.x, ref tempV.x,
                usedTimes, totaltime);

        if (planeStep1And2Roted.x > 90)
        {
            if (isLeftFlipFlop)
            {
                // Example: a roll of 139 gives z = 11 × 49 / 98 = 5.5; at 188 the tilt reaches 11.
                planeStep1And2Roted.z = planeStep2RotZ * (planeStep1And2Roted.x - 90) / (-planeStep1And2RotX - 90);
            }
            else
            {
                planeStep1And2Roted.z = -planeStep2RotZ * (planeStep1And2Roted.x - 90) / (-planeStep1And2RotX - 90);
            }
        }

        var rot1 = new Vector3(-planeStep1And2Roted.x, 0, planeStep1And2Roted.z);
        //  X轴没旋满
        if (planeStep1And2Roted.x <= 180f)
        {
            // Absolute rotation from the recorded start, so per-frame errors do not pile up.
            thisTransform.rotation = initPlaneRot * Quaternion.Euler(rot1);
        }
        //  X轴旋满 额外部分转到aeroRotate
        else
        {
            // Past 180 the plane is held at -180 on X and only the excess is turned, on
            // aeroRotate.
            var zRot = new Vector3(-180f, 0, rot1.z);
            thisTransform.rotation = initPlaneRot * Quaternion.Euler(zRot);
            //  旋转额外的X轴
            Vector3 extaRot = Vector3.zero;
            // The first frame past 180 moves only the part beyond 180. Later frames move the full
            // change. Example: 178 to 183 gives -3, then 183 to 186 gives -3.
            if (initPlaneRot1.x <= 180f)
            {
                extaRot = new Vector3(-planeStep1And2Roted.x + 180f, 0, 0);
            }
            else
            {
                extaRot = new Vector3(initPlaneRot1.x - planeStep1And2Roted.x, 0, 0);
            }

            // Applied as an increment, so aeroRotate collects the roll past 180.
            aeroRotate.localRotation *= Quaternion.Euler(extaRot);
        }
    }

    //  相机步骤 1 2 3 旋转  ，按照Y轴
    private float cameraStep1And2And3RotY(float curpos, ref float curV)
    {
        //  加速度规划时间
        float easein1 = 0.4f;
        //  步骤1—3已经持续的时间,扣除相机延迟开始的时间
        float usedtime = step2UsedTime + step3UsedTime + step1UsedTime -
                         step1CameraStartRotTimePro * flipFlopStep1Time;
        //  步骤1—3总共的时间 ,扣除相机延迟开始的时间
        float totaltime = flipFlopStep2Time + flipFlopStep3Time + flipFlopStep1Time * (1 - step1CameraStartRotTimePro);
        //  步骤1+2步骤需要的时间和
        float totaltime2 = flipFlopStep2Time + flipFlopStep1Time * (1 - step1CameraStartRotTimePro);
        //  步骤3加速段与减速段的时间
        float easeUsedTime = flipFlopStep3Time * easein1;
        float unEasedTime = flipFlopStep3Time * (1 - easein1);
        //  计算各步骤旋转的角度
        float distance = -cameraStep1And2RotY;
        float distance2 = -cameraStep3RotY;

        //  计算步骤1、2结束速度和加速度
        float maxV1 = 2 * distance / totaltime2;
        // Phase A covers the rest of steps 1–2 (totaltime2, after the start delay), accelerating
        // evenly from 0 to maxV1 with an area of 25. Example: totaltime2 of 1 s gives maxV1 50 and
        // accelerate1 50.
        float accelerate1 = maxV1 / totaltime2;

        //  计算加速状态下速度
        float maxv2 = (2 * distance2 - maxV1 * easeUsedTime) / flipFlopStep3Time;
        // Step 3 accelerates from maxV1 to maxv2 over 40% of its time, then slows to 0. maxv2
        // makes that area 155, so the yaw ends near 180. Example: 1 s and maxV1 50 give maxv2 290,
        // accelerate2 600, accelerate3 ≈ 483.3.
        float accelerate2 = (maxv2 - maxV1) / easeUsedTime;
        //  计算降速状态下速度
        float accelerate3 = maxv2 / unEasedTime;
        float total1 = curpos;
        //  开始计算,1和2步骤这样
        if (usedtime < totaltime2)
        {
            curV = accelerate1 * usedtime;
            if (usedtime + smoothDeltaTime <= totaltime2)
            {
                total1 += curV * smoothDeltaTime + 0.5f * accelerate1 * Mathf.Pow(smoothDeltaTime, 2);
            }
            else
            {
                total1 += curV * (totaltime2 - usedtime) + 0.5f * accelerate1 * Mathf.Pow(totaltime2 - usedtime, 2);
                total1 += maxV1 * (smoothDeltaTime + usedtime - totaltime2) +
                          0.5f * accelerate2 * Mathf.Pow(smoothDeltaTime + usedtime - totaltime2, 2);
            }
        }
        else if (usedtime < (totaltime2 + easeUsedTime))
        {
            curV = maxV1 + accelerate2 * (usedtime - totaltime2);
            if (usedtime + smoothDeltaTime <= totaltime2 + easeUsedTime)
            {
                total1 += curV * smoothDeltaTime + 0.5f * accelerate2 * Mathf.Pow(smoothDeltaTime, 2);
            }
            else
            {
                var point1 = totaltime2 + easeUsedTime;
                total1 += curV * (point1 - usedtime) + 0.5f * accelerate2 * Mathf.Pow(point1 - usedtime, 2);
                total1 += maxv2 * (smoothDeltaTime + usedtime - point1) -
                          0.5f * accelerate3 * Mathf.Pow(smoothDeltaTime + usedtime - point1, 2);
            }
        }
        else if (usedtime < totaltime)
        {
            curV = accelerate3 * (totaltime - usedtime);
            if (usedtime + smoothDeltaTime <= totaltime)
            {
                total1 += curV * smoothDeltaTime - 0.5f * accelerate3 * Mathf.Pow(smoothDeltaTime, 2);
            }
            else
            {
                total1 += curV * (totaltime - usedtime) - 0.5f * accelerate3 * Mathf.Pow(totaltime - usedtime, 2);
            }
        }
        else
        {
            // After the full span no yaw is added.
            curV = 0;
        }

        return total1;
    }

    //  特技camera从步骤1 到步骤2 旋转与位移
    private void step1And2CameraRotAeroCameraPos()
    {
        // 步骤1要开始特技摄像机旋转的时间点
        var startHalfTime = step1CameraStartRotTimePro * flipFlopStep1Time;
        // Before this point in step 1 the camera holds still.
        if (step1UsedTime >= startHalfTime)
        {
            //  计算当前相机的旋转
            cameraStep1And2And3Rotation();
            //  计算相机位置
            camaraAeroStep1And2PositonX();
            // X is derived from the yaw just updated, Z from elapsed time.
            cameraAeroStep1And2PositonZ();
        }
    }

    //  相机从步骤1和2 3 沿y轴变动
    private void cameraStep1And2And3Rotation()
    {
        var initRot = cameraStep1And2And3Roted;
        // The change in accumulated yaw is applied as an increment. Left flips use old minus new,
        // a negative yaw, and right flips use new minus old.
        cameraStep1And2And3Roted.y = cameraStep1And2And3RotY(cameraStep1And2And3Roted.y, ref tempV.y);
        Vector3 deltaRot = Vector3.zero;
        if (isLeftFlipFlop)
        {
            deltaRot = initRot - cameraStep1And2And3Roted; //  camera相对于上一点，Y轴旋转的角度
        }
        else
        {
            //  camera相对于上一点，Y轴旋转的角度
            deltaRot = cameraStep1And2And3Roted - initRot;
        }

        cameraOffsetTF.rotation *= Quaternion.Euler(deltaRot);
    }

    //  特技camera从步骤1到步骤2 沿Z轴变动
    private void cameraAeroStep1And2PositonZ()
    {
        var usedTimes = step2UsedTime + step1UsedTime - step1CameraStartRotTimePro * flipFlopStep1Time;
        var totaltime = flipFlopStep2Time + flipFlopStep1Time * (1 - step1CameraStartRotTimePro);

        var rate = usedTimes / totaltime;
        rate = rate > 1 ? 1 : rate;
        float currentV = 0f;
        // SmoothDamp gets the -16 target, the current Z, a velocity that starts at 0 each call,
        // and the time elapsed and total span after the camera start delay.
        aeroCameraStep1And2Posed.z =
            AerobaticsUtils.SmoothDamp(aeroCameraStep2PosZ, aeroCameraStep1And2Posed.z, ref currentV, usedTimes,
                totaltime);
        // Y is forced to 0 and X is kept from the X update.
        cameraAero.localPosition = new Vector3(cameraAero.localPosition.x, 0, aeroCameraStep1And2Posed.z);
    }

    //  特技camera从步骤1到步骤2 沿X轴变动
    private void camaraAeroStep1And2PositonX()
    {
        var distanceX = aeroCameraStep2And3PosX; //  X轴移动的距离
        var turnRotY = -step3TurnPointCameraRotY;
        //  计算步骤1+2当前执行的度数占据的比例
        var nowProgress = cameraStep1And2And3Roted.y / turnRotY;

        if (isLeftFlipFlop)
        {
            aeroCameraStep1And2Posed.x = EasingCurvesUtil.easeOutQuad(0, distanceX, nowProgress);
        }
        else
        {
            aeroCameraStep1And2Posed.x = -EasingCurvesUtil.easeOutQuad(0, distanceX, nowProgress);
        }

        cameraAero.localPosition = new Vector3(aeroCameraStep1And2Posed.x, 0, cameraAero.localPosition.z);
    }

    //  后翻步骤3 用于计算飞机旋转 cameraRot是相机的角度
    private void planeStep3Rotation(Vector3 cameraRot)
    {
        var initRot = planeStep3Roted;

        // Maps the camera yaw, from its step-2-end value to 180, onto 0..1.
        var progress = (cameraRot.y - cameraStep2EndRotY) / (180f - cameraStep2EndRotY);
        //  X轴旋转：缓动曲线
        planeStep3Roted.x = EasingCurvesUtil.easeOutQuart(0, -planeStep1And2RotX - 180f, progress);

        //  Z轴先旋转
        var zRot = 145f;
        if (cameraRot.y < zRot)
        {
            var progress1 = (cameraRot.y - cameraStep2EndRotY) / (zRot - cameraStep2EndRotY);
            // Example: with a step-2-end yaw of 25 and a yaw of 85, progress1 = 60/120 = 0.5 gives
            // z = 54.5.
            planeStep3Roted.z = EasingCurvesUtil.linear(0, planeStep3RotZ - 60f, progress1);
        }
        else
        {
            var progress1 = (cameraRot.y - zRot) / (180f - zRot);
            // From 145 to 180 the last 60 degrees are added linearly, reaching 169 at 180.
            planeStep3Roted.z = 60f * progress1 + (planeStep3RotZ - 60f);
        }

        var rot1 = planeStep3Roted - initRot;
        Vector3 zrot1 = Vector3.zero;
        if (isLeftFlipFlop)
        {
            zrot1 = new Vector3(0, 0, rot1.z);
        }
        else
        {
            zrot1 = new Vector3(0, 0, -rot1.z);
        }

        var xRot = new Vector3(rot1.x, 0, 0);
        // X increments go to aeroRotate locally, and Z increments go to the plane's own rotation
        // with the sign set by side.
        aeroRotate.localRotation *= Quaternion.Euler(xRot);
        thisTransform.rotation *= Quaternion.Euler(zrot1);
    }

    //  后翻步骤3 用于计算特技相机位置
    private void aeroCameraStep3Positon(Vector3 baserot)
    {
        float transformZ = 0f;
        float transformX = 0f;
        var turnRotY = -step3TurnPointCameraRotY;
        //  超过转折角度
        if (baserot.y > turnRotY)
        {
            //  记录比例
            var progress = (baserot.y - turnRotY) / (180f - turnRotY);
            // Past the turn point, X eases from the last pre-turn X back to 0 by 180, and Z stays
            // at -6.
            transformX = EasingCurvesUtil.easeInQuad(aeroCameraStep3FirstPos.x, 0, progress);
            transformZ = aeroCameraStep3PosZ;
        }
        //  未到转折角度
        else
        {
            //  计算当前执行的度数占据的比例
            var progress1 = baserot.y / turnRotY;
            transformX = EasingCurvesUtil.easeOutQuad(0, aeroCameraStep2And3PosX, progress1);
            //  判断Z轴位移
            var progress2 = (baserot.y - cameraStep2EndRotY) / (turnRotY - cameraStep2EndRotY);
            // Z scales linearly from 0 at the step-2-end yaw to -6 at 130.
            transformZ = aeroCameraStep3PosZ * progress2;
            //  记录上一步走的距离
            aeroCameraStep3FirstPos = new Vector3(transformX, 0, transformZ);
        }

        //  计算位移
        var xPosed = 0f;
        if (isLeftFlipFlop)
        {
            xPosed = transformX;
        }
        else
        {
            xPosed = -transformX;
        }

        // Only the change from last frame's Z target is added, so the Z left by steps 1–2 stays
        // underneath; X is set directly.
        var zPosed = transformZ - aerocameraStep3Posed.z;
        cameraAero.localPosition = new Vector3(xPosed, 0, cameraAero.localPosition.z + zPosed);
        aerocameraStep3Posed.x = xPosed;
        aerocameraStep3Posed.y = 0;
        aerocameraStep3Posed.z = transformZ;
    }

    //  飞机位移的同时，让相机一起位移
    private void updateCameraPosition()
    {
        // Carries only the plane's translation since the last frame; rotation is not copied.
        var dis = thisTransform.position - planeLastPosition;
        cameraOffsetTF.position += dis;
        planeLastPosition = thisTransform.position;
    }

    protected override bool canDoNextAerobatic()
    {
        //  z轴位移需要满足距离
        if (cameraAero.localPosition.z >= aeroCameraStep4InitPos.z * canDoNextAeroPosZ)
        {
            return true;
        }

        return false;
    }

    //  在翻滚过程中结束
    private void ResetAfterFlipFlop()
    {
        //  复位原本特技摄像机的zoomcamera
        zoomCameraCombine.ResetZoomCameraRight();
        //  复位重力和浮力
        playerControl.flyControl.ResetGravityParams();
        //  设置程序
        playerControl.SetSpecialReset();
        //  设置摇杆控制
        ControlInputMgr.Inst.Output = Vector2.zero;
    }

    //  把值全部正常设置一遍
    private void ClearAllUsedViriable()
    {
        // Resets the stage clocks and the accumulated angles and offsets; tempV,
        // cameraStep2EndRotY and aeroCameraStep3FirstPos are not cleared here.
        step1UsedTime = 0;
        step2UsedTime = 0;
        step3UsedTime = 0;
        step4UsedTime = 0;
        planeStep1And2Roted = Vector3.zero;
        cameraStep1And2And3Roted = Vector3.zero;
        aeroCameraStep1And2Posed = Vector3.zero;
        aerocameraStep3Posed = Vector3.zero;
        planeStep3Roted = Vector3.zero;
    }

    //  特技终止
    public override void ResetEnd(bool normalEnd)
    {
        // Both paths clear the counters, stop the camera reset and clear AerobaticLastStep; only a
        // normal end snaps the aero camera to zero.
        ClearAllUsedViriable();
        //  停止相机行为
        Messenger.Broadcast("StopResetCameraAero");
        //  正常结束，让归零
        if (normalEnd)
        {
            //  让ae回到正常归零
            cameraAero.localPosition = Vector3.zero;
        }

        playerControl.AerobaticLastStep = false;
    }
}
