/*
 * Animates one control surface of a plane. In the editor, Recognition classifies the surface by
 * its object name on Reset and OnValidate. SetUp then loads per-type angle limits from a
 * RudderAngle config, and Update eases the local rotation toward a target each frame. Spoilers
 * follow speed-brake state set by Messenger events, and other surfaces follow ControlInputMgr
 * output. OnDisable returns the surface to its rest pose.
 */
using UnityEngine;
using Dravinix;

public class RudderAnimation : MonoBehaviour
{
    public bool IsLeft = true;

    public bool IsUp = true;

    public RudderType RudderType;

    /// <summary>
    /// Current smoothed spoiler rotation, eased toward _speedDownAngle or back to zero.
    /// </summary>
    [ShowInInspector] private Vector3 _angleSpoiler;

    [ShowInInspector] private float _angleTail;

    [ShowInInspector] private float _angleWing;

    
    [ShowInInspector("", AttributeColor.Yellow, true)] private float _maxRotateAngleTail = 25;
    
    [ShowInInspector("", AttributeColor.Yellow, true)] private float _maxRotateAngleWing = 90;

    private bool _speedDown;
    /// <summary>
    /// Spoiler deployment target in local Euler angles; SetUp may replace and mirror it.
    /// </summary>
    [ShowInInspector("", AttributeColor.Yellow, true)] private Vector3 _speedDownAngle = new Vector3(60, 0, 0);

    /// <summary>
    /// Set by the stop event. While it is set, slow-down events are ignored until a speed-up event
    /// clears it.
    /// </summary>
    private bool _stop;

    private Vector3 _velocitySpeedDown;
    private float _velocityTrail;
    private float _velocityWing;

    private void Reset()
    {
        OnValidate();
    }

    private void OnValidate()
    {
        Recognition();
    }

    private bool _speedEffect;
    
    private void Recognition()
    {
        // Both flags start false so every branch leaves them defined; the first matching pattern
        // decides the type.
        IsLeft = false;
        IsUp = false;
        string name = gameObject.name;
        if (RegexPools.SpoilerRegex.IsMatch(name))
        {
            RudderType = RudderType.Spoiler;
            // Suffix S means up and X means down; any other suffix defaults to up. The side
            // defaults to left when neither side pattern matches.
            if (name.EndsWith("S"))
            {
                IsUp = true;
            }
            else if (name.EndsWith("X"))
            {
                IsUp = false;
            }
            else
            {
                IsUp = true;
            }

            if (RegexPools.SpoilerLRegex.IsMatch(name))
            {
                IsLeft = true;
            }
            else if (RegexPools.SpoilerRRegex.IsMatch(name))
            {
                IsLeft = false;
            }
            else
            {
                IsLeft = true;
            }
        }
        else if (RegexPools.WingQRegex.IsMatch(name))
        {
            RudderType = RudderType.FrontHorizontalTrail;
            // Non-spoiler surfaces count as left only with an L suffix and as right otherwise; a
            // vertical tail keeps IsLeft false.
            if (name.EndsWith("L"))
            {
                IsLeft = true;
            }
            else
            {
                IsLeft = false;
            }
        }
        else if (RegexPools.WingMRegex.IsMatch(name))
        {
            RudderType = RudderType.Wing;
            if (name.EndsWith("L"))
            {
                IsLeft = true;
            }
            else
            {
                IsLeft = false;
            }
        }
        else if (RegexPools.TailHRegex.IsMatch(name))
        {
            RudderType = RudderType.HorizontalTrail;
            if (name.EndsWith("L"))
            {
                IsLeft = true;
            }
            else
            {
                IsLeft = false;
            }
        }
        else if (RegexPools.TailVRegex.IsMatch(name))
        {
            RudderType = RudderType.VerticalTrail;
        }
        else
        {
            RudderType = RudderType.None;
        }
    }

    private void Awake()
    {
        // The config flag is cached so OnDestroy removes exactly the listeners that Awake added.
        _speedEffect = CfgDataCollection.GetPlaneRudderAngleDataMgr().speedDownEffect;
        if (_speedEffect)
        {
            Messenger.AddListener("InUpSpeed", SpeedUpingAction);
            Messenger.AddListener("InDownSpeed", SpeedDowningAction);
            Messenger.AddListener("InStopSpeed", StopAction);
            Messenger.AddListener("InAdjustSpeed", AdjustSpeed);
        }
    }

    private void OnDestroy()
    {
        if (_speedEffect)
        {
            Messenger.RemoveListener("InUpSpeed", SpeedUpingAction);
            Messenger.RemoveListener("InDownSpeed", SpeedDowningAction);
            Messenger.RemoveListener("InStopSpeed", StopAction);
            Messenger.RemoveListener("InAdjustSpeed", AdjustSpeed);
        }
    }

    private void SpeedUpingAction()
    {
        if (_stop)
        {
            _stop = false;
        }

        _speedDown = false;
    }

    private void SpeedDowningAction()
    {
        if (_stop)
        {
            return;
        }

        _speedDown = true;
    }

    private void StopAction()
    {
        _stop = true;
        _speedDown = false;
    }

    private void AdjustSpeed()
    {
        _speedDown = false;
    }

