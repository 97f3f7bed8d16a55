/*
 * Sets a particle system's velocity over lifetime from a local z velocity, which three messages
 * nudge toward -30, -90 or -60. It also hides the renderer while the entry animation plays. Each
 * message moves the velocity only a Time.deltaTime fraction of the way, so the target is
 * approached only through repeated broadcasts.
 */
using UnityEngine;
using Dravinix;

public class AirFlowControl : MonoBehaviour
{
    Vector3 minVelocity = new Vector3(0, 0, -30f);
    Vector3 maxVelocity = new Vector3(0, 0, -90f);
    Vector3 normalVelocity = new Vector3(0, 0, -60f);
    Vector3 _localVelocity = new Vector3(0, 0, -60f);
    /// <summary>
    /// Every assignment pushes the new value into the particle system through SetVelocity.
    /// </summary>
    Vector3 localVelocity
    {
        get
        {
            return _localVelocity;
        }
        set
        {
            _localVelocity = value;
            SetVelocity();
        }
    }

	private Renderer myRenderer;
	private ParticleSystem particle;

    void Awake()
    {
        // Listeners are added in Awake and removed in OnDestroy, so they last as long as the
        // component.
        Messenger.AddListener("InDownSpeed", SpeedDown);
        Messenger.AddListener("InUpSpeed", SpeedUp);
        Messenger.AddListener("InAdjustSpeed", SpeedNormal);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("InDownSpeed", SpeedDown);
        Messenger.RemoveListener("InUpSpeed", SpeedUp);
        Messenger.RemoveListener("InAdjustSpeed", SpeedNormal);
    }

    void Start ()
	{
		particle = GetComponent<ParticleSystem>();

		myRenderer = GetComponent<Renderer>();

        SetVelocity();
	}

    void Update()
    {
        // 入场镜头时，云不可见
        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
        {
            // Renderer enabled is written only when it changes.
            if (myRenderer.enabled)
            {
                myRenderer.enabled = false;
            }

            return;
        }

        if (!myRenderer.enabled)
        {
            myRenderer.enabled = true;
        }
    }

    void SpeedDown()
    {
        // One call at 60 fps from -60 toward -30 moves 1/60 of the gap, to -59.5.
        localVelocity = Vector3.Lerp(localVelocity, minVelocity, Time.deltaTime);
    }

    void SpeedUp()
    {
        localVelocity = Vector3.Lerp(localVelocity, maxVelocity, Time.deltaTime);
    }

    void SpeedNormal()
    {
        localVelocity = Vector3.Lerp(localVelocity, normalVelocity, Time.deltaTime);
    }

    void SetVelocity()
    {
        var velocityModule = particle.velocityOverLifetime;
        var zero2 = Vector3.zero;
        var zero = Vector3.zero;
        Vector3? min;
        Vector3? max;
        min = max = null;
        // A non-zero localVelocity enables the module in local space, and since min equals max,
        // each axis gets a constant. A zero localVelocity leaves the module unchanged.
        if (localVelocity.sqrMagnitude > Mathf.Epsilon)
        {
            velocityModule.enabled = true;
            velocityModule.space = ParticleSystemSimulationSpace.Local;
            min = localVelocity - zero2;
            max = localVelocity + zero2;
        }
        else if (zero.sqrMagnitude > Mathf.Epsilon)
        {
            velocityModule.enabled = true;
            velocityModule.space = ParticleSystemSimulationSpace.World;
            min = zero - zero2;
            max = zero + zero2;
        }
        else if (zero2.sqrMagnitude > Mathf.Epsilon)
        {
            velocityModule.enabled = true;
            velocityModule.space = ParticleSystemSimulationSpace.World;
            min = -zero2;
            max = zero2;
        }
        if (min != null)
        {
            var minValue = min.Value;
            var maxValue = max.Value;
            if (minValue == maxValue)
            {
                velocityModule.x = minValue.x;
                velocityModule.y = minValue.y;
                velocityModule.z = minValue.z;
            }
            else
            {
                velocityModule.x = new ParticleSystem.MinMaxCurve(minValue.x, maxValue.x);
                velocityModule.y = new ParticleSystem.MinMaxCurve(minValue.y, maxValue.y);
                velocityModule.z = new ParticleSystem.MinMaxCurve(minValue.z, maxValue.z);
            }
        }
    }
}
