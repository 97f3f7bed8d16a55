/*
 * Drives an engine flame between normal, boost, slow and stopped looks by easing the length of
 * three meshes and retargeting two particle systems. Speed changes arrive as Messenger broadcasts
 * registered in Awake, or through SetEmitterLocalVelocity. All of them funnel into
 * ChangeSpeedStatus, which picks a target length, a smoothing time and particle targets for the
 * new state. On each unpaused frame, UpdateEffect eases the length with SmoothDamp, writes it to
 * the meshes with random jitter and advances the particle updaters. OnEnable snaps straight to the
 * current state.
 */
using System;
using Dravinix;
using UnityEngine;

public class EngineFlameV6 : IEngineFlame
{
    public Transform meshOut;
    public Transform meshIn;
    public Transform meshOutline;
    public ParticleSystem circleMove;
    public ParticleSystem engineMainV5;

    /// <summary>
    /// Flame length targets are Normal 1, SpeedDown 0.5 and SpeedUp 2.2; SpeedStop uses 0 directly
    /// in ChangeSpeedStatus.
    /// </summary>
    static float fix_NormalScaleZ = 1;
    static float fix_MinScaleZ = 0.5f;
    static float fix_MaxScaleZ = 2.2f;
    /// <summary>
    /// These are per-state targets passed to the circleMove and engineMainV5 updaters. The alpha
    /// values are levels over 255, so 120f / 255f is about 0.47.
    /// </summary>
    static float fix_NormalCircleMoveSLT = 0.4f;
    static float fix_SpeedUpCircleMoveSLT = 0.6f;
    static float fix_SpeedDownMoveSLT = 0.1f;
    static float fix_NormalCircleMoveSCA = 50f / 255f;
    static float fix_SpeedUpCircleMoveSCA = 120f / 255f;
    static float fix_SpeedDownMoveSCA = 50f / 255f;
    static float fix_NormalEngineMainSLT = 0.55f;
    static float fix_SpeedUpEngineMainSLT = 0.55f;
    static float fix_SpeedDownEngineMainSLT = 0.25f;
    static float fix_NormalEngineMainSS = -7 ;
    static float fix_SpeedDownEngineMainSS = -5;
    static float fix_SpeedUpEngineMainSS = -15;

    /// <summary>
    /// Holds the last applied state. None means nothing has been applied yet, so any other state
    /// passed next takes effect.
    /// </summary>
    protected SpeedStatus curSpeedStatus;
    /// <summary>
    /// targetScaleZ is where the length is heading and majorScaleZ is the eased value written to
    /// the meshes. scaleZVelocity is the velocity SmoothDamp carries between frames, and
    /// scaleZVelocityTime is its smoothing time.
    /// </summary>
    float targetScaleZ = 1;
    float majorScaleZ = 1;
    float scaleZVelocity;
    float scaleZVelocityTime = 1;
    /// <summary>
    /// These are per-mesh jitter multipliers, redrawn every frame by UpdateOutline.
    /// </summary>
    float meshInRndZ = 1;
    float meshOutRndZ = 1;
    float meshOutlineRndZ = 1;

    PSStartLifeTimeCurveUpdater circleMoveSLTCurveUpdater;
    PSStartColorAplhaUpdater circleMoveSCAUpdater;
    PSStartLifeTimeCurveUpdater engineMainSLTCurveUpdater;
    PSStartSpeedCurveUpdater engineMainSSCurveUpdater;

    void Awake()
    {
        // Listeners are added here and removed only in OnDestroy, so a disabled flame still
        // records speed messages and OnEnable reapplies the recorded state.
        AddListener();
    }

    void Start()
    {
        InitData();
    }

    void OnEnable()
    {
        // On first activation Unity runs OnEnable before Start, so the updaters do not exist yet
        // and only the mesh length is set. InitData then applies the normal particle targets.
        ResetToNormalState();
    }

    void Update()
    {
        // While paused, length easing, jitter and particle updates all freeze.
        if (TimeEx.IsPaused)
        {
            return;
        }

        UpdateEffect();
    }

    private void OnDestroy()
    {
        RemoveListener();
    }

    /// <summary>
    /// Updaters are created only for the assigned particle systems and start at the normal targets;
    /// the Set helpers skip any updater that is missing.
    /// </summary>
    protected virtual void InitData()
    {
        if (circleMove != null)
        {
            circleMoveSLTCurveUpdater = new PSStartLifeTimeCurveUpdater(circleMove);
            circleMoveSLTCurveUpdater.SetTargetVal(fix_NormalCircleMoveSLT);
            circleMoveSCAUpdater = new PSStartColorAplhaUpdater(circleMove);
            circleMoveSCAUpdater.SetTargetVal(fix_NormalCircleMoveSCA);
        }
        if (engineMainV5 != null)
        {
            engineMainSLTCurveUpdater = new PSStartLifeTimeCurveUpdater(engineMainV5);
            engineMainSLTCurveUpdater.SetTargetVal(fix_NormalEngineMainSLT);
            engineMainSSCurveUpdater = new PSStartSpeedCurveUpdater(engineMainV5);
            engineMainSSCurveUpdater.SetTargetVal(fix_NormalEngineMainSS);
        }
    }

