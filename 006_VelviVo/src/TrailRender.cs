/*
 * Draws a contrail for one side of a plane from a ring buffer of recent positions of its parent.
 * SetUp must run first: it marks the local player's plane by keeper type, sizes the LineRenderer
 * and picks left or right. It also subscribes the player's trail to speed, autopilot and aerobatic
 * messages. Each LateUpdate records a sample, finds the sibling trail and sets alpha from speed.
 * It then rescales lookback so the trail keeps a near-constant length and writes every vertex,
 * bending player trails toward the sibling and spreading them during rolls.
 */
using UnityEngine;
using Dravinix;

public class TrailRender : MonoBehaviour
{
    public enum TrailStatus
    {
        InAerobatics,
        AerobaticsEnding,
        AerobaticsEnd
    }

    /// <summary>
    /// Capacity of the position ring buffer; every lookback is clamped below it.
    /// </summary>
    private static int FramesCount = 30;
    private readonly Vector3[] _framePositions = new Vector3[FramesCount];
    /// <summary>
    /// For each player vertex, how many samples back it sits before scaling by speedPro. Fractional
    /// values are interpolated, and the last entry (10) also normalises curve progress.
    /// </summary>
    private readonly float[] _playerFreshPoints = new float[] 
    { 
        0f,
        0.15f,
        0.45f,
        0.75f,
        1.05f,
        1.5f,
        2.1f,
        2.7f,
        3.3f,
        3.9f,
        4.5f,
        5.1f,
        5.7f,
        6.3f,
        6.9f,
        7.5f,
        8.1f,
        10f
    };
    /// <summary>
    /// Coarser eight-vertex table for other planes; both tables end at 10, which calSpeedPro relies
    /// on.
    /// </summary>
    private readonly float[] _rebotFreshPoints = new float[] 
    { 
        0f,
        0.75f,
        2.1f,
        3.9f,
        5.7f,
        7.5f,
        8.1f,
        10f
    };
    /// <summary>
    /// World length the trail aims for; calSpeedPro divides it by the length of the last ten
    /// samples.
    /// </summary>
    private static float TrailLen = 67.08f;
    public float curvePro = 0.35f;
    public float toCenterPro = 0.25f;

    private enum SpeedStatus
    {
        Normal,
        SpeedUp,
        SpeedDown
    }
    private TrailType _trailType;
    private TrailRender _otherTRender;
    private Transform _pointTargets;
    /// <summary>
    /// _realFramesCount counts samples during the initial fill and stops at FramesCount; after that
    /// _nowFramesIndex marks the newest sample and wraps.
    /// </summary>
    private int _realFramesCount;
    private int _nowFramesIndex;
    private float curAlphaScale = 1;
    public float maxTargetAlphaScale = 1.5f;
    public float toMaxSmoothTime = 0.1f;
    public float toMinSmoothTime = 0.75f;
    private const float LineWidthStart = 0.25f;
    private const float LineWidthEnd = 0.75f;
    public float aeroAndGravityMul = 0.83f;
    public float speedUpMul = 2;

    public LineRenderer LineRenderer;
    private float _startTime;
    private float _alphaScaleVelocity;
    private float _speedUpMulTemp = 1; //热气速度倍数
    private TrailStatus aeroHorizRollStauts = TrailStatus.AerobaticsEnd;
    private TrailStatus aeroStatus = TrailStatus.AerobaticsEnd;
    private bool isAutoPilot;
    private float aerobaticEndingTime;
    private float aerobaticEndingUsedTime;
    private PlayerControl5 playControl;
    private Transform mainCamera;
    private SpeedStatus curSpeedStatus = SpeedStatus.Normal;

    private float speedPro = 1;

    public bool IsMySelf;

    private readonly Color _initStartColor = new Color32(200, 200, 200, 100); // 起始颜色
    private readonly Color _initEndColor = new Color32(188, 188, 188, 150); // 结束颜色
    private Color _startColor;
    private Color _endColor;

    private Vector3 r_other_pos = Vector3.zero;
    private Vector3 l_r_gap = Vector3.zero;

    private PlaneHierarchyKeeper _keeper;

