// Replacement for FingerGestures' recognizers: components that turn the fed fingers into gestures and report them
// (OnGesture event, SendMessage(EventMessageName) to EventMessageTarget, FingerGestures.OnGestureEvent).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    private static readonly List<GestureRecognizer> s_All = new List<GestureRecognizer>();

    public GameObject EventMessageTarget;
    public string EventMessageName;
    public bool UseSendMessage = true;
    /// <summary>
    /// Only DragRecognizer reads RequiredFingerCount. PinchRecognizer always needs exactly two
    /// fingers, whatever value it is given. Tap, long press and swipe each follow a single finger.
    /// These recognizers never read MaxSimultaneousGestures, whereas FingerGestures' recognizers
    /// honour both settings.
    /// </summary>
    public int RequiredFingerCount = 1;
    public int MaxSimultaneousGestures = 1;
    public DistanceUnit DistanceUnit = DistanceUnit.Pixels;

    protected GestureRecognizer()
    {
        lock (s_All) s_All.Add(this);
    }

    internal static void Dispatch(Action<GestureRecognizer> action)
    {
        GestureRecognizer[] all;
        lock (s_All)
        {
            s_All.RemoveAll(r => r == null);
            all = s_All.ToArray();
        }
        foreach (var r in all)
            if (r != null && r.isActiveAndEnabled) action(r);
    }

    protected internal virtual void FingerDown(FingerGestures.Finger finger) { }
    protected internal virtual void FingerMoved(FingerGestures.Finger finger) { }
    protected internal virtual void FingerUp(FingerGestures.Finger finger) { }

    // A distance set in DistanceUnit, in pixels.
    protected float ToPixels(float distance)
    {
        if (DistanceUnit == DistanceUnit.ScreenDiagonal)
            return distance * Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height);
        return distance;
    }

    protected void Report(Gesture gesture)
    {
        gesture.Recognizer = this;
        RaiseOnGesture(gesture);
        if (UseSendMessage && !string.IsNullOrEmpty(EventMessageName))
        {
            var target = EventMessageTarget != null ? EventMessageTarget : gameObject;
            target.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
        }
        FingerGestures.FireEvent(gesture);
    }

    protected abstract void RaiseOnGesture(Gesture gesture);
}

public abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture
{
    public event Action<T> OnGesture;

    protected override void RaiseOnGesture(Gesture gesture)
    {
        var handler = OnGesture;
        if (handler != null) handler((T)gesture);
    }
}

public class TapRecognizer : GestureRecognizerTS<TapGesture>
{
    public int RequiredTaps = 1;
    public float MoveTolerance = 20f;
    public float MaxDuration = 0.5f;
    public float MaxDelayBetweenTaps = 0.3f;

    private FingerGestures.Finger _finger;
    private Vector2 _start;
    private int _taps;
    private float _lastUp = float.NegativeInfinity;

    public TapRecognizer() { EventMessageName = "OnTap"; }

    protected internal override void FingerDown(FingerGestures.Finger finger)
    {
        if (_finger != null) { _finger = null; _taps = 0; return; } // a second finger spoils the tap
        if (_taps > 0 && (Time.time - _lastUp > MaxDelayBetweenTaps || (finger.Position - _start).magnitude > ToPixels(MoveTolerance))) _taps = 0;
        _finger = finger;
        if (_taps == 0) _start = finger.Position;
    }

    protected internal override void FingerMoved(FingerGestures.Finger finger)
    {
        if (finger == _finger && (finger.Position - _start).magnitude > ToPixels(MoveTolerance)) { _finger = null; _taps = 0; }
    }

    protected internal override void FingerUp(FingerGestures.Finger finger)
    {
        if (finger != _finger) return;
        _finger = null;
        if (MaxDuration > 0f && Time.time - finger.StartTime > MaxDuration) { _taps = 0; return; }
        _taps++;
        _lastUp = Time.time;
        if (_taps < Mathf.Max(1, RequiredTaps)) return;
        _taps = 0;
        Report(new TapGesture { Position = finger.Position, StartPosition = _start, Fingers = FingerGestures.ListOf(finger) });
    }
}

public class LongPressRecognizer : GestureRecognizerTS<LongPressGesture>
{
    public float Duration = 1f;
    public float MoveTolerance = 20f;

    private FingerGestures.Finger _finger;

    public LongPressRecognizer() { EventMessageName = "OnLongPress"; }

    protected internal override void FingerDown(FingerGestures.Finger finger) { _finger = _finger == null ? finger : null; }

    protected internal override void FingerMoved(FingerGestures.Finger finger)
    {
        if (finger != _finger) return;
        if ((finger.Position - finger.StartPosition).magnitude > ToPixels(MoveTolerance)) _finger = null;
        else Check();
    }

    protected internal override void FingerUp(FingerGestures.Finger finger) { if (finger == _finger) { Check(); _finger = null; } }

    void Update() { if (_finger != null) Check(); }

    private void Check()
    {
        if (_finger == null || Time.time - _finger.StartTime < Duration) return;
        var f = _finger;
        _finger = null;
        Report(new LongPressGesture { Position = f.Position, StartPosition = f.StartPosition, Fingers = FingerGestures.ListOf(f) });
    }
}

