/*
 * Performs a timed three-step sideways roll. Prepare captures the starting camera and model pose
 * and picks a signed lateral speed. Each Update then moves the aircraft sideways and runs
 * whichever step timer is still unfinished, advancing it by Time.smoothDeltaTime. Step 1 holds
 * full lateral speed while the camera slides and yaws out and the model rolls; step 2 eases the
 * lateral speed and brings the camera back. Step 3 unwinds the leftover roll, hands control back
 * once the camera has returned far enough and signals the trail ending. Init must run once before
 * Prepare, and Prepare before each roll.
 */
using UnityEngine;
using System;
using UnityEngine.Profiling;
using Dravinix;
using DG.Tweening;

public class AerobaticHorizRoll : BaseAerobatics
{
    //flip左右横翻飞行过程的各阶段时间*
    private float horizStep1Time = 1.7f;
    /// <summary>
    /// The three step durations are overwritten by CalStepTime in Init and Prepare, so these
    /// defaults do not survive Init.
    /// </summary>
    private float horizStep2Time = 0.3f;
    private float horizStep3Time = 1.3f;

    /// <summary>
    /// Camera target at the end of step 1, from the negated configured step-1 end X and Z; its x
    /// and z also set the thresholds for easing the speed and for ending the roll.
    /// </summary>
    private Vector3 aeroCameraOffset = Vector3.zero;

    /// <summary>
    /// Extra forward push of the camera z during step 2, before step 3 eases z to zero.
    /// </summary>
    private readonly float step2AeroCameraOffsetZ = 2f;

    private float aeroCameraRotYAngle = 10;

    /// <summary>
    /// 736 degrees is two full turns plus 16; step 3 takes the roll modulo 720 and unwinds only the
    /// remaining 16 degrees.
    /// </summary>
    private readonly float horizRollAngleZ = 360 * 2 + 16f;//飞行器机身滚动总角度

    /// <summary>
    /// Fraction of aeroCameraOffset.z that the camera z must reach in step 3 before control is
    /// handed back.
    /// </summary>
    private readonly float canDoNextAeroPosZ = 0.45f;

    /// <summary>
    /// Signed full lateral speed: negative for Horizon_Right, positive otherwise.
    /// </summary>
    private float horizInitSpeed;

    private EasingCurvesUtil.EaseType horizRollHorizSpeedEaseType;

    private float horizonFullSpeed = 60f;

    private float step1usedTime;
    private float step2usedTime;
    private float step3usedTime;

    /// <summary>
    /// Accumulated roll from steps 1 and 2, kept so step 3 can start unwinding from it.
    /// </summary>
    private Vector3 modelStep1And2Rot = Vector3.zero;

    private Vector3 cameraAeroFirstPos = Vector3.zero;
    
    private Vector3 cameraAeroFirstRot = Vector3.zero;

    private Vector3 aeroRotateFirstRot = Vector3.zero;

    /// <summary>
    /// Camera position after the last step-1 frame; steps 2 and 3 ease from it back to the origin.
    /// </summary>
    private Vector3 cameraAeroStep1LastPos = Vector3.zero;

    /// <summary>
    /// Only x is used, as the velocity passed by ref to CameraStep1PosX.
    /// </summary>
    private Vector3 tempV = Vector3.zero;

    /// <summary>
    /// Model bank at Prepare, which scales the step-1 camera distance, and at the end of step 1,
    /// which scales the step-2 camera timing.
    /// </summary>
    private float playerStep1RotZ;
    private float playerStep2RotZ;

    /// <summary>
    /// Current sideways speed applied each frame; ResetEnd sets it to zero.
    /// </summary>
    public float leftSpeed;

    private float horizonBasicSpeed;

    /// <summary>
    /// Cached once per frame so the translation and the step timers use the same delta.
    /// </summary>
    private float smoothDeltaTime;