    public void SetUp(PlaneHierarchyKeeper keeper)
    {
        _keeper = keeper;
        var playerKeeper = keeper as PlayerPlaneHierarchyKeeper;
        if (playerKeeper != null)
        {
            playControl = playerKeeper.PlayerControl;
            mainCamera = playerKeeper.MainCamera.transform;
            IsMySelf = true;
        }
        else
        {
            IsMySelf = false;
        }
        // Vertex count must equal the table length, since LateUpdate writes exactly that many
        // positions.
        LineRenderer.positionCount = IsMySelf ? _playerFreshPoints.Length : _rebotFreshPoints.Length;
        _pointTargets = transform.parent;
        // Any parent not named exactly "TL" counts as the right trail.
        _trailType = _pointTargets.name.Equals("TL",System.StringComparison.Ordinal) ? TrailType.Left : TrailType.Right;
        if(IsMySelf)
        {
            // Only the player's trail listens for messages, matching the removal in OnDestroy.
            AddListener();
        }
    }

    // 更新顶点数据
    private void FreshPoints()
    {
        // Fill phase: one sample per frame, with the write index capped at the last slot once all
        // 30 are written.
        if (_realFramesCount < FramesCount)
        {
            _framePositions[_nowFramesIndex] = _pointTargets.position;
            _realFramesCount++;
            _nowFramesIndex++;
            _nowFramesIndex = _nowFramesIndex >= FramesCount ? FramesCount - 1 : _nowFramesIndex;
            return;
        }

        if (_realFramesCount == FramesCount)
        {
            int newestIndex = _nowFramesIndex;
            // Once full, a sample is taken only after the target moves at least 1 unit from the
            // newest one, overwriting the oldest slot; a stationary plane freezes the buffer.
            if (Vector3.Distance(_framePositions[newestIndex], _pointTargets.position) >= 1f)
            {
                if (_nowFramesIndex >= FramesCount - 1)
                {
                    _nowFramesIndex = 0;
                }
                else
                {
                    _nowFramesIndex++;
                }
                _framePositions[_nowFramesIndex] = _pointTargets.position;
            }
        }
    }

    public Vector3 GetPos(int index)
    {
        float frameCount = 0;

        if (IsMySelf)
        {
            frameCount = _playerFreshPoints[index] * speedPro;
        }
        else
        {
            frameCount = _rebotFreshPoints[index] * speedPro;
        }
        // Lookback is capped at 29 samples so it stays inside the buffer.
        frameCount = frameCount > FramesCount - 1 ? FramesCount - 1 : frameCount;
        float realIndex = _nowFramesIndex - frameCount;
        // Wraps negative positions around the ring: newest 1 with lookback 3.3 gives -2.3, then
        // 27.7, which is 70% of the way from slot 27 toward slot 28. Values just below zero within
        // the tolerance stay negative, truncate to slot 0, and Lerp clamps their fraction to 0.
        if (realIndex < -0.0001f)
        {
            realIndex += FramesCount;
        }
        int nearIndex = (int)realIndex;
        int farIndex = nearIndex + 1;
        farIndex = farIndex >= FramesCount ? 0 : farIndex;
        float lerpPro = realIndex - nearIndex;
        return Vector3.Lerp(_framePositions[nearIndex], _framePositions[farIndex], lerpPro);
    }