public class DragRecognizer : GestureRecognizerTS<DragGesture>
{
    public float MoveTolerance = 5f;

    private FingerGestures.FingerList _fingers;
    private Vector2 _start, _last;
    private bool _active;

    public DragRecognizer() { EventMessageName = "OnDrag"; }

    private Vector2 Center()
    {
        Vector2 sum = Vector2.zero;
        foreach (var f in _fingers) sum += f.Position;
        return sum / _fingers.Count;
    }

    protected internal override void FingerDown(FingerGestures.Finger finger) { Restart(); }

    protected internal override void FingerUp(FingerGestures.Finger finger) { Restart(); }

    private void Restart()
    {
        if (_active) { _active = false; Emit(ContinuousGesturePhase.Ended, Vector2.zero); }
        var down = FingerGestures.DownFingers();
        _fingers = down.Count == Mathf.Max(1, RequiredFingerCount) ? down : null;
        if (_fingers != null) _start = _last = Center();
    }

    protected internal override void FingerMoved(FingerGestures.Finger finger)
    {
        if (_fingers == null) return;
        var pos = Center();
        if (!_active)
        {
            if ((pos - _start).magnitude < ToPixels(MoveTolerance)) return;
            _active = true;
            _last = pos;
            Emit(ContinuousGesturePhase.Started, Vector2.zero);
            return;
        }
        var delta = pos - _last;
        _last = pos;
        Emit(ContinuousGesturePhase.Updated, delta);
    }

    private void Emit(ContinuousGesturePhase phase, Vector2 delta)
    {
        Report(new DragGesture { Phase = phase, Position = _last, StartPosition = _start, DeltaMove = delta, Fingers = _fingers });
    }
}

public class PinchRecognizer : GestureRecognizerTS<PinchGesture>
{
    public float MinDistance = 5f;

    private FingerGestures.FingerList _fingers;
    private float _startGap, _lastGap;
    private bool _active;

    public PinchRecognizer() { EventMessageName = "OnPinch"; RequiredFingerCount = 2; }

    private float Gap() { return (_fingers[0].Position - _fingers[1].Position).magnitude; }
    private Vector2 Center() { return (_fingers[0].Position + _fingers[1].Position) * 0.5f; }

    protected internal override void FingerDown(FingerGestures.Finger finger) { Restart(); }

    protected internal override void FingerUp(FingerGestures.Finger finger) { Restart(); }

    private void Restart()
    {
        if (_active) { _active = false; Emit(ContinuousGesturePhase.Ended, 0f); }
        var down = FingerGestures.DownFingers();
        _fingers = down.Count == 2 ? down : null;
        if (_fingers != null) _startGap = _lastGap = Gap();
    }

    protected internal override void FingerMoved(FingerGestures.Finger finger)
    {
        if (_fingers == null) return;
        float gap = Gap();
        if (!_active)
        {
            if (Mathf.Abs(gap - _startGap) < ToPixels(MinDistance)) return;
            _active = true;
            _lastGap = gap;
            Emit(ContinuousGesturePhase.Started, 0f);
            return;
        }
        float delta = gap - _lastGap;
        _lastGap = gap;
        Emit(ContinuousGesturePhase.Updated, delta);
    }

    private void Emit(ContinuousGesturePhase phase, float delta)
    {
        var c = Center();
        Report(new PinchGesture { Phase = phase, Position = c, StartPosition = c, Delta = delta, Fingers = _fingers });
    }
}

public class SwipeRecognizer : GestureRecognizerTS<SwipeGesture>
{
    public float MinDistance = 50f;
    public float MaxDistance = 0f;   // 0: no limit
    public float MinVelocity = 100f; // pixels per second

    private FingerGestures.Finger _finger;

    public SwipeRecognizer() { EventMessageName = "OnSwipe"; }

    protected internal override void FingerDown(FingerGestures.Finger finger) { _finger = _finger == null ? finger : null; }

    protected internal override void FingerMoved(FingerGestures.Finger finger)
    {
        if (finger == _finger && MaxDistance > 0f && (finger.Position - finger.StartPosition).magnitude > ToPixels(MaxDistance)) _finger = null;
    }

    protected internal override void FingerUp(FingerGestures.Finger finger)
    {
        if (finger != _finger) return;
        _finger = null;
        Vector2 move = finger.Position - finger.StartPosition;
        float distance = move.magnitude;
        float duration = Mathf.Max(Time.time - finger.StartTime, 1e-4f);
        float velocity = distance / duration;
        if (distance < ToPixels(MinDistance) || velocity < MinVelocity) return;
        Report(new SwipeGesture
        {
            Position = finger.Position,
            StartPosition = finger.StartPosition,
            Velocity = velocity,
            Direction = FingerGestures.GetSwipeDirection(move),
            SubHorizDirection = move.x < 0f ? FingerGestures.SwipeDirection.Left : move.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.None,
            Fingers = FingerGestures.ListOf(finger),
        });
    }
}
