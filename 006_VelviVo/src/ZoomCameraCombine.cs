/*
 * Each LateUpdate places the camera at DefaultLocalPosition plus the current right, up and forward
 * zoom offsets, then eases its field of view. Callers drive the offsets every frame through
 * SetZoomCameraRight and SetZoomCameraForward, which smooth toward their targets with SmoothDamp.
 * StartOfZoomCameraCombine must run first: it resets the offsets, derives the forward limits from
 * the plane, records the starting FOV and stores the player control that SetZoomCameraRight reads.
 * Cannon fire narrows the FOV toward minFov after a delay and broadcasts the CannonFire shake
 * begin and end messages.
 */
using DG.Tweening;
using UnityEngine;
using Dravinix;

public class ZoomCameraCombine : MonoBehaviour
{
  

    #region 变量

    
    /// <summary>
    /// 加速度影响的相机的移动数据
    /// </summary>
    public Vector3 CameraZoomVelocity = Vector3.zero;
    public float ZoomForwardMax = 1.8f;
    public float ZoomForwardMin = -6f;
    public Vector3 DefaultLocalPosition;

    #endregion

    #region 公有方法
    float _accTime;
    /// <summary>
    /// 主要用于起始时候获得当前的数据
    /// </summary>
    public void StartOfZoomCameraCombine(ExecuteOrder executeOrder)
    {
        _lastRv = 0;
        _lastR = 0;
        _startR = 0;
        CurrentZoomUp = ZoomUp;
        CurrentZoomForward = ZoomForward;
        CurrentZoomRight = 0;
        CameraZoomVelocity = Vector3.zero;
        transform.localPosition = DefaultLocalPosition;
        transform.localRotation = Quaternion.identity;
        string planeCode = executeOrder.playerPlaneAction.PlaneCode;
        var planeSize = CfgDataCollection.GetPlaneSizeMgr().GetSize(planeCode);
        // Longer planes pull the limit back: length 16.2 gives -7.5 and length 26.2 gives -8.5.
        ZoomForwardMin = -7.5f - (planeSize.z - 16.2f) * 0.1f;
        float acc = executeOrder.playerPlaneAction.PlaneProperty.Acceleration;
        // Maps acceleration 1 to 1.4 and 1.67 to 2.0, so 1.335 gives 1.7; the clamp covers values
        // outside that range.
        ZoomForwardMax = 1.4f + 0.6f * (acc - 1) / (1.67f - 1f);
        ZoomForwardMax = Mathf.Clamp(ZoomForwardMax, 1.4f, 2f);

        StartFov();

        _playerControl = executeOrder.playerControl;
    }

    public void ResetZoomCameraRight()
    {
        CurrentZoomRight = 0;
        CameraZoomVelocity.x = 0;
    }
    float _lastR;
    float _lastRv;
    PlayerControl5 _playerControl;
    float _startR;
    /// <summary>
    /// 相机设置右偏移
    /// </summary>
    /// <param name="targetZoomRight">目标值</param>
    public void SetZoomCameraRight(float targetZoomRight, float zoomRightMax, float timeMin, float timeMax, float mainPro, float changePro, EasingCurvesUtil.EaseType timeEaseType)
    {
        float cur = CurrentZoomRight;
        if (cur != targetZoomRight)
        {
            float k = targetZoomRight - cur;
            // The velocity is zero or points away from the target, so the acceleration run
            // restarts from the last target.
            if ((targetZoomRight - cur) * _lastRv <= 0)//像相反的方向加速
            {
                _lastRv = 0;
                _startR = _lastR;
                _accTime = 0;
            }

            float d = Time.smoothDeltaTime;
            float n = targetZoomRight - _lastR;

            // The thresholds scale by d*30, so they are in per-frame terms at 30 frames per
            // second. Timing continues while the target moves only a little. It also continues
            // while the target moves the same way as the run and by at least
            // zoomRightMax*changePro per such frame; otherwise the run restarts.
            if (Mathf.Abs(n) >= Mathf.Abs(_lastR - _startR) * changePro * d * 30)
            {
                if ((n) * (_lastR - _startR) > 0 && Mathf.Abs(n) >= zoomRightMax * changePro * d * 30)
                {
                    _accTime += d;
                }
                else
                {
                    _startR = _lastR;
                    _accTime = 0;
                }
            }
            else
            {
                _accTime += d;
            }

            float p = Mathf.Abs(k) / zoomRightMax; p = p > 1 ? 1 : p;
            float q = _accTime / timeMax; q = q > 1 ? 1 : q;

            float time1 = EasingCurvesUtil.Easing(timeMax, timeMin, p, timeEaseType);
            float time2 = EasingCurvesUtil.Easing(timeMax, timeMin, q, timeEaseType);
            float time = 0;
            // The larger of the distance fraction and the elapsed-time fraction gets weight
            // mainPro; for example, mainPro 0.7 with times 0.3 and 0.5 gives 0.36 when p leads.
            if (p >= q)
            {
                time = mainPro * time1 + (1 - mainPro) * time2;
            }
            else
            {
                time = mainPro * time2 + (1 - mainPro) * time1;
            }


            if (_playerControl.AerobaticType == AerobaticType.LightningHit
                && _playerControl.AerobaticLastStep)
            {
                // During the last step of LightningHit, the smoothing time is always timeMax.
                time = timeMax;
            }

            cur = Mathf.SmoothDamp(cur, targetZoomRight, ref _lastRv, time);
        }
        CurrentZoomRight = cur;
        // Stored on every call, even when the offset is already at the target, as the reference
        // for the next frame's change.
        _lastR = targetZoomRight;
    }