    private Vector3 GetPosByIndex(int index, float angle)
    {
        Vector3 posempt = GetPos(index);
        Vector3 pos = posempt - _framePositions[_nowFramesIndex];
        float padingCenterPro = 0f;
        if (IsMySelf)
        {
            // Fraction along the trail, scaled by curvePro and capped at toCenterPro. With 0.35
            // and 0.25, vertex 6 (2.1) gives 0.21 × 0.35 = 0.0735, while the last vertex is capped
            // from 0.35 to 0.25.
            padingCenterPro = _playerFreshPoints[index] / _playerFreshPoints[_playerFreshPoints.Length - 1];
        }
        else
        {
            padingCenterPro = _rebotFreshPoints[index] / _rebotFreshPoints[_rebotFreshPoints.Length - 1];
        }
        padingCenterPro *= curvePro;
        padingCenterPro = padingCenterPro >= toCenterPro ? toCenterPro : padingCenterPro;
        // Sideways spread applies only to the player's trail, during a horizontal or tile roll and
        // while that roll is ending.
        if (IsMySelf && mainCamera != null && aeroHorizRollStauts != TrailStatus.AerobaticsEnd)
        {
            float padding = 3;
            if (aeroHorizRollStauts == TrailStatus.InAerobatics)
            {
                padding = 3;
            }
            else if (aeroHorizRollStauts == TrailStatus.AerobaticsEnding)
            {
                if (index == 0)
                {
                    // Ending time advances only for vertex 0, so it grows once per frame's vertex
                    // loop.
                    aerobaticEndingUsedTime += Time.smoothDeltaTime;
                }
                if (aerobaticEndingUsedTime >= aerobaticEndingTime)
                {
                    // Switching to AerobaticsEnd turns the spread off for this frame's remaining
                    // vertices; this vertex still uses p clamped to 1.
                    aeroHorizRollStauts = TrailStatus.AerobaticsEnd;
                }
                float p = aerobaticEndingUsedTime / aerobaticEndingTime;
                p = p > 1 ? 1 : p;
                // Padding stays 3 for the whole roll and comes from EasingCurvesUtil.easeOutQuad
                // over progress p while ending.
                padding = EasingCurvesUtil.easeOutQuad(3, 0f, p);
            }
            // Angle lies between the camera's right and the tail direction. The offset pushes
            // further toward whichever side the tail already leans, scaled by the sine of its
            // distance from 90°: at 150° the factor is sin 60° ≈ 0.87 toward camera left.
            if (angle > 90)
            {
                angle -= 90;
                float mul = Mathf.Sin(angle * Mathf.PI / 180) * TrailLen * padding * padingCenterPro;
                pos -= mainCamera.right * mul;
            }
            else if (angle < 90)
            {
                angle = 90 - angle;
                float mul = Mathf.Sin(angle * Mathf.PI / 180) * TrailLen * padding * padingCenterPro;
                pos += mainCamera.right * mul;
            }
        }
        // Both sides pull toward the sibling: left adds and right subtracts padingCenterPro times
        // a gap oriented so each moves toward the other, closing up to a quarter of the gap at the
        // tail.
        if (_otherTRender != null)
        {
            r_other_pos = _otherTRender.GetPos(index);
            if (_trailType == TrailType.Left)
            {
                l_r_gap = r_other_pos - posempt;
                posempt = pos + padingCenterPro * l_r_gap + _framePositions[_nowFramesIndex];
            }
            else
            {
                l_r_gap = posempt - r_other_pos;
                posempt = pos - padingCenterPro * l_r_gap + _framePositions[_nowFramesIndex];
            }
        }
        return posempt;
    }

    private void LateUpdate()
    {
        // Does nothing until the keeper's unit manager has an Action, so no samples are taken
        // before then.
        if (_keeper.UnitManager.Action == null) return;

        FreshPoints();

        // 获取另一侧的TrailRender
        if (_otherTRender == null)
        {
            // Lookup repeats every frame until found and expects a "TR" or "TL" child under the
            // grandparent.
            if (_trailType == TrailType.Left)
            {
                _otherTRender = _pointTargets.parent.Find("TR").GetComponentInChildren<TrailRender>();
            }
            else
            {
                _otherTRender = _pointTargets.parent.Find("TL").GetComponentInChildren<TrailRender>();
            }
        }

        bool camIsBombCamera = CameraManager.Inst.CurrentCamera == CameraManager.Inst.BombCamera;

        // Once these conditions clear, calAlpha re-enables the hidden line and restarts its fade
        // from zero.
        if ((isAutoPilot || EnterAnimMgr.Inst.IsPlaying || camIsBombCamera) && IsMySelf)
        {
            LineRenderer.enabled = false;
            return;
        }

        float freshAlpha = calAlpha();
        _startColor.a = _initStartColor.a * freshAlpha;
        _endColor.a = _initEndColor.a * freshAlpha;
        LineRenderer.startColor = _startColor;
        LineRenderer.endColor = _endColor;
        // speedPro must be updated before the vertex loop, because GetPos scales every lookback by
        // it.
        speedPro = calSpeedPro();

        if (IsMySelf)
        {
            float padAngle = 0;
            // Direction from the newest sample to the tail vertex gives one angle shared by all
            // vertices this frame.
            Vector3 tempPos = GetPos(_playerFreshPoints.Length - 1) - _framePositions[_nowFramesIndex];
            padAngle = Vector3.Angle(mainCamera.right, tempPos);
            for (int i = 0; i < _playerFreshPoints.Length; i++)
            {
                LineRenderer.SetPosition(i, GetPosByIndex(i, padAngle));
            }
        }
        else
        {
            for (int i = 0; i < _rebotFreshPoints.Length; i++)
            {
                // Other planes get the raw interpolated positions, with no bending or spread.
                LineRenderer.SetPosition(i, GetPos(i));
            }
        }
    }

