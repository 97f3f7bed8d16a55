/*
 * Binds the spectator camera-mode panel. On each battle start it copies IsSpectator from
 * BattleContext. Taps come in through a SimpleTapRecognizer, and while enabled they are checked
 * once per second. A pending tap that lands outside cameraModeObj hides the panel.
 * handleDelayingFrame is shared by the tap handler and SelectCameraMode, and makes taps within two
 * frames of the last accepted tap or toggle be ignored. OnTapSpectatorCameraMode stores the chosen
 * mode and passes it to the watch-fight manager if one exists.
 */
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class SpectateViewContext : UGUIMonoContext
    {
        public RectTransform cameraModeObj;
        private string _lastSpectatorHashCode;

        private readonly BoolProperty _privateIsSpectatorProperty = new BoolProperty();
        public bool IsSpectator
        {
            get { return _privateIsSpectatorProperty.GetValue(); }
            set { _privateIsSpectatorProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateCameraModeVisibleProperty = new BoolProperty();
        public bool CameraModeVisible
        {
            get { return _privateCameraModeVisibleProperty.GetValue(); }
            set { _privateCameraModeVisibleProperty.SetValue(value); }
        }

        private readonly IntProperty _privateSpectatorCameraModeProperty = new IntProperty();
        public int SpectatorCameraMode
        {
            get { return _privateSpectatorCameraModeProperty.GetValue(); }
            set { _privateSpectatorCameraModeProperty.SetValue(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            gameObject.AddComponent<SimpleTapRecognizer>().Setup(OnGestureTapEvent);
            Messenger.AddListener("BattleStarted", OnBattleStart);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("BattleStarted", OnBattleStart);
        }
        
        void OnEnable()
        {
            // Runs at once and then every second, and OnDisable cancels it, so pending taps are
            // only examined while the object is enabled.
            InvokeRepeating("RefreshPerSec", 0, 1.0f);
        }

        void OnDisable()
        {
            CancelInvoke("RefreshPerSec");
        }

        void RefreshPerSec()
        {
            CheckPendingTap();
        }

        private void OnBattleStart()
        {
            IsSpectator = BattleContext.IsSpectator;
        }

        private int handleDelayingFrame = 0;
        private Vector2 lastTapPosition;
        private bool hasPendingTap = false;

        /// <summary>
        /// For example, a tap accepted at frame 100 sets the limit to 102. Taps at frames 101 and
        /// 102 are dropped, and one at frame 103 is recorded.
        /// </summary>
        private void OnGestureTapEvent(Vector2 position)
        {
            int frameCount = Time.frameCount;
            if (frameCount <= handleDelayingFrame)
            {
                return;
            }

            lastTapPosition = position;
            hasPendingTap = true;
            handleDelayingFrame = frameCount + 2;
        }

        /// <summary>
        /// A tap is handled only after the two-frame window has passed. Because this runs once per
        /// second, a recorded tap can wait up to about a second before it hides the panel.
        /// </summary>
        private void CheckPendingTap()
        {
            if (Time.frameCount <= handleDelayingFrame)
            {
                return;
            }
            if (hasPendingTap == true)
            {
                hasPendingTap = false;
                if (!RectTransformUtility.RectangleContainsScreenPoint(cameraModeObj, lastTapPosition, PageMgr.UICam))
                {
                    // Hide the view
                    CameraModeVisible = false;
                }
            }
        }

        /// <summary>
        /// Clearing the pending tap and restarting the two-frame window keeps a tap recorded
        /// alongside the toggle from immediately hiding the panel again.
        /// </summary>
        void SelectCameraMode()
        {
            CameraModeVisible = !CameraModeVisible;
            hasPendingTap = false;
            handleDelayingFrame = Time.frameCount + 2;
        }

        void OnTapSpectatorCameraMode(object[] args)
        {
            if (args.Length > 0)
            {
                // args[0] must hold a boxed int, or the cast throws.
                var mode = (int)args[0];
                SpectatorCameraMode = mode;
            }
            CameraModeVisible = false;
            if (MonoSingleton<WatchFightMgr>.Exist())
            {
                // Mode 1 selects Follow, and any other value selects Fixture.
                MonoSingleton<WatchFightMgr>.Inst.ChangeWatchActionMode(SpectatorCameraMode == 1 ? WatchActionMode.Follow : WatchActionMode.Fixture);
            }
        }
    }
}
