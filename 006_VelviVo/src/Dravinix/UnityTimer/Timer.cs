// Frame timers: Register runs a callback after a delay (game or real time), optionally every frame and/or looped; a hidden manager object ticks them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix.UnityTimer
{
    public class Timer
    {
        private static TimerManager _manager;

        private readonly float Duration;
        private readonly bool IsLooped;
        private readonly bool UsesRealTime;
        private bool IsCompleted, IsCancelled, IsPaused;
        internal bool IsDone => IsCompleted || IsCancelled || OwnerDestroyed;

        private readonly Action _onComplete;
        private readonly Action<float> _onUpdate;
        private readonly MonoBehaviour _owner;
        private readonly bool _hasOwner;
        private float _elapsed;

        private Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime, MonoBehaviour owner)
        {
            Duration = duration;
            _onComplete = onComplete;
            _onUpdate = onUpdate;
            IsLooped = isLooped;
            UsesRealTime = useRealTime;
            _owner = owner;
            // The owner's presence is kept separately, because a destroyed Unity object compares
            // equal to null. Without this flag, an ownerless timer would read as one whose owner
            // was destroyed.
            _hasOwner = owner != null;
        }

        private bool OwnerDestroyed => _hasOwner && _owner == null;

        /// <summary>Starts a timer of the given seconds; onUpdate gets the seconds elapsed each frame; a looped timer restarts after each completion.</summary>
        public static Timer Register(float duration, Action onComplete = null, Action<float> onUpdate = null,
            bool isLooped = false, bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
        {
            // The manager is created on the first Register and survives scene loads. If it is
            // destroyed, Unity's null check makes the next Register create a new one.
            if (_manager == null)
            {
                var go = new GameObject("TimerManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _manager = go.AddComponent<TimerManager>();
            }
            var timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
            // New timers wait in _added and start ticking on the manager's next Update. A timer
            // registered from a callback therefore never changes _timers during the foreach.
            _manager.Add(timer);
            return timer;
        }

        public static void Cancel(Timer timer) => timer?.Cancel();

        public void Cancel()
        {
            if (!IsDone) IsCancelled = true;
        }

        public void Pause()
        {
            if (!IsDone) IsPaused = true;
        }

        public void Resume()
        {
            if (!IsDone) IsPaused = false;
        }

        internal void Tick()
        {
            if (IsDone || IsPaused) return;
            _elapsed += UsesRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // The value passed is capped at Duration, so the last update never reports overshoot.
            _onUpdate?.Invoke(Math.Min(_elapsed, Duration));
            // IsDone is checked again because onUpdate may cancel the timer or destroy its owner.
            if (IsDone || _elapsed < Duration) return;
            _onComplete?.Invoke();
            // A loop restarts from zero and drops the overshoot, so every round lasts at least
            // Duration.
            if (IsLooped) _elapsed = 0f;
            else IsCompleted = true;
        }

        private class TimerManager : MonoBehaviour
        {
            private readonly List<Timer> _timers = new List<Timer>();
            private readonly List<Timer> _added = new List<Timer>();

            public void Add(Timer timer) => _added.Add(timer);

            private void Update()
            {
                _timers.AddRange(_added);
                _added.Clear();
                foreach (var timer in _timers) timer.Tick();
                _timers.RemoveAll(t => t.IsDone);
            }
        }
    }
}
