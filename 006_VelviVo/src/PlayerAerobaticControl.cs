/*
 * Listens on the global Messenger for requests to start an aerobatic and for requests that ease
 * four parts of the rig back toward neutral: the camera offset rotation, the aero camera's local
 * pose, the aero rotation, and the fighter rotation with its right zoom offset. Each reset handler
 * records its start values and duration and raises a flag. Update then advances every flagged
 * reset by Time.deltaTime each frame and clears that reset's state once the duration is reached.
 * StartOfSpecialMoveGUI supplies the transforms all of this works on, so it has to run before any
 * message is handled.
 */
using UnityEngine;
using Dravinix;

/// 特技移动控制
/// <summary>
/// 特技控制脚本 由这个脚本控制但不限制其他脚本不响应逻辑。暂时不需要控制,由各个模块自己分清响应于不响应逻辑。
/// 特技控制脚本对外接口为：中断特技的各个参数的归零，
/// </summary>
public class PlayerAerobaticControl : MonoBehaviour
{
    /// <summary>
    /// These references stay null until StartOfSpecialMoveGUI copies them from ExecuteOrder.
    /// </summary>
    private PlayerControl5 playerControl;

    private ExecuteOrder executeOrder;


    private Transform cameraAero;
    private Transform cameraOffsetTF;
    private Transform aeroRotate;
    private Transform fightRotate;
    private ZoomCameraCombine zoomCameraCombine;

    /// <summary>
    /// With a slope of 1 at both keys, the default curve is a straight ramp from (0,0) to (1,1); it
    /// can be reshaped in the Inspector.
    /// </summary>
    public AnimationCurve climbCameraRetrieveRotateSpeedCurve = new AnimationCurve
    {
        keys = new[]
        {
            new Keyframe(0, 0, 0, 1),
            new Keyframe(1, 1, 1, 0),
        }
    };

    public float climbCameraRetrieveMaxRotateSpeed = 210f;