    /// <summary>
    /// A null config leaves the current limits unchanged.
    /// </summary>
    public void SetUp(RudderAngle rudderAngle)
    {
        if (rudderAngle != null)
        {
            if (RudderType == RudderType.Spoiler)
            {
                // Angle is the base spoiler setting, and Angle_Up or Angle_Down then overrides it
                // for matching surfaces. Right-side surfaces negate y and downward ones negate x,
                // so (60, 10, 0) on a lower right spoiler becomes (-60, -10, 0).
                if (rudderAngle.Spoiler.ContainsKey("Angle"))
                {
                    _speedDownAngle = rudderAngle.Spoiler["Angle"];
                    if (!IsLeft) _speedDownAngle.y *= -1;
                    if (!IsUp) _speedDownAngle.x *= -1;
                }

                if (rudderAngle.Spoiler.ContainsKey("Angle_Up") && IsUp)
                {
                    _speedDownAngle = rudderAngle.Spoiler["Angle_Up"];
                    if (!IsLeft) _speedDownAngle.y *= -1;
                    if (!IsUp) _speedDownAngle.x *= -1;
                }

                if (rudderAngle.Spoiler.ContainsKey("Angle_Down") && !IsUp)
                {
                    _speedDownAngle = rudderAngle.Spoiler["Angle_Down"];
                    if (!IsLeft) _speedDownAngle.y *= -1;
                    if (!IsUp) _speedDownAngle.x *= -1;
                }
            }
            else if (RudderType == RudderType.VerticalTrail)
            {
                _maxRotateAngleTail = rudderAngle.VerticalTrail;
            }
            else if (RudderType == RudderType.Wing)
            {
                _maxRotateAngleWing = rudderAngle.Wing["Wing"];
                _maxRotateAngleTail = rudderAngle.Wing["Tail"];
            }
            else if (RudderType == RudderType.HorizontalTrail)
            {
                _maxRotateAngleWing = rudderAngle.HorizontalTrail["Wing"];
                _maxRotateAngleTail = rudderAngle.HorizontalTrail["Tail"];
            }
            else if (RudderType == RudderType.FrontHorizontalTrail)
            {
                _maxRotateAngleWing = rudderAngle.FrontHorizontalTrail["Wing"];
                _maxRotateAngleTail = rudderAngle.FrontHorizontalTrail["Tail"];
            }

            if (RudderType == RudderType.FrontHorizontalTrail)
            {
                // The front horizontal tail's pitch deflection is inverted relative to the other
                // surfaces.
                _maxRotateAngleTail = -_maxRotateAngleTail;
            }

            if (RudderType == RudderType.HorizontalTrail || RudderType == RudderType.Wing ||
                RudderType == RudderType.FrontHorizontalTrail)
            {
                // Negating the roll limit on left surfaces makes the same input deflect the two
                // sides opposite ways, while pitch moves them together.
                if (IsLeft) _maxRotateAngleWing = -_maxRotateAngleWing;
            }
        }
    }

    private void Update()
    {
        if (RudderType == RudderType.Spoiler)
        {
            // Deployment eases in over about 0.12 s and retraction over 0.2 s; spoilers ignore
            // stick input.
            _angleSpoiler =
                _speedDown
                    ? Vector3.SmoothDamp(_angleSpoiler, _speedDownAngle, ref _velocitySpeedDown, 0.12f)
                    : Vector3.SmoothDamp(_angleSpoiler, Vector3.zero, ref _velocitySpeedDown, 0.2f);
            transform.localEulerAngles = _angleSpoiler;
            return;
        }

        // Input becomes a fraction of FlightAcceleration.maxAcceleration. An x output of half the
        // maximum gives 0.5 and a vertical tail target of -0.5 times its limit. Without an input
        // manager, the surfaces ease back to zero.
        Vector2 value = ControlInputMgr.Exist() ? ControlInputMgr.Inst.Output : Vector2.zero;
        value.x /= FlightAcceleration.maxAcceleration.x;
        value.y /= FlightAcceleration.maxAcceleration.y;
        switch (RudderType)
        {
            case RudderType.VerticalTrail:
                _angleTail = Mathf.SmoothDampAngle(_angleTail, -_maxRotateAngleTail * value.x, ref _velocityTrail,
                    0.5f);
                transform.localEulerAngles = new Vector3(0, _angleTail, 0);
                break;
            case RudderType.Wing:
            case RudderType.HorizontalTrail:
            case RudderType.FrontHorizontalTrail:
                _angleWing = Mathf.SmoothDampAngle(_angleWing, _maxRotateAngleWing * value.x, ref _velocityWing,
                    0.5f);
                _angleTail = Mathf.SmoothDampAngle(_angleTail, -_maxRotateAngleTail * value.y, ref _velocityTrail,
                    0.25f);
                // Pitch and roll deflections are summed on the local X axis.
                transform.localEulerAngles = new Vector3(_angleTail + _angleWing, 0, 0);
                break;
        }
    }

    private void OnDisable()
    {
        // Clears speed-brake state and smoothing velocities and snaps the surface to rest, so
        // easing restarts from zero velocity on re-enable.
        _speedDown = false;
        _velocitySpeedDown = Vector3.zero;
        _velocityTrail = 0;
        _velocityWing = 0;
        transform.localEulerAngles = Vector3.zero;
    }
}