    /// <summary>
    /// Reads the configured step times, camera offset, camera yaw and easing type once; Prepare
    /// later recomputes the timing from the current plane properties.
    /// </summary>
    public override void Init(ExecuteOrder executeOrderPara)
    {
        base.Init(executeOrderPara);

        horizonBasicSpeed = CfgDataCollection.GetEtcParamCfgData().horizonBasicSpeed;

        // Dividing by aeroTimePro keeps the sideways distance when the motion is shortened: with
        // aeroTimePro 0.5 the speed doubles.
        horizonFullSpeed = horizonBasicSpeed / aeroTimePro;

        CalStepTime();

        aeroCameraOffset = new Vector3(-CfgDataCollection.GetEtcParamCfgData().horizStep1EndX, 0,
            -CfgDataCollection.GetEtcParamCfgData().horizStep1EndZ);
        aeroCameraRotYAngle = CfgDataCollection.GetEtcParamCfgData().horizCameraRotY;

        // Enum.Parse throws if the configured string is not an EaseType name.
        horizRollHorizSpeedEaseType =
            (EasingCurvesUtil.EaseType) Enum.Parse(typeof(EasingCurvesUtil.EaseType),
                CfgDataCollection.GetEtcParamCfgData().horizRollHorizSpeedEaseType);
    }

    /// <summary>
    /// Scales each configured step by aeroTimePro so the three sum to 1/DodgeMotionSpd: steps 1.7,
    /// 0.3 and 1.3 with DodgeMotionSpd 0.5 give aeroTimePro 2/3.3 and steps of about 1.03, 0.18 and
    /// 0.79 seconds.
    /// </summary>
    void CalStepTime()
    {
        horizStep1Time = CalTime(CfgDataCollection.GetEtcParamCfgData().horizStep1Time);
        horizStep2Time = CalTime(CfgDataCollection.GetEtcParamCfgData().horizStep2Time);
        horizStep3Time = CalTime(CfgDataCollection.GetEtcParamCfgData().horizStep3Time);
    }

    /// <summary>
    /// Starts a new roll: resets the flags and timers, recomputes the timing from the current
    /// DodgeMotionSpd, and records the camera and model pose that the step methods interpolate
    /// from.
    /// </summary>
    public void Prepare()
    {
        stateRest = false;
        isSendEndMsg = false;

        ClearAllUsedViriable();

        float aeroMotionTime = 1f / (float) executeOrder.playerPlaneAction.PlaneProperty.DodgeMotionSpd;

        aeroTimePro = aeroMotionTime / basicHorizRollTime;
        
        horizonFullSpeed = horizonBasicSpeed / aeroTimePro;

        CalStepTime();

        // RollStuntRangeAddScale widens the lateral speed; 0.2 makes it 1.2 times
        // horizonFullSpeed.
        var fullSpeed = horizonFullSpeed *
                        (1f + (float) executeOrder.playerPlaneAction.PlaneProperty.RollStuntRangeAddScale);

        horizInitSpeed = playerControl.AerobaticType == AerobaticType.Horizon_Right ? -fullSpeed : fullSpeed;

        leftSpeed = horizInitSpeed;

        tempV = Vector3.zero;

        // Sends the current camera-offset rotation with the step-1 duration to listeners of
        // ResetCameraoffsetTFRot.
        Messenger<Vector3, float, bool>.Broadcast(MessageString.ResetCameraoffsetTFRot.ToString(),
            cameraOffsetTF.localEulerAngles, horizStep1Time, true);

        cameraAeroFirstPos = cameraAero.localPosition;

        playerStep1RotZ = modelTF.localEulerAngles.z;

        // Euler angles read back in 0 to 360; folding values above 180 into negatives lets the
        // interpolations take the short way, so 350 becomes -10.
        aeroRotateFirstRot = aeroRotate.localEulerAngles;
        if (aeroRotateFirstRot.z > 180.0f)
            aeroRotateFirstRot.z -= 360.0f;

        cameraAeroFirstRot = cameraAero.localEulerAngles;
        
        if (cameraAeroFirstRot.y > 180.0f) {
            cameraAeroFirstRot.y -= 360.0f;
        }
    }

    public void Update()
    {
        DoPlayerHorizonRoll();
    }