    /// <summary>
    /// Clears every reset's flag and stored angles, which also cancels any reset still in progress.
    /// It then caches the references the handlers and reset steps use, so it has to run before any
    /// subscribed message arrives.
    /// </summary>
    public void StartOfSpecialMoveGUI()
    {
        isNeedResetCameraOffsetTFRot = false;
        initCameraoffsetTFRot = Vector3.zero;
        cameraoffsetResetedRot = Vector3.zero;
        cameraoffsetResetNeedTime = 0f;
        cameraoffsetResetUsedTime = 0f;
        isOnlyRestX = false;
        isNeedResetCameraAero = false;
        cameraAeroResetNeedTime = 0f;
        cameraAeroResetUsedTime = 0f;
        initCameraAeroPos = Vector3.zero;
        initCameraAeroRot = Vector3.zero;
        isNeedResetAeroRotate = false;
        aeroRotateResetNeedTime = 0f;
        aeroRotateResetUsedTime = 0f;
        initAeroRot = Vector3.zero;
        initAeroRoted = Vector3.zero;
        isNeedResetFlyControl = false;
        flyControlResetNeedTime = 0f;
        flyControlResetUsedTime = 0f;
        initFighterRot = Vector3.zero;
        initFighterRoted = Vector3.zero;
        initCurrentZoomRight = 0;

        // ExecuteOrder must sit on this same GameObject, because every other reference is read
        // from it.
        executeOrder = GetComponent<ExecuteOrder>();

        playerControl = executeOrder.playerControl;

        cameraOffsetTF = executeOrder.cameraOffsetTF;

        cameraAero = executeOrder.cameraAero;

        aeroRotate = executeOrder.AeroRotate;

        fightRotate = executeOrder.FightRotate;

        zoomCameraCombine = executeOrder.zoomCameraCombine;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDestroy ties the listeners to the object's lifetime
    /// rather than to its enabled state; Update, which advances the resets, runs only while the
    /// component is enabled.
    /// </summary>
    private void Awake()
    {
        AddListener();
    }

    private void Update()
    {
        // Each flagged reset advances one step per frame, and several can run in the same frame.
        if (isNeedResetCameraOffsetTFRot)
        {
            doResetCamareOffsetTFRot();
        }

        if (isNeedResetCameraAero)
        {
            doResetCameraAero();
        }

        if (isNeedResetAeroRotate)
        {
            doResetAeroRotate();
        }

        if (isNeedResetFlyControl)
        {
            doResetFlyControl();
        }
    }

    private void OnDestroy()
    {
        RemoveListener();
    }

    /// <summary>
    /// Refuses a new aerobatic while autopilot is steering, while one is already playing, or while
    /// takeoff control is active; when takeOffControl is null, only the first two checks apply.
    /// </summary>
    private bool canSpecialMove()
    {
        if (executeOrder.playerAutoPilot.IsAutoPiloting || playerControl.IsAerobatic)
        {
            return false;
        }

        if (playerControl.takeOffControl != null && playerControl.takeOffControl.InControlling)
        {
            return false;
        }

        return true;
    }

    // -----------------------------------------------重置 CameraOffsetTF Rotate -------------------------------------------

    private float cameraoffsetResetNeedTime;
    private float cameraoffsetResetUsedTime;
    private bool isNeedResetCameraOffsetTFRot = false;

    /// <summary>
    /// initCameraoffsetTFRot holds the angles to undo, as supplied by the sender.
    /// cameraoffsetResetedRot holds the eased amount reached on the previous frame, so each frame
    /// rotates only by the change.
    /// </summary>
    private Vector3 initCameraoffsetTFRot = Vector3.zero;
    private Vector3 cameraoffsetResetedRot = Vector3.zero;
    bool isOnlyRestX = false;

    /// <summary>
    /// Samples the easing at the elapsed time before this frame's delta is added, then clears all
    /// its state once the elapsed time reaches the requested duration.
    /// </summary>
    private void doResetCamareOffsetTFRot()
    {
        ResetCameraoffsetTFRot(cameraoffsetResetUsedTime, cameraoffsetResetNeedTime, ref cameraoffsetResetedRot);
        cameraoffsetResetUsedTime += Time.deltaTime;
        if (cameraoffsetResetUsedTime >= cameraoffsetResetNeedTime)
        {
            isNeedResetCameraOffsetTFRot = false;
            cameraoffsetResetUsedTime = 0f;
            cameraoffsetResetNeedTime = 0f;
            initCameraoffsetTFRot = Vector3.zero;
            cameraoffsetResetedRot = Vector3.zero;
            isOnlyRestX = false;
        }
    }

    private void ResetCameraoffsetTFRot(float usedTime, float needTime, ref Vector3 initRot)
    {
        // An x angle of exactly 0 skips the whole step, y and z included, even when those are
        // nonzero.
        if (initCameraoffsetTFRot.x == 0f)
        {
            return;
        }

        float t = usedTime / needTime;
        t = t >= 1f ? 1f : t;
        Vector3 vector3 = Vector3.zero;
        // CorrectRot turns the stored angle into signed degrees, so the easing runs the short way
        // round.
        float x = CorrectRot(initCameraoffsetTFRot.x);
        float tempx = (float) EasingCurvesUtil.easeOutQuad(0f, x, t);
        float tempy = 0;
        float tempz = 0;

        // Previous minus current eased amount is the negative of this frame's progress: if the
        // eased x goes from 10 to 18, the frame rotates by -8 degrees, undoing the offset step by
        // step.
        vector3.x = initRot.x - tempx;

        // When only x is reset, y and z stay 0, both in the delta and in the stored amount.
        if (!isOnlyRestX)
        {
            float y = CorrectRot(initCameraoffsetTFRot.y);
            tempy = (float) EasingCurvesUtil.easeOutQuad(0f, y, t);
            vector3.y = initRot.y - tempy;

            float z = CorrectRot(initCameraoffsetTFRot.z);
            tempz = (float) EasingCurvesUtil.easeOutQuad(0f, z, t);
            vector3.z = initRot.z - tempz;
        }

        // Multiplying on the right applies the delta about the transform's own axes.
        cameraOffsetTF.rotation *= Quaternion.Euler(vector3);
        initRot = new Vector3(tempx, tempy, tempz);
    }

    /// <summary>
    /// The starting angle comes from the message, not from the transform's current pose; a new
    /// request restarts the reset from zero progress.
    /// </summary>
    private void OnResetCameraoffsetTFRot(Vector3 initAngle, float needtime, bool onlyRestX)
    {
        cameraoffsetResetUsedTime = 0;
        cameraoffsetResetNeedTime = needtime;
        initCameraoffsetTFRot = initAngle;
        cameraoffsetResetedRot = Vector3.zero;
        isOnlyRestX = onlyRestX;
        isNeedResetCameraOffsetTFRot = true;
    }

    // --------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------重置CameraAero Rotate -------------------------------------------

    private Vector3 initCameraAeroPos = Vector3.zero;
    private Vector3 initCameraAeroRot = Vector3.zero;
    private float cameraAeroResetNeedTime;
    private float cameraAeroResetUsedTime;
    /// <summary>
    /// Set by OnResetCameraAero and shared by the rotation and position steps of the aero camera
    /// reset.
    /// </summary>
    private EasingCurvesUtil.EaseType easeType;
    private bool isNeedResetCameraAero = false;

    /// <summary>
    /// Both steps sample the same elapsed time before it is advanced, so rotation and position stay
    /// in step.
    /// </summary>
    private void doResetCameraAero()
    {
        ResetCameraAeroRot(cameraAeroResetUsedTime, cameraAeroResetNeedTime);
        ResetCameraAeroPos(cameraAeroResetUsedTime, cameraAeroResetNeedTime);
        cameraAeroResetUsedTime += Time.deltaTime;
        if (cameraAeroResetUsedTime >= cameraAeroResetNeedTime)
        {
            isNeedResetCameraAero = false;
            cameraAeroResetUsedTime = 0f;
            cameraAeroResetNeedTime = 0f;
            initCameraAeroPos = Vector3.zero;
            initCameraAeroRot = Vector3.zero;
        }
    }

    private void ResetCameraAeroRot(float usedTime, float needTime)
    {
        float t = usedTime / needTime;
        t = t >= 1f ? 1f : t;
        // Only the y angle is eased, written absolutely from its start value toward 0; x and z
        // keep whatever the transform has now.
        Vector3 rot = cameraAero.localEulerAngles;
        float y = CorrectRot(initCameraAeroRot.y);
        rot.y = EasingCurvesUtil.Easing(y, 0f, t, easeType);
        cameraAero.localEulerAngles = rot;
    }

    private void ResetCameraAeroPos(float usedTime, float needTime)
    {
        float t = usedTime / needTime;
        t = t >= 1f ? 1f : t;

        // x and z ease from the positions captured when the reset began toward 0, using the shared
        // ease type.
        float z = EasingCurvesUtil.Easing(initCameraAeroPos.z, 0f, t, easeType);
        float x = EasingCurvesUtil.Easing(initCameraAeroPos.x, 0f, t, easeType);
        //恢复正常时应该是 0，0， z， 但当初是认为是0，0，0 但因为要加一个插值让摄像机产生摇晃，于是就变成如下这样
        cameraAero.localPosition = new Vector3(x, 0, z);
    }

    /// <summary>
    /// Snapshots the aero camera's current local position and angles as the start of the easing.
    /// </summary>
    private void OnResetCameraAero(float needtime, EasingCurvesUtil.EaseType _easeType)
    {
        cameraAeroResetUsedTime = 0;
        cameraAeroResetNeedTime = needtime;
        initCameraAeroPos = cameraAero.localPosition;
        initCameraAeroRot = cameraAero.localEulerAngles;
        easeType = _easeType;
        isNeedResetCameraAero = true;
    }

    /// <summary>
    /// Cancels the aero camera reset and leaves the camera wherever the easing had brought it.
    /// </summary>
    private void OnStopResetCameraAero()
    {
        isNeedResetCameraAero = false;
        cameraAeroResetUsedTime = 0f;
        cameraAeroResetNeedTime = 0f;
        initCameraAeroPos = Vector3.zero;
        initCameraAeroRot = Vector3.zero;
    }

    // --------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------重置AeroRotate.LocalRot -------------------------------------------
    private float aeroRotateResetNeedTime;
    private float aeroRotateResetUsedTime;
    private bool isNeedResetAeroRotate = false;
    private Vector3 initAeroRot = Vector3.zero;

    private void doResetAeroRotate()
    {
        ResetAeroRotate(aeroRotateResetUsedTime, aeroRotateResetNeedTime);
        aeroRotateResetUsedTime += Time.deltaTime;
        if (aeroRotateResetUsedTime >= aeroRotateResetNeedTime)
        {
            isNeedResetAeroRotate = false;
            aeroRotateResetUsedTime = 0f;
            aeroRotateResetNeedTime = 0f;
            initAeroRot = Vector3.zero;
            initAeroRoted = Vector3.zero;
        }
    }

    private Vector3 initAeroRoted = Vector3.zero;

    /// <summary>
    /// 中断特技后会被再次赋予新值 并不在这里归零
    /// </summary>
    private void ResetAeroRotate(float usedTime, float totaltime)
    {
        // initAeroRoted holds the eased total from the previous frame, so newRot minus oldRot is
        // only this frame's increment.
        Vector3 newRot = initAeroRoted;
        Vector3 oldRot = newRot;

        float x = CorrectRot(initAeroRot.x);
        float y = CorrectRot(initAeroRot.y);
        float z = CorrectRot(initAeroRot.z);
        // Adding this frame's delta before dividing means the frame that ends the reset also
        // applies t = 1, since doResetAeroRotate stops on the same sum.
        float t = (usedTime + Time.deltaTime) / totaltime;
        t = t >= 1f ? 1f : t;

        // The targets are the negated signed start angles: a start x of 350 becomes -10 after
        // CorrectRot, so the eased total heads toward +10 and brings the angle back toward 0.
        newRot.x = (float) EasingCurvesUtil.easeOutQuad(0f, -x, t);
        newRot.y = (float) EasingCurvesUtil.easeOutQuad(0f, -y, t);
        newRot.z = (float) EasingCurvesUtil.easeOutQuad(0f, -z, t);
        Vector3 delatRot = newRot - oldRot;

        aeroRotate.localRotation *= Quaternion.Euler(delatRot);
        initAeroRoted = newRot;
    }

    /// <summary>
    /// Reads the start angles from aeroRotate's current local pose and restarts progress from zero.
    /// </summary>
    private void OnResetAeroRotate(float needtime)
    {
        aeroRotateResetUsedTime = 0;
        aeroRotateResetNeedTime = needtime;
        initAeroRot = aeroRotate.localEulerAngles;
        initAeroRoted = Vector3.zero;
        isNeedResetAeroRotate = true;
    }

    // --------------------------------------------------------------------------------------------------------------------
    // -----------------------------------------------重置FightRotate.LocalRot -------------------------------------------
    private float flyControlResetNeedTime;
    private float flyControlResetUsedTime;
    private bool isNeedResetFlyControl = false;
    private Vector3 initFighterRot = Vector3.zero;

    private void doResetFlyControl()
    {
        ResetFightRotate(flyControlResetUsedTime, flyControlResetNeedTime);
        flyControlResetUsedTime += Time.deltaTime;
        if (flyControlResetUsedTime >= flyControlResetNeedTime)
        {
            isNeedResetFlyControl = false;
            flyControlResetUsedTime = 0f;
            flyControlResetNeedTime = 0f;
            initFighterRot = Vector3.zero;
            initFighterRoted = Vector3.zero;
            initCurrentZoomRight = 0f;
        }
    }

    private Vector3 initFighterRoted = Vector3.zero;
    private float initCurrentZoomRight;

    /// <summary>
    /// 中断特技后会被再次赋予新值 并不在这里归零
    /// </summary>
    private void ResetFightRotate(float usedTime, float totaltime)
    {
        Vector3 newRot = initFighterRoted;
        Vector3 oldRot = newRot;

        float x = CorrectRot(initFighterRot.x);
        float y = CorrectRot(initFighterRot.y);
        float z = CorrectRot(initFighterRot.z);
        float t = (usedTime + Time.deltaTime) / totaltime;
        t = t >= 1f ? 1f : t;

        // The camera's right zoom offset eases from the value captured at the reset's start toward
        // 0, alongside the rotation.
        zoomCameraCombine.CurrentZoomRight =
            (float) EasingCurvesUtil.easeOutQuad(initCurrentZoomRight, 0, t);

        newRot.x = (float) EasingCurvesUtil.easeOutQuad(0f, -x, t);
        newRot.y = (float) EasingCurvesUtil.easeOutQuad(0f, -y, t);
        newRot.z = (float) EasingCurvesUtil.easeOutQuad(0f, -z, t);
        Vector3 delValue = newRot - oldRot;

        fightRotate.localRotation *= Quaternion.Euler(delValue);
        initFighterRoted = newRot;
    }

    /// <summary>
    /// Captures the fighter's current local angles and zoom offset as the starting point of the
    /// easing.
    /// </summary>
    private void OnResetFlyControl(float needtime)
    {
        flyControlResetUsedTime = 0;
        flyControlResetNeedTime = needtime;
        // initFighterRoted starts from zero, since the start angle is read from the current pose.
        initFighterRot = fightRotate.localEulerAngles;
        initFighterRoted = Vector3.zero;
        initCurrentZoomRight = zoomCameraCombine.CurrentZoomRight;
        isNeedResetFlyControl = true;
    }

    // --------------------------------------------------------------------------------------------------------------------

    protected float CorrectRot(float rot)
    {
        // Maps an angle in -360..360 to signed degrees in (-180, 180], snapping anything within
        // 0.05 of 0 to 0: 350 gives -10, -190 gives 170, 0.03 gives 0, and both 180 and -180 give
        // 180.
        float tempx = 0;
        if (rot >= 0)
        {
            if (rot <= 0.05f)
            {
                tempx = 0;
            }
            else
            {
                tempx = (rot) <= 180f ? (rot) : (rot - 360f);
            }
        }
        else
        {
            if (rot >= -0.05f)
            {
                tempx = 0;
            }
            else
            {
                tempx = (rot) > -180f ? (rot) : (rot + 360f);
            }
        }

        return tempx;
    }

    /// <summary>
    /// Six message types are subscribed, each with the delegate signature it is broadcast with;
    /// RemoveListener has to mirror these exactly.
    /// </summary>
    private void AddListener()
    {
        Messenger<AerobaticType, bool>.AddListener(Messengers.MessegersType.StartAerobatic, OnStartAerobatic);

        Messenger<Vector3, float, bool>.AddListener(Messengers.MessegersType.ResetCameraoffsetTFRot,
            OnResetCameraoffsetTFRot);

        Messenger<float, EasingCurvesUtil.EaseType>.AddListener(Messengers.MessegersType.ResetCameraAero,
            OnResetCameraAero);

        Messenger.AddListener(Messengers.MessegersType.StopResetCameraAero, OnStopResetCameraAero);

        Messenger<float>.AddListener(Messengers.MessegersType.ResetAeroRotate, OnResetAeroRotate);

        Messenger<float>.AddListener(Messengers.MessegersType.ResetFlyControl, OnResetFlyControl);
    }

    private void RemoveListener()
    {
        Messenger<AerobaticType, bool>.RemoveListener(Messengers.MessegersType.StartAerobatic, OnStartAerobatic);

        Messenger<Vector3, float, bool>.RemoveListener(Messengers.MessegersType.ResetCameraoffsetTFRot,
            OnResetCameraoffsetTFRot);

        Messenger<float, EasingCurvesUtil.EaseType>.RemoveListener(Messengers.MessegersType.ResetCameraAero,
            OnResetCameraAero);

        Messenger.RemoveListener(Messengers.MessegersType.StopResetCameraAero, OnStopResetCameraAero);

        Messenger<float>.RemoveListener(Messengers.MessegersType.ResetAeroRotate, OnResetAeroRotate);

        Messenger<float>.RemoveListener(Messengers.MessegersType.ResetFlyControl, OnResetFlyControl);
    }

    //开始特技
    private void OnStartAerobatic(AerobaticType aerobaticType, bool isHorizontalLeft)
    {
        // Requests are dropped without notice when canSpecialMove refuses or the type is None;
        // otherwise playerControl starts the move with the given side flag.
        if (!canSpecialMove() || aerobaticType == AerobaticType.None)
        {
            return;
        }

        playerControl.StartAerobatic(aerobaticType, isHorizontalLeft);
    }
}