    private float calAlpha()
    {
        float alpha = 0;
        if (IsMySelf)
        {
            if (!LineRenderer.enabled)
            {
                LineRenderer.enabled = true;
                curAlphaScale = 0;
                _alphaScaleVelocity = 0;
            }

            float baseSpeed = playControl.speedControl.NormalSpeed;

            // Effective speed combines the speed-up multiplier, gravity speed, a gravity term
            // scaled by aeroAndGravityMul, and one more scaled base speed during aerobatics.
            float curSpeed = (playControl.speedControl.playerSpeed * _speedUpMulTemp) + playControl.speedControl.currentGravitySpeed;
            curSpeed += playControl.flyControl.GravityMovePro * baseSpeed * aeroAndGravityMul;
            if (aeroStatus == TrailStatus.InAerobatics)
            {
                curSpeed += baseSpeed * aeroAndGravityMul;
            }
            float targetAlphaScale = 0;
            float smoothTime = 0;
            if (curSpeed <= baseSpeed)
            {
                targetAlphaScale = 0;
            }
            else
            {
                // Scale grows with excess over base speed: base 100 and speed 150 give 1.5 × 0.5 =
                // 0.75, and 200 or more reaches the 1.5 cap.
                targetAlphaScale = maxTargetAlphaScale * (curSpeed - baseSpeed) / baseSpeed;
                targetAlphaScale = targetAlphaScale > maxTargetAlphaScale ? maxTargetAlphaScale : targetAlphaScale;
            }


            // Rising uses toMaxSmoothTime, or 0 during aerobatics for a near-immediate jump;
            // falling uses the slower toMinSmoothTime.
            if (targetAlphaScale >= curAlphaScale)
            {
                if (aeroStatus == TrailStatus.InAerobatics)
                {
                    smoothTime = 0;
                }
                else
                {
                    smoothTime = toMaxSmoothTime;
                }
            }
            else
            {
                smoothTime = toMinSmoothTime;
            }
            curAlphaScale = Mathf.SmoothDamp(curAlphaScale, targetAlphaScale, ref _alphaScaleVelocity, smoothTime);
            float sinTime = _startTime + Time.smoothDeltaTime;
            // Flicker stays within 0.8–1.0. _startTime is fixed in OnEnable, so the flicker varies
            // only with smoothDeltaTime, and the player value is then multiplied by a scale that
            // can exceed 1.
            alpha = 0.9f + 0.1f * Mathf.Sin(sinTime * 1000);
            alpha *= curAlphaScale;
        }
        else
        {
            float sinTime = _startTime + Time.smoothDeltaTime;
            alpha = 0.9f + 0.1f * Mathf.Sin(sinTime * 1000);
        }
        return alpha;
    }
    private float calSpeedPro()
    {
        int count = 0;
        if (IsMySelf)
        {
            // Both tables end at 10, so ten segments back from the newest sample are summed.
            count = (int)_playerFreshPoints[_playerFreshPoints.Length - 1];
        }
        else
        {
            count = (int)_rebotFreshPoints[_rebotFreshPoints.Length - 1];
        }
        float totalDistance = 0;
        float ratio = 0;
        float maxRatio = 0;
        int i = 1;
        int prevIndex = _nowFramesIndex;
        while (i <= count)
        {
            int index = _nowFramesIndex - i;
            if (index < 0)
            {
                index += FramesCount;
            }
            totalDistance += Vector3.Distance(_framePositions[prevIndex], _framePositions[index]);
            i++;
            prevIndex = index;
        }
        // Scales lookback so the sampled trail spans about TrailLen: ten segments totalling 33.54
        // give ratio 2, so the tail reaches 20 samples back. A frozen buffer sums to zero, the
        // division yields infinity, and the cap applies.
        ratio = TrailLen / totalDistance;
        maxRatio = FramesCount / _rebotFreshPoints[_rebotFreshPoints.Length - 1] - 0.1f;//（与速度线帧数保持一样，不然会出现一个点与后面一个点比较时，间隔了一条速度线，会出现lerp超出的情况）
        // Cap is 30 / 10 - 0.1 = 2.9, keeping the largest lookback (10 × 2.9 = 29) inside the
        // buffer.
        ratio = ratio > maxRatio ? maxRatio : ratio;
        return ratio;
    }
    private void OnDestroy()
    {
        if(IsMySelf)
        {
            RemoveListener();
        }
    }

