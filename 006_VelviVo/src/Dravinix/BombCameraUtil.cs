/*
 * Drives a scripted follow camera for a tracked bomb. RecordBomb stores the BombTrace to follow,
 * and TraceBomb copies the main camera's pose and lens settings before asking CameraManager to
 * switch to the bomb camera. The switch message that CameraManager broadcasts comes back through
 * OnSwitchCamera, which starts PlayWatchAni if the bomb camera is enabled and the bomb is active.
 * PlayWatchAni runs DOTween tweens that only advance rate fields and a step index. LateUpdate
 * reads those each frame and poses this object's transform around the bomb through Step1Pos,
 * Step2Pos and Step3Pos, and CancelTrace switches back to the stored camera and resets all of this
 * shared state.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace Dravinix
{
    /// <summary>
    /// Unity runs this component's lifecycle callbacks before those of scripts with the default
    /// execution order.
    /// </summary>
    [DefaultExecutionOrder(Int32.MinValue)]
    public class BombCameraUtil : MonoSingletonAC<BombCameraUtil>
    {
        /// <summary>
        /// Set by OnSwitchCamera once an animation starts; while true, another RecordBomb call or
        /// camera switch message ends the trace instead of starting a new one.
        /// </summary>
        public bool running;

        /// <summary>
        /// Camera that was current before the trace; CancelTrace switches back to it and then
        /// clears it.
        /// </summary>
        public Camera prevCamera;

        [FormerlySerializedAs("traceCamera")] public Camera bombCamera;

        public BombTrace bombTrace;
        Dictionary<byte, object> bombFireParameters;

        /// <summary>
        /// Step-1 target offset in the bomb's frame (x right, y up, z forward), so the default
        /// places the camera 4 to the right, 6 below and 15 behind.
        /// </summary>
        [Header("沉降位置")] public Vector3 deepDisVec = new Vector3(4, -6.0f, -15.0f);

        /// <summary>
        /// Pitch in degrees about the bomb's local X axis, reached at the end of step 1.
        /// </summary>
        [Header("沉降角度"), Range(-50, 50)] public float deepAngle = -30.0f;

        /// <summary>
        /// Evaluated at the step-1 rate to shape how Y moves from the start offset to deepDisVec;
        /// downZCurve does the same for Z, while X moves linearly.
        /// </summary>
        [Header("沉降Y轴曲线")] public AnimationCurve downYCurve;

        [Header("沉降Z轴曲线")] public AnimationCurve downZCurve;

        /// <summary>
        /// Offset used in steps 2 and 3, in the bomb's frame; its z drifts every animated frame and
        /// RecordBomb restores it.
        /// </summary>
        [Header("相机位于导弹位置")] public Vector3 cameraDisVec = new Vector3(0, 8.0f, -25.0f);

        /// <summary>
        /// Units per second added to cameraDisVec.z during steps 1 to 3, e.g. at -20 the default z
        /// of -25 becomes -45 after one second, so the camera falls further behind.
        /// </summary>
        [Header("相机位于导弹位置Z的时间位移速度")] public float cameraDisVecZSpeed = -20;

        /// <summary>
        /// Inspector value of cameraDisVec.z captured in Construct, so RecordBomb can undo the
        /// drift.
        /// </summary>
        float defaultCameraDisVecZ = 2;

        /// <summary>
        /// Half-width of the step-3 sideways sweep; step 2 ends at -offsetX along the bomb's right
        /// axis.
        /// </summary>
        [Header("相机左右移动距离"), Range(0, 50)]
        public float offsetX = 10.0f;

        /// <summary>
        /// Roll in degrees about the bomb's heading; step 3 swings between -offsetZAngle and
        /// +offsetZAngle.
        /// </summary>
        [Header("相机Z轴旋转的角度"), Range(0, 60)]
        public float offsetZAngle = 5.0f;

        [Header("延迟转动"), Range(0.0f, 10.0f)]
        public float delayRotate = 0.3f;

        /// <summary>
        /// Duration in seconds of one half-cycle of the step-3 yoyo tweens, so a larger value gives
        /// slower motion.
        /// </summary>
        [Header("转动速度"), Range(0.0f, 3.0f)]
        public float moveXSpeed = 1.05f;

        [Header("旋转缓动参数")] public Ease rotationEase = Ease.InOutQuad;

        private Sequence _sequence;

        private Tweener _moveTween;

        private Tweener _rotateTween;

        /// <summary>
        /// World offset from the bomb to the camera at the start of a step, used as the lerp origin
        /// in steps 1 and 2.
        /// </summary>
        private Vector3 disLength;

        public Transform MainTrans => transform;

        /// <summary>
        /// Null when no bomb is recorded; the bool test uses Unity's overloaded check, so a
        /// destroyed bomb also counts as missing.
        /// </summary>
        public Transform TargetTrans
        {
            get
            {
                if (!bombTrace)
                {
                    return null;
                }

                return bombTrace.transform;
            }
        }

        protected override void Construct()
        {
            // Captured before any drift, so it holds the inspector value.
            defaultCameraDisVecZ = cameraDisVec.z;

            // CameraManager.ChangeToCamera broadcasts this on every switch, including the switches
            // this class triggers.
            Messenger.AddListener("MSG_SwitchWatchCamera", OnSwitchCamera);
        }

        protected override void Release()
        {
            CancelTrace();
            Messenger.RemoveListener("MSG_SwitchWatchCamera", OnSwitchCamera);
        }

        public void RecordBomb(BombTrace bomb)
        {
            // A bomb recorded mid-trace ends the current trace and is not stored.
            if (running)
            {
                CancelTrace();
                return;
            }
            cameraDisVec.z = defaultCameraDisVecZ;
            bombTrace = bomb;
        }

        public void TraceBomb()
        {
            // Only traces from the main camera; with no manager or any other current camera the
            // call has no effect.
            if (!MonoSingleton<CameraManager>.Exist())
            {
                return;
            }

            if (MonoSingleton<CameraManager>.Inst.CurrentCamera == null)
            {
                return;
            }

            if (MonoSingleton<CameraManager>.Inst.CurrentCamera != MonoSingleton<CameraManager>.Inst.MainCamera)
            {
                return;
            }

            prevCamera = MonoSingleton<CameraManager>.Inst.CurrentCamera;
            bombCamera = MonoSingleton<CameraManager>.Inst.BombCamera;

            // Start pose for PlayWatchAni, which reads MainTrans when it captures mainPos and
            // disLength.
            MainTrans.rotation = prevCamera.transform.rotation;
            MainTrans.position = prevCamera.transform.position;

            bombCamera.fieldOfView = prevCamera.fieldOfView;
            bombCamera.nearClipPlane = prevCamera.nearClipPlane;
            bombCamera.farClipPlane = prevCamera.farClipPlane;

            // The switch message is handled synchronously, so OnSwitchCamera has already decided
            // running before the check below.
            MonoSingleton<CameraManager>.Inst.ChangeToCamera(bombCamera);

            if (running)
            {
                // Caps a started trace at 20 seconds.
                Invoke(nameof(CancelTrace), 20);
            }
        }

        public void CancelTrace()
        {
            // This switch broadcasts again; OnSwitchCamera still sees running as true and
            // re-enters CancelTrace, which finds the bomb camera disabled and only repeats the
            // resets below.
            if (bombCamera != null && bombCamera.enabled && prevCamera != null)
            {
                MonoSingleton<CameraManager>.Inst.ChangeToCamera(prevCamera);
            }

            if (_sequence != null)
            {
                _sequence.Kill(false);
                _sequence = null;
            }

            if (_moveTween != null)
            {
                _moveTween.Kill(false);
                _moveTween = null;
            }

            if (_rotateTween != null)
            {
                _rotateTween.Kill(false);
                _rotateTween = null;
            }

            _playStepIdx = 0;
            running = false;
            prevCamera = null;
            bombTrace = null;
            bombFireParameters = null;
            _offsetRate = _rotateRate = _downRate = _upRate = 0;
            _flag = false;
            // Drops a pending 20-second or 1.5-second cancel so it cannot end a later trace.
            CancelInvoke(nameof(CancelTrace));
        }

        private void OnSwitchCamera()
        {
            // Any switch during a trace ends it, as does a switch where the bomb camera is not
            // enabled or the bomb is missing or inactive.
            if (running || !WhetherExecute())
            {
                CancelTrace();
                return;
            }

            running = true;
            PlayWatchAni();
        }

        public bool WhetherExecute()
        {
            if (!MonoSingleton<CameraManager>.Exist() || !MonoSingleton<CameraManager>.Inst.BombCamera.enabled)
            {
                return false;
            }

            if (bombTrace == null || !bombTrace.gameObject.activeSelf)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Editor hook that needs prevCamera, bombCamera and bombTrace already set; it toggles the
        /// cameras directly, so no switch message is sent.
        /// </summary>
        [InspectorButton("播放动画")]
        public void TestPlayAni()
        {
            Transform trans1 = bombCamera.transform;

            Transform trans2 = prevCamera.transform;

            trans1.rotation = trans2.rotation;
            trans1.position = trans2.position;

            bombCamera.fieldOfView = prevCamera.fieldOfView;
            bombCamera.nearClipPlane = prevCamera.nearClipPlane;
            bombCamera.farClipPlane = prevCamera.farClipPlane;

            bombCamera.enabled = true;
            prevCamera.enabled = false;

            PlayWatchAni();
        }

        public void PlayWatchAni()
        {
            mainPos = MainTrans.position;
            mainRotation = MainTrans.rotation;

            // Camera minus bomb position, e.g. camera at (0,10,0) and bomb at (0,0,20) give
            // (0,10,-20).
            disLength = -(TargetTrans.position - mainPos);

            _sequence = DOTween.Sequence();

            _playStepIdx = 1;
            // Each tween only drives a 0-to-1 rate over one second; LateUpdate turns the rates
            // into poses, and each OnComplete advances the step.
            _sequence.Append(DOTween.To(() => 0, rate => { _downRate = rate; }, 1, 1)
                .OnComplete(() => { _playStepIdx = 2; }));
            _sequence.Append(DOTween.To(() => 0, rate => { _upRate = rate; }, 1, 1).OnComplete(() =>
            {
                _playStepIdx = 3;
                // Started outside the sequence with endless yoyo loops, so step 3 lasts until
                // CancelTrace kills these tweens.
                _moveTween = DOTween.To(() => 0, rate => { _offsetRate = rate; }, 1, moveXSpeed).SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo);
                _rotateTween = DOTween.To(() => 0, rate => { _rotateRate = rate; }, 1, moveXSpeed).SetDelay(delayRotate)
                    .SetEase(rotationEase).SetLoops(-1, LoopType.Yoyo);
            }));
        }

        public void OnBombDestroy(BombTrace bomb)
        {
            if (bombTrace == bomb)
            {
                // The delay keeps the camera in place briefly before switching back; other bombs
                // are ignored.
                Invoke(nameof(CancelTrace), 1.5f);
            }
        }

        private float _rayLen = 8000;
        private Vector3 _rayDir = Vector3.down * 2000;
        /// <summary>
        /// -1 marks the mask as not built yet.
        /// </summary>
        private int _rayCastLayer = -1;

        private Quaternion mainRotation;
        private Vector3 mainPos;
        /// <summary>
        /// Set on Step2Pos's first frame so the step-1 end pose is captured once per trace.
        /// </summary>
        private bool _flag;

        /// <summary>
        /// 0 idle, 1 descent, 2 move to the side, 3 looping sweep, 4 frozen until the delayed
        /// cancel.
        /// </summary>
        private int _playStepIdx;
        private float _offsetRate;
        private float _rotateRate;

        private float _downRate;
        private float _upRate;

        private void LateUpdate()
        {
            if (_playStepIdx <= 0)
            {
                return;
            }

            if (TargetTrans == null)
            {
                CancelTrace();
                return;
            }

            // After the bomb object deactivates the camera stops moving; CancelInvoke drops the
            // 20-second cap and any other pending invoke before the 1.5-second cancel is
            // scheduled.
            if (!TargetTrans.gameObject.activeSelf && _playStepIdx <= 3)
            {
                _playStepIdx = 4;
                CancelInvoke();
                Invoke(nameof(CancelTrace), 1.5f);
            }

            Vector3 pos;
            Quaternion angle;
            if (_playStepIdx == 1)
            {
                Step1Pos(_downRate, out angle, out pos);
                // Rotation always follows the step, but the position changes only where
                // NoCollision accepts it.
                MainTrans.transform.rotation = angle;
                if (NoCollision(pos))
                {
                    MainTrans.position = pos;
                }
            }
            else if (_playStepIdx == 2)
            {
                Step2Pos(_upRate, out angle, out pos);
                MainTrans.transform.rotation = angle;
                if (NoCollision(pos))
                {
                    MainTrans.position = pos;
                }
            }

            // The step index changes only in tween callbacks, so just one of these branches runs
            // per frame.
            if (_playStepIdx == 3)
            {
                Step3Pos(_offsetRate, _rotateRate, out angle, out pos);
                MainTrans.transform.rotation = angle;
                if (NoCollision(pos))
                {
                    MainTrans.position = pos;
                }
            }

            if (_playStepIdx <= 3)
            {
                // Also runs during step 1, so the step-2 target already includes the drift.
                cameraDisVec.z += Time.deltaTime * cameraDisVecZSpeed;
            }
        }

        bool NoCollision(Vector3 nextPos)
        {
            if (_rayCastLayer == -1)
            {
                _rayCastLayer = 1 << LayerMgr.Layer_Terrain
                                | 1 << LayerMgr.Layer_Water
                                | 1 << LayerMgr.Layer_Building;
            }

            // Checked only while the bomb camera is enabled; otherwise every position is accepted.
            if (MonoSingleton<CameraManager>.Exist() && MonoSingleton<CameraManager>.Inst.BombCamera.enabled)
            {
                RaycastHit[] rayCastHits = new RaycastHit[2];
                // Casts straight down from the candidate; no terrain, water or building hit within
                // _rayLen rejects the position.
                if (Physics.RaycastNonAlloc(nextPos, _rayDir, rayCastHits, _rayLen,
                    _rayCastLayer) <= 0)
                {
                    // In that case the tracked bomb is destroyed as well.
                    bombTrace.Destroy();
                    return false;
                }
            }

            return true;
        }

        private void Step1Pos(float rate, out Quaternion quater, out Vector3 pos)
        {
            Vector3 forward = TargetTrans.forward;
            Vector3 position = TargetTrans.position;
            // Heading of the bomb kept upright against world up, so the bomb's own roll does not
            // tilt the camera.
            var rotation = Quaternion.LookRotation(forward, Vector3.up);
            var playerQuaternion = rotation * Quaternion.Euler(new Vector3(deepAngle, 0, 0));
            playerQuaternion = Quaternion.Lerp(mainRotation, playerQuaternion, rate);
            Vector3 targetForward = rotation * Vector3.forward;
            Vector3 targetUp = rotation * Vector3.up;
            Vector3 targetRight = rotation * Vector3.right;
            quater = playerQuaternion;
            pos = targetForward * deepDisVec.z + targetUp * deepDisVec.y + targetRight * deepDisVec.x;

            var downY = downYCurve.Evaluate(rate);
            var downZ = downZCurve.Evaluate(rate);
            // Each world axis lerps separately, X linearly and Y and Z through the curves; at rate
            // 1, with curves ending at 1, the camera sits exactly at deepDisVec from the bomb.
            pos = position + new Vector3(Mathf.Lerp(disLength.x, pos.x, rate),
                Mathf.Lerp(disLength.y, pos.y, downY), Mathf.Lerp(disLength.z, pos.z, downZ));
        }

        private void Step2Pos(float rate, out Quaternion quater, out Vector3 pos)
        {
            if (!_flag)
            {
                _flag = true;
                // The bomb moved during step 1, so the start pose and offset are rebuilt from step
                // 1's end pose at the bomb's current position.
                Step1Pos(1, out mainRotation, out mainPos);
                disLength = -(TargetTrans.position - mainPos);
            }

            float xOffset = -offsetX;
            float zOffset = -offsetZAngle;
            Vector3 forward = TargetTrans.forward;
            Vector3 position = TargetTrans.position;
            var rotation = Quaternion.LookRotation(forward, Vector3.up);
            var playerQuaternion = rotation * Quaternion.Euler(new Vector3(0.0f, 0.0f, zOffset));
            playerQuaternion = Quaternion.Lerp(mainRotation, playerQuaternion, rate);
            Vector3 targetForward = rotation * Vector3.forward;
            Vector3 targetUp = rotation * Vector3.up;
            Vector3 targetRight = rotation * Vector3.right;
            quater = playerQuaternion;
            // With defaults (0,8,-25) and offsetX 10, the target lies 10 to the left, 8 above and
            // 25 plus drift behind the bomb.
            pos = targetForward * cameraDisVec.z + targetUp * cameraDisVec.y + targetRight * cameraDisVec.x +
                  targetRight * xOffset;
            pos = position + Vector3.Lerp(disLength, pos, rate);
        }

        private void Step3Pos(float offsetRate, float rotateRate, out Quaternion quater, out Vector3 pos)
        {
            float xOffset = -offsetX;
            float zMax = -offsetZAngle;
            float zMin = -offsetZAngle;
            Vector3 forward = TargetTrans.forward;
            Vector3 position = TargetTrans.position;
            var rotation = Quaternion.LookRotation(forward, Vector3.up);
            forward = rotation * Vector3.forward;
            Vector3 targetUp = rotation * Vector3.up;
            Vector3 targetRight = rotation * Vector3.right;

            MainTrans.transform.rotation = rotation * Quaternion.Euler(0, 0, zMax);

            // offsetRate 0 gives -offsetX, matching step 2's end when cameraDisVec.x is 0, and the
            // yoyo tween swings it to +offsetX and back.
            Vector3 newPos = position + forward * cameraDisVec.z + targetUp * cameraDisVec.y +
                             targetRight * Mathf.Lerp(xOffset, -xOffset, offsetRate);

            pos = newPos;
            forward = TargetTrans.forward;
            rotation = Quaternion.LookRotation(forward, Vector3.up);
            // e.g. offsetZAngle 5 and rotateRate 0.5 give a roll of 0; the ends are -5 and +5
            // degrees.
            float tank = Mathf.Lerp(zMin, -zMin, rotateRate);
            quater = rotation * Quaternion.Euler(0, 0, tank);
        }

        private void LogVec(Vector3 angle)
        {
            Debug.LogError($"X:{angle.x},Y:{angle.y},Z:{angle.z},Magnitude{angle.magnitude}");
        }

        public static void ExitTraceCameraIfNeed()
        {
            // Does nothing while the bomb camera is disabled.
            if (MonoSingleton<CameraManager>.Inst.BombCamera.enabled && MonoSingletonAC<BombCameraUtil>.Exist())
            {
                MonoSingletonAC<BombCameraUtil>.Inst.CancelTrace();
            }
        }
    }
}