    /// <summary>
    /// The aircraft drifts sideways by leftSpeed every frame, and the first timer that has not yet
    /// reached its duration picks the step, so each frame belongs to one step.
    /// </summary>
    void DoPlayerHorizonRoll()
    {
        smoothDeltaTime = Time.smoothDeltaTime;
        // Until control is handed back in step 3, the normal flight controls run and forward speed
        // plus gravity speed is applied; after that only the sideways drift remains.
        if (!stateRest)
        {
            flyControl.setGravityMove(Dravinix.MonoSingleton<ControlInputMgr>.Inst.Output, true);
            flyControl.setFighterLocal(Dravinix.MonoSingleton<ControlInputMgr>.Inst.Output, playerControl.maxFighterAngle);
            flyControl.DoGeneralFollow();

            thisTransform.Translate(leftSpeed * smoothDeltaTime, 0,
                (playerControl.speedControl.playerSpeed + playerControl.speedControl.CurrentGravitySpeed) *
                smoothDeltaTime);
        }
        else
        {
            thisTransform.Translate(leftSpeed * smoothDeltaTime, 0,
                0);
        }

        if (step1usedTime < horizStep1Time)
        {
            leftSpeed = horizInitSpeed;

            CameraStep1Position();
            CameraStep1Rot();

            ModelStep1And2Rotate();

            step1usedTime += smoothDeltaTime;

            // The bank at the last step-1 frame decides how fast the camera returns in steps 2 and
            // 3.
            if (step1usedTime >= horizStep1Time)
            {
                playerStep2RotZ = modelTF.localEulerAngles.z;
            }
        }
        else if (step2usedTime < horizStep2Time)
        {
            //飞机左穿速度随时间的插值*
            var t = Mathf.Abs(cameraAero.localPosition.x / aeroCameraOffset.x);

            // t is 1 minus the camera x as a fraction of the step-1 offset, clamped: with the
            // camera at half the offset t is 0.5, and beyond the offset t is 0, the start of the
            // ease from horizInitSpeed to zero.
            t = t >= 1f ? 1 : t;
            t = 1 - t;

            leftSpeed = EasingCurvesUtil.Easing(horizInitSpeed, 0, t, horizRollHorizSpeedEaseType);

            CameraStep2And3Position();
            CameraStep2And3Rot();

            ModelStep1And2Rotate();

            step2usedTime += smoothDeltaTime;
        }
        else if (step3usedTime < horizStep3Time)
        {
            // Same speed easing as step 2, driven by the camera's return toward the origin.
            var t = Mathf.Abs(cameraAero.localPosition.x / aeroCameraOffset.x);

            t = t >= 1f ? 1f : t;
            t = 1f - t;

            leftSpeed = EasingCurvesUtil.Easing(horizInitSpeed, 0, t, horizRollHorizSpeedEaseType);

            ModelStep3Rotate();

            // Hand-back happens once per roll: stateRest guards ResetAfterHozironRoll and also
            // stops the forward translation above.
            if (canDoNextAerobatic())
            {
                if (!stateRest)
                {
                    stateRest = true;
                    ResetAfterHozironRoll();
                }
            }

            // Sent once per roll, guarded by isSendEndMsg, with twice the step-3 duration as the
            // remaining time.
            if (CanSendMsgEndingForTrail())
            {
                if (!isSendEndMsg)
                {
                    isSendEndMsg = true;
                    SendMsgEndingForTrail(playerControl.AerobaticType, horizStep3Time * 2);
                }
            }

            CameraStep2And3Position();
            CameraStep2And3Rot();

            step3usedTime += smoothDeltaTime;
        }
        else
        {
            // 结束单个动作
            ResetEnd(true);

            // All three timers are done: ResetEnd(true) zeroes the timers and snaps the camera
            // back before the end message.
            SendMsgEndForTrail();
        }
    }

    /// <summary>
    /// Rolls the model over steps 1 and 2 combined, easing from the starting roll to
    /// horizRollAngleZ. Adding this frame's delta gives the end-of-frame pose, so the last step-2
    /// frame reaches t = 1 and the full angle.
    /// </summary>
    void ModelStep1And2Rotate()
    {
        var t = (step1usedTime + step2usedTime + Time.smoothDeltaTime) /
                (horizStep1Time + horizStep2Time);

        t = t >= 1 ? 1 : t;

        modelStep1And2Rot.z = EasingCurvesUtil.easeOutQuad(0, (horizRollAngleZ - aeroRotateFirstRot.z), t);

        modelStep1And2Rot.z += aeroRotateFirstRot.z;

        // Right rolls apply the angle as positive z, left rolls as negative.
        if (playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            aeroRotate.localEulerAngles = new Vector3(0, 0, modelStep1And2Rot.z);
        }
        else
        {
            aeroRotate.localEulerAngles = new Vector3(0, 0, -modelStep1And2Rot.z);
        }
    }

