/*
 * Turns a 2D control input into fighter motion. setGravityMove rotates the fighter transform at a
 * rate set by input strength. setFighterLocal tilts the model on X, Y and Z toward input-driven
 * angles, and setCameraOffset sends a sideways target to the zoom camera. Inputs are normalised
 * against FlightAcceleration.maxAcceleration, and each angle or rate is eased toward its target by
 * getMoveValue or getBDMoveValue, which keep per-axis state across frames. initTransfomrAndScript
 * must run before setGravityMove or setCameraOffset, and OnUpdate stores the input setCameraOffset
 * reads.
 */
using System;
using Photon.Pun;
using Dravinix;
using UnityEngine;

[Serializable]
public class FlyControl
{
    private Transform thisTransform;
    private Transform modelTF;
    public FlyCtlParams flyControlParams = new FlyCtlParams();
    private ZoomCameraCombine zoomCameraCombine;
    private SpeedControl speedControl;
    /// <summary>
    /// Set only by OnUpdate; setGravityMove and setFighterLocal take their input as a parameter
    /// instead.
    /// </summary>
    private Vector3 currentAcceleration = Vector3.zero;

    private PlayerBalanceKeeper balanceKeeper;

    public Vector3 currentRotateSpeed;

    /// <summary>
    /// Combined X and Y input progress from the last setGravityMove, capped at 1.
    /// </summary>
    private float gravityMovePro = 0;
    /// <summary>
    /// Each axis keeps four easing values passed by ref to the move functions: last velocity (V),
    /// target at the start of the current acceleration run (StartS), last target (S) and run time
    /// so far (Time). The G sets serve the gravity rotation rates; the plain x, y and z sets serve
    /// the model angles.
    /// </summary>
    private float lastGXS = 0;
    private float lastGXV = 0;
    private float GXAccStartS = 0;
    private float GXAccTime = 0;

    private float lastGYS = 0;
    private float lastGYV = 0;
    private float GYAccStartS = 0;
    private float GYAccTime = 0;

    private float lastXS = 0;
    private float lastXV = 0;
    private float xAccStartS = 0;
    private float xAccTime = 0;

    private float lastYS = 0;
    private float lastYV = 0;
    private float yAccStartS = 0;
    private float yAccTime = 0;

    private float lastZS = 0;
    private float lastZV = 0;
    private float zAccStartS = 0;
    private float zAccTime = 0;

    public FlyControl(Transform thisTF, Transform _modelTF)
    {
        thisTransform = thisTF;
        modelTF = _modelTF;
        balanceKeeper = new PlayerBalanceKeeper(thisTF);
    }

    public void initTransfomrAndScript(ExecuteOrder executeOrder)
    {
        speedControl = executeOrder.speedControl;
        zoomCameraCombine = executeOrder.zoomCameraCombine;
    }

    public void OnUpdate(Vector3 input)
    {
        currentAcceleration = input;
    }

    public float GravityMovePro
    {
        get { return gravityMovePro; }
    }

    public void setGravityMove(Vector3 currentAcceleration, bool isAutoAdjust)
    {
        Vector3 targetRotSpeed = Vector3.zero;
        float speedX = speedControl.gravityRotateSpeed.x;
        float speedY = speedControl.gravityRotateSpeed.y;

        float prX = CalcInputProgressX(currentAcceleration);
        // Horizontal input drives the yaw rate (Y) and vertical input the pitch rate (X), each
        // eased in quadratically from 0 toward its speed limit.
        targetRotSpeed.y = EasingCurvesUtil.easeInQuad(0, speedX, prX);

        float prY = CalcInputProgressY(currentAcceleration);
        targetRotSpeed.x = EasingCurvesUtil.easeInQuad(0, speedY, prY);

        // Example: prX 0.7 and prY 0.5 sum to 1.2, which is stored as 1.
        gravityMovePro = prX + prY;
        gravityMovePro = gravityMovePro > 1 ? 1 : gravityMovePro;

        // Progress uses absolute input, so the sign is restored here after easing.
        if (currentAcceleration.x < 0) targetRotSpeed.y = -targetRotSpeed.y;
        if (currentAcceleration.y < 0) targetRotSpeed.x = -targetRotSpeed.x;

        AccDecParams accDecParam = new AccDecParams();
        accDecParam.VProS = flyControlParams.gravityMoveVProS;
        accDecParam.accTimeMax = flyControlParams.gravityMoveAccTimeMax;
        accDecParam.accTimeMin = flyControlParams.gravityMoveAccTimeMin;
        accDecParam.accTimeEaseType = flyControlParams.gravityMoveAccTimeEaseType;

        // The rate itself is eased toward the target over frames, so a sudden input change ramps
        // the turn rate rather than jumping it.
        currentRotateSpeed.x = getMoveValue(currentRotateSpeed.x, targetRotSpeed.x, speedX, accDecParam, ref lastGXV, ref GXAccStartS, ref lastGXS, ref GXAccTime);
        currentRotateSpeed.y = getMoveValue(currentRotateSpeed.y, targetRotSpeed.y, speedY, accDecParam, ref lastGYV, ref GYAccStartS, ref lastGYS, ref GYAccTime);
        // Rotation is applied in the fighter's own axes and scaled by smoothDeltaTime to give
        // degrees per second.
        thisTransform.Rotate(currentRotateSpeed * Time.smoothDeltaTime, Space.Self);

        if (isAutoAdjust)
        {
            // Balance correction runs only on request and after this frame's rotation.
            balanceKeeper.AutoKeepBalance(currentAcceleration);
        }
    }

