/*
 * Smooths camera drag input and carries it on as a glide after the finger lifts. Drag phases set a
 * finger status and feed deltas into SmoothDamp. The caller must call OutputBufferInput every
 * frame to receive the smoothed values. While dragging, it returns the value smoothed at the last
 * Updated event. After release, each call damps the value toward zero using the stop smooth time.
 */
using UnityEngine;

namespace Dravinix
{
    public class DragCameraInputBuffer
    {
        private Vector2 _cacheSmoothDelta = Vector2.zero;
        private Vector2 _lastInputDelta = Vector2.zero;
        private Vector2 _currentVelocity = Vector2.zero;

        private Vector2 _followSmoothTime = new Vector2(0.1f, 0.1f);
        private Vector2 _stopSmoothTime = new Vector2(0.2f, 0.2f);
        /// <summary>
        /// 0 means idle, 1 started, 2 dragging and 3 released. Status 3 keeps the glide running on
        /// every output call until Clear or a new Started.
        /// </summary>
        private int _fingerStatus = 0;
        
        private bool _ignoreSmoothWhenTouching = false;

        public void Setup(Vector2 followSmoothTime, Vector2 stopSmoothTime, bool ignoreSmoothWhenTouching)
        {
            _followSmoothTime = followSmoothTime;
            _stopSmoothTime = stopSmoothTime;
            _ignoreSmoothWhenTouching = ignoreSmoothWhenTouching;
        }
        
        public void OnDragGesture(DragGesture gesture)
        {
            HandleDragInput(gesture.Phase, gesture.DeltaMove);
        }

        public void HandleDragInput(ContinuousGesturePhase phase, Vector2 deltaMove)
        {
            switch (phase)
            {
                case ContinuousGesturePhase.Started:
                    // Started does not reset the smoothed delta, so leftover glide carries into
                    // the new drag.
                    _fingerStatus = 1;
                    break;
                case ContinuousGesturePhase.Updated:
                    _fingerStatus = 2;
                    CacheInputDelta(true, deltaMove.x, deltaMove.y); //拖动
                    break;
                case ContinuousGesturePhase.Ended:
                    // Zeroing the velocity means the glide after release starts damping from rest,
                    // beginning at the last smoothed delta.
                    _currentVelocity = Vector2.zero;
                    _lastInputDelta = Vector2.zero;
                    _fingerStatus = 3;
                    break;
            }
        }

        private void CacheInputDelta(bool touched, float deltaX, float deltaY)
        {
            if (touched)
            {
                // With this option on, a delta below 0.0001 on both axes clears every value at
                // once instead of easing, so a finger that stops on screen halts the camera
                // immediately.
                if (_ignoreSmoothWhenTouching && Mathf.Abs(deltaX) < 0.0001f && Mathf.Abs(deltaY) < 0.0001f)
                {
                    _lastInputDelta.x = 0f;
                    _lastInputDelta.y = 0f;
                    _cacheSmoothDelta.x = 0f;
                    _cacheSmoothDelta.y = 0f;
                    _currentVelocity = Vector2.zero;
                    return;
                }
                
                // SmoothDamp uses Time.deltaTime by default. With a follow time of 0.1, the cached
                // value reaches a steady input in roughly that time instead of jumping to it.
                _cacheSmoothDelta.x =
                    Mathf.SmoothDamp(_cacheSmoothDelta.x, deltaX, ref _currentVelocity.x,
                        _followSmoothTime.x);
                _cacheSmoothDelta.y =
                    Mathf.SmoothDamp(_cacheSmoothDelta.y, deltaY, ref _currentVelocity.y,
                        _followSmoothTime.y);
            }
            else
            {
                _cacheSmoothDelta.x =
                    Mathf.SmoothDamp(_cacheSmoothDelta.x, 0, ref _currentVelocity.x,
                        _stopSmoothTime.x);
                _cacheSmoothDelta.y = Mathf.SmoothDamp(_cacheSmoothDelta.y, 0, ref _currentVelocity.y,
                    _stopSmoothTime.y);
            }
        }

        public void OutputBufferInput(System.Action<float, float> action)
        {
            if (_fingerStatus == 2)
            {
                action.Invoke(_cacheSmoothDelta.x, _cacheSmoothDelta.y);
            }
            else if (_fingerStatus == 3)
            {
                // This runs once per output call, so the glide's length depends on how often the
                // caller polls.
                CacheInputDelta(false, 0, 0); //阻尼移动
                action.Invoke(_cacheSmoothDelta.x, _cacheSmoothDelta.y);
            }
        }

        public void Clear()
        {
            _fingerStatus = 0;
            _currentVelocity = Vector2.zero;
            _lastInputDelta = Vector2.zero;
            _cacheSmoothDelta = Vector2.zero;
        }
        
        
    }
}
