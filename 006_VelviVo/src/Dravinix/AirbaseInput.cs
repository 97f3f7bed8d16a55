/*
 * Turns gesture events from the FingerGestures library into static callbacks for the battle scene,
 * and lets callers switch off chosen gesture kinds through one shared bit mask. Awake makes sure a
 * FingerGestures instance exists, installs a global touch filter, and instantiates the recognizer
 * prefab with its events aimed at this object. The private On… handlers have no callers here; they
 * are reached through those routed gesture messages. Pinch and multi-drag record when they last
 * fired, and single drags and taps are held back for 0.2 seconds after either. Taps are split into
 * single and double taps using a time window and a distance threshold.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dravinix
{
    /// <summary>
    /// 负责交战环境中发生的输入响应
    /// </summary>
    public class AirbaseInput : MonoBehaviour
    {
        #region Cache

        /// <summary>
        /// Static callbacks shared by every subscriber in the program; each handler checks for null
        /// first, so having no listener is allowed.
        /// </summary>
        public static Action<float> onPinchInput;
        public static Action<PinchGesture> onPinchGesture;
        public static Action<Vector2> onDragInput;
        public static Action<Vector2> onMultiDragInput;
        public static Action<Vector2> onTapInput;
        public static Action<Vector2> onDoubleTapInput;
        public static Action<DragGesture> onDragGesture;
        public static Action<LongPressGesture> onLongPressGesture;
        public static Action<TapGesture> onTapGesture;

        private float lastMultiDragTime;
        private float lastPinchTime;
        private float lastTapTime;
        private Vector2 lastTapPosition;

        public FingerGestures FingerGesturesPrefab;
        public GameObject GestureRecognizer;
        
        #endregion

        #region gesture block mask
        [Flags]
        public enum GestureMask
        {
            None = 0,
            Drag = 1,
            MultiDrag = 1 << 1,
            Pinch = 1 << 2,
            Tap = 1 << 3,
            DoubleTap = 1 << 4,
            LongPress = 1 << 5
        }

        /// <summary>
        /// The mask is static, so one block affects every instance and lasts until it is cancelled.
        /// IsBlock is true if any bit of its argument is set here; for example, with BlockMask =
        /// Drag | Tap (9), IsBlock(BlockTap) gives 9 &amp; 56 = 8, which is true.
        /// </summary>
        public static GestureMask BlockMask { get; private set; }
        
        public static bool IsBlock(GestureMask gestureMask)
        {
            return (BlockMask & gestureMask) > 0;
        }
        
        public static void CancelBlockGesture()
        {
            BlockMask = GestureMask.None;
        }
        
        public static void CancelBlockGesture(GestureMask gestureMask)
        {
            BlockMask &= ~gestureMask;
        }
        
        /// <summary>
        /// 屏蔽点击
        /// </summary>
        public const GestureMask BlockTap = GestureMask.Tap | GestureMask.DoubleTap |GestureMask.LongPress;

        public static void BlockGesture(GestureMask gestureMask)
        {
            BlockMask |= gestureMask;
        }
        
        #endregion
        
        #region unity function

        private void Awake()
        {
            ConfigFingerGestures();
        }

        private void ConfigFingerGestures()
        {
            // A new FingerGestures is created from the prefab only when no instance exists yet;
            // the re-check after it decides whether the touch filter can be set.
            if (FingerGestures.Instance == null)
            {                
                Instantiate(FingerGesturesPrefab);
            }

            if (FingerGestures.Instance != null)
            {
                FingerGestures.GlobalTouchFilter = ExtFingerGestures.IsTouchedGUI;
            }

            // Every Awake instantiates a fresh copy of the recognizer prefab, and all of its
            // recognizer components send their events to this object.
            GameObject recognizer = Instantiate(GestureRecognizer);
            GestureRecognizer[] gestureRecognizers = recognizer.GetComponents<GestureRecognizer>();
            foreach (var ge in gestureRecognizers)
            {
                ge.EventMessageTarget = this.gameObject; // Send gesture events to this game object
            }
        }
        
        void Update()
        {
        }

        private void OnDrag(DragGesture gesture)
        {
            // The raw drag gesture is forwarded in every phase, before the pinch and multi-drag
            // cooldowns are checked.
            if (onDragGesture != null && !IsBlock(GestureMask.Drag)) onDragGesture(gesture);

            // The two timestamps are updated only when the matching pinch or multi-drag callback
            // actually ran, so blocked or unheard gestures start no cooldown. The delta is passed
            // on only in the Updated phase.
            if (Time.time - lastPinchTime < 0.2f) return;

            if (Time.time - lastMultiDragTime < 0.2f) return;

            if (onDragInput != null && !IsBlock(GestureMask.Drag) && gesture.Phase == ContinuousGesturePhase.Updated) onDragInput(gesture.DeltaMove);
        }

        private void OnMultiDrag(DragGesture gesture)
        {
            if (onMultiDragInput != null && !IsBlock(GestureMask.MultiDrag))
            {
                onMultiDragInput(gesture.DeltaMove);
                lastMultiDragTime = Time.time;
            }
        }

        private void OnPinch(PinchGesture gesture)
        {
            if (onPinchGesture != null && !IsBlock(GestureMask.Pinch))
            {
                onPinchGesture(gesture);
                lastPinchTime = Time.time;
            }

            if (onPinchInput != null && !IsBlock(GestureMask.Pinch))
            {
                onPinchInput(gesture.Delta);
                lastPinchTime = Time.time;
            }
        }

        private void OnTap(TapGesture gesture)
        {
            // The raw tap gesture is forwarded first, with no block check and no cooldown.
            if (onTapGesture != null) onTapGesture(gesture);

            float time = Time.time;
            if (time - lastPinchTime < 0.2f) return;
            if (time - lastMultiDragTime < 0.2f) return;

            Vector2 position = gesture.Position;
            // This is the squared value of 5% of the screen diagonal, so it can be compared with
            // sqrMagnitude. On a 1920×1080 screen the diagonal is about 2202.9, 5% of it is about
            // 110.1, and range is about 12132.
            float range = Mathf.Pow(Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) * 0.05f, 2);

            if (time - lastTapTime < 0.5f) //如果时间间隔小于0.5秒认为是双击
            {
                if ((position - lastTapPosition).sqrMagnitude < range) //判断两次点击的距离是否在屏幕对角线长度的5%以内，在范围内判定为双击
                {
                    // Zeroing the time means a third quick tap starts a new single tap instead of
                    // forming another double tap. The first tap of the pair was already delivered
                    // as a single tap, because taps are not delayed. A tap inside 0.5 s but out of
                    // range falls through and counts as a new single tap.
                    lastTapTime = 0;
                    if (onDoubleTapInput != null && !IsBlock(GestureMask.DoubleTap)) onDoubleTapInput(gesture.Position);

                    return;
                }
            }

            lastTapTime = time;
            lastTapPosition = gesture.Position;
            
            if (onTapInput != null && !IsBlock(GestureMask.Tap)) onTapInput(gesture.Position);
        }

        private void OnLongPress(LongPressGesture gesture)
        {
            if (onLongPressGesture != null && !IsBlock(GestureMask.LongPress)) onLongPressGesture(gesture);
        }

        #endregion
    }
}