    /// <summary>
    /// Clears only the rotation-rate state; the model-angle state for x, y and z is left as it is.
    /// </summary>
    public void ResetGravityParams()
    {
        lastGXS = 0f;
        lastGXV = 0f;
        GXAccStartS = 0f;
        GXAccTime = 0f;
        lastGYS = 0f;
        lastGYV = 0f;
        GYAccStartS = 0f;
        GYAccTime = 0f;

        currentRotateSpeed = Vector3.zero;
    }

    /// <summary>
    /// Moves curValue one frame toward shouldValue and returns it. If the velocity already meets a
    /// threshold tied to the remaining distance, it takes a direct geometric step. Otherwise it
    /// uses SmoothDamp with a smooth time picked between accTimeMax and accTimeMin from both the
    /// remaining distance and how long the target has moved steadily one way. lastShouldValue is
    /// updated on every call.
    /// </summary>
    private float getMoveValue(float curValue, float shouldValue, float maxValue, AccDecParams accDecParam, ref float lastV, ref float startValue, ref float lastShouldValue, ref float accTime)
    {
        float currentValue = curValue;
        if (currentValue != shouldValue)
        {
            // A velocity pointing away from the target is discarded before stepping.
            if ((shouldValue - currentValue) * lastV < 0)
            {
                lastV = 0;
            }

            float curDeltaTime = Time.smoothDeltaTime;
            float disX = shouldValue - currentValue;
            float ep = 0;
            float accD = disX * accDecParam.VProS;
            // Example: disX 10 and VProS 0.1 give accD 1 and threshold accDA 57; once lastV
            // reaches 57 toward the target, the direct step below is used.
            float accDA = accD * 57;
            if (disX > 0)
            {
                if (lastV >= accDA)
                {
                    // Example: accD 1, VProS 0.1, dt 1/60 give about 0.998 × 60 ≈ 59.9 per second,
                    // moving about 1 unit (VProS of the gap) this frame; the result is clamped so
                    // it cannot pass the target.
                    float lastsmoothValue = accD / Mathf.Pow(1 + accDecParam.VProS, curDeltaTime);
                    lastV = lastsmoothValue * 60;
                    currentValue += lastV * curDeltaTime;
                    if (currentValue > shouldValue)
                    {
                        currentValue = shouldValue;
                    }
                }
                else
                {
                    float mainPro = flyControlParams.modelRotYTimeMainPro;
                    float continusDis = flyControlParams.zoomCamereXContinusAccPro;
                    // A zero or opposing velocity restarts the acceleration run from the last
                    // target.
                    if (disX * lastV <= 0)
                    {
                        lastV = 0;
                        startValue = lastShouldValue;
                        accTime = 0;
                    }
                    float accDeltaShould = shouldValue - lastShouldValue;
                    // If the target jumped this frame by more than the run's span so far times
                    // continusDis·dt·30, the run goes on only for a same-direction jump that is
                    // also large against maxValue; otherwise a new run starts. Smaller target
                    // changes just extend the run. Example: continusDis 0.1 and dt 1/30 make the
                    // factor 0.1, so a span of 20 needs a jump of 2.
                    if (Mathf.Abs(accDeltaShould) >= Mathf.Abs(lastShouldValue - startValue) * continusDis * curDeltaTime * 30)
                    {
                        if (accDeltaShould * (lastShouldValue - startValue) > 0 && Mathf.Abs(accDeltaShould) >= maxValue * continusDis * curDeltaTime * 30)
                        {
                            accTime += Time.smoothDeltaTime;
                        }
                        else
                        {
                            startValue = lastShouldValue;
                            accTime = 0;
                        }
                    }
                    else
                    {
                        accTime += Time.smoothDeltaTime;
                    }

                    // ep is the remaining gap as a fraction of maxValue and accRatio the run time
                    // as a fraction of accTimeMax; both are capped at 1 and each is eased into a
                    // smooth time.
                    ep = Mathf.Abs(disX) / maxValue;
                    ep = ep > 1 ? 1 : ep;
                    float accRatio = accTime / accDecParam.accTimeMax;
                    accRatio = accRatio > 1 ? 1 : accRatio;
                    float dis2TimeValue = EasingCurvesUtil.Easing(accDecParam.accTimeMax, accDecParam.accTimeMin, ep, accDecParam.accTimeEaseType);
                    float accRatio2TimeValue = EasingCurvesUtil.Easing(accDecParam.accTimeMax, accDecParam.accTimeMin, accRatio, accDecParam.accTimeEaseType);
                    float targetTimeValue = 0;
                    // The larger ratio's time gets weight mainPro and the other 1−mainPro.
                    // Example: mainPro 0.7, dis2TimeValue 0.2 s and accRatio2TimeValue 0.4 s with
                    // ep ≥ accRatio give 0.7·0.2 + 0.3·0.4 = 0.26 s.
                    if (ep >= accRatio)
                    {
                        targetTimeValue = mainPro * dis2TimeValue + (1 - mainPro) * accRatio2TimeValue;
                    }
                    else
                    {
                        targetTimeValue = mainPro * accRatio2TimeValue + (1 - mainPro) * dis2TimeValue;
                    }
                    currentValue = Mathf.SmoothDamp(currentValue, shouldValue, ref lastV, targetTimeValue);
                }
            }
            else
            {
                // Mirror of the branch above for a target below the current value; accDA is
                // negative here, so the direct step applies once lastV is at or below it.
                if (lastV <= accDA)
                {
                    float lastsmoothValue = accD / Mathf.Pow(1 + accDecParam.VProS, curDeltaTime);
                    lastV = lastsmoothValue * 60;
                    currentValue += lastV * curDeltaTime;
                    if (currentValue < shouldValue)
                    {
                        currentValue = shouldValue;
                    }
                }
                else
                {
                    float mainPro = flyControlParams.modelRotYTimeMainPro;
                    float continusDis = flyControlParams.zoomCamereXContinusAccPro;
                    if (disX * lastV <= 0)
                    {
                        lastV = 0;
                        startValue = lastShouldValue;
                        accTime = 0;
                    }
                    float accDeltaShould = shouldValue - lastShouldValue;
                    if (Mathf.Abs(accDeltaShould) >= Mathf.Abs(lastShouldValue - startValue) * continusDis * curDeltaTime * 30)
                    {
                        if (accDeltaShould * (lastShouldValue - startValue) > 0 && Mathf.Abs(accDeltaShould) >= maxValue * continusDis * curDeltaTime * 30)
                        {
                            accTime += Time.smoothDeltaTime;
                        }
                        else
                        {
                            startValue = lastShouldValue;
                            accTime = 0;
                        }
                    }
                    else
                    {
                        accTime += Time.smoothDeltaTime;
                    }

                    ep = Mathf.Abs(disX) / maxValue;
                    ep = ep > 1 ? 1 : ep;
                    float accRatio = accTime / accDecParam.accTimeMax;
                    accRatio = accRatio > 1 ? 1 : accRatio;
                    float dis2TimeValue = EasingCurvesUtil.Easing(accDecParam.accTimeMax, accDecParam.accTimeMin, ep, accDecParam.accTimeEaseType);
                    float accRatio2TimeValue = EasingCurvesUtil.Easing(accDecParam.accTimeMax, accDecParam.accTimeMin, accRatio, accDecParam.accTimeEaseType);
                    float targetTimeValue = 0;
                    if (ep >= accRatio)
                    {
                        targetTimeValue = mainPro * dis2TimeValue + (1 - mainPro) * accRatio2TimeValue;
                    }
                    else
                    {
                        targetTimeValue = mainPro * accRatio2TimeValue + (1 - mainPro) * dis2TimeValue;
                    }
                    currentValue = Mathf.SmoothDamp(currentValue, shouldValue, ref lastV, targetTimeValue);
                }
            }

        }
        // Recorded even when already on target, so the next frame measures target movement from
        // this value.
        lastShouldValue = shouldValue;
        return currentValue;
    }

