/*
 * Eases particle-system main-module values toward a target. Each subclass copies its value from
 * the MainModule when it is constructed. A caller sets a target with SetTargetVal and then calls
 * UpdateValue each frame, and each call moves the value one SmoothDamp step and writes it back
 * into the module.
 */
using Dravinix;
using UnityEngine;

/// <summary>
/// 用于平滑处理粒子系统发射参数变化的辅助类
/// </summary>
public abstract class PSValUpdater
{
    protected ParticleSystem.MainModule mainModule;
    protected float targetVal;
    protected float changeVelocity;
    protected float smoothTime;

    public abstract void UpdateValue();

    public PSValUpdater(ParticleSystem particleSystem)
    {
        mainModule = particleSystem.main;
    }

    /// <summary>
    /// Zeroing the SmoothDamp velocity makes each new target start easing from rest.
    /// </summary>
    public void SetTargetVal(float targetVal)
    {
        this.targetVal = targetVal;
        ResetChangeVelocity();
    }

    public void ResetChangeVelocity()
    {
        changeVelocity = 0f;
    }
}

public class PSStartLifeTimeCurveUpdater : PSValUpdater
{

    protected ParticleSystem.MinMaxCurve curve;

    public PSStartLifeTimeCurveUpdater(ParticleSystem particleSystem) : base(particleSystem)
    {
        smoothTime = 0.4f;
        curve = mainModule.startLifetime;
    }

    /// <summary>
    /// Only the curve's constant is eased, and the whole copied curve is written back as
    /// startLifetime with a 0.4 s smooth time.
    /// </summary>
    public override void UpdateValue()
    {
        curve.constant = Mathf.SmoothDamp(curve.constant, targetVal, ref changeVelocity, smoothTime);
        mainModule.startLifetime = curve;
    }
}

public class PSStartSpeedCurveUpdater : PSStartLifeTimeCurveUpdater
{

    /// <summary>
    /// The base constructor first stores startLifetime in curve; this one replaces it with
    /// startSpeed, so UpdateValue reads and writes only startSpeed.
    /// </summary>
    public PSStartSpeedCurveUpdater(ParticleSystem particleSystem) : base(particleSystem)
    {
        smoothTime = 0.3f;
        curve = mainModule.startSpeed;
    }

    public override void UpdateValue()
    {
        curve.constant = Mathf.SmoothDamp(curve.constant, targetVal, ref changeVelocity, smoothTime);
        mainModule.startSpeed = curve;
    }
}

public class PSStartColorAplhaUpdater : PSValUpdater
{

    protected ParticleSystem.MinMaxGradient cradient;

    public PSStartColorAplhaUpdater(ParticleSystem particleSystem) : base(particleSystem)
    {
        smoothTime = 0.2f;
        cradient = mainModule.startColor;
    }

    /// <summary>
    /// Only alpha is eased; the RGB channels keep the values copied at construction.
    /// </summary>
    public override void UpdateValue()
    {
        Color color = cradient.color;
        color.a = Mathf.SmoothDamp(color.a, targetVal, ref changeVelocity, smoothTime);
        cradient.color = color;
        mainModule.startColor = cradient;
    }
}
