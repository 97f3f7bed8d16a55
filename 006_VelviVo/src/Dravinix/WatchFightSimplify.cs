/*
 * Drives a spectator camera that orbits, follows or copies a watched unit, with the per-frame work
 * done in LateUpdate. Each frame it first cuts short a watch-animation move step that hit
 * geometry, then applies finger-drag rotation, and then, once focusing, places the camera
 * according to WatchActionMode: copying a plane keeper's mirrored camera, cutting between random
 * shots, or orbiting the main target at InitDistance with sphere-cast collision.
 * WatchingStartAfterDead runs a DOTween chain that starts from the previous camera's pose and
 * moves around one or two targets, and SwitchWatchingTgt eases to a level view behind a new
 * target. mainTgt, subTgt, fingerStatus and CurWatchingTyp are the state these paths share.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Dravinix {
    /// <summary>
    /// Lower execution orders run earlier, so with int.MinValue + 1 this component's Unity
    /// callbacks, LateUpdate included, run before those of any script with a higher order.
    /// </summary>
    [DefaultExecutionOrder(int.MinValue + 1)]
    public class WatchFightSimplify : MonoBehaviour {
        // 观战动作模式
        public WatchActionMode WatchActionMode { get; private set; } = WatchActionMode.SpectatorSyncAndManual;

        [Header("相机的距离观察点的位置信息")]
        public const float InitDistance = 13;

        /// <summary>
        /// Pitch 30 and yaw -120. RefreshSwitchMode uses it as the starting orientation,
        /// RealQuaternion combines it with the target's rotation, and its x value is the forced
        /// pitch in FixedVecRotationX.
        /// </summary>
        public Vector3 initEuler = new(30f, -120f, 0);
        //观察视角的枢轴
        [Space(10), Header("动画执行时间"), Space(10)]
        public Vector3 pivotOffset = new Vector3(0, 2.7f, 0);
        /// <summary>
        /// Duration of the first step, the transition from the previous camera. WaitTm is the delay
        /// before that step and again before the first move. MoveTm is the length of each move
        /// between targets.
        /// </summary>
        public const float SmoothTm = 1.3f;
        public const float WaitTm = 1.2f;
        public const float MoveTm = 3f;
        public const float RotateTm = 3f;
        public const float SwitchTm = 1f;

        /// <summary>
        /// SphereCastNonAlloc writes at most three hits into this buffer, so only those three are
        /// examined per cast.
        /// </summary>
        private readonly RaycastHit[] _hits = new RaycastHit[3];

        // 射线半径
        public float SphereCastRadius = .5f;
        /// <summary>
        /// Lower bound for the collision-shortened distance. A wall hit at 2 units still leaves the
        /// camera 4 units from the target along the ray.
        /// </summary>
        public float minDis = 4f;
        
        //要跟踪的目标对象 为了兼容以前老的玩法
        [Space(10)]
        public Transform mainTgt;
        public Transform subTgt;
        /// <summary>
        /// Layers tested both by the orbit sphere cast and by the move-step raycast.
        /// </summary>
        public LayerMask ClipLayer;
        Vector3 _mainTgtPos;
        /// <summary>
        /// Refreshes the cache from the live transform on each read while mainTgt exists. After the
        /// target is cleared or destroyed, it keeps returning the last known position. A value set
        /// while the target is alive is overwritten by the next read.
        /// </summary>
        public Vector3 MainTgtPos {
            get {
                if (mainTgt != null) {
                    _mainTgtPos = mainTgt.position;
                }

                return _mainTgtPos;
            }
            set => _mainTgtPos = value;
        }
        Vector3 _subTgtPos;
        /// <summary>
        /// Same caching rule as MainTgtPos, applied to subTgt.
        /// </summary>
        public Vector3 SubTgtPos {
            get {
                if (subTgt != null) {
                    _subTgtPos = subTgt.position;
                }

                return _subTgtPos;
            }
            set => _subTgtPos = value;
        }
        Vector3 _mainTgtEuler;
        /// <summary>
        /// Caches the main target's euler angles in the same way as its position.
        /// </summary>
        public Vector3 MainTgtEuler {
            get {
                if (mainTgt != null) {
                    _mainTgtEuler = mainTgt.eulerAngles;
                }

                return _mainTgtEuler;
            }
            set => _mainTgtEuler = value;
        }
        /// <summary>
        /// Manual, WatchAni or SwitchAni. PlayWatchAni starts only from Manual, and in Normal mode
        /// drags are honoured only while Manual.
        /// </summary>
        public WatchTyp CurWatchingTyp { get; set; }
        //观战动画是否已有碰撞
        private bool HasCollision { get; set; }
        //强制观战状余不可用
        public bool ForcePause { get; set; }
        //跟踪的状态值
        private bool _focusing = false;
        //是否为非正常死亡 eg.落水
        private bool _unnaturalDie = false;
        /// <summary>
        /// Degrees per pixel, so that dragging across the full screen turns 360 degrees. A
        /// 1920-pixel-wide screen gives 0.1875 degrees per pixel horizontally.
        /// </summary>
        private Vector2 unitSpeed => new (360f / Screen.width, 360f / Screen.height);
        /// <summary>
        /// Pose and field of view of the camera that was active before the dead-watch animation;
        /// WatchingAniTransition interpolates from these.
        /// </summary>
        private Vector3 _preCamPosition;
        private Quaternion _preCamQuaternion;
        private Vector3 _watchStartPosition;
        private Quaternion _watchStartQuaternion;
        private float _preFieldView;
        private const float FieldView = 45;
        /// <summary>
        /// Field of view is set on the manager's watch camera, while position and rotation are set
        /// on this component's own transform.
        /// </summary>
        public Camera WatchCamera => CameraManager.Inst.WatchCamera;
        public Transform WatchCamTrans => this.transform;
        /// <summary>
        /// Steps of the dead-watch chain: 0 is the transition, 1 and 3 are the moves between
        /// targets, and 2 is the orbit. Only 1 and 3 can be skipped on collision.
        /// </summary>
        public Tweener watchingStep0Tween, watchingStep1Tween, watchingStep2Tween, watchingStep3Tween;
        public Quaternion InitEuler => Quaternion.Euler(initEuler);

        //vec 朝向水平偏转的角度
        private Quaternion _realQuaternion = Quaternion.identity;
        /// <summary>
        /// Applies initEuler in the target's frame and then keeps only the yaw, giving a level
        /// view. For a target at yaw 90 the product has euler angles (30, -30, 0), so the result is
        /// yaw 330 with no pitch.
        /// </summary>
        public Quaternion RealQuaternion {
            get {
                if (mainTgt != null) {
                    _realQuaternion = mainTgt.rotation * InitEuler;
                    _realQuaternion = Quaternion.Euler(0, _realQuaternion.eulerAngles.y, 0);
                }
                return _realQuaternion;
            }
        }

        /// <summary>
        /// 0 means idle, 1 drag started, 2 dragging and 3 released, which keeps the decaying spin
        /// going. HandleRotate and SyncCamera read this value.
        /// </summary>
        private int fingerStatus = 0;
        private Tweener switchCamTween;
        private Quaternion _switchStartEuler;
        private Ray _ray = new Ray();
        /// <summary>
        /// Window size of the running average in CacheInputDelta. resetCacheAfterSequenceCnt is the
        /// number of repeated identical deltas after which the average is replaced by the raw
        /// value.
        /// </summary>
        private int cacheDeltaCnt = 10;
        private int cacheDeltaIndex = 0;
        private int sameDeltaSequence = 0;
        private int resetCacheAfterSequenceCnt = 5;
        private Vector2 cacheSmoothDelta = Vector2.zero;
        private Vector2 lastInputDelta = Vector2.zero;
        /// <summary>
        /// Looks from the main target toward the sub target with the direction pushed 10 units
        /// downward. Euler2Vec then places the camera above and behind the main target. With the
        /// sub target 10 units ahead on level ground, the direction is (0,-10,10), a 45 degree
        /// downward view.
        /// </summary>
        public Quaternion StartQuaternion => Quaternion.LookRotation(SubTgtPos - MainTgtPos - (Vector3.up * 10));
        /// <summary>
        /// Points from the main target to the sub target and then tilts 30 degrees downward about
        /// the local x axis.
        /// </summary>
        public Quaternion EndQuaternion => Quaternion.LookRotation(SubTgtPos - MainTgtPos) * Quaternion.Euler(30, 0, 0);
        private RaycastHit[] hitInfo = new RaycastHit[1];

        /// <summary>
        /// Ignores a change to the current mode. Otherwise it resets fingerStatus so that no drag
        /// or coasting spin carries over into the new mode.
        /// </summary>
        public void ChangeWatchActionMode(WatchActionMode actionMode) {
            if (WatchActionMode == actionMode) { return; }
            this.fingerStatus = 0;
            this.WatchActionMode = actionMode;
            if (actionMode == WatchActionMode.SpectatorOnlyView) {
                // Zeroes the shot timer so that LookTarget cuts to a new viewpoint on its next
                // call, provided more than four real seconds have passed since startup.
                EnterSpectatorOnlyView();
            }
        }

        private void LateUpdate() {
            if (MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.GameClosed) {
                return;
            }
            // Runs before rotation and placement so that a move step which hit geometry during
            // this frame's tween update jumps to its end first.
            SkipWatchingAni();
            // Runs even when not focusing, so drag rotation still applies while no placement mode
            // is active.
            HandleRotate();
            if (!_focusing) return;
            if (this.WatchActionMode == WatchActionMode.SpectatorSyncAndManual) {
                SyncCamera();
            }
            else if (this.WatchActionMode == WatchActionMode.SpectatorOnlyView) {
                LookTarget();
            }
            else {
                // Remaining modes, such as Normal and DeadWatch, re-place the camera each frame
                // around the main target at its current rotation, so it follows the target and
                // keeps collision distance.
                SetCamPosAndEuler(WatchCamTrans.rotation);
            }
        }

        /// <summary>
        /// Sets the rotation first, because Euler2Vec derives the orbit offset from it. The
        /// position is then the collision-clamped point on the orbit around either the main or the
        /// sub target, plus pivotOffset.
        /// </summary>
        public void SetCamPosAndEuler(Quaternion quate, bool isMainGo = true) {
            WatchCamTrans.rotation = quate;
            Vector3 point = isMainGo ? MainTgtPos : SubTgtPos;
            Transform tgt = isMainGo ? mainTgt : subTgt;
            WatchCamTrans.position = pivotOffset + CollisionDetection(point, Euler2Vec(quate, InitDistance), tgt);
        }

        /// <summary>
        /// Full-radius orbit position with no collision check. It is used by the move steps, which
        /// test collisions separately through MoveCollistionDetecion.
        /// </summary>
        private Vector3 GetCamPosByTgt(Quaternion quate, bool isMainTgt = true) {
            var pivot = isMainTgt ? MainTgtPos : SubTgtPos;
            return pivot + pivotOffset + Euler2Vec(quate, InitDistance);
        }

        /// <summary>
        /// 角色非正常死亡获取胜利观战信息
        /// </summary>
        public void WatchingStartAfterDead(Transform mainTgtTf, Transform subTgtTf = null, Camera preCam = null, Action watchingCB = null) {
            // mainTgtTf must be non-null, because RefreshStartData reads its position. A null
            // subTgtTf selects the single-target chain.
            this.WatchActionMode = WatchActionMode.DeadWatch;
            mainTgt = mainTgtTf;
            subTgt = subTgtTf;

            RefreshStartData(preCam);
            // The callback runs once, whichever comes first: the chain's end or the 5 second force.
            bool called = false;
            Action onceCB = () => { if (called) return; called = true; watchingCB?.Invoke(); };
            PlayWatchAni(onceCB);
            // The full two-target chain takes 1.2 + 1.3 + 1.2 + 3 + 3 + 3 = 12.7 s and the
            // single-target chain 5.5 s, so the forced call normally fires first. The chain then
            // keeps running until it returns CurWatchingTyp to Manual.
            MonoSingletonAC<Invoker>.Inst.InvokeDelay(() => {
                if (CurWatchingTyp == WatchTyp.WatchAni) onceCB();
            }, 5f, 0);
        }

        /// <summary>
        /// 保证目标点到相机的向量与竖直方向(vec)的夹角 !! 为90度 !!
        /// </summary>
        /// <param name="vec">目标到相机的方向向量</param>
        /// <param name="agree">俯仰角的角度</param>
        private Quaternion FixedVecRotationX(Vector3 vec, float agree) {

            // Angle from straight down, between 0 and 180 degrees.
            float angle = Vector3.Angle(Vector3.down, vec);

            Vector3 cross = Vector3.Cross(Vector3.down, vec);
            // Rotating about cross(down, vec) moves vec away from down by the given amount, which
            // leaves it exactly 90 - agree degrees from down. With agree 30, a horizontal vec
            // (angle 90) is turned by -30 to point 30 degrees below the horizon, and its yaw is
            // unchanged.
            vec = Quaternion.AngleAxis(90 - agree - angle, cross) * vec;
            return Quaternion.LookRotation(vec, Vector3.up);
        }

        /// <summary>
        /// Must run before PlayWatchAni. It resets CurWatchingTyp to Manual so that the chain can
        /// start, and clears _focusing so that LateUpdate does not reposition the camera while the
        /// tweens drive it.
        /// </summary>
        private void RefreshStartData(Camera preCam) {
            if (preCam != null) {
                var preTrans = preCam.transform;
                _preCamPosition = preTrans.position;
                _preCamQuaternion = preTrans.rotation;
                _preFieldView = preCam.fieldOfView;
            } else {
                // Without a previous camera the transition starts from the world origin with
                // identity rotation and a 45 degree field of view.
                _preCamPosition = Vector3.zero;
                _preCamQuaternion = Quaternion.identity;
                _preFieldView = FieldView;
            }
            
            _focusing = false;
            HasCollision = false;
            CurWatchingTyp = WatchTyp.Manual;

            //发现_unnaturalDie跟mainTgt一致代表仅有掉海里会有值
            _unnaturalDie = subTgt == null;
            
            // Also seeds the caches, so the start pose stays defined if the targets disappear.
            MainTgtPos = mainTgt.position;
            SubTgtPos = _unnaturalDie ? MainTgtPos : subTgt.position;
            
            //观战动画开始信息
            WatchCamera.fieldOfView = FieldView;

            if (_unnaturalDie) {
                // A single target keeps the previous camera's heading but forces a 30 degree
                // downward pitch.
                _watchStartQuaternion = FixedVecRotationX(_preCamQuaternion * Vector3.forward, initEuler.x);
                _watchStartPosition = pivotOffset + CollisionDetection(MainTgtPos, Euler2Vec(_watchStartQuaternion, InitDistance), mainTgt);
            } else {
                //vec x轴偏转角度保持不变为90度
                _watchStartQuaternion = StartQuaternion;
                // Two targets start from StartQuaternion, with the camera behind and above the
                // main target looking toward the sub target.
                _watchStartPosition = pivotOffset + CollisionDetection(MainTgtPos, Euler2Vec(StartQuaternion, InitDistance), mainTgt);
            }

            //保证两个相机状态一致
            WatchCamTrans.rotation = _preCamQuaternion;
            WatchCamTrans.position = _preCamPosition;
            WatchCamera.fieldOfView = _preFieldView;
            // Kills tweens left by an earlier chain without completing them, so their OnComplete
            // callbacks do not run and cannot start further steps.
            watchingStep0Tween?.Kill();
            watchingStep1Tween?.Kill();
            watchingStep2Tween?.Kill();
            watchingStep3Tween?.Kill();
        }

        /// <summary>
        /// Does nothing unless CurWatchingTyp is Manual. The single-target chain is a delay of
        /// WaitTm, the transition, and a 3 s orbit around the main target. The two-target chain is
        /// the transition, a delayed move to the sub target, an orbit of it, and a move back. Each
        /// chain ends by invoking the callback and returning to Manual.
        /// </summary>
        public void PlayWatchAni(Action watchingCB) {
            if (CurWatchingTyp != WatchTyp.Manual) return;
            CurWatchingTyp = WatchTyp.WatchAni;
            //为了保证相机过渡主角色中间无遮挡问题 过渡时抬高下相机
            if (_unnaturalDie) {
                //不会出现bug的原因 Distance全程不会大于initDisPoint
                watchingStep0Tween = DOTween.To(() => 0f, WatchingAniTransition, 1, SmoothTm).SetEase(Ease.InOutSine)
                    .OnComplete(() => {
                        // _unnaturalDie is true here, so the orbit circles the main target
                        // starting from _watchStartQuaternion.
                        watchingStep2Tween = DOTween.To(() => 0f, WatchingAniTurnAroundTgt, 1, 3).OnComplete(() => {
                            watchingCB?.Invoke();
                            CurWatchingTyp = WatchTyp.Manual;
                        });
                    })
                    .SetDelay(WaitTm);
            }
            else {
                watchingStep0Tween = DOTween.To(() => 0f, WatchingAniTransition, 1, SmoothTm).SetEase(Ease.InOutSine)
                    .OnComplete(() => {
                        watchingStep1Tween = DOTween
                            .To(() => 0f, (rate) => WatchingAniMove2Tgt(rate, true), 1, MoveTm).SetEase(Ease.OutCubic)
                            .SetDelay(WaitTm)
                            .OnComplete(() => {
                                // _unnaturalDie is false here, so the orbit circles the sub target
                                // starting from EndQuaternion.
                                watchingStep2Tween = DOTween.To(() => 0f, WatchingAniTurnAroundTgt, 1, 3)
                                    .OnComplete(() => {
                                        watchingStep3Tween = DOTween
                                            .To(() => 0f, (rate) => WatchingAniMove2Tgt(rate, false), 1, MoveTm)
                                            .OnComplete(() => { 
                                                watchingCB?.Invoke();
                                                CurWatchingTyp = WatchTyp.Manual;
                                            });
                                    });
                            });
                    });
            }
        }

        //观战动画动项过渡
        private void WatchingAniTransition(float progress) {
            // Interpolates field of view, position and rotation together from the captured
            // previous pose to the computed start pose.
            WatchCamera.fieldOfView = Mathf.Lerp(_preFieldView, FieldView, progress);
            WatchCamTrans.position = Vector3.Lerp(_preCamPosition, _watchStartPosition, progress);
            WatchCamTrans.rotation = Quaternion.Lerp(_preCamQuaternion, _watchStartQuaternion, progress);
        }

        //观战动画相机由一个目标移动到另一个目标
        private void WatchingAniMove2Tgt(float progress, bool isGoto) {
            // On the way there it goes from StartQuaternion around the main target to
            // EndQuaternion around the sub target, and the way back is the reverse. Both endpoints
            // are recomputed from live target positions each update.
            Quaternion goQuate = isGoto ? StartQuaternion : EndQuaternion;
            Quaternion backQuate = isGoto ? EndQuaternion : StartQuaternion;

            // Last frame's camera position, so the raycast covers just the segment travelled
            // during this update.
            Vector3 startPos = WatchCamTrans.position;
            //悬在空中目标会不自然 所留的空气墙线小一点
            Vector3 targetPos = WatchCamTrans.position = Vector3.Lerp(GetCamPosByTgt(goQuate, isGoto), GetCamPosByTgt(backQuate, !isGoto), progress);
            WatchCamTrans.rotation = Quaternion.Lerp(goQuate, backQuate, progress);
            // The flag is consumed by SkipWatchingAni in the next LateUpdate, which completes the
            // current move immediately.
            if (MoveCollistionDetecion(startPos, targetPos)) { HasCollision = true; }
        }

        //观战动画目标转圈
        private void WatchingAniTurnAroundTgt(float progress) {
            Quaternion quate = _unnaturalDie ? _watchStartQuaternion : EndQuaternion;
            // Spins the base view about world up. Progress 0.25 adds 90 degrees of yaw, and
            // progress 1 returns to the start heading.
            quate = Quaternion.AngleAxis(Mathf.Lerp(0, 360, progress), Vector3.up) * quate;
            SetCamPosAndEuler(quate, _unnaturalDie);
        }

        //检测观战动画是否碰撞
        private void SkipWatchingAni() {
            // Only the move steps set HasCollision. The flag is cleared even when no move tween is
            // active.
            if (!HasCollision) return;
            
            if (watchingStep1Tween != null && watchingStep1Tween.IsActive()) {
                // Kill(true) completes the tween before killing it, so the camera lands on the
                // move's end pose and its OnComplete starts the next step.
                watchingStep1Tween.Kill(true);
                watchingStep1Tween = null;
            } else if (watchingStep3Tween != null && watchingStep3Tween.IsActive()) {
                watchingStep3Tween.Kill(true);
                watchingStep3Tween = null;   
            }
            HasCollision = false;
        }
        
        private void OnEnable() {
            ExtFingerGestures.OnDragEvt += OnFingerDrag;
            // Zero deltas leave the yaw unchanged but clamp the current pitch into the allowed
            // range and re-place the camera.
            ApplyFingerInput(0, 0);
        }

        private void OnDisable() {
            // Unsubscribing stops drag events from reaching a disabled component.
            ExtFingerGestures.OnDragEvt -= OnFingerDrag;
        }

        /// <summary>
        /// Only Normal mode requires Manual watching and passes through WhetherExecute, which tests
        /// the UI only at drag start. Any time scale below 1 cancels the drag.
        /// </summary>
        private void OnFingerDrag(DragGesture gesture) {
            if (this.WatchActionMode == WatchActionMode.SpectatorOnlyView) { return; }
            if (this.WatchActionMode == WatchActionMode.Normal) {
                if (CurWatchingTyp != WatchTyp.Manual) { fingerStatus = 0; return; }
                if (!WhetherExecute(gesture.Phase == ContinuousGesturePhase.Started)) { return; }
            }
            if (Time.timeScale < 1f) { fingerStatus = 0; return; }
            switch (gesture.Phase) {
                case ContinuousGesturePhase.Started: {
                    fingerStatus = 1;
                    break;
                }
                case ContinuousGesturePhase.Updated: {
                    fingerStatus = 2;
                    FingerGesturesUpdated(gesture.DeltaMove); // fingerGesture.DeltaPosition 是累加的
                    break;
                }
                case ContinuousGesturePhase.Ended: {
                    fingerStatus = 3;
                    break;
                }
            }
        }

        private void FingerGesturesUpdated(Vector2 deltaMove) {
            // Vertical finger movement becomes the pitch delta and horizontal movement the yaw
            // delta. A 100-pixel vertical drag on a 1920-wide screen with speedScale.x 0.5 gives
            // 100 × 0.5 × 0.1875 = 9.375 degrees.
            var tempDeltaY = deltaMove.y * speedScale.x * unitSpeed.x;
            var tempDeltaX = deltaMove.x * speedScale.y * unitSpeed.y;
            CacheInputDelta(true, tempDeltaY, tempDeltaX);
        }

        /// <summary>
        /// Refuses without a main target, refuses while ForcePause is set, and at drag start also
        /// refuses when the pointer is over a UI element.
        /// </summary>
        private bool WhetherExecute(bool isClick) {
            if (mainTgt == null || WatchCamTrans == null)
                return false;
            if (isClick) {
                if (EventSystem.current!=null && EventSystem.current.IsPointerOverGameObject()) {
                    return false;
                }
            }
            if (ForcePause)
                return false;
            return true;
        }

        /// <summary>
        /// 切换观战目标
        /// </summary>
        public void SwitchWatchingTgt(Transform tgt) {
            mainTgt = tgt;
            subTgt = null;
            RefreshSwitchMode();
            PlaySwitchingAni();
        }

        public void RefreshSwitchMode() {
            // Kill(true) completes a running switch, whose OnComplete returns CurWatchingTyp to
            // Manual before the new switch begins.
            if (switchCamTween != null && switchCamTween.IsPlaying()) switchCamTween.Kill(true);
            _focusing = true;
            WatchCamera.fieldOfView = FieldView;
            Vector3 startPos = WatchCamTrans.position;
            startPos.y = BattleContext.TerrainName == TerrainName.Prison ? 3000 : 1500;//防止中间有墙位
            WatchCamTrans.position = startPos;
            WatchCamTrans.eulerAngles = initEuler;
            MainTgtPos = mainTgt.position;
            SubTgtPos = Vector3.zero;
            // Taken after rotation is set to initEuler, so the switch always eases from that
            // orientation.
            _switchStartEuler = WatchCamTrans.rotation;
        }
        public void SpectatorResumeWatch() {
            _focusing = true;
        }
        /// <summary>
        /// Ignored while a switch tween is playing. For one second it interpolates from
        /// _switchStartEuler to RealQuaternion and places the camera at each step. Because
        /// RealQuaternion reads the target's live rotation, the end view tracks the target turning
        /// during the switch.
        /// </summary>
        public void PlaySwitchingAni() {
            if (switchCamTween != null && switchCamTween.IsPlaying()) return;
            CurWatchingTyp = WatchTyp.SwitchAni;
            switchCamTween = DOTween.To(() => 0f, rate => {
                    Quaternion euler = Quaternion.Lerp(_switchStartEuler, RealQuaternion, rate);
                    SetCamPosAndEuler(euler);   // 保证动画最后相机和武将与朝向不偏移
                }, 1, 1)
                .OnComplete(() => {
                    switchCamTween = null;
                    CurWatchingTyp = WatchTyp.Manual;
                });
        }

        //欧拉角转向量
        public static Vector3 Euler2Vec(Quaternion quate, float distance = 1) {
            return (quate * Vector3.back * distance);
        }

        //碰撞检测
        private Vector3 CollisionDetection(Vector3 startPos, Vector3 disVec, Transform tgt) {
            Vector3 disDir = disVec.normalized;
            // Starting one radius out, and casting one radius farther, keeps the test to the span
            // between the pivot and the orbit radius.
            _ray.origin = startPos + disDir * SphereCastRadius;
            _ray.direction = disDir;
            int hitCount = Physics.SphereCastNonAlloc(_ray, SphereCastRadius, _hits, InitDistance + SphereCastRadius,
                ClipLayer, QueryTriggerInteraction.Ignore);
            float nearestDis = InitDistance;
            Transform myWatchRoot = null;
            if(MonoSingleton<WatchFightMgr>.Exist()) {
                myWatchRoot = MonoSingleton<WatchFightMgr>.Inst.WatchTargetTrans;
            }
            for (int i = 0; i < hitCount && i < _hits.Length; i++) {
                Transform hitRoot = _hits[i].transform.root;
                if (tgt && hitRoot == tgt.root) { continue; }
                if (hitRoot == myWatchRoot) { continue; }
                float hitDis = _hits[i].distance;
                if (hitDis < nearestDis && hitDis > 0f) {
                    nearestDis = hitDis;
                }
            }
            return startPos + (disVec.normalized * Mathf.Clamp(nearestDis, minDis, InitDistance));
        }

        //移动碰撞软检测
        private bool MoveCollistionDetecion(Vector3 startPos, Vector3 endPos) {
            // Any hit on ClipLayer along the segment counts. Unlike CollisionDetection, the
            // tracked target is not excluded here.
            var vec = endPos - startPos;
            return Physics.RaycastNonAlloc(startPos, vec.normalized, hitInfo, vec.magnitude, ClipLayer) > 0 &&
                   hitInfo[0].transform != null;
        }

        /// <summary>
        /// While touched, the first ten samples form a cumulative mean: a cache of 2 at index 1
        /// with a new 4 gives (2 + 4) / 2 = 3. Later samples use a 1/10-weight moving average, so 3
        /// with a new 13 gives 4. Five consecutive repeats of the same delta replace the average
        /// with the raw value. After release, each axis loses 10% per call, for example 5, then
        /// 4.5, then 4.05, until it is within 0.01 of zero.
        /// </summary>
        private void CacheInputDelta(bool touched, float deltaX, float deltaY) {
            if (touched) {
                if (Mathf.Abs(lastInputDelta.x - deltaX) < 0.0001f && Mathf.Abs(lastInputDelta.y - deltaY) < 0.0001f) {
                    sameDeltaSequence++;
                }
                else {
                    sameDeltaSequence = 0;
                }

                lastInputDelta.x = deltaX;
                lastInputDelta.y = deltaY;

                if (sameDeltaSequence >= resetCacheAfterSequenceCnt) {
                    cacheDeltaIndex = 0;
                    cacheSmoothDelta.x = lastInputDelta.x;
                    cacheSmoothDelta.y = lastInputDelta.y;
                }
                else if (cacheDeltaIndex < cacheDeltaCnt) {
                    cacheSmoothDelta.x = (cacheSmoothDelta.x * cacheDeltaIndex + lastInputDelta.x) / (cacheDeltaIndex + 1);
                    cacheSmoothDelta.y = (cacheSmoothDelta.y * cacheDeltaIndex + lastInputDelta.y) / (cacheDeltaIndex + 1);
                    cacheDeltaIndex++;
                }
                else {
                    cacheSmoothDelta.x = (cacheSmoothDelta.x * (cacheDeltaCnt - 1) + lastInputDelta.x) / cacheDeltaCnt;
                    cacheSmoothDelta.y = (cacheSmoothDelta.y * (cacheDeltaCnt - 1) + lastInputDelta.y) / cacheDeltaCnt;
                    cacheDeltaIndex++;
                }
            }
            else {
                cacheDeltaIndex = 0;
                if (Mathf.Abs(cacheSmoothDelta.x) > 0.01f) {
                    cacheSmoothDelta.x = Mathf.Lerp(cacheSmoothDelta.x, 0f, 0.1f);
                }

                if (Mathf.Abs(cacheSmoothDelta.y) > 0.01f) {
                    cacheSmoothDelta.y = Mathf.Lerp(cacheSmoothDelta.y, 0f, 0.1f);
                }
            }
        }

        private void ApplyFingerInput(float deltaX, float deltaY) {
            Vector3 eulerAngles = WatchCamTrans.eulerAngles;
            // Spectators can pitch down to -90, while others use lockXAxisRange.x. Yaw has no
            // limit.
            var minPichValye = BattleContext.IsSpectator ? -90 : lockXAxisRange[0];
            eulerAngles.x = Mathf.Clamp(Mathfx.NormalizeAngleHalf(eulerAngles.x - deltaX), minPichValye, lockXAxisRange[1]);
            eulerAngles.y += deltaY;
            
            if (this.WatchActionMode == WatchActionMode.SpectatorSyncAndManual) {
                // Stores the drag rotation so that SyncCamera does not override it while the
                // finger is down. Position is left to SyncCamera in this mode.
                _targetRotation = Quaternion.Euler(eulerAngles);
                WatchCamTrans.rotation = _targetRotation;
            }
            else {
                SetCamPosAndEuler(Quaternion.Euler(eulerAngles));
            }
        }

        /// <summary>
        /// Dragging applies the latest raw delta each frame. After release, the smoothed average
        /// decays and keeps the camera coasting.
        /// </summary>
        private void HandleRotate() {
            if (this.WatchActionMode == WatchActionMode.SpectatorOnlyView) { return; }
            if (fingerStatus == 2) {
                ApplyFingerInput(lastInputDelta.x, lastInputDelta.y);
            }
            else if (fingerStatus == 3) {
                CacheInputDelta(false, 0f, 0f);
                ApplyFingerInput(cacheSmoothDelta.x, cacheSmoothDelta.y);
            }
        }

        #region SpectatorOnlyView
        [Tooltip("松开手指后恢复角度的速度")]
        public float RecoverRotationSpeed = 30f;
        /// <summary>
        /// Camera position in the keeper's local space, used when the keeper reports no mirrored
        /// field of view.
        /// </summary>
        public Vector3 DefaultCameraPosition = new Vector3(0f, 3f, -16f);
        
        public Vector2 lockXAxisRange = new (-10f, 40f);
        public Vector2 speedScale = new Vector2(.5f, 1f);
        private float lastChangeCameraTime = 0f;
        private bool isFollowTarget = false;
        /// <summary>
        /// Offset in the target's local space used while following; it is rerolled to 30 to 60
        /// units along a random direction.
        /// </summary>
        private Vector3 cameraOffsetPos = new Vector3(0f, 0f, -50f);
        void EnterSpectatorOnlyView() {
            lastChangeCameraTime = 0f;
            isFollowTarget = false;
        }
        /// <summary>
        /// Every four real seconds it cuts to a new shot. A follow shot is never chosen twice in a
        /// row, and after a fixed shot there is an even chance of following. Between cuts, follow
        /// shots re-place the camera at the local offset each frame and roll with the target's up,
        /// while fixed shots only turn to face the target.
        /// </summary>
        void LookTarget() {
            if (TimeEx.IsPaused) { return; }
            if (!WatchCamera.enabled || !mainTgt) { return; }
            if (Time.realtimeSinceStartup - lastChangeCameraTime > 4f) {
                lastChangeCameraTime = Time.realtimeSinceStartup;
                if (isFollowTarget) {
                    isFollowTarget = false;
                }
                else {
                    isFollowTarget = UnityEngine.Random.value > 0.5f;   // 只有 false 的时候更多
                }
                Vector3 randVec = UnityEngine.Random.onUnitSphere;              // 随机方向
                // A downward direction is mirrored upward while the target is below a height of
                // 400.
                if (mainTgt.position.y < 400f && randVec.y < 0f) {              // 世界坐标高度太低需要从上面看，避免进入地下
                    randVec.y = -randVec.y;
                }
                if (isFollowTarget) {
                    cameraOffsetPos = randVec * UnityEngine.Random.Range(30f, 60f);
                }
                // The target's local forward point is in local space, while the random 100-unit
                // push is in world space.
                Vector3 watchPos = mainTgt.TransformPoint(new Vector3(0f, 0f, 300f)) + randVec * 100f; // 角色轴向前方300 随机方向100，不然观战的时候会贴着角色头部观战，有点晕
                // 调整避免遮挡
                WatchCamTrans.position = RaycastUtil.EnsureNoTerrainOcclusion(watchPos, 100f);
                WatchCamTrans.LookAt(mainTgt);
            }
            else {
                if (isFollowTarget) {
                    var watchPos = mainTgt.TransformPoint(cameraOffsetPos);
                    // 调整避免遮挡
                    WatchCamTrans.position = RaycastUtil.EnsureNoTerrainOcclusion(watchPos, 100f);
                    WatchCamTrans.LookAt(mainTgt, mainTgt.up);
                }
                else {
                    WatchCamTrans.LookAt(mainTgt);
                }
            }
        }

        public void WatchAtCamera(WatchTarget target) {
            // A null target, or one without a PlaneHierarchyKeeper, leaves no keeper, and the
            // camera then keeps its own pose.
            if (target?.entity?.Keeper is PlaneHierarchyKeeper planeHierarchyKeeper) {
                _targetKeeper = planeHierarchyKeeper;
            }
            else { 
                _targetKeeper = null;
            }
            EnsureTargetData(out Vector3 pos, out Quaternion eulerAngles, out float fov);
            // Only a new target snaps the camera. Re-sending the same target leaves the smoothing
            // in SyncCamera uninterrupted.
            if (_curTarget != target) {
                SetCamera(pos, eulerAngles, fov);
            }
            _curTarget = target;
            _focusing = true;
        }

        void EnsureTargetData(out Vector3 pos, out Quaternion eulerAngles, out float fov) {
            // A keeper that is missing or destroyed takes the else branch.
            if (_targetKeeper) {
                fov = _targetKeeper.MirrorMainCameraFov;
                // A mirrored field of view below 1 means no data. The default local offset, the
                // keeper's rotation and a 55 degree field of view are used instead.
                bool isDefaultData = fov < 1f;
                pos = isDefaultData ? _targetKeeper.transform.TransformPoint(DefaultCameraPosition) : _targetKeeper.MirrorMainCameraPosition;
                eulerAngles = isDefaultData ? _targetKeeper.transform.rotation : _targetKeeper.MirrorMainCameraRotation; // 它是一个欧拉角
                fov = isDefaultData ? 55f : fov;
            }
            else {
                // Without a keeper it returns the current pose, so SyncCamera leaves the camera
                // where it is.
                pos = WatchCamTrans.position;
                eulerAngles = WatchCamTrans.rotation;
                fov = WatchCamera.fieldOfView;
            }
        }
        void SyncCamera() {
            EnsureTargetData(out Vector3 pos, out Quaternion eulerAngles, out float fov);
            WatchCamTrans.position = pos;
            // While the finger is down (status 1 or 2), drag rotation takes priority. When idle or
            // released, the camera eases back to the mirrored rotation.
            if (fingerStatus == 0 || fingerStatus == 3) {
                _targetRotation = eulerAngles;
                WatchCamTrans.rotation = Quaternion.Slerp(WatchCamTrans.rotation, _targetRotation, RecoverRotationSpeed * Time.smoothDeltaTime); // 松开手指后回正的时候，使用平滑过渡
            }
            WatchCamera.fieldOfView = fov;
        }

        /// <summary>
        /// Applies a target's pose in one step with no smoothing.
        /// </summary>
        void SetCamera(Vector3 pos, Quaternion rotation, float fov) {
            WatchCamTrans.position = pos;
            WatchCamTrans.rotation = rotation;
            WatchCamera.fieldOfView = fov;
        }

        /// <summary>
        /// The target last passed to WatchAtCamera; comparing against it decides whether to snap
        /// the camera.
        /// </summary>
        WatchTarget _curTarget;
        PlaneHierarchyKeeper _targetKeeper;
        /// <summary>
        /// Shared by ApplyFingerInput and SyncCamera as the rotation the camera is currently
        /// heading toward.
        /// </summary>
        Quaternion _targetRotation;
        #endregion
    }
}
