/*
 * Turns a touch into a two-axis stick value. Each frame, unless paused, it recomputes a square
 * touch region centred on this object's screen position. It captures the first finger that begins
 * inside that region and maps the finger's offset from the region centre to a knob position and to
 * Output. Output is each axis's offset over Radius, clamped to -1..1, then scaled by
 * FlightAcceleration.maxAcceleration with y inverted. Lifting the finger, cancelling, having no
 * touches, or disabling the component zeroes Output and recentres the knob.
 */
using UnityEngine;
using Dravinix;

/// <summary>
/// int.MinValue is the earliest possible order, so this Update runs before scripts with a later
/// order read Output in the same frame.
/// </summary>
[DefaultExecutionOrder(-2147483648)]
public class TouchJoyStick : MonoBehaviour
{
    public Camera UICamera;
    public Transform Front;

    const int InvalidFingerIdx = -100;

    int _fingerId = InvalidFingerIdx;
    bool _isWorking = false;

    public Vector2 ManualOutput = Vector2.zero;
    [InspectorReadOnly()] public Vector2 Output;
    Vector2 _screenStartPosition;

    [Header("固定位置摇杆区域比例")] [Range(0.1f, 1f)]
    public float FixPositionScale = 0.2f;

    public float Radius = 170f;
    public float SpriteRadius = 150f;
    /// <summary>
    /// The initial size comes from the screen at construction; UpdateRect replaces it with a square
    /// every frame.
    /// </summary>
    [InspectorReadOnly()] public Rect RestrictRect = new Rect(0f, 0f, Screen.width * 0.4f, Screen.height);
    public bool IsManualOutput = false;

    void Start()
    {
        UpdateRect();
    }

    void UpdateRect()
    {
        if (UICamera == null)
        {
            UICamera = CameraManager.Inst.UICamera;
            if (UICamera == null)
            {
                Debugger.LogError("UICamera 相机为 null, 请检查逻辑是否有问题!!!");
                return;
            }
        }

        // Both sides equal FixPositionScale of the screen width: 0.2 on a 1920-pixel-wide screen
        // gives a 384-pixel square centred on this object's screen position.
        float dis = FixPositionScale * Screen.width;
        Vector3 screenCenter = UICamera.WorldToScreenPoint(transform.position);
        RestrictRect.width = RestrictRect.height = dis;
        RestrictRect.center = screenCenter;
    }

    void Update()
    {
        if (TimeEx.IsPaused)
            return;

        UpdateRect();

        InputTouch();
    }

    void InputTouch()
    {
        // With no touches at all, the stick returns to centre.
        if (Input.touchCount == 0)
        {
            ResetStick();
            return;
        }

        foreach (var t in Input.touches)
        {
            // Only a touch that begins inside the region is captured; its finger id is then
            // followed until it ends, and other fingers are ignored.
            if (_fingerId == InvalidFingerIdx)
            {
                if (t.phase == TouchPhase.Began)
                {
                    var screenPosition = t.position;
                    if (!RestrictRect.Contains(screenPosition))
                        return;

                    _fingerId = t.fingerId;
                    SetInitMove(screenPosition);
                }
            }
            else if (t.fingerId == _fingerId)
            {
                if (!_isWorking)
                    break;

                // While the captured finger is held, its offset from the region centre drives the
                // stick; if that finger is missing from the list, Output keeps its last value.
                if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                {
                    MoveStick(GetTotalMove(t.position));
                    return;
                }
                else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
                {
                    ResetStick();
                    return;
                }

                break;
            }
        }
    }

    /// <summary>
    /// Mouse version of InputTouch using button 0; it tracks no finger id and resets whenever the
    /// button is up.
    /// </summary>
    void MouseTouch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var screenPosition = (Vector2)Input.mousePosition;
            if (!RestrictRect.Contains(screenPosition))
                return;

            SetInitMove(screenPosition);
        }

        if (Input.GetMouseButton(0))
        {
            if (_isWorking)
            {
                MoveStick(GetTotalMove(Input.mousePosition));
            }
        }
        else
        {
            ResetStick();
        }
    }

    /// <summary>
    /// The initial offset is applied at once, so a touch away from the centre deflects the stick on
    /// the same frame.
    /// </summary>
    void SetInitMove(Vector2 screenPosition)
    {
        _screenStartPosition = screenPosition;
        _isWorking = true;
        var totalMove =
            (screenPosition - RestrictRect.center) *
            ScreenHelper.Inst.ScreenToUIScale;
        MoveStick(totalMove);
    }

    /// <summary>
    /// The offset is measured from the region centre, not from the first touch, and is scaled from
    /// screen pixels to UI units.
    /// </summary>
    Vector2 GetTotalMove(Vector2 screenPosition)
    {
        return
            (screenPosition - RestrictRect.center) *
            ScreenHelper.Inst.ScreenToUIScale;
    }

    void MoveStick(Vector2 totalMove)
    {
        // The knob is clamped to a circle of SpriteRadius, while the output is clamped per axis to
        // a square of Radius: with Radius 170 and SpriteRadius 150, an offset of (200, 50) gives
        // an output of (1, 0.294) and a knob at about (145.5, 36.4).
        SetFrontPosition(Vector2.ClampMagnitude(totalMove, SpriteRadius));

        totalMove.x = Mathf.Clamp(totalMove.x, -Radius, Radius);
        totalMove.y = Mathf.Clamp(totalMove.y, -Radius, Radius);

        Output.x = Mathf.Clamp(totalMove.x / Radius, -1f, 1f);
        Output.y = Mathf.Clamp(totalMove.y / Radius, -1f, 1f);
        FilterOutput();
    }

    void ResetStick()
    {
        _isWorking = false;
        Output = Vector2.zero;
        _fingerId = InvalidFingerIdx;
        SetFrontPosition(Vector2.zero);
    }

    void SetFrontPosition(Vector2 position)
    {
        if (Front != null)
        {
            Front.localPosition = position;
        }
    }

    void FilterOutput()
    {
        // Scales each axis by FlightAcceleration.maxAcceleration and flips y, so dragging up gives
        // a negative Output.y.
        Output.x *= FlightAcceleration.maxAcceleration.x;
        Output.y *= -FlightAcceleration.maxAcceleration.y;
    }

    void OnDisable()
    {
        Output = Vector2.zero;
        ResetStick();
    }

    void OnDrawGizmosSelected()
    {
        if(UICamera == null)
            return;

        // Draws the region as a box in world space, then the Radius circle and the knob in this
        // object's local space.
        var p1 = UICamera.ScreenToWorldPoint(RestrictRect.max);
        var p2 = UICamera.ScreenToWorldPoint(RestrictRect.min);

        var center = transform.position;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(center, new Vector3(Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y), 10f));

        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(Vector3.zero, Radius);
        Gizmos.DrawWireSphere(Front.localPosition, 2f);

        Gizmos.color = Color.white;
        Gizmos.DrawLine(new Vector3(0f, Radius, 0f), new Vector3(0f, -Radius, 0f));
        Gizmos.DrawLine(new Vector3(Radius, 0f, 0f), new Vector3(-Radius, 0f, 0f));
    }
}
