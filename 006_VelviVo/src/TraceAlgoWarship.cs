/*
 * Steers a missile toward a target in stages. SetUp stores the missile's parameters, starts with
 * an eighth of the given trace ability and sets the launch direction; Trace is then called every
 * step. Trace runs a small state machine: a launch phase at fixed speed, then acceleration toward
 * maxSpeed while the turn ability grows. While a live target exists it calls TraceAngle to turn
 * toward a predicted intercept point, then moves forward and records the target position for the
 * next velocity estimate. TraceAngle drops the target through SetTargetNull when turn limits are
 * exceeded or, offline, the attacker is gone or dead.
 */
using System;
using UnityEngine;
using Dravinix;

[Serializable]
public class TraceAlgoWarship : TraceAlgo
{
    private new Transform transform;
    private float nowSpeed;

    private float maxSpeed;

    //目标对象 Transform
    private Transform target;

    //目标初始距离
    [ShowInInspector("目标初始距离", AttributeColor.LightMagenta)]
    private float _targetInitDistance;

    //上一帧目标对象位置
    private Vector3 _lastTargetPosition;

    //初始化导弹Property
    private MissileProperty missileProperty;

    private float _traceAbility;

    //导弹初始前方向
    private Vector3 _missileInitForward;

    //最大旋转角度
    private float _maxRotateAngle;

    private UnitManager attacker;

    /// <summary>
    /// 0 = launch at step1Speed, 1 = accelerating, 2 = accelerated; only the 0-to-1 change resets
    /// flyStateSustain.
    /// </summary>
    private int flyState;

    private float flyStateSustain;

    private static float acc2FullSpeedTime = 4f, acc2FullTraceAbilityTime = 20f;

    private MissileTrace missileTrace;

    // 初速度
    private static float step1Speed = 50f;
    /// <summary>
    /// Launch-phase duration chosen by SetLaunchAngle.
    /// </summary>
    private float soloStep1Time;

    private bool oncePredicted;

    private float _traceAbilityAddTime;

    private float _maxTraceAbility = 40f;

    /// <summary>
    /// Smallest distance factor reached so far, starting at 1; TraceAngle never lets the factor
    /// rise above it.
    /// </summary>
    private float _lastDisMul = 1;


    /// <param name="missileProperty"></param>
    /// <param name="transform">需要进行追踪对象的Transform</param>
    /// <param name="target">所要打击目标的Transform</param>
    /// <param name="traceAbility">导弹的追踪能力</param>
    public void SetUp(MissileProperty missileProperty, UnitManager attacker, Transform transform, Transform target, float targetInitDiatance, float traceAbility, MissileTrace missileTrace)
    {
        this.missileProperty = missileProperty;
        this.transform = transform;
        this.target = target;
        this.attacker = attacker;
        this.missileTrace = missileTrace;
        this.maxSpeed = missileProperty.Speed;
        this._maxTraceAbility = traceAbility;
        this._maxRotateAngle = missileProperty.MaxRotateAngle;
        this._traceAbility = traceAbility / 8;
        this._missileInitForward = transform.forward;
        this._lastDisMul = 1;
        this.nowSpeed = 0;
        flyState = 0;
        this.flyStateSustain = 0;
        this.oncePredicted = false;
        this._targetInitDistance = targetInitDiatance;
        if (target != null)
        {
            this._lastTargetPosition = target.position;
        }

        SetLaunchAngle();
        RefreshTargetPosition();
    }

    /// <summary>
    /// 初始化发射角度
    /// </summary>
    private void SetLaunchAngle()
    {
        if (target == null)
        {
            this.transform.rotation = Quaternion.LookRotation(Vector3.up, Vector3.up);
            return;
        }

        Vector3 vecDir = (target.position - transform.position);

        float tgV = 0;
        if (missileTrace.TargetPlane != null)
        {
            tgV = missileTrace.TargetPlane.GetSpeed();
        }

        if (tgV <= 0)
        {
            tgV = 100;
        }

        float bv = missileProperty.Speed; //导弹速度
        float jiao = Vector3.Angle(Vector3.up, vecDir); //Y与目标的夹角
        float jiao1 = Vector3.Angle(target.forward, -vecDir);
        float juli = vecDir.magnitude;
        float MaxPowerZ = _maxTraceAbility;
        // Example: distance 1000, target heading at the missile at 100, missile 400 gives 2 s and
        // a shortened time of 1 s. With turn ability 40 and the target 30° from up, it launches
        // vertically for 1 s; at 60° it tilts 60 - 40·2/2 = 20° with no launch phase.
        float mtimespan = juli / (Mathf.Cos(jiao1 * Mathf.Deg2Rad) * tgV + bv);
        float mtimespan1 = mtimespan - Mathf.Min(mtimespan / 4f, 1) * 2;
        float dunCha = 0;
        float time = 0;
        if (MaxPowerZ * mtimespan1 > jiao)
        {
            dunCha = 0;
            time = Mathf.Min(mtimespan / 4f, 1) * 2;
        }
        else
        {
            dunCha = jiao - (MaxPowerZ * mtimespan / 2);
            time = 0;
        }

        Vector3 vToTag = new Vector3(vecDir.x, 0, vecDir.z);


        Vector3 verOffsetVec = Mathf.Tan(dunCha * Mathf.Deg2Rad) * vToTag.normalized;
        Vector3 resVec = Vector3.up + verOffsetVec;

        transform.LookAt(transform.position + resVec * 1000);
        soloStep1Time = time;
    }

    public override void SetTargetNull(bool needSendMsg = true)
    {
        this.target = null;
        if (missileTrace != null)
        {
            this.missileTrace.SetTaregtNullFromTrace(needSendMsg);
        }
    }

