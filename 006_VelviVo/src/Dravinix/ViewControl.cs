/*
 * Drives an orbit camera rig for the hangar: yaw on rotateTrans, tilt on tiltTrans, and distance
 * plus a sideways offset on distanceTrans. Drag, touch and pinch handlers accumulate into inputX,
 * inputY and targetDistance. LateUpdate applies them each frame, clamping angles and adding extra
 * distance and offset while alteration or share pages are open. Focus, SetViewStatus and
 * AutoFocusEquipment capture the current pose and a target and set __isTweening, after which
 * LateUpdate runs TweenToDest instead of input until progress reaches 1. Page state from
 * VelviVo.PageMgr and Messenger flags decides when dragging, offsets and the tech framing apply.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Dravinix
{
    public class ViewControl : MonoBehaviour
    {
        /// <summary>
        /// Selects the input path. TouchScheme1 polls raw touches in LateUpdate, and TouchScheme2
        /// takes drag events from ExtFingerGestures. activeTouchScheme3 starts as TouchScheme2, and
        /// nothing in this class changes it.
        /// </summary>
        public enum TouchScheme
        {
            TouchScheme1, TouchScheme2,
        }
        static float AutoRotateAfterDrag = 5f;   // 拖动结束后多久开始自动旋转
        static float autoRotateSpeed = -3.5f;    // 自动旋转速度

        /// <summary>
        /// Speed, angle limit, zoom and offset tuning. Its list fields are indexed by screen
        /// aspect, with the wide-screen value first.
        /// </summary>
        public CameraOrbitParams cameraOribitParams;
        /// <summary>
        /// Finger claimed by TouchControl; -2 marks that no finger has been claimed.
        /// </summary>
        private int fingerId = INVALID_FINGER_IDX;
        private const int INVALID_FINGER_IDX = -2;
        /// <summary>
        /// Folds raw deltas into inputX and inputY, the accumulated yaw and tilt in degrees that
        /// LateUpdate writes to the pivots.
        /// </summary>
        private SmoothInputCalc smoothInputCalc = new SmoothInputCalc();
        private float inputX;
        private float inputY;
        private TouchScheme activeTouchScheme3 = TouchScheme.TouchScheme2;
        /// <summary>
        /// Time.time when the last drag ended, and -1 while dragging. Close-up auto-rotation waits
        /// until more than AutoRotateAfterDrag seconds have passed since this.
        /// </summary>
        private float finishDragingTime = -1f;

        /// <summary>
        /// Pivots of the rig: rotateTrans takes yaw on Y, tiltTrans takes pitch on X, and
        /// distanceTrans takes local position (xOffset, 0, -distance).
        /// </summary>
        public Transform rotateTrans;
        public Transform tiltTrans;
        public Transform distanceTrans;

        /// <summary>
        /// While true, LateUpdate only advances the tween and ignores input, and drag events are
        /// dropped too.
        /// </summary>
        private bool __isTweening;
        /// <summary>
        /// Last sideways X offset of the distance pivot. GetXOffset hands it back unchanged on the
        /// alteration page outside the tech and equip pages, so that case keeps the previous
        /// offset.
        /// </summary>
        private float extraDistance = 0f;
        bool _inTechPage = false;

        /// <summary>
        /// True if the tech page is active or if the flag was last set by MSG_InTechPage; the equip
        /// install property below works the same way.
        /// </summary>
        public bool InTechPage
        {
            get { return VelviVo.PageMgr.IsPageActive("PopPage_TechPage") || _inTechPage; }
            set { _inTechPage = value; }
        }

        bool _inEquipInstallPage = false;
        public bool InEquipInstallPage
        {
            get { return VelviVo.PageMgr.IsPageActive("Equipment_Install") || _inEquipInstallPage; }
            set { _inEquipInstallPage = value; }
        }
        
        /// <summary>
        /// Tween durations in seconds. LateUpdate passes enterFocusTweenSustain both for entering
        /// focus and for backing out.
        /// </summary>
        float enterFocusTweenSustain   = 0.5f;
        float exitFocusTweenSustain    = 0.5f;
        bool isDraging;
        /// <summary>
        /// Index 0 applies when width divided by height is above 1.5, index 1 otherwise. For
        /// example, 1920x1080 (1.78) uses index 0 and 1024x768 (1.33) uses index 1.
        /// </summary>
        public List<float> initDistance = new List<float>() { 20f, 20f };
        public List<float>  focusDistance = new List<float>() { 18f, 18f };
        /// <summary>
        /// Stored as (tilt, yaw, 0); TweenToDest reads x as tilt and y as yaw.
        /// </summary>
        public Vector3 initEuler        = new Vector3(18, 0, 0);
        public Vector3 focusEuler       = new Vector3(16, 70, 0 );
        public Vector3 techFocusEuler   = new Vector3(23.5f, -50, 0);
        // 视角状态
        ViewStatus vStatus;
        float enterStateTime;   // 上次状态切换的时间
        /// <summary>
        /// Maps linear progress 0..1 to eased progress. The steep start tangent and flat end
        /// tangent give a fast start and a soft arrival.
        /// </summary>
        AnimationCurve tweenToDestCurve = new AnimationCurve(
                new Keyframe(0, 0, 3.245f, 3.245f), new Keyframe(1, 1, 0, 0));
        /// <summary>
        /// Positive camera distance, written negated to the z of distanceTrans.
        /// </summary>
        float targetDistance;
        /// <summary>
        /// Pose captured when a tween starts; TweenToDest interpolates from these values toward the
        /// targets.
        /// </summary>
        float disBeforeEnterState;
        Vector3 eulerBebeforeEnterState;
        public Vector3 targetEuler = Vector3.zero;
        /// <summary>
        /// Scroll or pinch magnitudes at or below this count as no zoom input.
        /// </summary>
        private const float StopScrollValue = .0001f;
        /// <summary>
        /// Zoom input in ZoomCamera; a positive value reduces targetDistance and moves the camera
        /// closer.
        /// </summary>
        private float _scrollWheel;
        private float _lastStopScrollTime;
        /// <summary>
        /// Last positions of the two pinch fingers, used to measure how much their spread changed.
        /// </summary>
        private Vector2 _oldPosition1;
        private Vector2 _oldPosition2;
        /// <summary>
        /// Normal and Focused are resting states. Focusing and Backing last while a tween runs, and
        /// LateUpdate promotes them to Focused and Normal when it finishes.
        /// </summary>
        public enum ViewStatus
        {
            Normal,
            Focusing,
            Focused,
            Backing,
        }

        /// <summary>
        /// Ignores screenPos: any input counts as touching UI while SharePage is active.
        /// </summary>
        bool IsTouchedGUI(Vector2 screenPos)
        {
            if (VelviVo.PageMgr.IsPageActive("SharePage"))
            {
                return true;
            }
            return false;
        }

        bool InAlterationPage
        {
            get
            {
                return VelviVo.PageMgr.IsPageActive("PopPage_Alteration");
            }
        }

        bool InSharePlanePage
        {
            get
            {
                return VelviVo.PageMgr.IsPageActive("PopPage_ShareFighter");
            }
        }

        /// <summary>
        /// Drag rotation and pinch zoom apply only while one of these four pages is active.
        /// </summary>
        bool CanDrag()
        {
            if (VelviVo.PageMgr.IsPageActive("MainPage")
                || VelviVo.PageMgr.IsPageActive("CloseUpPage")
                || VelviVo.PageMgr.IsPageActive("PopPage_Alteration")
                || VelviVo.PageMgr.IsPageActive("PopPage_ShareFighter")
                )
            {
                return true;
            }
            return false;
        }

        void Start()
        {
            SetCameraFOV();
        }

        /// <summary>
        /// Each subscription here is paired with a removal in OnDisable, so a disabled rig receives
        /// no gestures or messages.
        /// </summary>
        void OnEnable()
        {
            ExtFingerGestures.OnDragEvt += OnFingerDrag;
            ExtFingerGestures.OnPinchEvt += OnFingerPinch;
            Messenger.AddListener("HangarSwitchRotateMode", OnHangarSwitchRotateMode);
            Messenger<EquipmentType>.AddListener("MSG_TapEquipmentSubtab", OnTapEquipmentSubtab);
            Messenger<bool>.AddListener("MSG_InTechPage", InTechPageListener);
            Messenger<bool>.AddListener("MSG_InEquipInstallPage", InEquipInstallPageListener);
        }
        void OnDisable()
        {
            ExtFingerGestures.OnDragEvt -= OnFingerDrag;
            ExtFingerGestures.OnPinchEvt -= OnFingerPinch;
            Messenger.RemoveListener("HangarSwitchRotateMode", OnHangarSwitchRotateMode);
            Messenger<EquipmentType>.RemoveListener("MSG_TapEquipmentSubtab", OnTapEquipmentSubtab);
            Messenger<bool>.RemoveListener("MSG_InTechPage", InTechPageListener);
            Messenger<bool>.RemoveListener("MSG_InEquipInstallPage", InEquipInstallPageListener);
        }
        void InTechPageListener(bool inTechPage)
        {
            InTechPage = inTechPage;
        }

        void InEquipInstallPageListener(bool inEquipInstall)
        {
            InEquipInstallPage = inEquipInstall;
        }

        // for enter or exit focus state
        public void Focus(bool forward)
        {
            // Forward tweens to the focus framing; otherwise the camera tweens back to the initial
            // pose.
            if( forward )
            {
                SetViewStatus(ViewStatus.Focusing);
            }
            else
            {
                SetViewStatus(ViewStatus.Backing);
            }
        }

        private void OnFingerDrag( DragGesture gesture )
        {
            // Drag events drive the camera only under TouchScheme2. They are also dropped while
            // Han.AutoRotate is set, while a tween runs, or while SharePage blocks input.
            if ( activeTouchScheme3 != TouchScheme.TouchScheme2 )
            {
                return;
            }
            if (Han.AutoRotate == true || __isTweening)
            {
                return;
            }
            if (IsTouchedGUI(gesture.StartPosition))
            {
                return;
            }

            // On the main page a SwipeScreenType of 0 turns camera dragging off.
            if (VelviVo.PageMgr.IsPageActive("MainPage")
                && ProfileMgr.LocalSettings.SwipeScreenType == 0)
            {
                return;
            }
            switch ( gesture.Phase )
            {
                case ContinuousGesturePhase.Started:
                    FingerGestures_OnFingerDragBegin(gesture.Position, gesture.StartPosition);
                    break;
                case ContinuousGesturePhase.Updated:
                    FingerGestures_OnFingerDragMove(gesture.Position, gesture.DeltaMove);
                    break;
                case ContinuousGesturePhase.Ended:
                    FingerGestures_OnFingerDragEnd(gesture.Position);
                    break;
            }
        }
        private void FingerGestures_OnFingerDragBegin(Vector2 fingerPos, Vector2 startPos)
        {
            // Setting isDraging and clearing finishDragingTime to -1 keeps close-up auto-rotation
            // off for the whole drag.
            isDraging = true;
            finishDragingTime = -1;
        }

        private void FingerGestures_OnFingerDragMove(Vector2 fingerPos, Vector2 delta)
        {
            if (!CanDrag())
            {
                return;
            }

            // Converts pixels to degrees so that a swipe across the full screen is 360 degrees
            // before speed scaling. For example, 540 px on a 1080 px wide screen gives 180.
            float deltaX = (delta.x / Screen.width) * 360;
            float deltaY = (delta.y / Screen.height) * 360;
            deltaX *= cameraOribitParams.xSpeedScale;
            deltaY *= cameraOribitParams.ySpeedScale;
            HandleTouchInput(true, deltaX, deltaY);
        }

        private void FingerGestures_OnFingerDragEnd(Vector2 fingerPos)
        {
            isDraging = false;
            // Starts the AutoRotateAfterDrag countdown.
            finishDragingTime = Time.time;
        }

        /// <summary>
        /// Mouse path. Holding the left button feeds axis deltas scaled by speed and frame time,
        /// and in close-up the scroll wheel sets the zoom input.
        /// </summary>
        private void MouseTouchControl()
        {
            if (Input.GetMouseButton(0))
            {
                if (IsTouchedGUI(Input.mousePosition))
                {
                    return;
                }
                float deltaX = Input.GetAxis("Mouse X") * cameraOribitParams.xSpeed * Time.deltaTime;
                float deltaY = Input.GetAxis("Mouse Y") * cameraOribitParams.ySpeed * Time.deltaTime;
                HandleTouchInput(true, deltaX, deltaY);
            }
            else
            {
                HandleTouchInput(false, 0, 0);
            }
            if (MonoSingleton<CameraCloseUp>.Inst.IsCloseUp)
            {
                _scrollWheel = Input.GetAxis("Mouse ScrollWheel");
                if (Mathf.Abs(_scrollWheel) > StopScrollValue)
                {
                    _lastStopScrollTime = Time.time;
                }
            }
        }
        /// <summary>
        /// Follows a single finger. The first touch that begins outside UI is claimed, and only
        /// that finger's Moved or Stationary deltas rotate the camera. Without them the smoother
        /// gets touched=false.
        /// </summary>
        private void TouchControl()
        {
            bool touched = false;
            float deltaX = 0f;
            float deltaY = 0f;

            for (int i = 0; i < Input.touches.Length; ++i)
            {
                Touch touch = Input.touches[i];

                // have not been touched
                if (fingerId == INVALID_FINGER_IDX)
                {
                    if (IsTouchedGUI(touch.position))
                    {
                        continue;
                    }
                    if (touch.phase == TouchPhase.Began)
                    {
                        fingerId = touch.fingerId;
                        // A Began touch counts as touched, but with zero delta.
                        touched = true;
                    }
                }
                // take touch info
                else if (fingerId == touch.fingerId)
                {
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        deltaX = touch.deltaPosition.x * cameraOribitParams.xSpeed * Time.deltaTime;
                        deltaY = touch.deltaPosition.y * cameraOribitParams.ySpeed * Time.deltaTime;
                        touched = true;
                    }
                }
            }
            // Called every frame even with no touches, so smoothing and auto-rotation keep
            // running.
            HandleTouchInput(touched, deltaX, deltaY);

            TouchControlOnPinch();
        }

        /// <summary>
        /// Every input path ends here. The smoother folds the frame's delta into inputX and inputY.
        /// Then, in close-up with no drag for more than AutoRotateAfterDrag seconds, yaw drifts at
        /// autoRotateSpeed degrees per second, about -0.058 per frame at 60 fps.
        /// </summary>
        private void HandleTouchInput(bool touched, float deltaX, float deltaY)
        {
            smoothInputCalc.SmoothInput(touched, deltaX, deltaY, ref inputX, ref inputY);
            // make it auto-rotate when in focuse mode
            if (MonoSingleton<CameraCloseUp>.Inst.IsCloseUp && isDraging == false && Time.time - finishDragingTime > AutoRotateAfterDrag)
            {
                inputX += autoRotateSpeed * Time.deltaTime;
            }

        }
        /// <summary>
        /// Applies all input gathered this frame to the rig after the regular updates have run.
        /// </summary>
        private void LateUpdate()
        {
            if ( __isTweening )
            {
                // On completion, inputX and inputY are reloaded from the final pose so that later
                // input continues from where the tween left the camera.
                if (TweenToDest(enterFocusTweenSustain) >= 1)
                {
                    __isTweening = false;
                    PrepareAutoRotate();
                    if (vStatus == ViewStatus.Backing)
                    {
                        vStatus = ViewStatus.Normal;
                    }
                    else if( vStatus == ViewStatus.Focusing )
                    {
                        vStatus = ViewStatus.Focused;
                    }
                }
                // Input handling is skipped for the whole tween.
                return;
            }

            if (activeTouchScheme3 == TouchScheme.TouchScheme1)
            {
                TouchControl();
            }
            else if( activeTouchScheme3 == TouchScheme.TouchScheme2 )
            {
                // Between drag events the smoother still runs with no input, so motion eases out
                // and auto-rotation can take over.
                if( !isDraging ) 
                {
                    HandleTouchInput(false, 0, 0);
                }
            }

            ZoomCamera();

            // Tilt is clamped to the configured limits and yaw to -360..360 through
            // MathUtil.ClampAngle before being written.
            inputY = MathUtil.ClampAngle(inputY, cameraOribitParams.yMinLimit, cameraOribitParams.yMaxLimit);
            inputX = MathUtil.ClampAngle(inputX, -360f, 360f);
            SetHorizAngle(inputX);
            SetTiltAngle(inputY);

            // On alteration or share pages the camera backs off by GetExtraDistance. For example,
            // targetDistance 20 plus extra 10 puts distanceTrans at z -30.
            bool inAlterationSomeWhere = InAlterationPage || InSharePlanePage;
            float deltaZ = targetDistance + (inAlterationSomeWhere ? GetExtraDistance() : 0);
            extraDistance = GetXOffset();
            SetViewDistance(-deltaZ, extraDistance);
        }
        private void SetHorizAngle(float angle)
        {
            rotateTrans.localEulerAngles = new Vector3(0, angle, 0);
        }
        private void SetTiltAngle(float angle)
        {
            tiltTrans.localEulerAngles = new Vector3(angle, 0, 0);
        }
        private void SetViewDistance(float distance, float xOffset)
        {
            distanceTrans.localPosition = new Vector3(xOffset, 0, distance);
        }

        // return percent of tween progress
        private float TweenToDest(float tweenSustain)
        {
            // Progress is elapsed time over tweenSustain, clamped to 0..1 and then shaped by the
            // curve; 0.25 s into a 0.5 s tween gives raw progress 0.5. LerpAngle takes the shorter
            // way round, so yaw 350 to 10 turns 20 degrees.
            float p = Mathf.Clamp01((Time.time - enterStateTime) / tweenSustain);
            p = tweenToDestCurve.Evaluate(p);

            float xAngle = Mathf.LerpAngle(eulerBebeforeEnterState.y, targetEuler.y, p );
            float yAngle = Mathf.LerpAngle(eulerBebeforeEnterState.x, targetEuler.x, p );
            SetHorizAngle(xAngle);
            SetTiltAngle(yAngle);
            float z = Mathf.Lerp( disBeforeEnterState, targetDistance, p );
            // Extra distance and sideways offset go on top of the interpolated distance, the same
            // way LateUpdate applies them.
            bool inAlterationSomeWhere = InAlterationPage || InSharePlanePage;
            z +=  inAlterationSomeWhere ? GetExtraDistance() : 0;
            extraDistance = GetXOffset();
            SetViewDistance(-z, extraDistance);

            return p;
        }
        /// <summary>
        /// Starts a tween toward the framing for status and captures the current pose as its start.
        /// Normal and Backing target the initial pose, and Focusing targets the focus or tech
        /// framing. Focused only reloads input angles and keeps the existing target.
        /// </summary>
        private void SetViewStatus( ViewStatus status )
        {
            vStatus = status;
            enterStateTime = Time.time;
            __isTweening = true;
            if ( status == ViewStatus.Normal )
            {
                targetDistance = GetInitDistance();
                targetEuler = initEuler;
            }
            else if ( status == ViewStatus.Focusing )
            {
                targetDistance = GetFocusDistance();
                targetEuler = GetInitEuler();
            }
            else if( status == ViewStatus.Focused )
            {
                PrepareAutoRotate();
            }
            else if( status == ViewStatus.Backing )
            {
                targetDistance = GetInitDistance();
                targetEuler = initEuler;
            }
            // Captured after the targets are chosen. Distance is stored positive because the
            // camera sits on negative local z.
            disBeforeEnterState = Mathf.Abs(distanceTrans.localPosition.z);
            eulerBebeforeEnterState = new Vector3(tiltTrans.localEulerAngles.x, rotateTrans.localEulerAngles.y, 0);
        }

        private Vector3 GetInitEuler()
        {
            // The tech and share pages use techFocusEuler; every other page uses focusEuler.
            return InTechPage || InSharePlanePage ? techFocusEuler : focusEuler;
        }

        private void PrepareAutoRotate()
        {
            // Turns the current transform angles back into input, so the next input step starts
            // from the displayed pose.
            inputX = rotateTrans.localEulerAngles.y;
            inputY = tiltTrans.localEulerAngles.x;
        }

        private void ResetToInitPosAndRot()
        {
            SetHorizAngle(initEuler.y);
            SetTiltAngle(initEuler.x);
            SetViewDistance( -GetInitDistance(), 0 );
        }

        void OnHangarSwitchRotateMode()
        {
        }

        /// <summary>
        /// Width over height; every aspect-indexed lookup below switches at 1.5.
        /// </summary>
        static float GetScreenRate()
        {
            return (float)Screen.width / (float)Screen.height;
        }

        /// <summary>
        /// On the alteration page, the tech page takes GetExtraXOffset, the equip install page
        /// takes GetEquipExtraXOffset, and otherwise the previous offset is kept. Off the
        /// alteration page, the share page takes GetExtraXOffset and everything else gets 0.
        /// </summary>
        private float GetXOffset() {
            return InAlterationPage
                ? InTechPage
                ? GetExtraXOffset()
                : InEquipInstallPage
                ? GetEquipExtraXOffset()
                : extraDistance
                  : InSharePlanePage
                  ? GetExtraXOffset()
                  : 0f;
        }

        /// <summary>
        /// Each aspect-indexed lookup falls back to a fixed value when its list has fewer than two
        /// entries: 8 here, 10 for extra offset and extra distance, 20 for init distance and 18 for
        /// focus distance.
        /// </summary>
        private float GetEquipExtraXOffset()
        {
            if (cameraOribitParams.equipExtraXOffset.Count > 1)
            {
                return cameraOribitParams.equipExtraXOffset[GetScreenRate() > 1.5 ? 0 : 1];
            }

            return 8;
        }

   
        private float GetExtraXOffset()
        {
            if (cameraOribitParams.extraXOffset.Count > 1)
            {
                return cameraOribitParams.extraXOffset[GetScreenRate() > 1.5 ? 0 : 1];
            }

            return 10;
        }

        private float GetExtraDistance()
        {
            if (cameraOribitParams.extraDistance.Count > 1)
            {
                return cameraOribitParams.extraDistance[GetScreenRate() > 1.5 ? 0 : 1];
            }

            return 10;
        }

        private float GetInitDistance()
        {
            if (initDistance.Count > 1)
            {
                return initDistance[GetScreenRate() > 1.5 ? 0 : 1];
            }

            return 20;
        }

        private float GetFocusDistance()
        {
            if (focusDistance.Count > 1)
            {
                return focusDistance[GetScreenRate() > 1.5 ? 0 : 1];
            }

            return 18;
        }

        private void SetCameraFOV()
        {
            Camera camera = GetComponentInChildren<Camera>();
            if (camera == null)
            {
                return;
            }
            // Vertical field of view of 45 degrees on screens wider than 1.5, and 50 on narrower
            // ones.
            camera.fieldOfView = GetScreenRate() > 1.5 ? 45 : 50;
        }

        /// <summary>
        /// Turns to a preset angle for the tapped equipment while keeping the current distance. It
        /// sets up the tween like SetViewStatus, but first reloads input angles. It also subtracts
        /// the alteration page's extra distance from the captured distance, because TweenToDest
        /// adds it back; z -30 with extra 10 gives start and target 20.
        /// </summary>
        private void AutoFocusEquipment(EquipmentType equipmentType)
        {
            vStatus = ViewStatus.Focusing;
            enterStateTime = Time.time;
            __isTweening = true;
            PrepareAutoRotate();
            bool inAlterationSomeWhere = InAlterationPage;
            float z = Mathf.Abs(distanceTrans.localPosition.z);
            disBeforeEnterState = z - (inAlterationSomeWhere ? GetExtraDistance() : 0);
            eulerBebeforeEnterState = new Vector3(tiltTrans.localEulerAngles.x, rotateTrans.localEulerAngles.y, 0);
            targetDistance = disBeforeEnterState;
            switch (equipmentType)
            {
                case EquipmentType.Brain:
                    targetEuler = new Vector3(35, -150, 0);
                    break;
                case EquipmentType.Weapon:
                    targetEuler = new Vector3(0, 60, 0);
                    break;
                case EquipmentType.Engine:
                    targetEuler = new Vector3(4, -175, 0);
                    break;
                case EquipmentType.Fuselage:
                    targetEuler = new Vector3(10, -15, 0);
                    break;
                // Other types keep the current angles, so the tween only settles the distance.
                default:
                    targetEuler = eulerBebeforeEnterState;
                    break;
            }
        }
        private void OnTapEquipmentSubtab(EquipmentType equipmentType)
        {
            AutoFocusEquipment(equipmentType);
        }
        /// <summary>
        /// 对焦状态下滚轮缩放镜头
        /// </summary>
        void ZoomCamera()
        {
            if (vStatus != ViewStatus.Focused)
            {
                return;
            }
            // Only the sign of the input is used: distance moves by zoomSpeed per second and is
            // then clamped to the zoom limits. For example, speed 10 at 60 fps moves about 0.17
            // per frame.
            if (Mathf.Abs(_scrollWheel) > StopScrollValue)
            {
                targetDistance -= Time.deltaTime * Mathf.Sign(_scrollWheel) * cameraOribitParams.zoomSpeed;
            }
            targetDistance = Mathf.Clamp(targetDistance, cameraOribitParams.zoomMinLimit, cameraOribitParams.zoomMaxLimit);
        }
        /// <summary>
        /// Pinch events zoom only when Focused and a drag page is active. Dividing the spread
        /// change by screen dpi makes the threshold independent of pixel density.
        /// </summary>
        void OnFingerPinch(PinchGesture gesture)
        {
            if (vStatus != ViewStatus.Focused)
            {
                return;
            }
            if (!CanDrag())
            {
                return;
            }
            _scrollWheel = gesture.Delta / Screen.dpi;
            if (Mathf.Abs(_scrollWheel) > StopScrollValue)
            {
                targetDistance -= Time.deltaTime * Mathf.Sign(_scrollWheel) * cameraOribitParams.zoomSpeed;
                _lastStopScrollTime = Time.time;
            }
            targetDistance = Mathf.Clamp(targetDistance, cameraOribitParams.zoomMinLimit, cameraOribitParams.zoomMaxLimit);
        }

        /// <summary>
        /// Two-finger zoom for TouchScheme1. While both fingers move, the change in their distance
        /// divided by dpi becomes _scrollWheel, and spreading the fingers gives a positive value
        /// that zooms in. For example, 300 to 340 px at 160 dpi gives 0.25.
        /// </summary>
        private void TouchControlOnPinch()
        {
            Touch[] touches = Input.touches;
            if (touches.Length == 2)
            {
                //双手指按下事，记录两个触摸的位置。
                if (touches[0].phase == TouchPhase.Began && touches[1].phase == TouchPhase.Began)
                {
                    _oldPosition1 = touches[0].position;
                    _oldPosition2 = touches[1].position;
                }

                //每一次触摸事件发生时，对比这一次和上一次两个触摸点的距离。
                if (touches[0].phase == TouchPhase.Moved && touches[1].phase == TouchPhase.Moved)
                {
                    float newDistance = Vector2.Distance(touches[0].position, touches[1].position);
                    float oldDistance = Vector2.Distance(_oldPosition1, _oldPosition2);
                    _scrollWheel = newDistance - oldDistance;
                    _scrollWheel /= Screen.dpi;
                    _oldPosition1 = touches[0].position;
                    _oldPosition2 = touches[1].position;
                    if (Mathf.Abs(_scrollWheel) > StopScrollValue)
                    {
                        _lastStopScrollTime = Time.time;
                    }
                }
                if (touches[0].phase == TouchPhase.Stationary && touches[1].phase == TouchPhase.Stationary)
                {
                    _lastStopScrollTime = Time.time;
                }
                if (touches[0].phase == TouchPhase.Ended && touches[1].phase == TouchPhase.Ended)
                {
                    _lastStopScrollTime = Time.time;
                }
            }
        }
    }
}