    public override void ResetColor(Color col, Vector2 minAndMaxAlpha)
    {

    }

    public override void SetEmitterLocalVelocity(SpeedStatus newStatus)
    {
        // Clearing the state first makes the call reapply newStatus even when it matches the
        // current one.
        curSpeedStatus = SpeedStatus.None;
        ChangeSpeedStatus(newStatus);
    }

    public override void SetPlaneOwner(bool isCurrenPlayerPlane)
    {

    }

    protected virtual void UpdateEffect()
    {
        // UpdateScaleZ uses the jitter drawn by the previous frame's UpdateOutline, because the
        // jitter is redrawn last.
        UpdateScaleZ();
        UpdateCircleMove();
        UpdateEngineMain();
        UpdateOutline();
    }

    void ResetToNormalState()
    {
        // Snaps length to the tracked status's target without easing so a re-enabled flame
        // never resumes mid-transition.
        SpeedStatus status = curSpeedStatus == SpeedStatus.None ? SpeedStatus.Normal : curSpeedStatus;
        // Setting None keeps ChangeSpeedStatus from skipping a status that has not changed.
        curSpeedStatus = SpeedStatus.None;
        ChangeSpeedStatus(status);
        majorScaleZ = targetScaleZ;
        SetScaleZ();
    }

    void AddListener()
    {
        Messenger.AddListener("InAdjustSpeed", OnInAdjustSpeed);
        Messenger.AddListener("InUpSpeed", OnInUpSpeed);
        Messenger.AddListener("InDownSpeed", OnInDownSpeed);
        Messenger.AddListener("InStopSpeed", InStopSpeed);
    }

    void RemoveListener()
    {
        Messenger.RemoveListener("InAdjustSpeed", OnInAdjustSpeed);
        Messenger.RemoveListener("InUpSpeed", OnInUpSpeed);
        Messenger.RemoveListener("InDownSpeed", OnInDownSpeed);
        Messenger.RemoveListener("InStopSpeed", InStopSpeed);
    }

    void OnInUpSpeed()
    {
        ChangeSpeedStatus(SpeedStatus.SpeedUp);
    }

    void OnInDownSpeed()
    {
        // Once stopped, only InUpSpeed or SetEmitterLocalVelocity leave SpeedStop. Slow and adjust
        // messages are ignored, and re-enabling keeps the flame stopped.
        if (curSpeedStatus == SpeedStatus.SpeedStop)
        {
            return;
        }
        ChangeSpeedStatus(SpeedStatus.SpeedDown);
    }

    void InStopSpeed()
    {
        if (curSpeedStatus == SpeedStatus.SpeedStop)
        {
            return;
        }
        ChangeSpeedStatus(SpeedStatus.SpeedStop);
    }

    private void OnInAdjustSpeed()
    {
        if (curSpeedStatus == SpeedStatus.SpeedStop)
        {
            return;
        }
        ChangeSpeedStatus(SpeedStatus.Normal);
    }

    void UpdateScaleZ()
    {
        // SmoothDamp moves majorScaleZ toward the target using Time.deltaTime. The smaller
        // smoothing time used when boosting (0.2, versus 0.5 elsewhere) gives a faster approach.
        majorScaleZ = Mathf.SmoothDamp(majorScaleZ, targetScaleZ, ref scaleZVelocity, scaleZVelocityTime);
        SetScaleZ();
    }

    void SetScaleZ()
    {
        // Below 0.001 the meshes are flattened to zero x scale, which hides the flame as it nears
        // the stop target of 0.
        bool meshEnabled = majorScaleZ > 0.001f;

        Vector3 tmpScale;
        // meshOut, meshOutline and meshIn must be assigned, because they are read here without a
        // null check.
        tmpScale = meshOut.localScale;

        // Example: majorScaleZ 2.2 with meshOutRndZ between 0.97 and 1.03 gives a z scale between
        // 2.134 and 2.266.
        tmpScale.z = majorScaleZ * meshOutRndZ;
        tmpScale.x = meshEnabled ? 1 : 0;

        meshOut.localScale = tmpScale;

        tmpScale = meshOutline.localScale;

        tmpScale.z = majorScaleZ * meshOutlineRndZ;
        tmpScale.x = meshEnabled ? 1 : 0;

        meshOutline.localScale = tmpScale;

        tmpScale = meshIn.localScale;

        tmpScale.z = majorScaleZ * meshInRndZ;
        tmpScale.x = meshEnabled ? 1 : 0;

        meshIn.localScale = tmpScale;
    }

