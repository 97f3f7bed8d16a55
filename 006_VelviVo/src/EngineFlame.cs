/*
 * Drives an engine-flame particle effect from plane speed messages. Four message handlers map
 * speed events to a SpeedStatus. ChangeSpeedStatus then sets a target alpha, a target emitter
 * local velocity and a random spread, and Update eases alpha and velocity toward those targets
 * each frame with SmoothDamp. The velocity and spread sit behind properties whose setters write
 * the combined range into the particle system's velocity-over-lifetime module through SetVelocity.
 * Awake registers the listeners and OnDestroy removes them; enabling and disabling broadcast
 * "PlaneEngineFlameOpen", and disabling puts everything back to the normal values.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.Rendering;

public class EngineFlame : IEngineFlame
{
    #region 字段

    //透明度
    private float normalAlpha = 70;
    private float speedUpAlpha = 100;
    private float speedDownAlpha = 40;
    private float alpha = 70;
    private float targetAlpha = 70;
    /// <summary>
    /// SmoothDamp's running velocity for alpha; ChangeSpeedStatus zeroes it so each new ease starts
    /// from rest.
    /// </summary>
    private float alphaChangeVelocity;

    /// <summary>
    /// Tint written to the material every frame, with its alpha overwritten by the eased alpha.
    /// </summary>
    private Color color;

    private ParticleSystemRenderer myRenderer;
    private ParticleSystem particle;//发射器

    /// <summary>
    /// SmoothDamp's running velocity for the local emitter velocity, zeroed on every status change.
    /// </summary>
    private Vector3 curEmitterChangeVelocity;
    private Vector3 targetEmitterLocalVelocity;

    /// <summary>
    /// Targets per status: speed-up uses max (z -15), normal uses normal (z -10), speed-down uses
    /// min (z -2).
    /// </summary>
    public Vector3 maxEmitterLocalVelocity = new Vector3(0, 0, -15);
    public Vector3 normalEmitterLocalVelocity = new Vector3(0, 0, -10);
    private readonly Vector3 minEmitterLocalVelocity = new Vector3(0, 0, -2);
    /// <summary>
    /// Spread of ±2 on x and y applied only while speeding up; every other status sets the spread
    /// to zero.
    /// </summary>
    private readonly Vector3 speedUpEmitterRndVelocity = new Vector3(2, 2, 0);

    private SpeedStatus curSpeedStatus;

    /// <summary>
    /// Smooth time for the velocity ease: 0.02 s makes a speed-up nearly instant, 0.5 s makes
    /// slowing or returning to normal gradual.
    /// </summary>
    private float curEmitterVelocityTime = 0.02f;

    private Vector3 _localVelocity = new Vector3(0, 0, -60);
    /// <summary>
    /// Every assignment, including the per-frame ease, pushes the value into the particle system;
    /// SetVelocity dereferences particle, so each caller here checks particle first.
    /// </summary>
    private Vector3 localVelocity
    {
        get { return _localVelocity; }
        set
        {
            _localVelocity = value;
            SetVelocity();
        }
    }

    private Vector3 _rndVelocity = Vector3.zero;
    private Vector3 rndVelocity
    {
        get { return _rndVelocity; }
        set
        {
            _rndVelocity = value;
            SetVelocity();
        }
    }

    private int _tintColorId;

    #endregion

    #region 周期

    /// <summary>
    /// Listeners are registered before the BattleManager check, so they stay registered while the
    /// component is disabled and InUpSpeed can later enable it.
    /// </summary>
    void Awake()
    {
        _tintColorId = Shader.PropertyToID("_TintColor");
        AddListener();

        particle = base.GetComponent<ParticleSystem>();
        myRenderer = base.GetComponent<ParticleSystemRenderer>();

        if (!MonoSingleton<BattleManager>.Exist())
        {
            enabled = false;
            return;
        }

        if (particle != null)
        {
            targetEmitterLocalVelocity = normalEmitterLocalVelocity;
            curEmitterChangeVelocity = Vector3.zero;
        }
        alphaChangeVelocity = 0f;
        curSpeedStatus = SpeedStatus.None;
    }

    private void OnEnable()
    {
        Messenger<bool>.Broadcast("PlaneEngineFlameOpen", true);
    }

    private void OnDisable()
    {
        //重置逻辑状态和颜色
        curSpeedStatus = SpeedStatus.None;
        alpha = targetAlpha = normalAlpha;
        targetEmitterLocalVelocity = normalEmitterLocalVelocity;
        if (particle != null)
        {
            // Assigning through the properties writes the normal velocity with no spread straight
            // into the module, because Update no longer runs once disabled.
            localVelocity = normalEmitterLocalVelocity;
            rndVelocity = Vector3.zero;
        }
        Messenger<bool>.Broadcast("PlaneEngineFlameOpen", false);
    }

    void OnDestroy()
    {
        RemoveListener();
    }

    /// <summary>
    /// Alpha is eased before it is copied into the colour, so the material gets this frame's value;
    /// the velocity ease then rewrites the particle module.
    /// </summary>
    void Update()
    {
        UpdateSpeedZ();
        color.a = alpha;
        myRenderer.material.SetColor(_tintColorId, color);
        UpdateEmitterLocalVelocity(targetEmitterLocalVelocity);
    }
    #endregion

    #region 接口

    /// <summary>
    /// The colour's own alpha becomes the normal level, minAndMaxAlpha.x the speed-down level and
    /// .y the speed-up level; e.g. col.a 70 with (40, 100) gives 70 normal, 40 down, 100 up. The
    /// renderer is fetched here if it has not been cached yet.
    /// </summary>
    public override void ResetColor(Color col, Vector2 minAndMaxAlpha)
    {
        color = col;
        normalAlpha = col.a;
        targetAlpha = alpha = normalAlpha;

        speedDownAlpha = minAndMaxAlpha.x;
        speedUpAlpha = minAndMaxAlpha.y;
        if (myRenderer == null)
        {
            myRenderer = base.GetComponent<ParticleSystemRenderer>();
        }
        if (myRenderer != null)
        {
            myRenderer.material.SetColor(_tintColorId, color);
        }
    }

    /// <summary>
    /// Clearing the status to None forces ChangeSpeedStatus to apply even when newStatus equals the
    /// current one; the velocity then jumps to the target without easing.
    /// </summary>
    public override void SetEmitterLocalVelocity(SpeedStatus newStatus)
    {
        curSpeedStatus = SpeedStatus.None;
        ChangeSpeedStatus(newStatus);
        localVelocity = targetEmitterLocalVelocity;
    }

    public override void SetPlaneOwner(bool isCurrenPlayerPlane)
    {
        // EngineFlame不需要特意注意所属
    }

    #region 私有

    private void AddListener()
    {
        Messenger.AddListener("InAdjustSpeed", InAdjustSpeed);
        Messenger.AddListener("InUpSpeed", InUpSpeed);
        Messenger.AddListener("InDownSpeed", InDownSpeed);
        Messenger.AddListener("InStopSpeed", InStopSpeed);
    }

    private void RemoveListener()
    {
        Messenger.RemoveListener("InAdjustSpeed", InAdjustSpeed);
        Messenger.RemoveListener("InUpSpeed", InUpSpeed);
        Messenger.RemoveListener("InDownSpeed", InDownSpeed);
        Messenger.RemoveListener("InStopSpeed", InStopSpeed);
    }
    //飞机加速时
    private void InUpSpeed()
    {
        if (!enabled)
        {
            enabled = true;
            if (particle)
            {
                particle.Play(true);
            }
        }
        ChangeSpeedStatus(SpeedStatus.SpeedUp);
    }
    //飞机减速时
    private void InDownSpeed()
    {
        // Ignored while the status is SpeedStop.
        if (curSpeedStatus == SpeedStatus.SpeedStop) return;
        ChangeSpeedStatus(SpeedStatus.SpeedDown);
    }
    //飞机停速时
    private void InStopSpeed()
    {
        if (curSpeedStatus == SpeedStatus.SpeedStop) return;
        if (particle)
        {
            // Stops the particles and their children before disabling; disabling runs OnDisable,
            // which resets status, alpha and velocity.
            particle.Stop(true);
        }
        ChangeSpeedStatus(SpeedStatus.SpeedStop);
        if (enabled)
        {
            enabled = false;
        }
    }
    //飞机调速时
    private void InAdjustSpeed()
    {
        if (curSpeedStatus == SpeedStatus.SpeedStop) return;
        ChangeSpeedStatus(SpeedStatus.Normal);
    }

    private void UpdateEmitterLocalVelocity(Vector3 targetVal)
    {
        if (particle != null)
        {
            // The result is assigned through the property, so SetVelocity runs every frame while
            // enabled.
            localVelocity = Vector3.SmoothDamp(localVelocity, targetVal, ref curEmitterChangeVelocity, curEmitterVelocityTime);
        }
    }

    //透明度渐变
    private void UpdateSpeedZ()
    {
        // Eases alpha toward targetAlpha with a fixed 1.5 s smooth time.
        alpha = Mathf.SmoothDamp(alpha, targetAlpha, ref alphaChangeVelocity, 1.5f);
    }

    /// <summary>
    /// Does nothing when the status is unchanged. Example, Normal to SpeedUp: target alpha 100,
    /// target velocity (0,0,-15), spread (2,2,0). None and SpeedStop match no branch, so the
    /// targets stay as they were while the spread is cleared.
    /// </summary>
    private void ChangeSpeedStatus(SpeedStatus newStatus)
    {
        if (newStatus != curSpeedStatus)
        {
            Vector3 velocity = Vector3.zero;
            if (newStatus == SpeedStatus.SpeedUp)
            {
                targetAlpha = speedUpAlpha;
                targetEmitterLocalVelocity = maxEmitterLocalVelocity;
                velocity = speedUpEmitterRndVelocity;

                // The smooth time changes only for the transitions listed; any other transition
                // keeps the previous value.
                if (curSpeedStatus == SpeedStatus.None || curSpeedStatus == SpeedStatus.SpeedStop)
                {
                    curEmitterVelocityTime = 0.02f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedDown)
                {
                    curEmitterVelocityTime = 0.02f;
                }
            }
            else if (newStatus == SpeedStatus.SpeedDown)
            {
                targetAlpha = speedDownAlpha;
                targetEmitterLocalVelocity = minEmitterLocalVelocity;
                if (curSpeedStatus == SpeedStatus.None)
                {
                    curEmitterVelocityTime = 0.5f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedUp)
                {
                    curEmitterVelocityTime = 0.5f;
                }
            }
            else if (newStatus == SpeedStatus.Normal)
            {
                targetEmitterLocalVelocity = normalEmitterLocalVelocity;
                targetAlpha = normalAlpha;
                if (curSpeedStatus == SpeedStatus.SpeedUp)
                {
                    curEmitterVelocityTime = 0.5f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedDown)
                {
                    curEmitterVelocityTime = 0.5f;
                }
            }
            curSpeedStatus = newStatus;
            curEmitterChangeVelocity = Vector3.zero;
            alphaChangeVelocity = 0f;
            if (particle != null)
            {
                rndVelocity = velocity;
            }
        }
    }

    /// <summary>
    /// Builds a per-axis range localVelocity ± rndVelocity in local space. When the velocity is
    /// zero and only the spread is set, the range is ±spread in world space. When both are zero the
    /// module is left untouched. Example: (0,0,-15) with (2,2,0) gives x and y in [-2, 2] and z in
    /// [-15, -15].
    /// </summary>
    private void SetVelocity()
    {
        ParticleSystem.VelocityOverLifetimeModule velocity = particle.velocityOverLifetime;
        Vector3? min = new Vector3?();
        Vector3? max = new Vector3?();

        if (localVelocity.sqrMagnitude > Mathf.Epsilon)
        {
            velocity.enabled = true;
            velocity.space = ParticleSystemSimulationSpace.Local;
            min = localVelocity - rndVelocity;
            max = localVelocity + rndVelocity;
        }
        else if (Vector3.zero.sqrMagnitude > Mathf.Epsilon)
        {
            velocity.enabled = true;
            velocity.space = ParticleSystemSimulationSpace.World;
            min = Vector3.zero - rndVelocity;
            max = Vector3.zero + rndVelocity;
        }
        else if (rndVelocity.sqrMagnitude > Mathf.Epsilon)
        {
            velocity.enabled = true;
            velocity.space = ParticleSystemSimulationSpace.World;
            min = -rndVelocity;
            max = rndVelocity;
        }

        if (min.HasValue)
        {
            Vector3 minVal = min.Value, maxVal = max.Value;
            // Identical bounds are written as constants; otherwise each axis gets a random range
            // between two constants.
            if (minVal == maxVal)
            {
                velocity.x = minVal.x;
                velocity.y = minVal.y;
                velocity.z = minVal.z;
            }
            else
            {
                velocity.x = new ParticleSystem.MinMaxCurve(minVal.x, maxVal.x);
                velocity.y = new ParticleSystem.MinMaxCurve(minVal.y, maxVal.y);
                velocity.z = new ParticleSystem.MinMaxCurve(minVal.z, maxVal.z);
            }
        }
    }

    #endregion

    #endregion
}
