// Replacement for FingerGestures' manager: finger state fed through FingerGestures.Touch, global gesture event, swipe directions.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase { None = 0, Started, Updated, Ended }

public enum DistanceUnit { Pixels = 0, ScreenDiagonal }

/// <summary>
/// Unlike FingerGestures, which reads touch and mouse input itself every frame, this manager reads
/// no input at all. Fingers change only when Touch is called.
/// </summary>
public class FingerGestures : MonoBehaviour
{
    [Flags]
    public enum SwipeDirection
    {
        None = 0,
        Right = 1 << 0,
        Left = 1 << 1,
        Up = 1 << 2,
        Down = 1 << 3,
        UpperLeftDiagonal = 1 << 4,
        UpperRightDiagonal = 1 << 5,
        LowerRightDiagonal = 1 << 6,
        LowerLeftDiagonal = 1 << 7,
    }

    public sealed class Finger
    {
        public Finger(int index) { Index = index; }
        public int Index { get; }
        public bool IsDown { get; internal set; }
        public Vector2 Position { get; internal set; }
        public Vector2 StartPosition { get; internal set; }
        public Vector2 PreviousPosition { get; internal set; }
        internal float StartTime;
        internal bool Filtered;
    }

    public sealed class FingerList : IEnumerable<Finger>
    {
        private readonly List<Finger> _list = new List<Finger>();
        public int Count => _list.Count;
        public Finger this[int index] => _list[index];
        internal void Add(Finger finger) { _list.Add(finger); }
        public IEnumerator<Finger> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }

    // Returns false for a touch that must be ignored (e.g. one that lands on the GUI).
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    public const int MaxFingers = 10;

    public static FingerGestures Instance { get; private set; }
    public static GlobalTouchFilterDelegate GlobalTouchFilter;
    public static event Action<Gesture> OnGestureEvent;

    private static readonly Finger[] s_Fingers = CreateFingers();

    private static Finger[] CreateFingers()
    {
        var a = new Finger[MaxFingers];
        for (int i = 0; i < a.Length; i++) a[i] = new Finger(i);
        return a;
    }

    void Awake()
    {
        if (Instance == null) Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    // The input feed: finger `fingerIndex` is down (or lifted) at screen `position`, now (Time.time).
    // Every active recognizer sees the change and raises its gestures.
    public static void Touch(int fingerIndex, Vector2 position, bool down)
    {
        var f = s_Fingers[fingerIndex];
        if (down && !f.IsDown)
        {
            f.IsDown = true;
            f.StartPosition = f.PreviousPosition = f.Position = position;
            f.StartTime = Time.time;
            f.Filtered = GlobalTouchFilter != null && !GlobalTouchFilter(fingerIndex, position);
            if (!f.Filtered) GestureRecognizer.Dispatch(r => r.FingerDown(f));
        }
        else if (f.IsDown)
        {
            f.PreviousPosition = f.Position;
            f.Position = position;
            if (!down) f.IsDown = false;
            if (f.Filtered) return;
            if (down) GestureRecognizer.Dispatch(r => r.FingerMoved(f));
            else GestureRecognizer.Dispatch(r => r.FingerUp(f));
        }
    }

    internal static FingerList DownFingers()
    {
        var list = new FingerList();
        foreach (var f in s_Fingers) if (f.IsDown && !f.Filtered) list.Add(f);
        return list;
    }

    internal static FingerList ListOf(Finger finger)
    {
        var list = new FingerList();
        list.Add(finger);
        return list;
    }

    internal static void FireEvent(Gesture gesture)
    {
        var handler = OnGestureEvent;
        if (handler != null) handler(gesture);
    }

    // The nearest of the eight directions (45-degree sectors); None for a zero vector.
    public static SwipeDirection GetSwipeDirection(Vector2 dir)
    {
        if (dir.x == 0f && dir.y == 0f) return SwipeDirection.None;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (angle < 0f) angle += 360f;
        int sector = Mathf.RoundToInt(angle / 45f) % 8;
        switch (sector)
        {
            case 0: return SwipeDirection.Right;
            case 1: return SwipeDirection.UpperRightDiagonal;
            case 2: return SwipeDirection.Up;
            case 3: return SwipeDirection.UpperLeftDiagonal;
            case 4: return SwipeDirection.Left;
            case 5: return SwipeDirection.LowerLeftDiagonal;
            case 6: return SwipeDirection.Down;
            default: return SwipeDirection.LowerRightDiagonal;
        }
    }
}
