/*
 * Flies a climbout manoeuvre: the plane pitches up by exactly 70° with damping while moving
 * forward, and a detached camera offset trails behind it and then eases back. Prepare must run
 * before Update; it unparents the camera offset and records the start position. Update runs the
 * plane and camera steps until the zoom and the camera rotation settle. ResetAfterClimbout then
 * sets ending, after which only the camera rotation keeps returning until it reaches zero and the
 * trail end message is sent.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using Dravinix;

public class AerobaticClimbout : BaseAerobatics
{
    /// <summary>
    /// SmoothDamp velocity for the camera offset's local position, cleared whenever the offset is
    /// reparented.
    /// </summary>
    private Vector3 retrieveCameraOffsetVelocity = Vector3.zero;
    /// <summary>
    /// Accumulated pitch in degrees, with only x used; it and rotateVelocity are cleared in
    /// ResetAfterClimbout, not in Prepare.
    /// </summary>
    private Vector3 rotatedAngle = Vector3.zero;
    private Vector3 rotateVelocity = Vector3.zero;
    /// <summary>
    /// SmoothDampAngle velocity for the camera offset's y and z angles, reset in Prepare and on
    /// reparenting.
    /// </summary>
    private Vector3 srcAngleVelocity = Vector3.zero;
    /// <summary>
    /// Target local position of the retrieved camera offset, which is the plane's own origin.
    /// </summary>
    private Vector3 orgCameraOffsetPos = new Vector3(0, 0, 0);

    /// <summary>
    /// Plane position at the previous camera step, so the unparented offset can be moved by the
    /// same delta.
    /// </summary>
    private Vector3 lastPlayerPosition = Vector3.zero;

    /// <summary>
    /// Length in seconds of the hold after the pitch; at 0 the window tested in
    /// IsInClimboutStaticTime is empty.
    /// </summary>
    private const float verticalSpeedStaticTime = 0f;
    private float verticalSpeedStartTime;

    /// <summary>
    /// Set when x is within 2° and y and z are within 0.5° of zero; it is half of the exit test for
    /// the climb phase.
    /// </summary>
    private bool isCamRotRetrieveApproximatelyFinished;

    /// <summary>
    /// Once true, Update stops moving the plane and only returns the camera rotation.
    /// </summary>
    private bool ending = false;
    private Vector3 worldDirectionY;

    bool isVerticleSpecialRotateAngleFinished;

    public void Prepare()
    {
        SendMsgEndingForTrail(playerControl.AerobaticType, 0f);
        isVerticleSpecialRotateAngleFinished = false;
        // With no parent, the offset no longer inherits the plane's pitch, and the position
        // snapshot that follows makes the first delta start from here.
        cameraOffsetTF.parent = null;

        lastPlayerPosition = thisTransform.position;

        isCamRotRetrieveApproximatelyFinished = false;
        currentCamera = MonoSingleton<CameraManager>.Inst.CurrentCamera.transform;
        Messenger<float, EasingCurvesUtil.EaseType>.Broadcast("ResetCameraAero", 0.6f, EasingCurvesUtil.EaseType.easeInSine);
        Messenger<float>.Broadcast("ResetAeroRotate", 0.6f);

        srcAngleVelocity = Vector3.zero;
        ending = false;
    }

    public void Update()
    {
        if (!ending)
        {
            DoPlayerClimbout();
            DoCameraClimbout();
        }
        else
        {
            RetrieveCameraRotation();
        }
    }

    private void DoPlayerClimbout()
    {
        float maxAngle = 70;

        if (rotatedAngle.x <= maxAngle)
        {
            float newAngleX = Mathf.SmoothDamp(rotatedAngle.x, 90, ref rotateVelocity.x, 0.5f);

            // Damps toward 90° over about 0.5 s but stops at 70: the frame that crosses it rotates
            // only the remainder, e.g. at 65 with newAngleX 72 it turns 5, so the total pitch is
            // exactly 70.
            float angleChangeX = 0;
            if (newAngleX >= maxAngle)
            {
                angleChangeX = maxAngle - rotatedAngle.x;
            }
            else
            {
                angleChangeX = newAngleX - rotatedAngle.x;
            }
            rotatedAngle.x = newAngleX;
            // In Unity's local space, a negative X rotation lifts the nose.
            thisTransform.Rotate(-angleChangeX, 0, 0);

            // rotatedAngle keeps the unclamped value, so crossing 70 flags the pitch as finished
            // and later frames take the else branch.
            if (rotatedAngle.x > maxAngle)
            {
                verticalSpeedStartTime = Time.time;
                isVerticleSpecialRotateAngleFinished = true;
            }
        }
        else if (!IsInClimboutStaticTime()) //保持一点时间后再滚转
        {
            // After the hold, the normal input-driven flight code takes over.
            flyControl.setFighterLocal(ControlInputMgr.Inst.Output, playerControl.maxFighterAngle);
            flyControl.setGravityMove(ControlInputMgr.Inst.Output, true);
            flyControl.DoGeneralFollow();
        }
        // Runs in both phases and moves the plane along local z at player speed plus gravity
        // speed.
        thisTransform.Translate(0, 0, (playerControl.speedControl.playerSpeed + playerControl.speedControl.CurrentGravitySpeed) * Time.smoothDeltaTime);
    }

    private void DoCameraClimbout()
    {
        SetCameraClimboutRotation();

        SetCameraClimboutPosition();
    }

    private void SetCameraClimboutRotation()
    {
        if (!isVerticleSpecialRotateAngleFinished)
        {
            cameraOffsetTF.Rotate(worldDirectionY, Space.World);
            return;
        }

        if (IsInClimboutStaticTime())
        {
            cameraOffsetTF.Rotate(worldDirectionY, Space.World);
        }
        else if (!IsZoomCameraReset() || !isCamRotRetrieveApproximatelyFinished)
        {
            RetrieveCameraRotation();
        }
    }

    private void SetCameraClimboutPosition()
    {
        flyControl.setCameraOffset();

        if (!isVerticleSpecialRotateAngleFinished)
        {
            // During the pitch the zoom goes to -30 over 1 s and the offset falls behind the
            // plane.
            zoomCameraCombine.SetZoomCameraForward(-30, 1.0f);

            UpdateCameraPositionWhileClimbing();

            lastPlayerPosition = thisTransform.position;
        }
        else
        {
            if (IsInClimboutStaticTime())
            {
                UpdateCameraPositionWhileStatic();

                lastPlayerPosition = thisTransform.position;
            }
            else if (!IsZoomCameraReset() || !isCamRotRetrieveApproximatelyFinished)
            {
                // On its first call this reparents the offset, which also lets
                // RetrieveCameraRotation start working.
                RetrieveCameraOffsetPosition(0.2f);

                zoomCameraCombine.SetZoomCameraForward(0, 0.2f);
            }
            else
            {
                // Reached only when the zoom is under 0.1 and the rotation is roughly back, and it
                // ends the climb phase.
                ResetAfterClimbout(); 
            }
        }
    }

    private bool IsInClimboutStaticTime()
    {
        if (Time.time < verticalSpeedStartTime + verticalSpeedStaticTime)
        {
            return true;
        }
        return false;
    }

    private void RetrieveCameraRotation()
    {
        // Does nothing until the offset is reparented, because only then are its local angles
        // relative to the plane.
        if (cameraOffsetTF.parent == null)
        {
            return;
        }

        float smoothTime = 0.2f;

        Vector3 cameraEulerAngles = cameraOffsetTF.localEulerAngles;
        Vector3 cameraEulerAnglesOriginal = Vector3.zero;

        // Signed shortest turn from x to 0.
        float angleX = Mathf.DeltaAngle(cameraEulerAngles.x, 0);
        float angleAbsX = Mathf.Abs(angleX);

        float maxAngle = Mathf.Max(angleAbsX, 70);

        // For example, 35° off gives maxAngle 70 and a rate of 0.5, while 70° or more gives 0 and
        // near 0° the rate nears 1, so the curve picks the speed from how close x is.
        float angleDurationRate = Mathf.Clamp((maxAngle - angleAbsX) / maxAngle, 0.0f, 1.0f);

        //camera retrieve rotation speed control x axis only, make smooth
        float angleChange = aerobaticControl.climbCameraRetrieveRotateSpeedCurve.Evaluate(angleDurationRate) * aerobaticControl.climbCameraRetrieveMaxRotateSpeed * Time.smoothDeltaTime;
        // The cap at the remaining angle keeps the step from passing zero.
        if (angleChange > angleAbsX)
        {
            angleChange = angleAbsX;
        }
        angleChange *= (angleX > 0 ? 1 : -1);

        cameraEulerAngles.x += angleChange;

        cameraEulerAngles.y = Mathf.SmoothDampAngle(cameraEulerAngles.y, cameraEulerAnglesOriginal.y, ref srcAngleVelocity.y, smoothTime);
        cameraEulerAngles.z = Mathf.SmoothDampAngle(cameraEulerAngles.z, cameraEulerAnglesOriginal.z, ref srcAngleVelocity.z, smoothTime);

        cameraOffsetTF.localEulerAngles = cameraEulerAngles;

        // In the ending phase a tighter 0.02° test clears AerobaticLastStep and sends the trail
        // end message; before that, a looser test only flags the rough finish.
        if (ending)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(cameraEulerAngles.x, cameraEulerAnglesOriginal.x)) < 0.02f)
            {
                playerControl.AerobaticLastStep = false;
                SendMsgEndForTrail();
            }
        }
        else if (Mathf.Abs(Mathf.DeltaAngle(cameraEulerAngles.x, cameraEulerAnglesOriginal.x)) < 2 &&
            Mathf.Abs(Mathf.DeltaAngle(cameraEulerAngles.y, cameraEulerAnglesOriginal.y)) < 0.5f &&
            Mathf.Abs(Mathf.DeltaAngle(cameraEulerAngles.z, cameraEulerAnglesOriginal.z)) < 0.5f)
        {
            isCamRotRetrieveApproximatelyFinished = true;
        }
    }

    private void UpdateCameraPositionWhileStatic()
    {
        Vector3 deltaPosition = thisTransform.position - lastPlayerPosition;
        cameraOffsetTF.position += deltaPosition;
    }

    private void UpdateCameraPositionWhileClimbing()
    {
        Vector3 deltaPosition = thisTransform.position - lastPlayerPosition;
        // The subtracted term moves the offset back 10 units per second along the plane's forward,
        // so it lags behind.
        cameraOffsetTF.position += deltaPosition - thisTransform.forward.normalized * Time.smoothDeltaTime * 10;
    }

    private void RetrieveCameraOffsetPosition(float needTime)
    {
        if (cameraOffsetTF.parent == null)
        {
            // Setting parent keeps the world position by default, so this call only reparents,
            // takes one more lagging step and zeroes the velocities so damping starts from rest.
            cameraOffsetTF.parent = thisTransform;

            UpdateCameraPositionWhileClimbing();
            srcAngleVelocity = Vector3.zero;
            retrieveCameraOffsetVelocity = Vector3.zero;
        }
        else
        {
            Vector3 cameraPosition = cameraOffsetTF.localPosition;
            // When x and z are both within 1 unit of the target, the smooth time drops to 0.1 s.
            if (Mathf.Abs(cameraPosition.x) < 1 && Mathf.Abs(cameraPosition.z) < 1)
            {
                needTime = 0.1f;
            }
            cameraPosition.x = Mathf.SmoothDampAngle(cameraPosition.x, orgCameraOffsetPos.x, ref retrieveCameraOffsetVelocity.x, needTime);
            cameraPosition.y = Mathf.SmoothDampAngle(cameraPosition.y, orgCameraOffsetPos.y, ref retrieveCameraOffsetVelocity.y, needTime);
            cameraPosition.z = Mathf.SmoothDampAngle(cameraPosition.z, orgCameraOffsetPos.z, ref retrieveCameraOffsetVelocity.z, needTime);
            cameraOffsetTF.localPosition = cameraPosition;
        }
    }

    #region super.method

    protected override bool canDoNextAerobatic()
    {
        // Returns true at every stage of the climbout.
        return true;
    }

    #endregion

    private void ResetAfterClimbout()
    {
        // Clears the pitch state for the next climbout and switches Update into the ending phase.
        rotatedAngle = Vector3.zero;
        rotateVelocity = Vector3.zero;
        playerControl.SetSpecialReset();
        ending = true;
    }

    private bool IsZoomCameraReset()
    {
        if (Mathf.Abs(zoomCameraCombine.ZoomForward) < 0.1f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
