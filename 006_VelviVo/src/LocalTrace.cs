/*
 * Steers a missile toward its target each frame; SetUp stores the missile transform, target and
 * flight parameters and must run before Trace. Early in flight, Trace drops the missile and
 * applies an optional initial spin. It eases the speed from the start speed toward a clamped
 * maximum. Once flyTime reaches beginRotateTime, it turns toward a predicted intercept point in
 * TraceAngle. TraceAngle drops the target when the missile turns too far from its launch heading
 * or from the line to the target, or, offline, when the attacker is missing or dead.
 */
using UnityEngine;
using Dravinix;

/// <summary>
/// 本地追踪
/// </summary>
[System.Serializable]
public class LocalTrace : TraceAlgo
{
    public bool ShowLog;

    //导弹修正角度结算位置追踪目标相对位置过于接近时的角度偏差问题
    private float _lastDisMul = 1f;

    [ShowInInspectorAttribute("开始旋转时间", AttributeColor.Green, false)]
    private float _beginRotateTime;

    private Vector3 _missileInitForward;

    private Vector3 _missileInitRotate;

    [ShowInInspectorAttribute("弹道当前速度", AttributeColor.Green, false)]
    private float _nowSpeed;

    [ShowInInspectorAttribute("追踪能力", AttributeColor.Green, false)]
    private float _traceAbility = 40f;

    [ShowInInspectorAttribute("最大追踪能力", AttributeColor.Green, false)]
    private float _maxTraceAbility = 40f;

    private float _startSpeed;

    private Transform _target;

    private Transform _transform;

    private Vector3 _lastTargetPosition;

    [ShowInInspectorAttribute("目标初始距离", AttributeColor.DarkYellow, false)]
    private float _targetInitDistance;

    private MissileProperty _missileProperty;

    [ShowInInspectorAttribute("最大速度", AttributeColor.Green, false)]
    private float _realMaxSpeed;

    [ShowInInspectorAttribute("最大追踪角度", AttributeColor.DarkYellow, false)]
    private float _maxRotateAngle;

    UnitManager _attacker;
    private float _downTime;
    private float _traceAbilityAddTime;
    private MissileTrace _missileTrace;

    private const float DownSpeed = 100;

    public void SetUp(MissileProperty missileProperty, UnitManager attacker, Transform transform, Transform target,
        float targetInitDiatance, float beginRotateTime, float downTime, float startSpeed, Vector3 missileInitRotate,
        float traceAbility, MissileTrace missileTrace)
    {
        _attacker = attacker;
        _transform = transform;
        _target = target;
        _missileProperty = missileProperty;
        _beginRotateTime = beginRotateTime;
        _startSpeed = startSpeed;
        _missileInitRotate = missileInitRotate;
        _missileInitForward = transform.forward;
        _lastDisMul = 1f;
        _realMaxSpeed = GetMissileMaxSpeed(_missileProperty, _startSpeed);
        _targetInitDistance = targetInitDiatance;
        if (target != null)
        {
            _lastTargetPosition = target.position;
        }

        _maxTraceAbility = traceAbility;
        _traceAbility = traceAbility;
        // The turn limit is the trace ability plus a fixed margin; TraceAngle releases the target
        // once the missile exceeds it.
        _maxRotateAngle = _traceAbility + MissileComAttr.MaxAngleAdd;
        _nowSpeed = _startSpeed;
        _downTime = downTime;
        _missileTrace = missileTrace;

        if (target != null && target.GetComponent<MissileTrace>() != null)
            ShowLog = true;
    }

    /// <summary>
    /// 获取导弹最大速度
    /// </summary>
    /// <param name="missileProperty">导弹的属性</param>
    /// <param name="startSpeed">开始速度</param>
    /// <param name="limitMaxSpeed">速度是否限制上限，服务器传来的速度已经是限制了的，所以服务器要设置false，不限制上限。</param>
    /// <returns></returns>
    public static float GetMissileMaxSpeed(MissileProperty missileProperty, float startSpeed, bool limitMaxSpeed = true)
    {
        // The result is the speed reached after SpeedUpTime of acceleration, kept at least the
        // property's Speed. For example, start 100 with SpeedUp 20 over 5 seconds gives 200,
        // capped at MaxSpeed unless limitMaxSpeed is false.
        return Mathf.Clamp(startSpeed + missileProperty.SpeedUp * MissileComAttr.SpeedUpTime, missileProperty.Speed,
            limitMaxSpeed ? MissileComAttr.MaxSpeed : int.MaxValue);
    }

