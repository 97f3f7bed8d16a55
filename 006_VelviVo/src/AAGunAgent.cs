/*
 * Runs a networked anti-aircraft gun: once the battlefield and any parent unit are ready, it
 * builds the gun's scene object and then feeds its transform into the plane sync center. Init
 * registers the gun with PlaneSerializeCenter. UpdateUnitData unregisters it once the unit is not
 * alive, and starts the InitBoot coroutine when an object is needed but no bridge exists. A
 * locally owned gun reports its state through GetSyncState, and a mirrored gun is moved by the
 * center's calls to Interpolation or Extrapolation. SyncReady gates both paths and turns true only
 * after the bridge is built.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Network;

/// <summary>
/// 高射炮代理
/// </summary>
public class AAGunAgent : Photon.Unit, ISerializeModel<SyncState>
{
    /// <summary>
    /// Static and shared by every gun; IsExtrapolation reports true once this many consecutive
    /// extrapolations have been exceeded.
    /// </summary>
    public static int ContinuousExtrapolationLimitTimes = 3;
    private PhotonParams _params;

    private SyncState _transformState;

    /// <summary>
    /// Reset to zero by each Interpolation call and incremented by each Extrapolation call, so it
    /// counts extrapolations since the last interpolated frame.
    /// </summary>
    private int _continuousExtrapolationTimes;

    public override void Init(byte hashCode, IDictionary<byte, object> unitData)
    {
        base.Init(hashCode, unitData);

        _params = PhotonParams.GetParams();

        // One state object is reused for every send; GetSyncState overwrites its fields in place.
        _transformState = new SyncState()
        {
            HashCode = hashCode,
        };
        PlaneSerializeCenter.Inst.Register(this);
    }

    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        base.UpdateUnitData(data);
        // A dead unit is dropped from the center and its buffered remote states are removed, so
        // the center neither sends nor plays it back.
        if (!IsAlive)
        {
            SyncReady = false;
            PlaneSerializeCenter.Inst.Clear(HashCode);
            PlaneSerializeCenter.Inst.UnRegister(this);
        }

        if (NeedCreateObj && Bridge == null)
        {
            StartCoroutine(InitBoot());
        }
    }

    private IEnumerator InitBoot()
    {
        // Waits frame by frame until battlefield loading has finished and the local player exists.
        while (!(GameRoomMgr.Inst.FinishLoadBattlefield && BattlefieldMgr.Inst.Player != null))
        {
            yield return null;
        }

        // A parent hash of zero or below means no parent; otherwise the coroutine waits until the
        // parent's unit manager exists so the gun can be attached to it.
        if (ParentHashCode > 0)
        {
            while (!BattleContext.GetUnitManager(ParentHashCode))
            {
                yield return null;
            }
        }

        // Rechecked because the wait above can span many frames.
        if (Bridge == null)
        {
            SpecificType specificType = SpecificType.Undefined;

            if (UnitType == PhotonUnitType.AAGun)
            {
                specificType = SpecificType.AAGun;
            }
            else
            {
                Debug.LogErrorFormat("UnitType({0}) Not Correct", UnitType);
            }
            // The mission coordinate is split into the battle position and angle keys before the
            // unit is created from UnitData.
            var coord = (Coord)UnitData[(byte)ObjParamId.CoordInMission];

            UnitData[(byte)ObjParamId.CoordInBattle] = coord.Position;
            UnitData[(byte)ObjParamId.AngleInMission] = coord.Angle;
            UnitData[(byte)ObjParamId.SpecificType] = specificType;

            if (!UnitData.ContainsKey((byte)ObjParamId.OwnedPlayer))
            {
                // Owner defaults to 1 when the unit data carries none.
                UnitData[(byte)ObjParamId.OwnedPlayer] = (int)1;
            }

            var unitKeeper = GameObjectCreator.CreateUnit(UnitData);
            unitKeeper.name = $"AAGun_{HashCode}[{Camp}][InfiniteCamp_{InfiniteBattleCamp}]";

            Bridge = new UnitBridge(this, unitKeeper);
            Bridge.UpdateUnitData();

            var parentManager = BattleContext.GetUnitManager(ParentHashCode);
            if (parentManager)
            {
                // The gun is registered as a weapon only when the parent's keeper is a ship
                // keeper.
                if (parentManager.Keeper is ShipHierarchyKeeper shipHierarchyKeeper)
                {
                    shipHierarchyKeeper.SetWeapon(unitKeeper.UnitManager);
                }
            }

            // Set last, so the center does not send or play back the gun before Bridge exists.
            SyncReady = true;
        }
    }

    /// <summary>
    /// The center's Serialize calls this only after checking SyncReady, which is set after Bridge
    /// is assigned.
    /// </summary>
    public SyncState GetSyncState()
    {
        _transformState.DieCount = DieCount;
        _transformState.Position = Bridge.Position;
        _transformState.EulerAngles = Bridge.EulerAngles;
        return _transformState;
    }

    public bool SyncReady { get; protected set; }

    /// <summary>
    /// With the default limit of 3, the fourth consecutive extrapolation on a mirror makes this
    /// true.
    /// </summary>
    public bool IsExtrapolation => IsMirror && _continuousExtrapolationTimes > ContinuousExtrapolationLimitTimes;

    /// <summary>
    /// 插值
    /// </summary>
    public void Interpolation(SyncState lhs, SyncState rhs, float t)
    {
        _continuousExtrapolationTimes = 0;
        if (Bridge != null)
        {
            Vector3 lhsPosition = lhs.Position;
            Vector3 rhsPosition = rhs.Position;
            // The target lies a fraction t of the way between the two buffered states; t of 0
            // gives lhs.
            Vector3 interpolationPos = Vector3.Lerp(lhsPosition, rhsPosition, t);
            Quaternion interpolationRot = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);

            // Position is only eased toward the target by InterpolationLerpValue each frame, while
            // the rotation is applied directly.
            Vector3 position = Vector3.Lerp(Bridge.Position, interpolationPos, _params.InterpolationLerpValue);

            Bridge.SetPositionAndRotation(position, interpolationRot);
        }
    }

    /// <summary>
    /// 外插
    /// </summary>
    public void Extrapolation(SyncState last)
    {
        _continuousExtrapolationTimes++;
        if (Bridge != null)
        {
            // Each call closes the fraction deltaTime times ExtrapolationLerpModulus of the gap.
            // For example, 0.02 s times 5 covers 10%, so the gun converges on the last received
            // state rather than projecting past it.
            Vector3 extrapolationPos = Vector3.Lerp(Bridge.Position, last.Position, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Quaternion extrapolationRot = Quaternion.Slerp(Bridge.Rotation, last.Rotation, Time.deltaTime * _params.ExtrapolationLerpModulus);

            Bridge.SetPositionAndRotation(extrapolationPos, extrapolationRot);
        }
    }
}
