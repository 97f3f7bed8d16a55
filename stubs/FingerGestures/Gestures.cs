// Replacement for FingerGestures' gesture data: what a recognizer reports (position, fingers, phase, deltas, swipe direction).
using UnityEngine;

public abstract class Gesture
{
    public GestureRecognizer Recognizer { get; set; }
    public FingerGestures.FingerList Fingers { get; set; }
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }

    public static implicit operator bool(Gesture gesture) { return gesture != null; }
}

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : Gesture { }

public class LongPressGesture : Gesture { }

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    // Change of the gap between the two fingers since the last update (pixels; > 0 when spreading).
    public float Delta { get; set; }
}

public class SwipeGesture : Gesture
{
    public float Velocity { get; set; }
    public FingerGestures.SwipeDirection Direction { get; set; }
    public FingerGestures.SwipeDirection SubHorizDirection { get; set; }
}