    /// <summary>
    /// Eases the roll from the leftover angle back to zero over step 3; 736 modulo 720 is 16, so
    /// the two full turns, which leave the same orientation, are dropped.
    /// </summary>
    void ModelStep3Rotate()
    {
        var modelStep3Rot = Vector3.zero;

        var t = (step3usedTime + Time.smoothDeltaTime) / horizStep3Time;

        t = t >= 1 ? 1 : t;

        modelStep3Rot.z = EasingCurvesUtil.easeOutCubic(modelStep1And2Rot.z % 720, 0, t);

        if (playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            aeroRotate.localEulerAngles = new Vector3(0, 0, modelStep3Rot.z);
        }
        else
        {
            aeroRotate.localEulerAngles = new Vector3(0, 0, -modelStep3Rot.z);
        }
    }


    /// <summary>
    /// Yaws the camera linearly from its starting yaw to aeroCameraRotYAngle over step 1, negated
    /// for a right roll.
    /// </summary>
    void CameraStep1Rot()
    {
        var aeroCameraRotYAngle2 = aeroCameraRotYAngle;

        if (playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            aeroCameraRotYAngle2 = -aeroCameraRotYAngle;
        }
        else
        {
            aeroCameraRotYAngle2 = aeroCameraRotYAngle;
        }

        var eulerAngles = cameraAero.localEulerAngles;

        var t = (step1usedTime + Time.smoothDeltaTime) / horizStep1Time;

        t = t >= 1 ? 1 : t;

        eulerAngles.y = EasingCurvesUtil.linear(0f, (aeroCameraRotYAngle2 - cameraAeroFirstRot.y), t);
        eulerAngles.y += cameraAeroFirstRot.y;

        cameraAero.localEulerAngles = eulerAngles;
    }

    /// <summary>
    /// Moves the camera sideways with CameraStep1PosX and eases z out to aeroCameraOffset.z. The
    /// target minus the starting x is the distance to cover, and position.x accumulates each
    /// frame's displacement.
    /// </summary>
    void CameraStep1Position()
    {
        var position = cameraAero.localPosition;

        if (playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            // The target x is the negated offset for a right roll and the offset itself otherwise,
            // times a bank ratio between 0.666 and 1.
            float distance = -aeroCameraOffset.x * GetHorizXByPlayTempRotZ(1);

            position.x = CameraStep1PosX(distance - cameraAeroFirstPos.x
                , position.x
                , ref tempV.x, step1usedTime, horizStep1Time);
        }
        else
        {
            float distance = aeroCameraOffset.x * GetHorizXByPlayTempRotZ(1);

            position.x = CameraStep1PosX(distance - cameraAeroFirstPos.x
                , position.x
                , ref tempV.x, step1usedTime, horizStep1Time);
        }

        //镜头侧移转身*
        var t = (step1usedTime + Time.smoothDeltaTime) / horizStep1Time;

        t = t >= 1 ? 1 : t;

        position.z = EasingCurvesUtil.easeOutCubic(0, aeroCameraOffset.z - cameraAeroFirstPos.z, t)
                     + cameraAeroFirstPos.z;

        cameraAero.localPosition = position;

        // Saved on every step-1 frame; the final value is where steps 2 and 3 start.
        cameraAeroStep1LastPos = cameraAero.localPosition;
    }

    /// <summary>
    /// Eases the camera yaw from the step-1 angle to zero over steps 2 and 3.
    /// </summary>
    void CameraStep2And3Rot()
    {
        var aeroCameraRotYAngle2 = 0f;

        if (playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            aeroCameraRotYAngle2 = -aeroCameraRotYAngle;
        }
        else
        {
            aeroCameraRotYAngle2 = aeroCameraRotYAngle;
        }

        var eulerAngles = cameraAero.localEulerAngles;

        var t = (step2usedTime + step3usedTime + Time.smoothDeltaTime)
                / (horizStep2Time + horizStep3Time);

        t = t >= 1 ? 1 : t;

        // Scaling by the step-2 ratio (1.2 to 1.6) makes the ease finish early: with 1.2, t2
        // reaches 1 when t is about 0.83.
        var t2 = t * GetHorizXByPlayTempRotZ(2);

        t2 = t2 >= 1 ? 1 : t2;

        eulerAngles.y = EasingCurvesUtil.easeOutQuad(aeroCameraRotYAngle2, 0, t2);

        cameraAero.localEulerAngles = eulerAngles;
    }

