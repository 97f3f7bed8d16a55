/*
 * Drives an airbase camera rig. One-finger drags pan the rig's root across the ground plane, a
 * two-finger horizontal pinch changes the zoom distance, and the zoom distance in turn sets the
 * tilt. Each Update first runs the pinch state machine, then drains buffered drag input into
 * position changes, then measures camera velocity. Drags arrive through the AirbaseInput event
 * into a DragCameraInputBuffer and are applied only while IsBlockDrag is false; an active pinch,
 * the enter tween, a playing focus tween and several tutorial or environment flags each block
 * them. Init must run before Update does anything.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dravinix
{
    public class AirbaseCameraController : MonoBehaviour
    {
        /// <summary>
        /// World-space threshold per axis: after a drag is converted to world units, any component
        /// smaller than this is dropped to zero.
        /// </summary>
        public float moveMinValidOffset = 0.1f;
        [Min(0)] public float dragMoveSpeedScale = 1;
        [Header("控制垂直方向的倾斜角")]
        public Transform tiltTrans;
        /// <summary>
        /// Tilt angles in degrees that tilt progress 0 and 1 map to in SetTiltAngleInProgress.
        /// </summary>
        public Threshold tiltRange = new(30, 70);
        /// <summary>
        /// Written to _lastAngles.x and the tilt transform during init; the zoom reset that runs
        /// after it rewrites the tilt transform from the zoom distance.
        /// </summary>
        public float initialTiltAngle = 40;
        public float initialHeadAngle = -30;
        [Header("控制相机视野距离")]
        public Transform offsetTrans;
        /// <summary>
        /// Allowed zoom distances; the offset transform sits this far back along its parent's local
        /// -z.
        /// </summary>
        public Threshold zoomRange = new(2000, 8000);
        public float initialZoomDistance = 3000;
        /// <summary>
        /// Multiplier from a pinch zoom delta to distance; with 300, a delta of 1 subtracts 300
        /// from the distance.
        /// </summary>
        public float DistanceSpeed = 300;
        /// <summary>
        /// Maps zoom progress to tilt progress, so any change of distance also changes the tilt
        /// angle.
        /// </summary>
        public AnimationCurve zoomTiltCurve = new(new Keyframe(0, 0), new Keyframe(1, 1));
        public float enterTweenHeightOffset = 500;
        public float enterTweenDuration = 1;

        [SerializeField] Camera bindCamera;
        public Camera BindCamera => bindCamera;
        /// <summary>
        /// False when no camera is bound or when it is disabled.
        /// </summary>
        public bool IsCameraActive => bindCamera?.enabled ?? false;

        /// <summary>
        /// Copied from the rig's position at the end of each Update, so it does not reflect moves
        /// made later in the same frame.
        /// </summary>
        public Vector3 FocusPosition { get; private set; }
        public bool IsDragGestureActive { get; private set; }

        void OnEnable()
        {
            AirbaseInput.onDragGesture += OnDragGesture;
        }
        void OnDisable()
        {
            AirbaseInput.onDragGesture -= OnDragGesture;
        }


        float _lastRespondPinchTime;
        /// <summary>
        /// x holds the tilt angle and y the yaw; FlipViewDirection mirrors y.
        /// </summary>
        Vector3 _lastAngles = Vector3.zero;
        DragCameraInputBuffer _dragBuffer;

        /// <summary>
        /// 这里捏合的状态机
        /// </summary>
        public enum PinchStatus
        {
            Idle,
            Waiting,
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// Raised after a drag step moves the rig and after a Focus tween completes;
        /// FocusWithoutTween and FlipViewDirection do not raise it.
        /// </summary>
        public Action MovedHandler;
        /// <summary>
        /// Cached once so the buffer can be drained each frame with the same delegate instead of
        /// converting the method group on every call.
        /// </summary>
        Action<float, float> _applyFingerDragInputDelegate;
        public void Init()
        {
            _dragBuffer = new DragCameraInputBuffer();
            _dragBuffer.Setup(Vector2.one * .02f, Vector2.one * .2f, true);
            _applyFingerDragInputDelegate = ApplyFingerDragInput;
            InitTransform();
            // Update returns early until this is set, so the serialized transforms and camera must
            // be assigned before Init runs.
            _inited = true;
        }


        public void Release()
        {

        }

        bool _inited;
        Vector3 _lastPosition = Vector3.zero;
        [ShowInInspector] Vector3 CameraSpeed;
        /// <summary>
        /// The x range clamps world x and the y range clamps world z; a zero width or height leaves
        /// that axis unclamped.
        /// </summary>
        public Rect MapBoundsVert = new();

        bool _viewFromLeft;
        float _lastZoomDistance;
        float _zoomVelocity;

        Vector3 _prePosition;
        Vector3 _focusPosition;
        Vector3 _offsetStartPosition;
        Vector3 _offsetNextPosition;
        Quaternion _tiltPreQuaternion;
        Quaternion _tiltNextQuaternion;
        public Tweener focusTween;
        /// <summary>
        /// Any state other than Idle blocks drag input through IsBlockDrag.
        /// </summary>
        PinchStatus _pinchStatus = PinchStatus.Idle;
        private Touch _startTouch1;
        private Touch _startTouch2;
        private Touch _lastTouch1;
        private Touch _lastTouch2;


        // 捏合速度阈值
        public static float PinchHorizontalThreshold = .1f;
        /// <summary>
        /// Scales the horizontal finger spread, taken as a fraction of screen width, into a zoom
        /// delta.
        /// </summary>
        public static float PinchZoomSpeed = 100;
        const float InchesToCm = 2.54f;

        /// <summary>
        /// Centimetres by which either finger separation must change before a waiting pinch picks
        /// its axis.
        /// </summary>
        public static float StartWorkThreshold = .2f;
        /// <summary>
        /// Seconds after which a waiting pinch picks its axis even if the fingers barely moved.
        /// </summary>
        public static float StartWorkMaxWaitTime = .5f;

        private float _enterPinchTime;

        private void Update()
        {
            if (!_inited) return;
            // The pinch step runs first so that a pinch starting this frame already blocks the
            // drag drain below; speed is measured after all movement.
            FingerTouchUpdate();
            HandleDragInput();
            CalculateCameraSpeed();
            FocusPosition = transform.position;
        }

        [ShowInInspector] public float ScalarSpeed => CameraSpeed.magnitude;

        void CalculateCameraSpeed()
        {
            Vector3 pos = bindCamera.transform.position;
            Vector3 offset = pos - _lastPosition;
            // Velocity in world units per second, from the bound camera's displacement since the
            // previous frame.
            CameraSpeed = offset / Time.deltaTime;
            _lastPosition = pos;
        }


        /// <summary>
        /// 获取移动距离比例
        /// </summary>
        /// <returns>x:水平，y:垂直</returns>
        Vector2 GetScreenToWorldRate()
        {
            var rate = Vector2.one;

            var position = transform.position;

            var fwdPos = position + transform.forward;
            var rightPos = position + transform.right;

            var fwdScreen = bindCamera.WorldToScreenPoint(fwdPos);
            var rightScreen = bindCamera.WorldToScreenPoint(rightPos);
            var currentScreen = bindCamera.WorldToScreenPoint(position);

            // Each scale is world units per pixel along one rig axis, found by projecting a point
            // one unit away. Both axes get the same combined value: 50 px to the right and 40 px
            // forward give 0.02 and 0.025, and 0.045 / 1.2 = 0.0375 units per pixel.
            var xScale = 1f / (currentScreen - rightScreen).magnitude;
            var yScale = 1f / (currentScreen - fwdScreen).magnitude;

            rate.x = rate.y = (xScale + yScale) / 1.2f;
            return rate;
        }

        /// <summary>
        /// 屏蔽相机移动
        /// </summary>
        /// <returns></returns>
        bool IsBlockDrag()
        {
            // Any single true condition blocks both drag input and FlipViewDirection.
            if (IsEnteringTween) return true;
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.初级雷达)) return true;
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.攻击命令) && Level2_Airbase.IsViewEnemyAirbase) return true;
            if (focusTween is { active: true } && focusTween.IsPlaying()) return true;
            if (MonoSingleton<AirbaseEnv>.Inst.BlockCameraMove) return true;
            if (_pinchStatus is not PinchStatus.Idle) return true;
            return false;
        }

        /// <summary>
        /// 检测滑动触控
        /// </summary>
        void OnDragGesture(DragGesture gesture)
        {
            // 考虑火箭的聚焦，只要移动画面，就会中断聚焦
            StopAutoFocus();
            // StopAutoFocus runs before this check, so a drag cancels an in-progress focus even
            // when the drag itself is blocked.
            if (IsBlockDrag()) return;
            var phase = gesture.Phase;
            // Left unchanged while drags are blocked, so it can keep its value from an earlier
            // gesture.
            IsDragGestureActive = phase is ContinuousGesturePhase.Started or ContinuousGesturePhase.Updated;

            // Only buffered here; the buffer is drained from Update in HandleDragInput.
            _dragBuffer.OnDragGesture(gesture);
        }

        /// <summary>
        /// Called by the buffer with screen-space deltas and turns them into a world move on the
        /// rig's horizontal plane.
        /// </summary>
        void ApplyFingerDragInput(float deltaX, float deltaY)
        {
            Vector3 pos = transform.position;
            Vector2 rate = GetScreenToWorldRate() * dragMoveSpeedScale;

            Vector3 input = new Vector3(deltaX * rate.x, 0, deltaY * rate.y);
            // Negated so the ground follows the finger: dragging right moves the rig left.
            input *= -1;
            // Rotates by the rig's rotation so that screen axes line up with the rig's rotated
            // ground axes.
            input = transform.TransformDirection(input);
            if (Mathf.Abs(input.x) < moveMinValidOffset) input.x = 0;
            if (Mathf.Abs(input.z) < moveMinValidOffset) input.z = 0;
            if (Mathf.Abs(input.y) < moveMinValidOffset) input.y = 0;

            Vector3 targetPos = pos + input;
            transform.position = ClampPosition(targetPos);
            MovedHandler?.Invoke();
        }

        /// <summary>
        /// Clamps x and z to MapBoundsVert; y passes through unchanged.
        /// </summary>
        Vector3 ClampPosition(Vector3 pos)
        {
            if (MapBoundsVert.width > 0)
            {
                pos.x = Mathf.Clamp(pos.x, MapBoundsVert.xMin, MapBoundsVert.xMax);
            }
            if (MapBoundsVert.height > 0)
            {
                pos.z = Mathf.Clamp(pos.z, MapBoundsVert.yMin, MapBoundsVert.yMax);
            }

            return pos;
        }

        void HandleDragInput()
        {
            if (IsBlockDrag())
            {
                // While blocked, buffered deltas are discarded rather than drained.
                _dragBuffer.Clear();
                return;
            }
            _dragBuffer.OutputBufferInput(_applyFingerDragInputDelegate);
        }

        void InitTransform()
        {
            // ResetZoomDistance runs last, and the tilt it derives from the zoom replaces the tilt
            // set by ResetTiltAngle.
            ResetHeadAngle();
            ResetTiltAngle();
            ResetZoomDistance();
        }

        void ResetTiltAngle()
        {
            _lastAngles.x = initialTiltAngle;
            SetTiltAngle(initialTiltAngle);
        }
        void SetTiltAngle(float tiltAngle)
        {
            tiltTrans.localRotation = Quaternion.Euler(tiltAngle, 0, 0);
        }
        /// <summary>
        /// Progress 0 gives tiltRange.Min and 1 gives tiltRange.Max; Mathf.Lerp clamps progress
        /// outside 0..1.
        /// </summary>
        void SetTiltAngleInProgress(float progress)
        {
            var angle = Mathf.Lerp(tiltRange.Min, tiltRange.Max, progress);
            SetTiltAngle(angle);
        }

        void ResetHeadAngle()
        {
            _lastAngles.y = initialHeadAngle;
            transform.localRotation = Quaternion.Euler(0, initialHeadAngle, 0);
        }

        /// <summary>
        /// 转向
        /// </summary>
        /// <param name="fromLeft">默认转右边</param>
        public bool FlipViewDirection(bool fromLeft = false)
        {
            // Returns false and changes nothing when blocked or when already facing the requested
            // side.
            if (IsBlockDrag()) return false;
            if (_viewFromLeft == fromLeft) return false;
            _viewFromLeft = fromLeft;
            _dragBuffer.Clear();

            var position = transform.position;
            // Mirrors the rig across world x = 0 and negates the yaw; for example, x 120 with yaw
            // -30 becomes x -120 with yaw 30.
            position.x = -position.x;
            transform.position = ClampPosition(position);

            _lastAngles.y = -_lastAngles.y;
            transform.localRotation = Quaternion.Euler(0, _lastAngles.y, 0);
            return true;
        }

        /// <summary>
        /// Sets the zoom and derives the tilt from it: distance, then progress within zoomRange,
        /// then zoomTiltCurve, then a tilt between tiltRange.Min and tiltRange.Max. PlayEnterTween
        /// also uses it as its tween setter.
        /// </summary>
        void SetZoomDistance(float distance)
        {
            var pos = offsetTrans.localPosition;
            pos.z = -distance;
            offsetTrans.localPosition = pos;
            _lastZoomDistance = distance;

            float curveRate = zoomRange.Progress01(distance);
            float fov = zoomTiltCurve.Evaluate(curveRate);
            SetTiltAngleInProgress(fov);
        }

        void HandleZoom(float deltaDistance)
        {
            // A positive delta zooms in; with DistanceSpeed 300, a delta of 2 from 3000 gives
            // 2400, which is then clamped to zoomRange.
            float distance = _lastZoomDistance - deltaDistance * DistanceSpeed;
            distance = zoomRange.Clamp(distance);
            SetZoomDistance(distance);
        }

        public void ResetZoomDistance()
        {
            _lastZoomDistance = initialZoomDistance;
            SetZoomDistance(initialZoomDistance);
        }

        /// <summary>
        /// True from PlayEnterTween until its tween is killed, which auto-kill does on completion;
        /// drags are blocked meanwhile.
        /// </summary>
        public bool IsEnteringTween { get; private set; }

        /// <summary>
        /// 进入机场，拉升一个高度下去
        /// </summary>
        public void PlayEnterTween()
        {
            // With the default values the zoom eases from 3500 to 3000 over one second.
            float fromDistance = initialZoomDistance + enterTweenHeightOffset;
            float toDistance = initialZoomDistance;
            IsEnteringTween = true;
            DOTween.To(() => fromDistance, SetZoomDistance, toDistance, enterTweenDuration).SetEase(Ease.InOutSine).SetAutoKill(true)
                .OnKill(() => IsEnteringTween = false);
        }

        /// <summary>
        /// Duration in seconds of the Focus tween.
        /// </summary>
        private float _smoothTm = 1f;

        public bool IsFocusing { get; private set; }

        /// <summary>
        /// 视角聚焦插值
        /// </summary>
        /// <param name="targetPos"></param>
        /// <param name="onComplete"></param>
        public void Focus(Vector3 targetPos, Action onComplete = null)
        {
            _prePosition = transform.position;
            // Height is kept; only x and z move toward the target.
            _focusPosition = new Vector3(targetPos.x, _prePosition.y, targetPos.z);

            // Kill(false) does not complete the old tween, so its onComplete and MovedHandler
            // never run.
            focusTween?.Kill(false);
            IsFocusing = true;
            focusTween = DOTween.To(() => 0f, FocusTransform, 1f, _smoothTm).SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    onComplete?.Invoke();
                    MovedHandler?.Invoke();
                    IsFocusing = false;
                });
        }

        /// <summary>
        /// Tween setter for Focus: rate 0 is the start position and 1 is the target.
        /// </summary>
        public void FocusTransform(float rate)
        {
            transform.position = Vector3.Lerp(_prePosition, _focusPosition, rate);
        }

        public void FocusWithoutTween(Vector3 targetPos, Action onComplete = null)
        {
            StopAutoFocus();

            // Sets the full position, including y, with no clamping and no MovedHandler call.
            transform.position = targetPos;
            onComplete?.Invoke();
        }

        void StopAutoFocus()
        {
            focusTween?.Kill(false);
            IsFocusing = false;
        }

        ///应对并发捏合视角放大缩小
        void FingerTouchUpdate()
        {
            // Every state change below needs exactly two touches; any other count, three included,
            // ends the pinch at the bottom.
            bool hasTwoTouches = Input.touchCount == 2;
            if (_pinchStatus == PinchStatus.Idle)
            {
                if (hasTwoTouches)
                {
                    EventSystem eventSystem = EventSystem.current;
                    _startTouch1 = Input.GetTouch(0);
                    _startTouch2 = Input.GetTouch(1);

                    // A pinch starts only if neither finger is over a UI element; otherwise the
                    // check repeats on the next frame.
                    if (!eventSystem.IsPointerOverGameObject(_startTouch1.fingerId) && !eventSystem.IsPointerOverGameObject(_startTouch2.fingerId))
                    {
                        _pinchStatus = PinchStatus.Waiting;

                        _lastTouch1 = _startTouch1;
                        _lastTouch2 = _startTouch2;

                        _enterPinchTime = Time.time;
                    }
                }
            }
            else if (_pinchStatus == PinchStatus.Waiting)
            {
                if (hasTwoTouches)
                {
                    Touch touch1 = Input.GetTouch(0);
                    Touch touch2 = Input.GetTouch(1);

                    float cachedStartXDelta = Mathf.Abs(_startTouch1.position.x - _startTouch2.position.x);
                    float cachedStartYDelta = Mathf.Abs(_startTouch1.position.y - _startTouch2.position.y);

                    float currentXDelta = Mathf.Abs(touch1.position.x - touch2.position.x);
                    float currentYDelta = Mathf.Abs(touch1.position.y - touch2.position.y);

                    // How much the fingers' horizontal and vertical separations have changed since
                    // the pinch began.
                    float cachedXDeltaDiff = Mathf.Abs(currentXDelta - cachedStartXDelta);
                    float cachedYDeltaDiff = Mathf.Abs(currentYDelta - cachedStartYDelta);
                    float dpi = ScreenUtils.GetScreenDpi();
                    // Pixels to centimetres: a 100 px change at 400 dpi is 0.25 in, or 0.635 cm,
                    // which is past the 0.2 threshold.
                    float xDeltaInCm = cachedXDeltaDiff / dpi * InchesToCm;
                    float yDeltaInCm = cachedYDeltaDiff / dpi * InchesToCm;
                    float curTime = Time.time;
                    if (xDeltaInCm > StartWorkThreshold || yDeltaInCm > StartWorkThreshold
                        || curTime - _enterPinchTime > StartWorkMaxWaitTime)
                    {
                        // Picks the axis with the larger change, so ties and timeouts without
                        // movement go to Horizontal; both axis states run the same zoom branch
                        // below.
                        _pinchStatus = yDeltaInCm > xDeltaInCm ? PinchStatus.Vertical : PinchStatus.Horizontal;
                    }

                    _lastTouch1 = touch1;
                    _lastTouch2 = touch2;
                }
            }
            else
            {
                if (hasTwoTouches)
                {
                    Touch touch1 = Input.GetTouch(0);
                    Touch touch2 = Input.GetTouch(1);
                    // Touches are paired by screen side, not by index, so each finger is compared
                    // with the finger that was on the same side last time.
                    Touch lastLeftTouch, lastRightTouch;
                    Touch currentLeftTouch, currentRightTouch;
                    if (_lastTouch1.position.x < _lastTouch2.position.x)
                    {
                        lastLeftTouch = _lastTouch1;
                        lastRightTouch = _lastTouch2;
                    }
                    else
                    {
                        lastLeftTouch = _lastTouch2;
                        lastRightTouch = _lastTouch1;
                    }

                    if (touch1.position.x < touch2.position.x)
                    {
                        currentLeftTouch = touch1;
                        currentRightTouch = touch2;
                    }
                    else
                    {
                        currentLeftTouch = touch2;
                        currentRightTouch = touch1;
                    }

                    // 朝右移动放大，朝左移动 缩小
                    float xLeftDelta = -(currentLeftTouch.position.x - lastLeftTouch.position.x);
                    float xRightDelta = (currentRightTouch.position.x - lastRightTouch.position.x);
                    // Positive when the fingers spread apart and negative when they close.
                    float totalXDelta = xLeftDelta + xRightDelta;
                    float dpi = ScreenUtils.GetScreenDpi();
                    float xDeltaInCm = Mathf.Abs(totalXDelta) / dpi * InchesToCm;
                    // For example, spreading by 216 px on a 1080 px wide screen gives 0.2 × 100, a
                    // zoom delta of 20.
                    if (xDeltaInCm > PinchHorizontalThreshold)
                    {
                        //防止梯形放大缩小不匹配
                        HandleZoom(totalXDelta / Screen.width * PinchZoomSpeed);
                        // The last touches update only when a zoom step is applied, so slow moves
                        // add up until they pass PinchHorizontalThreshold.
                        _lastTouch1 = touch1;
                        _lastTouch2 = touch2;
                    }
                }
            }

            // Any frame without exactly two touches ends the pinch and unblocks drags.
            if (!hasTwoTouches && _pinchStatus != PinchStatus.Idle)
            {
                _pinchStatus = PinchStatus.Idle;
            }
        }





    }
}