    /// <summary>
    /// 导弹转向
    /// </summary>
    /// <param name="flyTime">导弹飞行时间</param>
    public override void Trace(float flyTime, float deltaTime)
    {
        flyStateSustain += deltaTime;
        // 主要用于控制导弹运动状态
        if (flyState == 0)
        {
            nowSpeed = step1Speed;
            if (flyStateSustain >= soloStep1Time)
            {
                flyState++;
                flyStateSustain = 0;

            }
        }
        else if (flyState == 1)
        {
            if (flyStateSustain >= acc2FullSpeedTime)
            {
                flyState++;
            }

        }

        if (flyState != 0)
        {
            nowSpeed = flyStateSustain < 4 ? step1Speed + (flyStateSustain / 4) * (maxSpeed - step1Speed) : maxSpeed;
            _traceAbility = flyStateSustain < 15 ? Mathf.Min(this._maxTraceAbility / 8 + (flyStateSustain / 10) * (flyStateSustain / 10) * this._maxTraceAbility * 7 / 8, this._maxTraceAbility) : this._maxTraceAbility;
        }


        // Turning starts only after the launch phase, and only while the target is active in the
        // hierarchy.
        if (flyState > 0 && target != null && target.gameObject.activeInHierarchy)
        {
            TraceAngle(flyTime, deltaTime);
        }

        nowSpeed = Mathf.Clamp(nowSpeed, 0, maxSpeed);
        transform.Translate(0, 0, nowSpeed * deltaTime);
        // Stored after the move, so the next TraceAngle's finite difference spans exactly one
        // step.
        RefreshTargetPosition();

    }


    /// <summary>
    /// 计算导弹追击
    /// </summary>
    /// <param name="flyTime">导弹飞行时间</param>
    /// <param name="deltaTime">帧间隔时间</param>
    protected void TraceAngle(float flyTime, float deltaTime)
    {
        Vector3 meTopoint = this.target.position; //目标位置
        Vector3 lastPoint = _lastTargetPosition; //上一帧目标位置

        // The target's velocity is estimated from its movement since the previous step.
        Vector3 verDir = (meTopoint - lastPoint) / deltaTime; //目标速度
        Vector3 nowPoint = transform.position; //本身位置

        Vector3 vecDir = (meTopoint - nowPoint);

        float juli = vecDir.magnitude;


        float time = juli / missileProperty.Speed;
        // The distance ratio raised to an ability-dependent power shrinks as the missile closes,
        // and the clamp below keeps it from growing again, so the turn rate and lead factor only
        // move one way.
        float timespanDecrease = Mathf.Pow(juli / _targetInitDistance,
            MissileComAttr.TracePreBasic + _traceAbility * MissileComAttr.TracePreDec);

        timespanDecrease = timespanDecrease > _lastDisMul ? _lastDisMul : timespanDecrease;
        _lastDisMul = timespanDecrease;

        float resAbility = _traceAbility * ((MissileComAttr.InitTraceMul - 1) * timespanDecrease + 1.7f);
        float resPreValue = MissileComAttr.InitBasicMul + _traceAbility * MissileComAttr.InitMul * (1 - _targetInitDistance * MissileComAttr.InitDisMul);
        float resfinPreValue = MissileComAttr.LastBasicMul + _traceAbility * MissileComAttr.LastMul;
        float preMultiple = resfinPreValue + (resPreValue - resfinPreValue) * timespanDecrease;

        float jiao = Vector3.Angle(verDir, vecDir) * Mathf.Deg2Rad; //去目标与目标指向的夹角
        float sinjiao = Mathf.Sin(jiao); //NOTE Mathf.Sin接收参数是弧度
        float cosjiao = Mathf.Cos(jiao);
        float targetV = verDir.magnitude;
        // The lead accounts for intercept geometry; e.g. a target crossing at 90° with speed 100
        // against a missile at 400 gives validV ≈ 387.3 and torrate ≈ 1.033.
        float validV = Mathf.Sqrt(Mathf.Pow(missileProperty.Speed, 2) - Mathf.Pow(sinjiao, 2) * Mathf.Pow(targetV, 2));
        float torrate = missileProperty.Speed / (validV - cosjiao * targetV);

        Vector3 needDir = Vector3.Normalize(meTopoint + verDir * preMultiple * torrate * time - nowPoint);

        if (needDir != Vector3.zero)
        {
            // The rotation per step is capped at resAbility × deltaTime degrees.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(needDir, transform.up), resAbility * deltaTime);
        }

        Vector3 nowForward = transform.forward;
        // The target is released once the heading drifts at least the maximum angle from the
        // launch forward; the null check below then skips the remaining tests.
        if (Vector3.Angle(nowForward, _missileInitForward) >= _maxRotateAngle)
        {
            SetTargetNull();
        }

        //超出范围则直接放弃
        if (target != null)
        {
            //这个判断是因为超出了360度直接根本指不过来
            if (Vector3.Angle(nowForward, vecDir) > this._maxRotateAngle)
            {
                //脱离目标
                SetTargetNull();
            }

            // A missing or dead attacker drops the target only outside online games.
            if (attacker == null || !attacker.Action.IsAlive)
            {
                //发射者丢失或者死亡
                if (!BattleContext.IsOnlineGame())
                {
                    SetTargetNull();
                }
            }
        }
    }

    private void RefreshTargetPosition()
    {
        if (target != null)
        {
            this._lastTargetPosition = target.position;
        }

    }

    public override void SyncTransform(Rigidbody rigidbody)
    {
    }
}