    /// <summary>
    /// Returns the camera to the origin over steps 2 and 3: x eases with the same early-finishing
    /// t2 as the yaw, while z first pushes forward and then eases back.
    /// </summary>
    void CameraStep2And3Position()
    {
        var position = cameraAero.localPosition;

        var t = (step2usedTime + step3usedTime + Time.smoothDeltaTime)
                / (horizStep2Time + horizStep3Time);

        t = t >= 1 ? 1 : t;

        var t2 = t * GetHorizXByPlayTempRotZ(2);

        t2 = t2 >= 1 ? 1 : t2;

        position.x = EasingCurvesUtil.easeOutQuart(cameraAeroStep1LastPos.x, 0, t2);

        // step3usedTime is still 0 during step 2, so this tests elapsed step-2 time; z eases in
        // from the step-1 z to step2AeroCameraOffsetZ beyond it.
        if ((step2usedTime + step3usedTime + Time.smoothDeltaTime)
            <= horizStep2Time)
        {
            t = (step2usedTime + step3usedTime + Time.smoothDeltaTime
                ) / horizStep2Time;

            position.z = EasingCurvesUtil.easeInQuad(cameraAeroStep1LastPos.z
                , cameraAeroStep1LastPos.z + step2AeroCameraOffsetZ, t);
        }
        else
        {
            // In step 3, t restarts from 0 and z eases from that pushed value to zero.
            t = (step2usedTime + step3usedTime + Time.smoothDeltaTime - horizStep2Time)
                / horizStep3Time;

            t = t >= 1 ? 1 : t;

            position.z = EasingCurvesUtil.easeOutQuart(
                cameraAeroStep1LastPos.z + step2AeroCameraOffsetZ, 0, t);
        }

        cameraAero.localPosition = position;
    }