    /// <summary>
    /// 相机设置前推
    /// </summary>
    /// <param name="targetZoomForward"></param>
    /// <param name="needTime"></param>
    public void SetZoomCameraForward(float targetZoomForward, float needTime)
    {
        CurrentZoomForward = Mathf.SmoothDamp(CurrentZoomForward, targetZoomForward, ref CameraZoomVelocity.z, needTime);
    }

    #endregion

    #region 内部公有方法
    public float CurrentZoomForward, CurrentZoomRight, CurrentZoomUp, ZoomForward, ZoomUp;

    private void Awake()
    {
        DefaultLocalPosition = transform.localPosition;
        _camera = GetComponent<Camera>();
        _camera.farClipPlane = CameraManager.FarClipPlane;
        _camera.nearClipPlane = CameraManager.NearClipPlane;
    }

    private void OnDisable()
    {
        // Disabling restores the starting FOV and cancels any pending zoom-in.
        ResetFov();
    }

    void LateUpdate()
    {
        Vector3 offset = DefaultLocalPosition + new Vector3(CurrentZoomRight, CurrentZoomUp, CurrentZoomForward);
        // A NaN offset is skipped, so the camera keeps its previous position.
        if (!float.IsNaN(offset.x) && !float.IsNaN(offset.y) && !float.IsNaN(offset.z))
        {
            transform.localPosition = offset;
        }

        UpdateFov();
    }


    #endregion

    #region fov 动态设置
    private float maxFov;
    private float _fovVelocity;
    
    private Camera _camera;
    public float minFov = 50f;
    public float fovChangeTime = 0.5f;
    public float fovFireDelay = 0.2f;

    private float CurrentFov;
    private float _targetFov;
    private bool _isFiring = false;

    private void StartFov()
    {
        maxFov = _camera.fieldOfView;
        _targetFov = maxFov;
        CurrentFov = maxFov;
        _fovVelocity = 0f;
    }


    public void ResetFov()
    {
        CancelInvoke();
        CurrentFov = maxFov;
        _targetFov = maxFov;

        _fovVelocity = 0;

        _camera.fieldOfView = CurrentFov;
    }

    public void OnCannonFire(bool fire)
    {
        // A repeat of the same state keeps a pending zoom-in; a change cancels it.
        if (_isFiring == fire) { return; }
        // Drops any pending SetFireTargetFov, so a quick stop cannot zoom in afterwards.
        CancelInvoke();
        _isFiring = fire;
        if (fire)
        {
            // Called by name after fovFireDelay seconds; it narrows the FOV and starts the shake.
            Invoke("SetFireTargetFov", fovFireDelay);
        }
        else
        {
            _targetFov = maxFov;
            Messenger<ShakeType>.Broadcast("ShakeCameraEnd",
                ShakeType.CannonFire, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    void SetFireTargetFov()
    {
        _targetFov = minFov;
        Messenger<ShakeType>.Broadcast("ShakeCameraBegin",
                                    ShakeType.CannonFire, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void UpdateFov()
    {
        // Compares against the camera's FOV, so the smoothing stops once the two are approximately
        // equal.
        if (!Mathf.Approximately(_targetFov, _camera.fieldOfView))
        {
            CurrentFov = Mathf.SmoothDamp(CurrentFov, _targetFov, ref _fovVelocity, fovChangeTime);
            _camera.fieldOfView = CurrentFov;
        }
    }
    #endregion
}
