/*
 * Pans and zooms an orthographic map camera from FingerGestures drag and pinch events, with
 * inertia, edge clamping and spring-back past the zoom limits. A reference transform holds the
 * logical position, and the camera sits at its mirror image around the start position, so both
 * always move together through SetMapCameraPosition. LateUpdate eases the camera size toward
 * curOrthographicSize, re-clamps the position and applies inertia. Focus requests tween size and
 * position by coroutine and block gestures until done. They also save state in SGData, which Start
 * pops to replay a zoom-in and follow-up animations.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class UGUIMapController : MonoSingleton<UGUIMapController>
    {
        public Canvas MapCanvas;
        public RectTransform Map;
        public Camera mapCam;
        public Transform uiCamPosRefObj;

        // 用于越过边界检测的移动
        Vector2 EdgePos;
        /// <summary>
        /// Position captured in Construct. It is the mirror centre between the reference object and
        /// the camera, and the centre of the allowed pan area.
        /// </summary>
        Vector3 _originalPos;

        #region 缩放相关

        /// <summary>
        /// 地图当前的屏幕缩放因子 (1个像素映射到真实世界的距离)
        /// </summary>
        float scaleX = 1f;
        /// <summary>
        /// World units per screen pixel, refreshed by CalculateViewSize whenever the camera size
        /// changes.
        /// </summary>
        float scaleY = 1f;

        /// <summary>
        /// 地图的摄像机的最小视距
        /// </summary>
        [Header("缩放相关")]
        [Range(6, 15)]
        public float minOrthographicSize = 6;

        /// <summary>
        /// 地图的摄像机的最大视距
        /// </summary>
        [Range(25, 40)]
        public float maxOrthographicSize = 40;

        public float scaleSpeed = 1f;

        /// <summary>
        /// 当地图缩放到边界值的时候进行平滑处理
        /// </summary>
        public float endScaleSpringSpeed = 3f;

        /// <summary>
        /// Zoom target. The camera's orthographicSize only follows it gradually in LateUpdate.
        /// </summary>
        private float curOrthographicSize = 1f;

        /// <summary>
        /// When set, gestures are dropped, the map canvas raycaster is disabled and building taps
        /// are reported as blocked.
        /// </summary>
        public bool ignoreFinger { get; private set; }
        public bool ForbiddenCtrl { get; set; }

        // 区分拖拽和捏合, 和拖拽冲突
        private bool isInDrag;
        /// <summary>
        /// Drag and pinch exclude each other: while one is active, events of the other kind are
        /// dropped.
        /// </summary>
        private bool isInPinch;

        // 捏合结束状态
        private bool pinchEnd;

        // 判断摄像机是否在执行move行为,当摄像机处于Move的时候，view position会变化。
        Vector2 lastPinchPosition = Vector3.zero;

        // 上一次操作的时间戳
        private float lastOperateTime = 0;

        // 上一帧之间的手指球移动
        private float lastFingerDis = 0;  

        #endregion

        #region 移动相关

        /// <summary>
        /// 移动速度
        /// </summary>
        [Header("移动相关")]
        public float moveSpringSpeed = 10f;   

        /// <summary>
        /// Logical position of the reference object. It is clamped on every write through
        /// SetMapCameraPosition and animated by TweenPosition.
        /// </summary>
        public Vector3 targetPosition = new Vector3();
        int cacheDeltaIndex = 0;
        int cacheDeltaCnt = 10;
        int resetCacheAfterSequenceCnt = 5;
        int sameDeltaSequence = 0;
        Vector2 cacheSmoothDelta = Vector2.zero;
        Vector2 lastInputDelta = Vector2.zero;

        #region 惯性移动速度参数

        /// <summary>
        /// 惯性拖动的变化量
        /// </summary>
        private Vector2 _velocity;

        /// <summary>
        /// 惯性拖动的减速比率 (0~1之间)
        /// </summary>
        [Header("减速比率")]
        public float decelerationRate = 0.135f;

        /// <summary>
        /// 拖拽时的内惯性拖动速率
        /// </summary>
        public float dragMoveSpeedRate = 0.1f;

        #endregion

        float _baseScale = 0;

        public float CurrentCameraSize
        {
            get
            {
                return mapCam.orthographicSize;
            }
        }

        private float Scale
        {
            // Converts drag pixels to world units, scaling linearly with zoom. For example,
            // BaseScale 0.5 at camera size 10 gives 0.5 × 1 / 54 ≈ 0.0093 units per pixel.
            get { return BaseScale * (CurrentCameraSize / 10f) / 54; }
        }

        private float BaseScale
        {
            get
            {
                // Computed once and cached while nonzero, so later screen size changes are not
                // picked up. With height-matching on a 2160-pixel-tall screen, it is 1080 / 2160 =
                // 0.5.
                if (_baseScale != 0)
                    return _baseScale;

                if (CanvasScalerController.IsMatchWidth)
                {
                    float factor = 1920f / Screen.width;
                    factor /= ScreenHelper.Inst.UISize.y / 1080;
                    _baseScale = factor;
                }
                else
                {
                    _baseScale = 1080f / Screen.height;
                }

                return _baseScale;
            }
        }

        private EasingCurvesUtil.EaseType tempEaseType = EasingCurvesUtil.EaseType.LinearTween;

        // 移动时间
        private float tempTweenSizeTime = 0.75f;
        private float tempTweenPosTime = 0.4f;
        private float tempTweenSizeWaitTime = 0.5f;
        #endregion

        #region unity

        private void InertiaMove()
        {
            // A new press or touch cancels any remaining fling.
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                _velocity = Vector2.zero;
            }

            if (_velocity == Vector2.zero || isInDrag)
            {
                return;
            }

            float deltaTime = Time.unscaledDeltaTime;

            // 根据减速逻辑移动速度
            Vector2 deltaMove = Vector2.zero;
            for (int i = 0; i < 2; ++i)
            {
                // Exponential decay that does not depend on frame rate: with rate 0.135, a
                // velocity keeps 13.5% of its value after one second of unscaled time.
                _velocity[i] *= Mathf.Pow(decelerationRate, deltaTime);

                // Snapping small components to zero lets the early-out above end the fling.
                if (Mathf.Abs(_velocity[i]) < 1)
                {
                    _velocity[i] = 0;
                }

                // The velocity is in screen pixels per second, so this step goes through the same
                // pixel-to-world path as a finger drag.
                deltaMove[i] += _velocity[i] * deltaTime;
            }

            //移动位置
            FingerGestures_OnDragMove(deltaMove);
        }
        #endregion

        [ShowInInspector("", AttributeColor.Green, false)]
        public bool InMap => MapCanvas != null && MapCanvas.gameObject.activeInHierarchy;

        /// <summary>
        /// Pinching may overshoot the inspector limits to 0.8×min and 1.1×max, for example 4.8 and
        /// 44 with the defaults. LateUpdate then springs back into min..max.
        /// </summary>
        public float ultimateMinOrthographicSize => minOrthographicSize * 0.8f;

        public float ultimateMaxOrthographicSize => maxOrthographicSize * 1.1f;

        private void OnEnable()
        {
            FingerGestures.OnGestureEvent += FingerGestures_OnGestureEvent;
        }

        private void OnDisable()
        {
            // Stopping all coroutines cancels focus tweens mid-way, so the flags are cleared here.
            // Otherwise IsMovingToFocus would stay true and block gestures.
            FingerGestures.OnGestureEvent -= FingerGestures_OnGestureEvent;
            // Stops any focus tweens and clears their tweening flags.
            StopAllCoroutines();
            isTweeningOrthographicSize = false;
            isTweeningPosition = false;
        }

        IEnumerator Start()
        {
            // Replays any focus saved in SGData by a previous FocusMissionBuilding call before
            // normal use.
            yield return StartCoroutine(FocusIfNeed());
        }

        protected override void Construct()
        {
            GetBaseData();
        }

        protected override void Release()
        {
        }

        /// <summary>
        /// 表示地图彻底关闭或开启
        /// </summary>
        public void DisplayMap(bool display)
        {
            // InMap checks activeInHierarchy, so hiding the canvas also stops LateUpdate work and
            // gesture handling.
            MapCanvas.gameObject.SetActive(display);
        }

        private void LateUpdate()
        {
            // Spring-back only starts once a pinch has ended and no focus tween is driving the
            // size, so a held pinch can stay past the limits.
            if (!InMap) return;

            //捏合结束后平滑速度恢复
            if (pinchEnd && !IsMovingToFocus)
            {
                //小于最小缩放比
                if (curOrthographicSize < minOrthographicSize && Mathf.Abs(curOrthographicSize - minOrthographicSize) > 0.001f)
                {
                    curOrthographicSize = Mathf.Lerp(curOrthographicSize, minOrthographicSize, endScaleSpringSpeed * Time.deltaTime);
                }
                //大于最大缩放比
                if (curOrthographicSize > maxOrthographicSize && Mathf.Abs(curOrthographicSize - maxOrthographicSize) > 0.001f)
                {
                    curOrthographicSize = Mathf.Lerp(curOrthographicSize, maxOrthographicSize, endScaleSpringSpeed * Time.deltaTime);
                }
            }

            //每帧改变摄像机视距和边界插值
            if (Mathf.Abs(mapCam.orthographicSize - curOrthographicSize) > 0.01f)
            {
                // The camera follows curOrthographicSize at a rate set by endScaleSpringSpeed. The
                // pixel scales are refreshed only when the size actually changes.
                mapCam.orthographicSize = Mathf.Lerp(mapCam.orthographicSize, curOrthographicSize, endScaleSpringSpeed * Time.deltaTime);
                CalculateViewSize();
            }

            // Re-clamping with the current camera size pulls the view back inside the map after
            // zooming out. Because SetMapCameraPosition also overwrites targetPosition, the moved
            // result becomes the new target.
            Vector3 pos = Vector3.Lerp(uiCamPosRefObj.position, targetPosition, moveSpringSpeed * Time.deltaTime);
            pos = ClampTargetPosition(pos);
            if ((uiCamPosRefObj.position - pos).sqrMagnitude > float.Epsilon)
            {
                SetMapCameraPosition(pos);
            }

            // Inertia runs after clamping, so its own moves are clamped by SetMapCameraPosition.
            InertiaMove();
        }

        private void Update()
        {
        }

        #region 手势处理

        public static void IgnoreFinger(bool ignore)
        {
            if (Exist())
            {
                Inst.DoIgnoreFinger(ignore);
            }
        }

        void DoIgnoreFinger(bool ignore)
        {
            ignoreFinger = ignore;
            if (MapCanvas != null)
            {
                // Disabling the raycaster stops UI elements on the map canvas from receiving
                // pointer events while fingers are ignored.
                GraphicRaycaster graphicRaycaster = MapCanvas.GetComponent<GraphicRaycaster>();
                if (graphicRaycaster != null)
                {
                    graphicRaycaster.enabled = !ignore;
                }
            }
        }

        /// <summary>
        /// 计算偏移量
        /// </summary>
        private void GetBaseData()
        {
            //获取包围盒
            _originalPos = transform.position;

            //获取最边缘的边缘像素,原始坐标以边界为准
            if (Map != null)
            {
                Vector3[] corners = new Vector3[4];
                Map.GetWorldCorners(corners);
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 2
                // gives the map's half-extent from the start position.
                EdgePos = new Vector2(corners[2].x - _originalPos.x, corners[2].y - _originalPos.y);
            }

            curOrthographicSize = mapCam.orthographicSize;
            CalculateViewSize();
            //最开始目标位置是原始位置
            targetPosition = _originalPos;
        }

        /// <summary>
        /// 计算摄像机视距
        /// </summary>
        void CalculateViewSize()
        {
            // An orthographic camera spans 2 × size vertically. For example, size 10 on a
            // 1080-pixel-tall screen gives about 0.0185 units per pixel.
            scaleY = mapCam.orthographicSize * 2f / Screen.height;
            scaleX = scaleY * mapCam.aspect;
        }

        /// <summary>
        /// 缩放地图
        /// </summary>
        /// <param name="delta"> 一帧间的手指位置变化, 负数代表变小(缩放), 正数代表变大(扩张) </param>
        private void ScaleMap(float delta)
        {
            // Positive delta grows the size (zooms out), scaled by frame time and scaleSpeed.
            float zoomSpeed = Time.deltaTime * scaleSpeed * delta;

            curOrthographicSize += zoomSpeed;
            curOrthographicSize = Mathf.Clamp(curOrthographicSize, ultimateMinOrthographicSize, ultimateMaxOrthographicSize);

            //边界处理
            if (delta > 0)
            {
                // When zooming out, each side of the new view that crosses the map edge is nudged
                // inward by the zoom step. The result is then clamped and eased, and the reference
                // object is placed at the camera's mirror image.
                Vector3 campos = mapCam.transform.position;
                float vspan = curOrthographicSize;
                float hspan = vspan * mapCam.aspect;
                float l = campos.x - hspan;
                float r = campos.x + hspan;
                float d = campos.y - vspan;
                float u = campos.y + vspan;
                if (l < _originalPos.x - EdgePos.x)
                {
                    campos.x += zoomSpeed;
                }
                if (r > _originalPos.x + EdgePos.x)
                {
                    campos.x -= zoomSpeed;
                }
                if (d < _originalPos.y - EdgePos.y)
                {
                    campos.y += zoomSpeed;
                }
                if (u > _originalPos.y + EdgePos.y)
                {
                    campos.y -= zoomSpeed;
                }

                campos = ClampTargetPosition(campos);

                Vector3 tweenPos = Vector3.Lerp(
                    mapCam.transform.position,
                    campos,
                    endScaleSpringSpeed * Time.smoothDeltaTime);

                mapCam.transform.position = tweenPos;
                uiCamPosRefObj.position = _originalPos + (_originalPos - tweenPos);
            }
        }
        #region 核心过程

        private void FingerGestures_OnGestureEvent(Gesture gesture)
        {
            // Guards run in order: map hidden, fingers ignored, a pop-up page open, drag or pinch
            // forbidden, then a focus tween in progress.
            if (!InMap) return;

            if (ignoreFinger) return;

            // 有页面的时候中断
            if (PageMgr.AnyPopPageOn())
            {
                return;
            }

            if (gesture is DragGesture || gesture is PinchGesture)
            {
                if (ForbiddenCtrl == true)
                {
                    return;
                }
            }
            // 有镜头移动时中断
            if (IsMovingToFocus)
            {
                return;
            }

            // 拖拽
            if (gesture is DragGesture)
            {
                if (isInPinch) return;

                var drag = gesture as DragGesture;
                if (drag.Phase == ContinuousGesturePhase.Updated)
                {
                    FingerGestures_OnDragMove(drag);
                }
                else if (drag.Phase == ContinuousGesturePhase.Ended)
                {
                    FingerGestures_OnDragEnd(drag);
                }
            }
            // 捏合
            else if (gesture is PinchGesture)
            {
                if (isInDrag) return;

                var pinch = gesture as PinchGesture;
                // Starting a pinch kills any fling and records the centre used for two-finger
                // panning.
                if (pinch.Phase == ContinuousGesturePhase.Started)
                {
                    _velocity = Vector2.zero;
                    lastPinchPosition = pinch.Position;
                }
                else if (pinch.Phase == ContinuousGesturePhase.Updated)
                {
                    FingerGestures_OnPinchMove(pinch);
                }
                else if ((gesture as PinchGesture).Phase == ContinuousGesturePhase.Ended)
                {
                    FingerGestures_OnPinchEnd(pinch);
                }
            }
        }

        //捏合移动
        private void FingerGestures_OnPinchMove(PinchGesture pinch)
        {
            // Marks recent input for IsHotOperate. The pinch zooms by its delta and pans by how
            // far the gesture centre moved since the last event.
            lastOperateTime = Time.time;
            isInPinch = true;

            //缩放获取delta
            FingerGestures_OnPinchMove(pinch.Fingers[0].Position, pinch.Fingers[1].Position, pinch.Delta);
            //平移获取拖动的变量
            if(lastPinchPosition != Vector2.zero)
            { 
                // A zero last position acts as "not yet recorded", so no pan step is applied until
                // Started has set it.
                Vector2 delta = pinch.Position - lastPinchPosition;
                FingerGestures_OnDragMove(delta);
                lastPinchPosition = pinch.Position;
            }
        }

        //捏合结束
        private void FingerGestures_OnPinchEnd(PinchGesture pinch)
        {
            isInPinch = false;

            //松手时改一下状态
            FingerGestures_OnPinchEnd(pinch.Fingers[0].Position, pinch.Fingers[1].Position, pinch.Delta);
            if (lastPinchPosition != Vector2.zero)
            {
                Vector2 delta = pinch.Position - lastPinchPosition;
                FingerGestures_OnDragEnd(pinch.Position, delta);
                lastPinchPosition = pinch.Position;
            }
        }

        //拖动移动过程中
        private void FingerGestures_OnDragMove(DragGesture drag)
        {
            // The fling velocity is eased toward this frame's drag speed in pixels per second, so
            // a release keeps momentum from the last few frames.
            isInDrag = true;
            lastOperateTime = Time.time;
            //惯性拖动
            _velocity = Vector2.Lerp(_velocity, drag.DeltaMove / Time.unscaledDeltaTime, Time.unscaledDeltaTime * 10f);
            //通过拖动插值
            FingerGestures_OnDragMove(drag.DeltaMove);

            //处理手指和缩放的操作
            if (drag.Fingers.Count > 1)
            {
                // With two fingers, a drag also zooms by the change in finger distance. The first
                // sample only seeds lastFingerDis, giving a delta of zero.
                float dis = Vector2.Distance(drag.Fingers[0].Position, drag.Fingers[1].Position);
                //设置第一次手指大小
                if (Mathf.Approximately(lastFingerDis, 0))
                {
                    lastFingerDis = dis;
                }
                float delta = dis - lastFingerDis;
                FingerGestures_OnPinchMove(drag.Fingers[0].Position, drag.Fingers[1].Position, delta);
                lastFingerDis = dis;
            }
        }

        //放在拖动结束后移动
        private void FingerGestures_OnDragEnd(DragGesture drag)
        {
            // Clears the drag lock so pinches are accepted again. Resetting lastFingerDis to 0
            // makes the next two-finger drag re-seed its distance.
            isInDrag = false;
            FingerGestures_OnDragEnd(drag.Position, drag.DeltaMove);
            if (drag.Fingers.Count > 1)
            {
                float delta = Vector2.Distance(drag.Fingers[0].Position, drag.Fingers[1].Position) - lastFingerDis;
                FingerGestures_OnPinchEnd(drag.Fingers[0].Position, drag.Fingers[1].Position, delta);
                lastFingerDis = 0f;
            }
        }

        /// <summary>
        /// 判断是否刚操作, 点击地图时经常会有同时operate见鬼了
        /// </summary>
        /// <returns></returns>
        private bool IsHotOperate()
        {
            // Any drag or pinch within the last 0.2 s counts as recent, which IsBlockBuildingTap
            // uses to suppress taps that end a gesture.
            if (Time.time - lastOperateTime < 0.2f)
            {
                return true;
            }

            return false;
        }

        #region 拖拽缩放
        /// <summary>
        /// 多点移动
        /// </summary>
        /// <param name="fingerPos1"></param>
        /// <param name="fingerPos2"></param>
        /// <param name="delta"></param>
        private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
        {
            if (TutorialMgr.Inst.IsWork)
                return;
            pinchEnd = false;
            // Fingers spreading give a positive delta, which becomes a smaller camera size (zoom
            // in). Clearing pinchEnd holds off the spring-back while fingers are down.
            ScaleMap(-delta);
        }

        /// <summary>
        /// 多点结束
        /// </summary>
        /// <param name="fingerPos1"></param>
        /// <param name="fingerPos2"></param>
        /// <param name="delta"></param>
        private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
        {
            if (TutorialMgr.Inst.IsWork)
                return;
            pinchEnd = true;
            // The release step is three times the last delta, and pinchEnd lets LateUpdate spring
            // the size back into range.
            ScaleMap(-delta * 3);
        }

        /// <summary>
        /// 限制位置到安全边界
        /// </summary>
        /// <param name="targetPos"></param>
        /// <returns></returns>
        private Vector3 ClampTargetPosition(Vector3 targetPos)
        {
            // The allowed offset from the start position is the map half-extent minus the current
            // half-view and a 0.2 margin. With EdgePos.x 30, size 10 and aspect 1.6, x must stay
            // within ±13.8 of the start.
            float ortSize = mapCam.orthographicSize;
            targetPos.z = _originalPos.z;
            
            float nowXEdge = ortSize * mapCam.aspect;
            float xEdge = EdgePos.x - nowXEdge - 0.2f;

            float nowYEdge = ortSize;
            float yEdge = EdgePos.y - nowYEdge - 0.2f;

            targetPos.x = Mathf.Clamp(targetPos.x, _originalPos.x - xEdge, _originalPos.x + xEdge);
            targetPos.y = Mathf.Clamp(targetPos.y, _originalPos.y - yEdge, _originalPos.y + yEdge);

            return targetPos;
        }
        #endregion

        #region 拖拽移动

        void FingerGestures_OnDragMove(Vector2 delta)
        {
            if (!Inst.InMap) return;
            // Drag pixels become world units through Scale and move the reference object. The
            // camera moves the opposite way by mirroring.
            Vector3 newPos = uiCamPosRefObj.position + (Vector3)delta * Scale;
            SetMapCameraPosition(newPos);
        }

        #endregion

        #region 拖拽结束

        void FingerGestures_OnDragEnd(Vector2 fingerPos, Vector2 fgDragDelta)
        {
            if (!Inst.InMap) return;
            // The flick uses cacheSmoothDelta converted to world units by scaleX and scaleY. The
            // jump is along its direction with length equal to its per-second speed times
            // dragMoveSpeedRate. A zero cached delta normalizes to zero and leaves the position in
            // place.
            Vector2 smoothDelta = cacheSmoothDelta;
            cacheDeltaIndex = 0;
            smoothDelta.x *= scaleX;
            smoothDelta.y *= scaleY;
            float forceValue = Mathf.Sqrt(smoothDelta.sqrMagnitude) / Time.deltaTime;
            Vector3 target = uiCamPosRefObj.position + new Vector3(smoothDelta.normalized.x, smoothDelta.normalized.y, 0f) *
                forceValue * dragMoveSpeedRate;
            SetMapCameraPosition(target);
        }

        #endregion
        #endregion
        #endregion

        #region focus建筑
        private bool isTweeningOrthographicSize = false;

        /// <summary>
        /// While either tween flag is set, gesture input is ignored and the post-pinch spring-back
        /// is paused.
        /// </summary>
        private bool isTweeningPosition = false;
        //移动或者拉伸缩放中
        public bool IsMovingToFocus => isTweeningOrthographicSize || isTweeningPosition;

        // 求镜头要移动的坐标
        Vector3 FindBuildingPosition(string posId)
        {
            Vector3 posInMap;
            MapBuildingPosMgr.Inst.TryGetPos(posId, out posInMap);
            // Mirroring the building's map position around the start position gives the reference
            // position that puts the camera on the building.
            return _originalPos + (_originalPos - posInMap);
        }

        /// <summary>
        /// 移动镜头到建筑位置
        /// </summary>
        /// <param name="posId">需要的建造位点</param>
        /// <param name="tgtOrthographicSize">目标缩放, 小于0时使用默认值</param>
        /// <param name="offset">定制的偏移量</param>
        public bool FocusMissionBuilding(string posId, float tgtOrthographicSize = -1f, Vector3 offset = new Vector3(),float time = 0.0f)
        {
            // The building and current size are saved in game-scope SGData so FocusIfNeed can
            // replay the focus when the controller starts.
            if (string.IsNullOrEmpty(posId)) return false;
            SGData.Put("FocusBuilding", posId, SGData.DataScope.Game);
            SGData.Put("orthographicSize", curOrthographicSize, SGData.DataScope.Game);

            //计算缩放目标
            if (tgtOrthographicSize < 0f)
                tgtOrthographicSize = curOrthographicSize / 1.8f;

            // By default the target is the current size divided by 1.8, for example 18 becomes 10.
            // It is never below the ultimate minimum.
            if (tgtOrthographicSize < ultimateMinOrthographicSize)
                tgtOrthographicSize = ultimateMinOrthographicSize;

            //计算位置
            Vector3 newPos = FindBuildingPosition(posId);

            // Setting pinchEnd lets LateUpdate spring the size back into range after the tween.
            pinchEnd = true;
            if (time == 0f) time = tempTweenPosTime;
            // Both tweens are started by name so StopCoroutine by name can cancel an earlier focus
            // before the new one starts.
            StopCoroutine("TweenOrthographicSize");
            StartCoroutine("TweenOrthographicSize", UIDataUtils.Hash(
                "easeType", tempEaseType, "to", tgtOrthographicSize, "time", time));

            StopCoroutine("TweenPosition");
            StartCoroutine("TweenPosition", UIDataUtils.Hash(
                "to", newPos, "time", time, "posId", posId));
            return true;
        }

        public void FocusBuildingImmediate(string posId, float tgtOrthographicSize = -1f)
        {
            //计算缩放目标
            if (tgtOrthographicSize < 0f)
                tgtOrthographicSize = curOrthographicSize / 1.8f;

            if (tgtOrthographicSize < ultimateMinOrthographicSize)
                tgtOrthographicSize = ultimateMinOrthographicSize;

            // Sets the zoom target and camera size together, so LateUpdate has no size change to
            // ease. Nothing is written to SGData.
            curOrthographicSize = tgtOrthographicSize;
            if (mapCam != null)
            {
                mapCam.orthographicSize = tgtOrthographicSize;
            }
            Vector3 newPos = FindBuildingPosition(posId);
            SetMapCameraPosition(newPos);
        }


        IEnumerator TweenOrthographicSize(Hashtable table)
        {
            isTweeningOrthographicSize = true;

            // An optional "from" first snaps both the target and the camera to a start size.
            // EaseInOutSine is used when no ease type is given.
            float fromOrthographicSize = curOrthographicSize;
            if (table.ContainsKey("from"))
            {
                fromOrthographicSize = (float)table["from"];
                curOrthographicSize = fromOrthographicSize;

                if (mapCam != null)
                {
                    mapCam.orthographicSize = fromOrthographicSize;
                }
            }

            EasingCurvesUtil.EaseType easeType = EasingCurvesUtil.EaseType.EaseInOutSine;
            if (table.ContainsKey("easeType"))
            {
                easeType = (EasingCurvesUtil.EaseType)table["easeType"];
            }

            float toOrthographicSize = (float)table["to"];
            float time = (float)table["time"];
            float timePassed = 0f;

            // Only curOrthographicSize is eased here, and LateUpdate makes the camera follow it. A
            // time of zero or less skips the loop and clears the flag at once.
            while (timePassed < time)
            {
                float normalizedTime =
                    Mathf.Clamp((float)timePassed / time, 0, 1.0f);
                curOrthographicSize = EasingCurvesUtil.Easing(fromOrthographicSize, toOrthographicSize, normalizedTime, easeType);
                yield return null;
                timePassed += Time.deltaTime;
            }

            isTweeningOrthographicSize = false;
        }

        /// <summary>
        /// 通过插值移动摄像机，计算摄像机要移动的位置
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        IEnumerator TweenPosition(Hashtable table)
        {
            isTweeningPosition = true;

            // Moves in a straight line from the current target, and every step goes through
            // SetMapCameraPosition, so the path is clamped to the map.
            Vector3 fromPosition = targetPosition;
            if (table.ContainsKey("from"))
            {
                fromPosition = (Vector3)table["from"];
                targetPosition = fromPosition;
            }

            Vector3 toPosition = (Vector3)table["to"];
            float time = (float)table["time"];
            float timePassed = 0f;
            Vector3 dir = (toPosition - fromPosition).normalized;
            float dis = (toPosition - fromPosition).magnitude;

            while (timePassed < time)
            {
                float normalizedTime = Mathf.Clamp(timePassed / time, 0, 1.0f);
                targetPosition = fromPosition + dir * dis * EasingCurvesUtil.Easing(0, 1.0f, normalizedTime);

                SetMapCameraPosition(targetPosition);

                yield return null;
                timePassed += Time.deltaTime;
            }

            isTweeningPosition = false;

            // The boss notice needs the game-scene flag "newBossOpen" to be set and reads posId
            // from the table. AfterBuildingFocused is always sent, with an empty string when posId
            // is missing.
            if (SGData.PopBool("newBossOpen", false, SGData.DataScope.Scene))
            {
                string posId = table["posId"].ToString();
                Messenger<string>.Broadcast("BossBuildingFocused", posId);
            }
            Messenger<string>.Broadcast("AfterBuildingFocused",
                table.ContainsKey("posId") ? table["posId"].ToString() : "");
        }

        /// <summary>
        /// 检测是否进行镜头移动
        /// </summary>
        /// <returns></returns>
        IEnumerator FocusIfNeed()
        {
            // Pop removes the saved focus, so the replay runs only once per FocusMissionBuilding
            // call.
            object posIdObj = SGData.Pop("FocusBuilding", SGData.DataScope.Game);
            if (posIdObj != null && posIdObj is string)
            {
                // The view starts zoomed in at size 4 on the building, holds for
                // tempTweenSizeWaitTime, then eases out to the saved size, or 10 when none was
                // saved.
                float beginOrthographicSize = 4;
                curOrthographicSize = beginOrthographicSize;
                mapCam.orthographicSize = beginOrthographicSize;

                CalculateViewSize();

                string posId = (string)posIdObj;

                Vector3 newPos = FindBuildingPosition(posId);

                SetMapCameraPosition(newPos);

                yield return Yielders.GetWaitForSeconds(tempTweenSizeWaitTime);

                object orthographicSize = SGData.Pop("orthographicSize", SGData.DataScope.Game);
                float tgtOrthographicSize = 10f;
                if (orthographicSize != null && orthographicSize is float)
                {
                    tgtOrthographicSize = (float)orthographicSize;
                }

                StopCoroutine("TweenOrthographicSize");
                StartCoroutine("TweenOrthographicSize", UIDataUtils.Hash("easeType", tempEaseType2, "from", beginOrthographicSize, "to", tgtOrthographicSize, "time", tempTweenSizeTime2));

                // Popped right after the zoom-out starts. When it is present, the mission-complete
                // animation plays 0.3 s later, while the zoom may still be running.
                object CompleteMission = SGData.Pop("CompleteMission", SGData.DataScope.Game);
                if (CompleteMission != null)
                {
                    yield return Yielders.GetWaitForSeconds(0.3f);

                    if (MonoSingleton<UGUICollectionResAnimMgr>.Exist())
                    {
                        MonoSingleton<UGUICollectionResAnimMgr>.Inst.DisplayMissionCompleteAnim(posId);
                    }
                }

                // A positive chest id shows the chest pop-up after the zoom-out ends. Outside the
                // tutorial, it also waits until no other pop-up page is open.
                int newChestFlag = SGData.PopInt("newChestFlag", 0, SGData.DataScope.Game);

                if (newChestFlag > 0)
                {
                    yield return new WaitUntil(() =>
                    {
                        return !isTweeningOrthographicSize;
                    });

                    if (!TutorialMgr.Inst.IsWork)
                    {
                        yield return new WaitUntil(() =>
                        {
                            return !PageMgr.AnyPopPageOn();
                        });
                    }

                    PageMgr.ShowTipPage("PopPage_ChestAnim", PageParam.Hash("chestId", newChestFlag, "posId", posId));
                }
            }
            yield return null;
        }

        private float tempTweenSizeTime2 = 0.85f;
        private EasingCurvesUtil.EaseType tempEaseType2 = EasingCurvesUtil.EaseType.EaseInCirc;
        #endregion

        #region 设置一些状态
        void SetMapCameraPosition(Vector3 targetPos)
        {
            // Every position write goes through here: clamp, store as target, move the reference
            // object and put the camera at the mirror image.
            targetPosition = ClampTargetPosition(targetPos);
            uiCamPosRefObj.position = targetPosition;
            mapCam.transform.position = _originalPos + (_originalPos - targetPosition);
        }

        public bool IsBlockBuildingTap()
        {
            // Taps on buildings are blocked while fingers are ignored or within 0.2 s of the last
            // drag or pinch.
            if (IgnorFinger)
                return true;
            if (IsHotOperate())
                return true;
            return false;
        }

        public bool IgnorFinger { get { return ignoreFinger; } }

        #endregion

    }
}
