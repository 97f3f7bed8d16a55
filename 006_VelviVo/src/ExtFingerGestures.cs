// The game's own gesture hub on the FingerGestures recognizers (own code written from its users): one hidden object carries the
// recognizers and raises the static tap, double tap, drag, pinch, swipe and present-swipe events the pages subscribe to.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ExtFingerGestures : MonoBehaviour
{
    static ExtFingerGestures s_Inst;
    static Action<TapGesture> s_Tap, s_DoubleTap;
    static Action<DragGesture> s_Drag;
    static Action<PinchGesture> s_Pinch;
    static Action<SwipeGesture> s_Swipe;
    static Action<PresentSwipeGesture> s_PresentSwipe;

    /// <summary>
    /// Adding a handler creates the hidden object on first use; removing one never creates it.
    /// </summary>
    public static event Action<TapGesture> OnTapEvt { add { Ensure(); s_Tap += value; } remove { s_Tap -= value; } }
    public static event Action<TapGesture> OnDoubleTapEvt { add { Ensure(); s_DoubleTap += value; } remove { s_DoubleTap -= value; } }
    public static event Action<DragGesture> OnDragEvt { add { Ensure(); s_Drag += value; } remove { s_Drag -= value; } }
    public static event Action<PinchGesture> OnPinchEvt { add { Ensure(); s_Pinch += value; } remove { s_Pinch -= value; } }
    public static event Action<SwipeGesture> OnSwipeEvt { add { Ensure(); s_Swipe += value; } remove { s_Swipe -= value; } }
    public static event Action<PresentSwipeGesture> OnPresentSwipeEvt { add { Ensure(); s_PresentSwipe += value; } remove { s_PresentSwipe -= value; } }

    /// <summary>Touch filter for FingerGestures.GlobalTouchFilter: false (ignore the touch) when it lands on the UI.</summary>
    public static bool IsTouchedGUI(int fingerIndex, Vector2 position)
    {
        var es = EventSystem.current;
        // With no EventSystem every touch passes. Both the finger's pointer id and the default
        // mouse pointer are tested, so a mouse over the UI is filtered too.
        return es == null || !(es.IsPointerOverGameObject(fingerIndex) || es.IsPointerOverGameObject());
    }

    static void Ensure()
    {
        if (s_Inst != null) return;
        var go = new GameObject("ExtFingerGestures");
        DontDestroyOnLoad(go);
        s_Inst = go.AddComponent<ExtFingerGestures>();
    }

    void Awake()
    {
        // A second instance removes only its component, not its GameObject, and adds no
        // recognizers.
        if (s_Inst != null && s_Inst != this) { Destroy(this); return; }
        s_Inst = this;
        var tap = gameObject.AddComponent<TapRecognizer>();
        // Handlers read the static delegates when a gesture fires, so subscribers added later
        // still receive it.
        tap.OnGesture += g => s_Tap?.Invoke(g);
        var doubleTap = gameObject.AddComponent<TapRecognizer>();
        // The second recognizer needs two taps and has its own message name, so its reports stay
        // apart from single taps.
        doubleTap.RequiredTaps = 2;
        doubleTap.EventMessageName = "OnDoubleTap";
        doubleTap.OnGesture += g => s_DoubleTap?.Invoke(g);
        gameObject.AddComponent<DragRecognizer>().OnGesture += g => s_Drag?.Invoke(g);
        gameObject.AddComponent<PinchRecognizer>().OnGesture += g => s_Pinch?.Invoke(g);
        gameObject.AddComponent<SwipeRecognizer>().OnGesture += g => s_Swipe?.Invoke(g);
        var present = gameObject.AddComponent<PresentSwipeRecognizer>();
        // OnGesture passes the base swipe type; the type test forwards only present swipes.
        present.OnGesture += g => { if (g is PresentSwipeGesture p) s_PresentSwipe?.Invoke(p); };
    }

    void OnDestroy()
    {
        // Clearing the instance lets the next subscription create a new object.
        if (s_Inst == this) s_Inst = null;
    }
}

/// <summary>A swipe reported while the finger is still moving, as soon as it has travelled MinDistance.</summary>
public class PresentSwipeGesture : SwipeGesture
{
    public Vector2 InitPosition { get; set; }
}

public class PresentSwipeRecognizer : SwipeRecognizer
{
    FingerGestures.Finger _finger;
    bool _reported;
    float _downTime;

    /// <summary>
    /// MinDistance is a fraction of the screen diagonal. Example: on 1920×1080 the diagonal is
    /// about 2203 px, so a swipe fires after about 551 px. MinVelocity 0 leaves distance alone to
    /// decide.
    /// </summary>
    public PresentSwipeRecognizer() { EventMessageName = "OnPresentSwipe"; MinDistance = 0.25f; MinVelocity = 0f; DistanceUnit = DistanceUnit.ScreenDiagonal; }

    /// <summary>Restarts recognition with the current settings.</summary>
    public void UpdateParam()
    {
        // A finger already down is not followed again; tracking resumes at the next FingerDown.
        _finger = null;
        _reported = false;
    }

    protected override void FingerDown(FingerGestures.Finger finger)
    {
        // The first finger down is the one followed.
        if (_finger == null) { _finger = finger; _reported = false; _downTime = Time.time; }
    }

    protected override void FingerMoved(FingerGestures.Finger finger)
    {
        // A press reports at most once; _reported resets on the next followed FingerDown.
        if (finger != _finger || _reported) return;
        Vector2 move = finger.Position - finger.StartPosition;
        float distance = move.magnitude;
        if (distance < ToPixels(MinDistance)) return;
        // The elapsed time is floored at 0.1 ms, so a move in the same frame as the press cannot
        // divide by zero.
        float velocity = distance / Mathf.Max(Time.time - _downTime, 1e-4f);
        if (velocity < MinVelocity) return;
        _reported = true;
        Report(new PresentSwipeGesture
        {
            Position = finger.Position,
            StartPosition = finger.StartPosition,
            InitPosition = finger.StartPosition,
            Velocity = velocity,
            Direction = FingerGestures.GetSwipeDirection(move),
            SubHorizDirection = move.x < 0f ? FingerGestures.SwipeDirection.Left : move.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.None,
            Fingers = new FingerGestures.FingerList(),
        });
    }

    protected override void FingerUp(FingerGestures.Finger finger)
    {
        // Lifting any other finger leaves tracking unchanged.
        if (finger == _finger) _finger = null;
    }
}