    public override void Trace(float flyTime, float deltaTime)
    {
        bool isDown = false;
        bool isReady = false;

        if (flyTime < _beginRotateTime)
        {
            if (flyTime < _downTime)
            {
                isDown = true;
                // While flyTime is under downTime, the missile moves along its own negative up
                // axis at 100 units per second, and the speed easing below is skipped.
                _transform.Translate(0, -DownSpeed * deltaTime, 0);
            }

            if (_missileInitRotate != Vector3.zero)
            {
                // The spin uses Time.smoothDeltaTime rather than the passed deltaTime. The launch
                // heading is refreshed so that the turn-limit check in TraceAngle measures from
                // the heading at the end of the spin.
                _transform.Rotate(_missileInitRotate * Time.smoothDeltaTime, Space.Self);
                _missileInitForward = _transform.forward;
            }
        }
        else
        {
            isReady = true;
        }

        if (!isDown)
        {
            // Time needed to reach top speed; for example, 100 to 200 at SpeedUp 20 takes 5
            // seconds. pass runs from 0 to 1 over that span, counted from the end of the drop,
            // after which _nowSpeed keeps its last value.
            float totalTime = (_realMaxSpeed - _startSpeed) / _missileProperty.SpeedUp;
            if (flyTime - _downTime <= totalTime)
            {
                float pass = (flyTime - _downTime) / totalTime;
                _nowSpeed = EaseOutCubic(_startSpeed, _realMaxSpeed, pass);
            }
        }

        if (_target != null && _target.gameObject.activeInHierarchy)
        {
            if (isReady)
            {
                // Steering starts only once flyTime reaches beginRotateTime, but the target
                // position is recorded every frame, so the velocity estimate in TraceAngle spans a
                // single frame.
                TraceAngle(flyTime, deltaTime);
            }

            if (_target != null)
            {
                _lastTargetPosition = _target.position;
            }
        }


        _transform.Translate(0, 0, _nowSpeed * deltaTime);
    }

    protected void TraceAngle(float flyTime, float deltaTime)
    {
        Vector3 target = _target.position;

        //比例引导法
        Vector3 vr = (target - _lastTargetPosition) / deltaTime;
        // vr is the target velocity estimated from its movement since the last frame, r is the
        // line of sight, and t is the time to cover r at the property's base speed.
        Vector3 m = _transform.position;
        Vector3 r = target - m;
        float d = r.magnitude;


        float t = d / _missileProperty.Speed;
        // disMul compares the remaining distance with the initial one. Keeping the smaller of it
        // and the previous value means it starts at most 1 and can only stay level or drop; with
        // an exponent of 2, half the initial distance gives 0.25.
        float disMul = Mathf.Pow(d / _targetInitDistance,
            MissileComAttr.TracePreBasic + _traceAbility * MissileComAttr.TracePreDec);

        disMul = disMul > _lastDisMul ? _lastDisMul : disMul;

        _lastDisMul = disMul;


        float traceAbility =
            _traceAbility * ((MissileComAttr.InitTraceMul - 1) * disMul + 1.7f);

        float initTraceFactor = MissileComAttr.InitBasicMul + _traceAbility * MissileComAttr.InitMul *
            (1 - _targetInitDistance * MissileComAttr.InitDisMul);
        float lastTraceFactor = MissileComAttr.LastBasicMul + _traceAbility * MissileComAttr.LastMul;

        // At disMul 1 the lead factor equals the initial factor, and at 0 it equals the final one.
        float factor = lastTraceFactor + (initTraceFactor - lastTraceFactor) * disMul;

        float angleToRad = Vector3.Angle(vr, r) * Mathf.Deg2Rad;
        float angleSin = Mathf.Sin(angleToRad);
        float angleCos = Mathf.Cos(angleToRad);

        float vrAbs = vr.magnitude;

        // f1 uses the target velocity component across the line of sight, |vr| times the sine of
        // the angle. f2 scales the lead so the aim point is target plus vr × factor × f2 × t.
        float f1 = Mathf.Sqrt(Mathf.Pow(_missileProperty.Speed, 2) - Mathf.Pow(angleSin, 2) * Mathf.Pow(vrAbs, 2));
        float f2 = _missileProperty.Speed / (f1 - angleCos * vrAbs);

        Vector3 v = Vector3.Normalize((target + vr * factor * f2 * t - m));

        if (v != Vector3.zero)
            _transform.rotation =
                Quaternion.RotateTowards(_transform.rotation, Quaternion.LookRotation(v, _transform.up),
                    traceAbility * deltaTime);


        // 追踪头越界处理
        Vector3 missileTransformForward = _transform.forward;
        if (Vector3.Angle(missileTransformForward, _missileInitForward) >= _maxRotateAngle)
        {
            SetTargetNull();
        }

        if (_target != null && Vector3.Angle(missileTransformForward, r) > _maxRotateAngle)
        {
            SetTargetNull();
        }

        //  服务器情况下，防止自卡的影响；等新的机制替代这个机制之前，先用这个机制
        if (_target != null)
        {
            if (_attacker == null || !_attacker.Action.IsAlive)
            {
                if (!BattleContext.IsOnlineGame())
                    SetTargetNull();
            }
        }
    }

    public override void SetTargetNull(bool needSendMsg = true)
    {
        _target = null;
        if (_missileTrace != null)
            _missileTrace.SetTaregtNullFromTrace(needSendMsg);
    }

    /// <summary>
    /// 平滑过渡
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private static float EaseOutCubic(float start, float end, float value)
    {
        // Ease-out cubic: with start 100, end 200 and value 0.5, value becomes −0.5, and the
        // result is 100 × (1 − 0.125) + 100 = 187.5.
        value--;
        end -= start;
        return end * (value * value * value + 1) + start;
    }

    /// <summary>
    /// 同步Transform和Rigidbody
    /// </summary>
    /// <param name="rigidbody"></param>
    public override void SyncTransform(Rigidbody rigidbody)
    {
        rigidbody.MovePosition(_transform.position);
        rigidbody.MoveRotation(_transform.rotation);
    }
}
