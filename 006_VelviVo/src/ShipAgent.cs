/*
 * Base for ship units that exchange transform snapshots over the network. GetSyncState fills one
 * reused SyncState from the bridge, so callers get the same object on every call. Interpolation
 * blends two received snapshots at t and eases the position toward that point. Extrapolation eases
 * toward the last snapshot at a rate scaled by frame time. Init must run first, because it creates
 * the parameters and the snapshot.
 */
using Photon;
using UnityEngine;
using System.Collections.Generic;

public abstract class ShipAgent : Unit, ISerializeModel<SyncState>
{
    private PhotonParams _params;
    private SyncState _transformState;

    private int _continuousExtrapolationTimes;
    public bool ParentIsCarrier { get; private set; }
    public bool SyncReady { get; protected set; }

    #region Boot

    public override void Init(byte hashCode, IDictionary<byte, object> unitData)
    {
        base.Init(hashCode, unitData);
        ParentIsCarrier = unitData.GetInt((byte)UnitDataKeyCode.ParentIsCarrier) == 1;
        _params = PhotonParams.GetParams();
        _transformState = new SyncState { HashCode = hashCode };
    }

    #endregion

    public SyncState GetSyncState()
    {
        _transformState.Flag = SyncStateFlag.None;
        _transformState.DieCount = DieCount;
        // Reads Bridge without a null check, so a bridge must exist when this is called.
        _transformState.Position = Bridge.Position;
        _transformState.EulerAngles = Bridge.EulerAngles;
        _transformState.Forward = Bridge.Forward;

        return _transformState;
    }

    public void Interpolation(SyncState lhs, SyncState rhs, float t)
    {
        _continuousExtrapolationTimes = 0;
            
        if (Bridge != null)
        {
            Vector3 tempPos = Vector3.Lerp(lhs.Position, rhs.Position, t);
            Quaternion tempQ = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);

            // Rotation is applied directly, while position is smoothed: with a lerp value of 0.5,
            // a bridge at 0 and a target at 10 moves to 5.
            Vector3 tempPos1 = Vector3.Lerp(Bridge.Position, tempPos, _params.InterpolationLerpValue);
            Bridge.SetPositionAndRotation(tempPos1, tempQ);
        }
    }

    public void Extrapolation(SyncState last)
    {
        // Counts consecutive extrapolations; Interpolation resets it to 0.
        _continuousExtrapolationTimes++;
        
        if (Bridge != null)
        {
            // Frame time times the modulus is the blend factor, and Lerp clamps it at 1: 0.02 × 10
            // moves 20% of the gap.
            Vector3 tempPos2 = Vector3.Lerp(Bridge.Position, last.Position, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Quaternion tempRot = Quaternion.Slerp(Bridge.Rotation, last.Rotation, Time.deltaTime * _params.ExtrapolationLerpModulus);

            Bridge.SetPositionAndRotation(tempPos2, tempRot);
        }
    }
}
