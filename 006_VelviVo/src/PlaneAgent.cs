/*
 * Provides the shared base for plane agents that exchange transform, camera, speed, energy and
 * input flags through SyncState. Init registers with the SerializeCenter only when NeedSync holds.
 * GetSyncState packs the bridge data and recent input activity into one reused SyncState.
 * Interpolation and Extrapolation move a mirrored plane and its spectator camera from received
 * samples. Update polls input each frame to keep the input flags fresh, and UpdateUnitData clears
 * the center's entry when a plane comes back to life.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Photon;
using Dravinix;

public abstract class PlaneAgent : Plane, ISerializeModel<SyncState>
{
    private PhotonParams _params;
    public bool SyncReady { get; protected set; }

    public SyncState TransformState { get; protected set; }

    public virtual bool NeedSync => true;

    public override void Init(byte hashCode, IDictionary<byte, object> unitData)
    {
        base.Init(hashCode, unitData);

        _params = PhotonParams.GetParams();
        // Subclasses returning false skip both the SyncState and the registration, leaving
        // TransformState null.
        if (NeedSync)
        {
            TransformState = new SyncState { HashCode = hashCode };
            SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.Register(this);
        }
    }

    private bool isDie;

    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        base.UpdateUnitData(data);

        if (IsAlive)
        {
            if (isDie)
            {
                // Runs once on the first alive update after a dead one, e.g. dead, dead, alive
                // clears the entry at the third; the agent stays registered.
                SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.Clear(HashCode);
                isDie = false;
            }
        }
        else
        {
            isDie = true;
        }
    }

    public float PlaneCurEnergy { get; private set; }

    private int PlaneCurSpeed;
    private float CurRecoverEnergy;

    /// <summary>
    /// Values supplied from outside; speed and energy feed the next GetSyncState.
    /// </summary>
    public void UpdateData(int speed, float energy, float totalRecoverEnergy)
    {
        PlaneCurSpeed = speed;
        PlaneCurEnergy = energy;
        CurRecoverEnergy = totalRecoverEnergy;
    }

    public SyncState GetSyncState()
    {
        // Flag is reset first so bits from the previous call never linger; the same TransformState
        // object is returned every call.
        TransformState.Flag = SyncStateFlag.None;
        TransformState.DieCount = DieCount;
        TransformState.Position = PlaneBridge.Position;
        TransformState.EulerAngles = PlaneBridge.EulerAngles;
        TransformState.CurSpeed = PlaneCurSpeed;
        TransformState.CurEnergy = PlaneCurEnergy;
        TransformState.Forward = PlaneBridge.Forward;

        TransformState.CameraPosition = PlaneBridge.CameraPosition;
        TransformState.CameraEulerAngles = PlaneBridge.CameraEulerAngles;
        TransformState.CameraFieldOfView = PlaneBridge.CameraFieldOfView;

        if (_anyKey || _mouseMove)
        {
            TransformState.Flag = TransformState.Flag | SyncStateFlag.HunamInput;
        }

        if (PlaneBridge.IsSpeedUp())
        {
            TransformState.Flag = TransformState.Flag | SyncStateFlag.SpeedUp;
        }
        if (PlaneBridge.IsSpeedDown())
        {
            TransformState.Flag = TransformState.Flag | SyncStateFlag.SpeedDown;
        }

        if (PlaneBridge.IsAerobatic())
        {
            TransformState.Flag = TransformState.Flag | SyncStateFlag.Aerobatics;
        }

        return TransformState;
    }


    private bool _mouseMove;
    private bool _anyKey;

    private Vector3 _lastMousePosition;

    private float _mouseMoveTime;
    private float _anyKeyTime;

    /// <summary>
    /// A key, mouse button or touch refreshes _anyKey; only in frames without one, and only while
    /// focused, is a moved mouse checked. Each flag drops once more than a second has passed, e.g.
    /// a last key at 10.0 s clears on the first frame after 11.0 s.
    /// </summary>
    void Update()
    {
        var curTime = Time.realtimeSinceStartup;
        if (_anyKey && (curTime - _anyKeyTime) > 1f)
        {
            _anyKey = false;
        }

        if (_mouseMove && (curTime - _mouseMoveTime) > 1f)
        {
            _mouseMove = false;
        }

        if ((Input.touchCount > 0) || Input.anyKey || Input.anyKeyDown)
        {
            _anyKey = true;
            _anyKeyTime = curTime;
        }
        else
        {
            if (Application.isFocused)
            {
                if (_lastMousePosition != Input.mousePosition)
                {
                    _lastMousePosition = Input.mousePosition;
                    _mouseMove = true;
                    _mouseMoveTime = curTime;
                }
            }
        }
    }

    public static int ContinuousExtrapolationLimitTimes = 3;

    private int _continuousExtrapolationTimes = 0;


    public bool IsExtrapolation
    {
        get
        {
            // True only for mirrored planes after more than the limit of consecutive Extrapolation
            // calls; with 3, the fourth call in a row sets it.
            return IsMirror && _continuousExtrapolationTimes > ContinuousExtrapolationLimitTimes;
        }
    }

    public void Interpolation(SyncState lhs, SyncState rhs, float t)
    {
        _continuousExtrapolationTimes = 0;

        if (PlaneBridge != null)
        {
            Vector3 position = Vector3.Lerp(lhs.Position, rhs.Position, t);
            Quaternion rotation = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);

            // Position is smoothed toward the lhs/rhs blend by InterpolationLerpValue; rotation
            // and energy take the blend directly.
            Vector3 lerpPosition = Vector3.Lerp(PlaneBridge.Position, position, _params.InterpolationLerpValue);
            PlaneBridge.SetPositionAndRotation(lerpPosition, rotation);

            PlaneCurEnergy = Mathf.Lerp(lhs.CurEnergy, rhs.CurEnergy, t);

            var lerpCameraPosition = Vector3.Lerp(lhs.CameraPosition, rhs.CameraPosition, t);
            // The camera position gets the same two-step smoothing; camera rotation and field of
            // view use the plain blend at t.
            lerpCameraPosition = Vector3.Lerp(PlaneBridge.CameraPosition, lerpCameraPosition, _params.InterpolationLerpValue);
            var lerpCameraRotation = Quaternion.Slerp(lhs.CameraRotation, rhs.CameraRotation, t);
            var lerpCameraFieldOfView = Mathf.Lerp(lhs.CameraFieldOfView, rhs.CameraFieldOfView, t);
            PlaneBridge.SetSpectatorCameraData(lerpCameraPosition, lerpCameraRotation, lerpCameraFieldOfView);
        }
    }

    public void Extrapolation(SyncState last)
    {
        _continuousExtrapolationTimes++;
        if (PlaneBridge != null)
        {
            // Frame-scaled factor, e.g. 0.02 s times a modulus of 5 gives 0.1, a tenth of the gap
            // per frame; Lerp and Slerp clamp it to 1.
            var lerpModulus = Time.deltaTime * _params.ExtrapolationLerpModulus;
            Vector3 position = Vector3.Lerp(PlaneBridge.Position, last.Position, lerpModulus);
            Quaternion rotation = Quaternion.Slerp(PlaneBridge.Rotation, last.Rotation, lerpModulus);
            PlaneBridge.SetPositionAndRotation(position, rotation);
            PlaneCurEnergy = Mathf.Lerp(PlaneCurEnergy, last.CurEnergy, Time.deltaTime * _params.ExtrapolationLerpModulus);
        }
    }
}