    /// <summary>
    /// Same SmoothDamp path as getMoveValue's slower branch, without the direct step, with timing
    /// always from the modelRotY parameters whichever axis it serves.
    /// </summary>
    private float getBDMoveValue(float curValue, float shouldValue, float maxValue, ref float lastV, ref float startValue, ref float lastShouldValue, ref float accTime)
    {
        float currentValue = curValue;
        if (currentValue != shouldValue)
        {
            if ((shouldValue - currentValue) * lastV < 0)
            {
                lastV = 0;
            }

            float accTimeMax = flyControlParams.modelRotYTimeMax;
            float accTimeMin = flyControlParams.modelRotYTimeMin;
            EasingCurvesUtil.EaseType accEase = flyControlParams.modelRotYTimeEaseType;

            float mainPro = flyControlParams.modelRotYTimeMainPro;
            float continusDis = flyControlParams.zoomCamereXContinusAccPro;
            float disX = shouldValue - currentValue;
            // Runs after the zeroing above, so a reversed or zero velocity always restarts the
            // acceleration run from the last target.
            if ((shouldValue - currentValue) * lastV <= 0)
            {
                lastV = 0;
                startValue = lastShouldValue;
                accTime = 0;
            }
            float curDeltaTime = Time.smoothDeltaTime;
            float accDeltaShould = shouldValue - lastShouldValue;
            // Same run-continuation rule as in getMoveValue: small target changes extend the run,
            // large ones continue it only when same-direction and large against maxValue.
            if (Mathf.Abs(accDeltaShould) >= Mathf.Abs(lastShouldValue - startValue) * continusDis * curDeltaTime * 30)
            {
                if (accDeltaShould * (lastShouldValue - startValue) > 0 && Mathf.Abs(accDeltaShould) >= maxValue * continusDis * curDeltaTime * 30)
                {
                    accTime += curDeltaTime;
                }
                else
                {
                    startValue = lastShouldValue;
                    accTime = 0;
                }
            }
            else
            {
                accTime += curDeltaTime;
            }

            float ep = Mathf.Abs(disX) / maxValue;
            ep = ep > 1 ? 1 : ep;

            float accRatio = accTime / accTimeMax;
            accRatio = accRatio > 1 ? 1 : accRatio;
            float dis2TimeValue = EasingCurvesUtil.Easing(accTimeMax, accTimeMin, ep, accEase);
            float accRatio2TimeValue = EasingCurvesUtil.Easing(accTimeMax, accTimeMin, accRatio, accEase);
            float targetTimeValue = 0;
            if (ep >= accRatio)
            {
                targetTimeValue = mainPro * dis2TimeValue + (1 - mainPro) * accRatio2TimeValue;
            }
            else
            {
                targetTimeValue = mainPro * accRatio2TimeValue + (1 - mainPro) * dis2TimeValue;
            }

            currentValue = Mathf.SmoothDamp(currentValue, shouldValue, ref lastV, targetTimeValue);

        }
        lastShouldValue = shouldValue;
        return currentValue;
    }