    private void OnEnable()
    {
        // Resets all per-life state so the ring buffer refills from empty; Invoke then re-enables
        // the LineRenderer after 0.5 s.
        isAutoPilot = false;
        aeroHorizRollStauts = TrailStatus.AerobaticsEnd;
        aeroStatus = TrailStatus.AerobaticsEnd;

        aerobaticEndingTime = 0;
        aerobaticEndingUsedTime = 0;
        _realFramesCount = 0;
        _nowFramesIndex = 0;

        _speedUpMulTemp = 1;

        //起始颜色
        _startColor = _initStartColor;
        //结束颜色
        _endColor = _initEndColor;
        LineRenderer.startColor = _startColor;
        LineRenderer.endColor = _endColor;

        //起始宽度
        LineRenderer.startWidth = LineWidthStart;
        //重点宽度
        LineRenderer.endWidth = LineWidthEnd;

        curSpeedStatus = SpeedStatus.Normal;

        _alphaScaleVelocity = 0;
        _startTime = Time.time;
        Invoke("delay2EnableLineRender", 0.5f);
    }
    void delay2EnableLineRender()
    {
        LineRenderer.enabled = true;
    }
    private void OnDisable()
    {
        if(LineRenderer)
            LineRenderer.enabled = false;
    }
    private void OnValidate()
    {
        LineRenderer = GetComponent<LineRenderer>();
    }
    #region 事件系统
    private void AddListener()
    {
        Messenger.AddListener("InAdjustSpeed",InAdjustSpeed);
        Messenger.AddListener("InUpSpeed",    InUpSpeed);
        Messenger.AddListener("InDownSpeed",  InDownSpeed);

        Messenger<bool>.AddListener("ShowAutopilot",OnAutopilot);
        Messenger<AerobaticType, bool>.AddListener("StartAerobatic", OnAerobatic);
        Messenger<AerobaticType, float>.AddListener("EndingAeroHorizRoll", EndingAeroHorizRoll);
        Messenger.AddListener("EndAero", EndAero);
    }

    private void RemoveListener()
    {
        Messenger.RemoveListener("InAdjustSpeed",InAdjustSpeed);
        Messenger.RemoveListener("InUpSpeed",    InUpSpeed);
        Messenger.RemoveListener("InDownSpeed",  InDownSpeed);

        Messenger<bool>.RemoveListener("ShowAutopilot",OnAutopilot);
        Messenger<AerobaticType, bool>.RemoveListener("StartAerobatic", OnAerobatic);
        Messenger<AerobaticType, float>.RemoveListener("EndingAeroHorizRoll", EndingAeroHorizRoll);
        Messenger.RemoveListener("EndAero", EndAero);
    }

    private void OnAerobatic(AerobaticType type, bool isHorizontalLeft)
    {
        // Only horizontal and tile rolls trigger the sideways spread; every aerobatic raises
        // aeroStatus for the alpha boost.
        if(type == AerobaticType.HORIZONTAL_ROLL || type == AerobaticType.TILE_ROLL)
        {
            aeroHorizRollStauts = TrailStatus.InAerobatics;
        }
        aeroStatus = TrailStatus.InAerobatics;
    }
    private void EndAero()
    {
        // Clears only aeroStatus; the roll spread ends through the timed fade started by
        // EndingAeroHorizRoll.
        aeroStatus = TrailRender.TrailStatus.AerobaticsEnd;
    }

    private void EndingAeroHorizRoll(AerobaticType type, float endingTime)
    {
        // Starts the fade that GetPosByIndex advances; endingTime is its length in seconds.
        aeroHorizRollStauts = TrailStatus.AerobaticsEnding;
        aerobaticEndingTime = endingTime;
        aerobaticEndingUsedTime = 0;
    }
    private void InUpSpeed()
    {
        ChangeSpeedStatus(SpeedStatus.SpeedUp);
    }

    private void InDownSpeed()
    {
        ChangeSpeedStatus(SpeedStatus.SpeedDown);
    }

    private void InAdjustSpeed()
    {
        ChangeSpeedStatus(SpeedStatus.Normal);
    }

    private void OnAutopilot(bool autopilot)
    {
        isAutoPilot = autopilot;
    }

    private void ChangeSpeedStatus(SpeedStatus newStatus)
    {
        // Repeats of the current status are ignored. A change resets the alpha velocity so the
        // fade restarts without carried momentum, and only SpeedUp changes the multiplier, to
        // speedUpMul.
        if (newStatus != curSpeedStatus)
        {
            if (newStatus == SpeedStatus.SpeedUp)
            {
                _speedUpMulTemp = speedUpMul;
            }
            else if (newStatus == SpeedStatus.SpeedDown)
            {
                _speedUpMulTemp = 1;
            }
            else if (newStatus == SpeedStatus.Normal)
            {
                _speedUpMulTemp = 1;
            }
            _alphaScaleVelocity = 0;
            curSpeedStatus = newStatus;
        }
    }
    #endregion
}