    /// <summary>
    /// True once the camera z reaches canDoNextAeroPosZ of the step-1 offset; with offset z -10 the
    /// threshold is -4.5.
    /// </summary>
    protected override bool canDoNextAerobatic()
    {
        if (cameraAero.localPosition.z >=
            aeroCameraOffset.z * canDoNextAeroPosZ)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Integrates a two-phase move: constant speed maxV for the first 60% of needtime, then a
    /// linear slowdown to zero. Each call returns curpos plus the displacement over this frame,
    /// clipped at needtime, so the sum over step 1 equals distance; curV gets the velocity at the
    /// frame's start.
    /// </summary>
    float CameraStep1PosX(float distance, float curpos, ref float curV
        , float usedtime, float needtime)
    {
        float tempRate = 0.6f;
        float speedUpTime = needtime * (tempRate);
        float maintainTime = needtime - speedUpTime;
        // The area under the speed curve, maxV*speedUpTime + maxV*maintainTime/2, equals distance.
        // For distance 1 and needtime 1, maxV = 2/1.6 = 1.25 and a = 3.125, covering 0.75 and then
        // 0.25.
        float maxV = (2.0f * distance) / ((2.0f * speedUpTime) + (maintainTime));
        float a = maxV / (maintainTime);

        float pos = curpos;
        if (usedtime < speedUpTime)
        {
            curV = maxV;

            if (usedtime + Time.smoothDeltaTime <= speedUpTime)
            {
                pos += curV * Time.smoothDeltaTime;
            }
            else
            {
                // A frame crossing the phase boundary is split: constant speed up to the boundary,
                // then decelerated motion for the rest.
                pos += curV * (speedUpTime - usedtime);
                pos += curV * (Time.smoothDeltaTime + usedtime
                               - speedUpTime) - (0.5f * a * Mathf.Pow(
                    Time.smoothDeltaTime + usedtime - speedUpTime, 2));
            }
        }
        else if (usedtime < needtime)
        {
            curV = a * (needtime - usedtime);

            if (usedtime + Time.smoothDeltaTime <= needtime)
            {
                pos += curV * Time.smoothDeltaTime
                       - 0.5f * a * Mathf.Pow(Time.smoothDeltaTime, 2);
            }
            else
            {
                pos += curV * (needtime - usedtime)
                       - 0.5f * a * Mathf.Pow(needtime - usedtime, 2);
            }
        }
        else
        {
            // After needtime nothing moves and curpos is returned.
            curV = 0;
        }

        return pos;
    }

    /// <summary>
    /// True once the camera z passes a fraction of the step-1 offset that depends on how far the
    /// model is banked.
    /// </summary>
    protected bool CanSendMsgEndingForTrail()
    {
        float rate1 = 0.7f;
        float rate2 = 0.01f;
        float rate3 = 0;
        var rot = modelTF.localEulerAngles;

        rot.z = CorrectRot(rot.z);

        if (!IsReverseHozironRoll(rot.z))
        {
            float rotAbs = Mathf.Abs(rot.z);

            // Mathf.Lerp clamps its parameter, so a bank of half maxFighterAngle gives 0.355, and
            // a bank at or beyond it gives 0.7.
            rate3 = Mathf.Lerp(rate2, rate1, rotAbs / playerControl.maxFighterAngle);
        }
        else
        {
            // A bank against the roll direction uses a fixed 0.05.
            rate3 = 0.05f;
        }

        if (cameraAero.localPosition.z
            >= aeroCameraOffset.z * rate3)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Step 1 scales the camera's sideways distance (1 when reverse, down to 0.666 at full bank),
    /// and step 2 scales the return speed (1.2 when reverse, up to 1.6 at full bank); any other
    /// step gives 1.
    /// </summary>
    float GetHorizXByPlayTempRotZ(int step)
    {
        float distanceRatio = 1;

        if (step == 1)
        {
            var rotZ = CorrectRot(playerStep1RotZ);

            if (IsReverseHozironRoll(rotZ))
            {
                distanceRatio = 1f;
            }
            else
            {
                distanceRatio = Mathf.Lerp(1f, 0.666f, Mathf.Abs(rotZ / playerControl.maxFighterAngle));
            }
        }
        else if (step == 2)
        {
            var rotZ = CorrectRot(playerStep2RotZ);

            if (IsReverseHozironRoll(rotZ))
            {
                distanceRatio = 1.2f;
            }
            else
            {
                distanceRatio = Mathf.Lerp(1.2f, 1.6f, Mathf.Abs(rotZ / playerControl.maxFighterAngle));
            }
        }
        else
        {
            distanceRatio = 1f;
        }

        return distanceRatio;
    }

    /// <summary>
    /// Reverse means a bank beyond 5 degrees with the sign opposite the roll: above 5 on a left
    /// roll, or below -5 on a right roll.
    /// </summary>
    bool IsReverseHozironRoll(float rotZ)
    {
        if (rotZ > 5f
            && playerControl.AerobaticType == AerobaticType.Horizon_Left)
        {
            return true;
        }

        if (rotZ < -5f
            && playerControl.AerobaticType == AerobaticType.Horizon_Right)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called once per roll, when stateRest is first set.
    /// </summary>
    void ResetAfterHozironRoll()
    {
        playerControl.SetSpecialReset();
    }

    /// <summary>
    /// Zeroes what a roll accumulates, so the next roll starts at step 1 with no carried velocity
    /// or roll.
    /// </summary>
    void ClearAllUsedViriable()
    {
        step1usedTime = 0;
        step2usedTime = 0;
        step3usedTime = 0;

        tempV = Vector3.zero;

        modelStep1And2Rot = Vector3.zero;
    }

    /// <summary>
    /// With normalEnd false, as the manager passes when cutting a move short, the camera stays
    /// where it is; in both cases lateral speed and AerobaticLastStep are cleared.
    /// </summary>
    public override void ResetEnd(bool normalEnd)
    {
        ClearAllUsedViriable();

        if (normalEnd)
        {
            // 镜头相机重置移动到动作前发生位置
            cameraAero.localPosition = Vector3.zero;

            cameraAero.localEulerAngles = Vector3.zero;
        }
        
        leftSpeed = 0;

        playerControl.AerobaticLastStep = false;
    }
}