    #region Input Force Apply
    /// <summary>
    /// Sets the model's local Euler angles: vertical input gives X pitch up to maxAngleX through
    /// curve SX; horizontal input gives Z bank up to maxAngleZ and Y turn up to modelMaxRotateY.
    /// Current angles are read back through CorrectRot, so easing works in −180..180 rather than
    /// 0..360.
    /// </summary>
    public void setFighterLocal(Vector3 currentAcceleration, float maxAngleZ)
    {
        float progress;

        #region 处理X轴翻滚

        progress = CalcInputProgressY(currentAcceleration);
        progress = progress >= 1.0f ? 1.0f : progress;
        float x = flyControlParams.SX.Evaluate(progress) * flyControlParams.maxAngleX;
        if (currentAcceleration.y < 0)
            x = -x;

        #endregion

        #region 处理Z转弯

        float lastX = CorrectRot(modelTF.localEulerAngles.x);

        progress = CalcInputProgressX(currentAcceleration);
        progress = progress >= 1.0f ? 1.0f : progress;
        float zMul = progress * flyControlParams.modelRotZMul;
        // Example: progress 0.5 with modelRotZMul 1.6 gives 0.8; products above 1 are clamped, so
        // the bank can reach full angle before the input does.
        zMul = zMul >= 1.0f ? 1.0f : zMul;
        float z = EasingCurvesUtil.Easing(0, 1.0f, zMul, flyControlParams.modelRotateValueZEaseType) * maxAngleZ;
        // Positive horizontal input gives negative Z, while Y below follows the input's sign.
        if (currentAcceleration.x > 0)
            z = -z;

        float lastZ = CorrectRot(modelTF.localEulerAngles.z);

        #endregion

        #region 处理Y轴扭头

        // Reuses the horizontal progress computed for Z.
        float y = flyControlParams.SX.Evaluate(progress) * flyControlParams.modelMaxRotateY;
        if (currentAcceleration.x < 0)
            y = -y;
        float lastY = CorrectRot(modelTF.localEulerAngles.y);

        #endregion

        // X and Y go through getBDMoveValue; only Z uses getMoveValue, with the direct step and
        // its own modelRotZ timing.
        x = getBDMoveValue(lastX, x, flyControlParams.maxAngleX, ref lastXV, ref xAccStartS, ref lastXS, ref xAccTime);


        y = getBDMoveValue(lastY, y, flyControlParams.modelMaxRotateY, ref lastYV, ref yAccStartS, ref lastYS, ref yAccTime);

        AccDecParams accDecParam = new AccDecParams();
        accDecParam.VProS = flyControlParams.modelRotZVProS;
        accDecParam.accTimeMax = flyControlParams.modelRotZAccTimeMax;
        accDecParam.accTimeMin = flyControlParams.modelRotZAccTimeMin;
        accDecParam.accTimeEaseType = flyControlParams.modelRotZAccTimeEaseType;

        z = getMoveValue(lastZ, z, maxAngleZ, accDecParam, ref lastZV, ref zAccStartS, ref lastZS, ref zAccTime);

        // All three angles are written together, replacing any other local rotation on the model.
        modelTF.localEulerAngles = new Vector3(x, y, z);
    }

