/*
 * Runs the player plane's throttle. Pressing speed-up or speed-down sets a target speed, a target
 * camera zoom and a ramp duration. Each frame, OnUpdate eases playerSpeed and the camera zoom
 * toward that target, moves engine volume and pitch, changes the turn rate, toggles speed lines
 * and adds a smoothed gravity term taken from the nose pitch. StartOfSpeedControl must run before
 * anything else, because it fetches the collaborating components from ExecuteOrder and derives the
 * speed limits. SpeedUpAction, SpeedDownAction and the laser debuff handlers only write ramp
 * state, which OnUpdate later consumes through RetrieveFirstStep and RetrieveLastStep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.CfgData;
using Dravinix.ObscuredTypes;
using YooAsset;
using Dravinix.Base;

public class SpeedControl : MonoBehaviour
{
    /// <summary>
    /// Read live from the plane config on every access. When the nose is above the horizon,
    /// OnUpdate subtracts it from gravityArg, so a larger value shrinks the climb slowdown.
    /// </summary>
    [SerializeField]
    Dravinix.ObscuredTypes.ObscuredFloat SpeedScaleOnClimb
    {
        get
        {
            return playerPlaneAction.PlaneProperty.SpeedScaleOnClimb;
        }
    }
    /// <summary>
    /// ReduceEnergy multiplies the drain by (1 - this value). For example, 0.25 leaves 75% of the
    /// drain and 1 removes it entirely.
    /// </summary>
    [SerializeField]
    Dravinix.ObscuredTypes.ObscuredFloat EnergyConsumeSubScaleOnAcc
    {
        get
        {
            return playerPlaneAction.PlaneProperty.EnergyConsumeSubScaleOnAcc;
        }
    }

    public Dravinix.ObscuredTypes.ObscuredFloat NormalSpeed;

    /// <summary>
    /// Extra turn rate added to both rotateSpeed axes while speed-down is held, through
    /// IncreaseRotateSpeed; for example 40 + 10 = 50.
    /// </summary>
    public Dravinix.ObscuredTypes.ObscuredFloat addRotateSpeed = 10;
    /// <summary>
    /// Overwritten in StartOfSpeedControl. It sets how fast the field of view lerps back to normal
    /// after a button is released.
    /// </summary>
    public float fieldViewRatio = 1f;
    /// <summary>
    /// Rate in speed units per second that converts a speed gap into ramp time. StartOfSpeedControl
    /// overwrites it with originSpeed * 0.5 * Acceleration; for example 200 * 0.5 * 0.5 = 50, so a
    /// gap of 100 takes 2 s.
    /// </summary>
    private float adjustSpeedAcc = 75f;
    /// <summary>
    /// Per-axis angular frequencies of the camera shake in SpeedUpCameraMove. A vector whose
    /// sqrMagnitude is below 1 turns the shake off.
    /// </summary>
    public Vector3 cameraMove = new Vector3(15f, 20, 25f);
    public float cameraMoveTime = 0.75f;
    private Dravinix.ObscuredTypes.ObscuredFloat gravityArg = 0.2f;
    private Dravinix.ObscuredTypes.ObscuredFloat gravitySpeed = 0f;
    /// <summary>
    /// Both flags true means no throttle button is held, and OnUpdate then returns the plane to
    /// cruise speed.
    /// </summary>
    private bool isDownReleased = true;
    private bool isUpReleased = true;
    public Dravinix.ObscuredTypes.ObscuredFloat baseMaxSpeed = 0;
    public Dravinix.ObscuredTypes.ObscuredFloat baseMinSpeed = 0;
    public Dravinix.ObscuredTypes.ObscuredFloat maxSpeed = 0;
    /// <summary>
    /// Set to config MinSpeed * (1 - SpeedDownScaleOnDecelerate). For example, 150 with 0.2 gives
    /// 120.
    /// </summary>
    public Dravinix.ObscuredTypes.ObscuredFloat minSpeed = 0;
    /// <summary>
    /// Cruise speed that every release and every empty-energy event ramps back to.
    /// </summary>
    public Dravinix.ObscuredTypes.ObscuredFloat originSpeed = 0;
    private Dravinix.ObscuredTypes.ObscuredFloat rotateSpeedAdjustTime = 0.6f;
    private Dravinix.ObscuredTypes.ObscuredFloat rotateSpeedUpTime = 1f;
    private Vector3 rotateSpeedVelocity = Vector3.zero;

    /// <summary>
    /// Current eased speed without the gravity term; GetSpeed adds that term.
    /// </summary>
    public Dravinix.ObscuredTypes.ObscuredFloat playerSpeed = 180f;
    public Dravinix.ObscuredTypes.ObscuredVector3 rotateSpeed = new Vector3(40f, 40, 0f);
    public Dravinix.ObscuredTypes.ObscuredVector3 originRotateSpeed = new Vector3(40f, 40, 0f);
    /// <summary>
    /// Kept equal to rotateSpeed on x and y every time either one changes.
    /// </summary>
    public Dravinix.ObscuredTypes.ObscuredVector3 gravityRotateSpeed = Vector3.zero;

    /// <summary>
    /// These six ramp fields describe one ramp, from adjustSpeedStartSpeed and
    /// adjustStartZoomForward at adjustSpeedStartTime to adjustSpeed and adjustEndZoomForward over
    /// adjustSpeedNeedTime. The press and release handlers always set them together, and
    /// RetrieveFirstStep interpolates between them.
    /// </summary>
    private float adjustEndZoomForward;
    private float adjustSpeed;
    private float adjustSpeedNeedTime;
    private float adjustSpeedStartSpeed;
    private float adjustSpeedStartTime;
    private float adjustStartZoomForward;
    /// <summary>
    /// Raw gravity target for the current frame. The CurrentGravitySpeed property smooths toward
    /// it.
    /// </summary>
    public float currentGravitySpeed;
    private float currentGravitySpeedVec;
    public AudioSource FlyAudioSource;
    public bool isSpeedUp;
    public bool isSpeedDown;
    /// <summary>
    /// Engine volume captured once at start. All audio targets are offsets from it.
    /// </summary>
    private float orgPlaneVolome;
    private float pitchVelocity;
    private PlayerControl5 playerControl;
    private PlayerPlaneAction playerPlaneAction;
    /// <summary>
    /// Time left for the SmoothDamp tail. A value of zero or below makes RetrieveLastStep recompute
    /// it as gap / adjustSpeedAcc.
    /// </summary>
    private float retrieveLastNeedTime;
    public enum SpeedControlType
    {
        none,
        speedUp,
        speedDown
    }
    /// <summary>
    /// Records the last button pressed. Releasing a button does not reset it, which lets OnUpdate
    /// know which state to return from.
    /// </summary>
    private SpeedControlType speedControlType = SpeedControlType.none;
    private SpeedLineManager speedLineManager;
    private float speedVelocity;
    private float volumeVelocity;
    private ZoomCameraCombine zoomCameraCombine;
    private float zoomForwardVelocity;

    /// <summary>
    /// Requires an ExecuteOrder on the same GameObject and an assigned FlyAudioSource. The
    /// collaborators are fetched before the config is read, because the config comes from
    /// playerPlaneAction.
    /// </summary>
    public void StartOfSpeedControl()
    {
        isSpeedUp = false;
        isSpeedDown = false;
        isUpReleased = true;
        isDownReleased = true;

        speedVelocity = 0f;
        zoomForwardVelocity = 0f;
        volumeVelocity = 0f;
        pitchVelocity = 0f;
        currentGravitySpeedVec = 0f;
        rotateSpeedVelocity = Vector3.zero;

        rotateSpeedUpTime = 0.6f;
        rotateSpeedAdjustTime = 0.6f;

        speedControlType = SpeedControlType.none;

        var execute = transform.GetComponent<ExecuteOrder>();
        playerControl = execute.playerControl;
        zoomCameraCombine = execute.zoomCameraCombine;
        playerPlaneAction = execute.playerPlaneAction;

        // Captured before any speed change touches the audio source, so it holds the resting
        // volume.
        orgPlaneVolome = FlyAudioSource.volume;

        speedLineManager = execute.speedLineManager;

        var config = playerPlaneAction.PlaneProperty;
        maxSpeed = config.MaxSpeed;
        minSpeed = config.MinSpeed * (1 - config.SpeedDownScaleOnDecelerate);
        originSpeed = config.NormalSpeed;

        // Grows with the cube of the turn rate. For example, RotateSpeed 60 gives 216000 * 5 /
        // 129600 ≈ 8.33.
        fieldViewRatio = Mathf.Pow((float)config.RotateSpeed, 3) * 5f / 129600.0f;

        //建议油门变化时间与转弯速度公式
        adjustSpeedAcc = (float)originSpeed * 0.5f * (float)config.Acceleration;

        // Needs playerPlaneAction, which was assigned above.
        InitAgilityData();

        gravityArg = Dravinix.CfgDataCollection.GetAppCfgData().GravityArg;
    }

    /// <summary>
    /// Re-derives the limits after the plane config changes. It leaves playerSpeed and any running
    /// ramp alone, although RetrieveFirstStep clamps to the new limits on its next frame.
    /// </summary>
    public void UpdateOfSpeedControl()
    {
        var config = playerPlaneAction.PlaneProperty;
        maxSpeed = config.MaxSpeed;
        minSpeed = config.MinSpeed * (1 - config.SpeedDownScaleOnDecelerate);
        originSpeed = config.NormalSpeed;

        //建议油门变化时间与转弯速度公式
        adjustSpeedAcc = (float)originSpeed * 0.5f * (float)config.Acceleration;
    }

    /// <summary>
    /// Snaps the speed and turn rates back to the config values, discarding any boost in progress.
    /// </summary>
    public void InitAgilityData()
    {
        NormalSpeed = playerSpeed = playerPlaneAction.PlaneProperty.NormalSpeed;
        originRotateSpeed.x = originRotateSpeed.y = playerPlaneAction.PlaneProperty.RotateSpeed;
        rotateSpeed = originRotateSpeed;
        gravityRotateSpeed.x = rotateSpeed.x;
        gravityRotateSpeed.y = rotateSpeed.y;
    }

    /// <summary>
    /// Clears the button state and restores the audio. It does not change playerSpeed, the ramp or
    /// speedControlType.
    /// </summary>
    public void ResetSpeedStatus()
    {
        isSpeedUp = false;
        isSpeedDown = false;
        isUpReleased = true;
        isDownReleased = true;

        if (FlyAudioSource != null)
        {
            volumeVelocity = 0;
            pitchVelocity = 0;
            FlyAudioSource.volume = orgPlaneVolome;
            FlyAudioSource.pitch = 1;
        }

        if (speedLineManager != null)
        {
            speedLineManager.StopSpeedLine();
        }
    }

    /// <summary>
    /// Take-off and landing variant of speed-up: it drains energy and shifts the audio over a fixed
    /// 3 s, but leaves the speed to terrain code.
    /// </summary>
    void SpeedUpOnShip()
    {
        Messenger.Broadcast("InUpSpeed");

        ReduceEnergy();

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, orgPlaneVolome, ref volumeVelocity, 3);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 2.5f, ref pitchVelocity, 3);
    }

    void SpeedDownOnShip()
    {
        Messenger.Broadcast("InDownSpeed");

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, 0, ref volumeVelocity, 2);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 0.8f, ref pitchVelocity, 2);
    }

    /// <summary>
    /// Always follows the eased curve, so the full ramp runs. Audio moves toward the resting volume
    /// + 0.6 and pitch 2.5 over the ramp duration.
    /// </summary>
    void SpeedUp()
    {
        var easeType = playerControl.GetFlyCtrParams().speedControlUpEaseType;
        UpdateZoomCameraPosAndPlaySpeed(false, easeType);

        Messenger.Broadcast("InUpSpeed");

        ReduceEnergy();

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, orgPlaneVolome + 0.6f, ref volumeVelocity,
            adjustSpeedNeedTime);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 2.5f, ref pitchVelocity, adjustSpeedNeedTime);
    }

    void SpeedDown()
    {
        var easeType = playerControl.GetFlyCtrParams().speedControlDownEaseType;
        UpdateZoomCameraPosAndPlaySpeed(false, easeType);

        Messenger.Broadcast("InDownSpeed");

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, orgPlaneVolome - 0.1f, ref volumeVelocity,
            adjustSpeedNeedTime);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 0.8f, ref pitchVelocity, adjustSpeedNeedTime);
    }

    /// <summary>
    /// Passes true, so once within 20 of the target it hands over to RetrieveLastStep's SmoothDamp.
    /// </summary>
    void RetrieveFromUpSpeed()
    {
        var easeType = playerControl.GetFlyCtrParams().speedControlUpRetEaseType;
        UpdateZoomCameraPosAndPlaySpeed(true, easeType);

        Messenger.Broadcast("InAdjustSpeed");

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, orgPlaneVolome, ref volumeVelocity,
            adjustSpeedNeedTime);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 1f, ref pitchVelocity, adjustSpeedNeedTime);
    }

    /// <summary>
    /// Passes false, so the whole return stays on the eased curve.
    /// </summary>
    void RetrieveFromDownSpeed()
    {
        var easeType = playerControl.GetFlyCtrParams().speedControlDownEaseType;
        UpdateZoomCameraPosAndPlaySpeed(false, easeType);

        Messenger.Broadcast("InAdjustSpeed");

        FlyAudioSource.volume = Mathf.SmoothDamp(FlyAudioSource.volume, orgPlaneVolome, ref volumeVelocity,
            adjustSpeedNeedTime);
        FlyAudioSource.pitch = Mathf.SmoothDamp(FlyAudioSource.pitch, 1f, ref pitchVelocity, adjustSpeedNeedTime);
    }

    bool _isUnderTakeOffAndLandControl = false;
    /// <summary>
    /// Does nothing under take-off or landing control. Otherwise it smooths both turn axes toward
    /// the base rate plus addRotateSpeed.
    /// </summary>
    void IncreaseRotateSpeed()
    {
        if (_isUnderTakeOffAndLandControl)
            return;

        rotateSpeed.x = Mathf.SmoothDamp(rotateSpeed.x, originRotateSpeed.x + addRotateSpeed, ref rotateSpeedVelocity.x,
            rotateSpeedUpTime);
        rotateSpeed.y = Mathf.SmoothDamp(rotateSpeed.y, originRotateSpeed.y + addRotateSpeed, ref rotateSpeedVelocity.y,
            rotateSpeedUpTime);
        gravityRotateSpeed.x = rotateSpeed.x;
        gravityRotateSpeed.y = rotateSpeed.y;
    }

    /// <summary>
    /// For example, with a target of 200, a speed of 230 (gap 30) uses the eased curve, while 215
    /// (gap 15) switches to the SmoothDamp tail.
    /// </summary>
    void UpdateZoomCameraPosAndPlaySpeed(bool needRetLastStep, EasingCurvesUtil.EaseType easeType)
    {
        if (needRetLastStep)
        {
            if (Mathf.Abs(playerSpeed - adjustSpeed) >= 20f)
            {
                RetrieveFirstStep(easeType);
            }
            else
            {
                RetrieveLastStep();
            }
        }
        else
        {
            RetrieveFirstStep(easeType);
        }
    }

    /// <summary>
    /// Interpolates by elapsed fraction. For example, a start at 10 s with a need of 2 s gives
    /// ratio 0.5 at 11 s. The target is clamped to the current limits every frame.
    /// </summary>
    void RetrieveFirstStep(EasingCurvesUtil.EaseType easeType)
    {
        var passTime = Time.time - adjustSpeedStartTime;
        var ratio = passTime / adjustSpeedNeedTime;
        ratio = Mathf.Clamp01(ratio);

        var lastZoomForward = zoomCameraCombine.CurrentZoomForward;
        var lastPlayerSpeed = playerSpeed;

        playerSpeed = (float)EasingCurvesUtil.Easing(adjustSpeedStartSpeed, Mathf.Clamp(adjustSpeed, minSpeed, maxSpeed), ratio, easeType);
        zoomCameraCombine.CurrentZoomForward = EasingCurvesUtil.Easing(adjustStartZoomForward, adjustEndZoomForward, ratio, easeType);

        // Per-frame velocities are stored so that RetrieveLastStep's SmoothDamp continues from the
        // curve's current rate instead of from rest.
        zoomForwardVelocity = (zoomCameraCombine.CurrentZoomForward - lastZoomForward) / Time.deltaTime;
        speedVelocity = ((float)playerSpeed - (float)lastPlayerSpeed) / Time.deltaTime;

        // Goes negative once the ramp's time is used up, which forces RetrieveLastStep to
        // recompute it.
        retrieveLastNeedTime = adjustSpeedNeedTime - passTime;
    }

    /// <summary>
    /// For example, a gap of 15 at adjustSpeedAcc 50 gives a 0.3 s tail.
    /// </summary>
    void RetrieveLastStep()
    {
        if (retrieveLastNeedTime <= 0f)
        {
            retrieveLastNeedTime = Mathf.Abs(playerSpeed - adjustSpeed) / adjustSpeedAcc;
        }
        zoomCameraCombine.CurrentZoomForward = Mathf.SmoothDamp(zoomCameraCombine.CurrentZoomForward,
            adjustEndZoomForward, ref zoomForwardVelocity, retrieveLastNeedTime);
        playerSpeed = Mathf.SmoothDamp(playerSpeed, Mathf.Clamp(adjustSpeed, minSpeed, maxSpeed), ref speedVelocity,
            retrieveLastNeedTime);
    }

    void RetrieveRotateSpeed()
    {
        rotateSpeed.x = Mathf.SmoothDamp(rotateSpeed.x, originRotateSpeed.x, ref rotateSpeedVelocity.x,
            rotateSpeedAdjustTime);
        rotateSpeed.y = Mathf.SmoothDamp(rotateSpeed.y, originRotateSpeed.y, ref rotateSpeedVelocity.y,
            rotateSpeedAdjustTime);
        gravityRotateSpeed.x = rotateSpeed.x;
        gravityRotateSpeed.y = rotateSpeed.y;
    }

    /// <summary>
    /// Drains energy at SpeedUpConsumption * (1 - sub) per second; for example 10 with 0.2 gives 8
    /// per second. When energy is empty, it forces both buttons to released and, outside take-off,
    /// starts a ramp back to cruise. speedControlType stays speedUp, so OnUpdate then runs
    /// RetrieveFromUpSpeed.
    /// </summary>
    void ReduceEnergy()
    {
        var actionComponent = playerPlaneAction;
        actionComponent.NowEnergy -= Time.deltaTime * Dravinix.CfgDataCollection.GetAppCfgData().SpeedUpConsumption * (1 - EnergyConsumeSubScaleOnAcc);

        if (actionComponent.NowEnergy <= 0f)
        {
            isSpeedUp = false;
            isUpReleased = true;
            isDownReleased = true;
            if (!_isUnderTakeOffAndLandControl)
            {
                adjustSpeed = originSpeed;
                adjustEndZoomForward = 0f;
                adjustSpeedStartTime = Time.time;
                adjustSpeedStartSpeed = playerSpeed;
                adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
                adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;
                // Gives the ramp at least one smoothed frame, so the elapsed/need division in
                // RetrieveFirstStep never divides by zero when the speed already equals the
                // target.
                adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                    ? Time.smoothDeltaTime
                    : adjustSpeedNeedTime;

                retrieveLastNeedTime = 0;
                speedVelocity = 0f;
            }
        }
    }

    /// <summary>
    /// Decaying sinusoidal camera wobble. The amplitude falls linearly from 1 degree to 0 over
    /// cameraMoveTime; for example 0.375 s of 0.75 s gives 0.5. During the enter animation it waits
    /// only one frame. Aerobatics abort the wobble, and it overwrites the camera's local rotation
    /// every frame.
    /// </summary>
    IEnumerator SpeedUpCameraMove()
    {
        if (cameraMove.sqrMagnitude < 1f)
            yield break;
        if (Dravinix.MonoSingleton<Dravinix.EnterAnimMgr>.Inst.IsPlaying)
            yield return null;

        if (Dravinix.MonoSingletonAC<Photon.GameRoomMgr>.Inst.FinishLoadBattlefield && Dravinix.MonoSingleton<BattlefieldUnitsMgr>.Inst.Player != null && !playerControl.IsAerobatic)
        {
            for (var passTime = 0f; passTime < cameraMoveTime; passTime += Time.deltaTime)
            {
                if (playerControl.IsAerobatic)
                    yield break;

                var magnitude = Mathf.Lerp(1f, 0f, passTime / cameraMoveTime);
                var x = magnitude * Mathf.Sin(passTime * cameraMove.x);
                var y = magnitude * Mathf.Sin(passTime * cameraMove.y);
                var z = magnitude * Mathf.Sin(passTime * cameraMove.z);
                Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera.transform.localEulerAngles = new Vector3(
                    x, y, z);
                yield return null;
            }
        }
    }
    /// <summary>
    /// Smoothed gravity contribution. It is held at 0 under take-off or landing control.
    /// </summary>
    public float CurrentGravitySpeed { get; private set; }

    public float GetSpeed()
    {
        return (float)playerSpeed + CurrentGravitySpeed;
    }

    /// <summary>
    /// Each frame, the take-off state is refreshed before anything reads it. Loop aerobatics freeze
    /// the speed. Take-off hands the speed to terrain code. Otherwise the method applies gravity
    /// and then either returns to cruise or keeps pushing toward the held button's target.
    /// </summary>
    public void OnUpdate()
    {
        _isUnderTakeOffAndLandControl = playerControl.takeOffControl != null && playerControl.takeOffControl.InControlling;

        if (Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera == Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.BombCamera)
        {
            StopSpeedUpEffect();
        }

        // During a loop, the ramp clock restarts from the current speed every frame, so when the
        // loop ends the ramp begins fresh instead of jumping ahead.
        if (playerControl.IsAerobatic && playerControl.AerobaticType == AerobaticType.Loop && !playerControl.AerobaticLastStep)
        {
            StopSpeedUpEffect();
            adjustSpeedStartTime = Time.time;
            adjustSpeedStartSpeed = playerSpeed;
            adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
            adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;
            adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime ? Time.smoothDeltaTime : adjustSpeedNeedTime;
            return;
        }

        if (_isUnderTakeOffAndLandControl)
        {
            CurrentGravitySpeed = 0;
            if (isUpReleased && isDownReleased)
            {
                StopSpeedUpEffect();
                Messenger.Broadcast("InAdjustSpeed");
            }
            else if (speedControlType == SpeedControlType.speedUp)
            {
                SpeedUpOnShip();
                if (!playerControl.IsAerobatic)
                {
                    StartSpeedUpEffect();
                }
                else
                {
                    StopSpeedUpEffect();
                }
            }
            else if (speedControlType == SpeedControlType.speedDown)
            {
                SpeedDownOnShip();
                StopSpeedUpEffect();
            }
            // Runs after the audio and effects and may change playerSpeed in place.
            playerControl.takeOffControl.SpeedChangeOnTerrain(ref playerSpeed);
        }
        else
        {
            // Measures nose pitch relative to level. Level gives 0, straight up gives -90 and
            // straight down gives 90.
            var angle = Vector3.Angle(transform.forward, Vector3.up);
            angle = angle - 90f;
            if (angle < 0)
            {
                gravitySpeed = playerSpeed * (gravityArg - SpeedScaleOnClimb);
            }
            else
            {
                gravitySpeed = playerSpeed * gravityArg;
            }

            // For example, at speed 200 with gravityArg 0.2, a 45° dive adds 40 / 90 * 45 = 20.
            // With SpeedScaleOnClimb 0.1, a 45° climb adds 20 / 90 * -45 = -10.
            currentGravitySpeed = (float)gravitySpeed / 90f * angle;
            CurrentGravitySpeed =
                Mathf.SmoothDamp(CurrentGravitySpeed, currentGravitySpeed, ref currentGravitySpeedVec, 0.5f);

            // No button is held: ease back to cruise, restore the turn rate and drift the field of
            // view back to normal.
            if (isUpReleased && isDownReleased)
            {
                if (speedControlType == SpeedControlType.speedUp)
                {
                    RetrieveFromUpSpeed();
                    RetrieveRotateSpeed();

                    Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera.fieldOfView = Mathf.Lerp(Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera.fieldOfView,
                        Dravinix.MiscData.NormalFieldView, Time.deltaTime * fieldViewRatio * 0.5f);
                }
                else if (speedControlType == SpeedControlType.speedDown)
                {
                    RetrieveFromDownSpeed();
                    RetrieveRotateSpeed();
                    Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera.fieldOfView = Mathf.Lerp(Dravinix.MonoSingleton<Dravinix.CameraManager>.Inst.CurrentCamera.fieldOfView,
                        Dravinix.MiscData.NormalFieldView, Time.deltaTime * fieldViewRatio * 0.5f);
                }

                StopSpeedUpEffect();
                return;
            }

            if (speedControlType == SpeedControlType.speedUp)
            {
                SpeedUp();
                if (!playerControl.IsAerobatic)
                {
                    StartSpeedUpEffect();
                }
                else
                {
                    StopSpeedUpEffect();
                }
            }
            else if (speedControlType == SpeedControlType.speedDown)
            {
                SpeedDown();
                // Only speed-down raises the turn rate while held; speed-up leaves it unchanged
                // here.
                IncreaseRotateSpeed();
                StopSpeedUpEffect();
            }
        }
    }

    /// <summary>
    /// A press targets minSpeed with maximum zoom. Any excess above cruise is weighted by
    /// speedControlExceedTimePro. For example, speed 250, cruise 200, min 120, rate 50 and pro 0.5
    /// give 0.5 + 1.6 = 2.1 s. A release returns to cruise only when speed-up is also released.
    /// </summary>
    public void SpeedDownAction(bool isPress)
    {
        if (isPress)
        {
            isDownReleased = false;

            speedControlType = SpeedControlType.speedDown;
            isSpeedUp = false;
            isSpeedDown = true;
            if (!_isUnderTakeOffAndLandControl)
            {
                adjustSpeed = minSpeed;
                adjustEndZoomForward = zoomCameraCombine.ZoomForwardMax;

                if (playerSpeed > originSpeed)
                {
                    var proTime = playerControl.GetFlyCtrParams().speedControlExceedTimePro;
                    adjustSpeedNeedTime = proTime * (playerSpeed - originSpeed) / adjustSpeedAcc;
                    adjustSpeedNeedTime += (originSpeed - adjustSpeed) / adjustSpeedAcc;
                }
                else
                {
                    adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;
                }

                adjustSpeedStartTime = Time.time;
                adjustSpeedStartSpeed = playerSpeed;
                adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
                adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                    ? Time.smoothDeltaTime
                    : adjustSpeedNeedTime;
            }
        }
        else
        {
            isDownReleased = true;
            if (isUpReleased)
            {
                zoomCameraCombine.CameraZoomVelocity.z = 0f;
                isSpeedDown = false;
                if (!_isUnderTakeOffAndLandControl)
                {
                    adjustSpeed = originSpeed;
                    adjustEndZoomForward = 0f;

                    adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;

                    adjustSpeedStartTime = Time.time;
                    adjustSpeedStartSpeed = playerSpeed;
                    adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
                    adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                        ? Time.smoothDeltaTime
                        : adjustSpeedNeedTime;
                }
            }
        }

        // Makes RetrieveLastStep recompute its time and restarts SmoothDamp from rest after any
        // press or release.
        retrieveLastNeedTime = 0;
        speedVelocity = 0f;
    }

    /// <summary>
    /// A press targets maxSpeed with minimum zoom and starts the camera wobble. For example, speed
    /// 150, cruise 200, max 300, rate 50 and pro 0.5 give 0.5 + 2 = 2.5 s. A release returns to
    /// cruise only when speed-down is also released.
    /// </summary>
    public void SpeedUpAction(bool isPress)
    {
        if (isPress)
        {
            isUpReleased = false;
            speedControlType = SpeedControlType.speedUp;
            isSpeedUp = true;
            isSpeedDown = false;
            if (!_isUnderTakeOffAndLandControl)
            {
                StartCoroutine(SpeedUpCameraMove());

                adjustSpeed = maxSpeed;

                adjustEndZoomForward = zoomCameraCombine.ZoomForwardMin;

                if (playerSpeed < originSpeed)
                {
                    var proTime = playerControl.GetFlyCtrParams().speedControlExceedTimePro;
                    adjustSpeedNeedTime = proTime * (originSpeed - playerSpeed) / adjustSpeedAcc;
                    adjustSpeedNeedTime += (adjustSpeed - originSpeed) / adjustSpeedAcc;
                }
                else
                {
                    adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;
                }

                adjustSpeedStartTime = Time.time;
                adjustSpeedStartSpeed = playerSpeed;
                adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
                adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                    ? Time.smoothDeltaTime
                    : adjustSpeedNeedTime;
            }
        }
        else
        {
            isUpReleased = true;
            if (isDownReleased)
            {
                zoomCameraCombine.CameraZoomVelocity.z = 0f;
                isSpeedUp = false;
                if (!_isUnderTakeOffAndLandControl)
                {
                    adjustSpeed = originSpeed;
                    adjustEndZoomForward = 0f;

                    adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;

                    adjustSpeedStartTime = Time.time;
                    adjustSpeedStartSpeed = playerSpeed;
                    adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
                    adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                        ? Time.smoothDeltaTime
                        : adjustSpeedNeedTime;
                }
            }
        }

        retrieveLastNeedTime = 0;
        speedVelocity = 0f;
    }

    /// <summary>
    /// Begins the lines only when they are inactive, so calling this every frame does not restart
    /// them.
    /// </summary>
    void StartSpeedUpEffect()
    {
        if (playerControl.IsAerobatic)
        {
            StopSpeedUpEffect();
            return;
        }

        if (speedLineManager != null && !speedLineManager.isActive)
            speedLineManager.BeginSpeedLine();
    }

    void StopSpeedUpEffect()
    {
        if (speedLineManager != null && speedLineManager.isActive)
            speedLineManager.StopSpeedLine();
    }

    /// <summary>
    /// Applies only when no button is held. It ramps to cruise with maximum zoom under speedDown.
    /// The second time term is zero because adjustSpeed equals originSpeed. The release flags stay
    /// true, so OnUpdate takes the return path through RetrieveFromDownSpeed.
    /// </summary>
    public void OnLaserDeBuffStart()
    {
        if (!isSpeedDown && !isSpeedUp)
        {
            speedControlType = SpeedControlType.speedDown;
            adjustSpeed = originSpeed;
            adjustEndZoomForward = zoomCameraCombine.ZoomForwardMax;

            if (playerSpeed > originSpeed)
            {
                var proTime = playerControl.GetFlyCtrParams().speedControlExceedTimePro;
                adjustSpeedNeedTime = proTime * (playerSpeed - originSpeed) / adjustSpeedAcc;
                adjustSpeedNeedTime += (originSpeed - adjustSpeed) / adjustSpeedAcc;
            }
            else
            {
                adjustSpeedNeedTime = Mathf.Abs(adjustSpeed - playerSpeed) / adjustSpeedAcc;
            }

            adjustSpeedStartTime = Time.time;
            adjustSpeedStartSpeed = playerSpeed;
            adjustStartZoomForward = zoomCameraCombine.CurrentZoomForward;
            adjustSpeedNeedTime = adjustSpeedNeedTime <= Time.smoothDeltaTime
                ? Time.smoothDeltaTime
                : adjustSpeedNeedTime;
        }
    }

    /// <summary>
    /// With no button held, this behaves like releasing speed-down and ramps to cruise with zoom 0.
    /// With a button held, it restores that button's target without restarting the ramp clock.
    /// </summary>
    public void OnLaserDeBuffEnd()
    {
        if (!isSpeedDown && !isSpeedUp)
        {
            speedControlType = SpeedControlType.speedDown;
            SpeedDownAction(false);
        }
        else if (isSpeedUp)
        {
            adjustSpeed = maxSpeed;
        }
        else if (isSpeedDown)
        {
            adjustSpeed = minSpeed;
        }
    }
}