    void UpdateCircleMove()
    {
        if (circleMoveSLTCurveUpdater != null)
        {
            circleMoveSLTCurveUpdater.UpdateValue();
        }
        if (circleMoveSCAUpdater != null)
        {
            circleMoveSCAUpdater.UpdateValue();
        }
    }

    void UpdateEngineMain()
    {
        if (engineMainSLTCurveUpdater != null)
        {
            engineMainSLTCurveUpdater.UpdateValue();
        }
        if (engineMainSSCurveUpdater != null)
        {
            engineMainSSCurveUpdater.UpdateValue();
        }
    }

    void SetCircleMoveStartLifeTime(float val)
    {
        if (circleMoveSLTCurveUpdater != null)
        {
            circleMoveSLTCurveUpdater.SetTargetVal(val);
        }
    }

    void SetCircleMoveStartColorAlpha(float val)
    {
        if (circleMoveSCAUpdater != null)
        {
            circleMoveSCAUpdater.SetTargetVal(val);
        }
    }

    void SetEngineMainStartLifeTime(float val)
    {
        if (engineMainSLTCurveUpdater != null)
        {
            engineMainSLTCurveUpdater.SetTargetVal(val);
        }
    }

    void SetEngineMainStartSpeed(float val)
    {
        if (engineMainSSCurveUpdater != null)
        {
            engineMainSSCurveUpdater.SetTargetVal(val);
        }
    }

    void UpdateOutline()
    {
        meshOutRndZ = UnityEngine.Random.Range(0.97f, 1.03f);
        meshInRndZ = UnityEngine.Random.Range(0.95f, 1.05f);
        meshOutlineRndZ = UnityEngine.Random.Range(0.95f, 1.05f);
    }

    protected virtual void ChangeSpeedStatus(SpeedStatus newStatus)
    {
        // A repeat of the current state is ignored, so the easing and particle targets are not
        // restarted.
        if (newStatus != curSpeedStatus)
        {
            // Transitions not matched below keep the previous smoothing time. For example,
            // SpeedStop to Normal keeps the 0.5 set on stopping, and the first state after None
            // keeps the last value, which is initially 1.
            float targetZScale = 1;

            if (newStatus == SpeedStatus.SpeedUp)
            {
                targetZScale = fix_MaxScaleZ;
                if (curSpeedStatus == SpeedStatus.Normal || curSpeedStatus == SpeedStatus.SpeedStop)
                {
                    scaleZVelocityTime = 0.2f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedDown)
                {
                    scaleZVelocityTime = 0.2f;
                }
                SetCircleMoveStartLifeTime(fix_SpeedUpCircleMoveSLT);
                SetCircleMoveStartColorAlpha(fix_SpeedUpCircleMoveSCA);
                SetEngineMainStartLifeTime(fix_SpeedUpEngineMainSLT);
                SetEngineMainStartSpeed(fix_SpeedUpEngineMainSS);
            }
            else if (newStatus == SpeedStatus.SpeedDown)
            {
                targetZScale = fix_MinScaleZ;
                if (curSpeedStatus == SpeedStatus.Normal)
                {
                    scaleZVelocityTime = 0.5f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedUp)
                {
                    scaleZVelocityTime = 0.5f;
                }
                SetCircleMoveStartLifeTime(fix_SpeedDownMoveSLT);
                SetCircleMoveStartColorAlpha(fix_SpeedDownMoveSCA);
                SetEngineMainStartLifeTime(fix_SpeedDownEngineMainSLT);
                SetEngineMainStartSpeed(fix_SpeedDownEngineMainSS);
            }
            else if (newStatus == SpeedStatus.Normal)
            {
                targetZScale = fix_NormalScaleZ;
                if (curSpeedStatus == SpeedStatus.SpeedUp)
                {
                    scaleZVelocityTime = 0.5f;
                }
                else if (curSpeedStatus == SpeedStatus.SpeedDown)
                {
                    scaleZVelocityTime = 0.5f;
                }
                SetCircleMoveStartLifeTime(fix_NormalCircleMoveSLT);
                SetCircleMoveStartColorAlpha(fix_NormalCircleMoveSCA);
                SetEngineMainStartLifeTime(fix_NormalEngineMainSLT);
                SetEngineMainStartSpeed(fix_NormalEngineMainSS);
            }
            else if (newStatus == SpeedStatus.SpeedStop)
            {
                targetZScale = 0f;
                scaleZVelocityTime = 0.5f;

                // Stopping zeroes all four particle targets as well as the length.
                SetCircleMoveStartLifeTime(0f);
                SetCircleMoveStartColorAlpha(0f);
                SetEngineMainStartLifeTime(0f);
                SetEngineMainStartSpeed(0f);
            }

            curSpeedStatus = newStatus;
            // Zeroing the carried velocity starts each transition from rest instead of keeping
            // momentum from the previous one.
            scaleZVelocity = 0;
            targetScaleZ = targetZScale;
        }
    }
}