    #endregion


    public void DoGeneralFollow()
    {
        setCameraOffset();
    }

    public void setCameraOffset()
    {
        // Uses the input stored by OnUpdate, so the offset follows the last value passed there.
        Vector3 currentAcceleration = this.currentAcceleration;
        float progress = CalcInputProgressX(currentAcceleration);
        float x = flyControlParams.SX.Evaluate(progress) * flyControlParams.zoomCameraX;
        if (currentAcceleration.x < 0)
            x = -x;

        // Final smoothing is left to the camera combine, which gets the same modelRotY timings the
        // model's Y turn uses.
        zoomCameraCombine.SetZoomCameraRight(x, flyControlParams.zoomCameraX,
            flyControlParams.modelRotYTimeMin, flyControlParams.modelRotYTimeMax, flyControlParams.modelRotYTimeMainPro, flyControlParams.zoomCamereXContinusAccPro,
            flyControlParams.modelRotYTimeEaseType);
    }

    /// <summary>
    /// Example: maxAcceleration.x 2 and input −1 give 0.5; the sign is dropped, and input beyond
    /// the maximum gives more than 1.
    /// </summary>
    private float CalcInputProgressX(Vector3 acceleration)
    {
        return (1 / FlightAcceleration.maxAcceleration.x) * Mathf.Abs(acceleration.x);
    }

    private float CalcInputProgressY(Vector3 acceleration)
    {
        return (1 / FlightAcceleration.maxAcceleration.y) * Mathf.Abs(acceleration.y);
    }

    /// <summary>
    /// Maps an angle in −360..360 into (−180, 180] and snaps magnitudes up to 0.0005 to 0; e.g. 350
    /// → −10, 190 → −170, −200 → 160, −180 → 180.
    /// </summary>
    private float CorrectRot(float rot)
    {
        float result = 0;
        if (rot >= 0)
        {
            if (rot <= 0.0005f)
                result = 0;
            else
                result = rot <= 180 ? rot : rot - 360.0f;
        }
        else
        {
            if (rot >= -0.0005f)
                result = 0;
            else
                result = rot > -180 ? rot : rot + 360.0f;
        }
        return result;
    }
}
