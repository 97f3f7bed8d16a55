/*
 * Maps a server-side anti-air missile unit onto a client object and keeps its transform in step
 * with the network. Init registers the agent with the shared SerializeCenter. UpdateUnitData
 * either drops the agent when the unit dies or starts InitBoot, which builds the scene object and
 * UnitBridge and then raises SyncReady. After that, GetSyncState reports the bridge transform,
 * while Interpolation and Extrapolation move the bridge from received SyncState samples and share
 * one run counter.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

/// <summary>
/// Agent 类是服务端在线数据映射到客户端的一个关键类，原则上所有的数据同步、数据更新最好都在这个类上实现
/// </summary>
public class AAMissileAgent : Unit, ISerializeModel<SyncState>
{
    private PhotonParams _params;
    public bool SyncReady { get; protected set; }

    /// <summary>
    /// One SyncState reused by every GetSyncState call, so each caller receives the same object,
    /// overwritten on each call.
    /// </summary>
    private SyncState _transformState;

    private int _continuousExtrapolationTimes = 0;
    public static int ContinuousExtrapolationLimitTimes = 3;
    public override void Init(byte hashCode, IDictionary<byte, object> unitData)
    {
        base.Init(hashCode, unitData);

        _params = PhotonParams.GetParams();
        _transformState = new SyncState { HashCode = hashCode };

        SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.Register(this);
    }

    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        base.UpdateUnitData(data);

        if (!IsAlive)
        {
            SyncReady = false;
            SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.Clear(HashCode);
            SerializeCenter<SyncState, PlaneSerializeCenter>.Inst.UnRegister(this);
        }

        if (NeedCreateObj)
        {
            if (Bridge == null)
            {
                // Updates can arrive several times before the bridge exists, so more than one
                // InitBoot may be pending; the Bridge check after the waits lets only the first to
                // finish build the object.
                StartCoroutine(InitBoot());
            }
        }

    }

    private IEnumerator InitBoot()
    {
        while (!GameRoomMgr.Inst.FinishLoadBattlefield || BattlefieldMgr.Inst.Player == null)
        {
            yield return null;
        }

        // A missing or destroyed UnitManager tests false through Unity's object bool conversion,
        // so the loop spins each frame until the parent exists.
        if (ParentHashCode > 0)
        {
            // 可能别的玩家飞机先创建好了，这时候父物体还未生成
            while (!BattleContext.GetUnitManager(ParentHashCode))
            {
                yield return null;
            }
        }

        if (Bridge == null)
        {
            var specificType = SpecificType.Default;
            if (UnitType == PhotonUnitType.AAMissile)
            {
                specificType = SpecificType.Missile;
            }
            else
            {
                Debug.LogErrorFormat("UnitType({0}) Not Correct", UnitType);
            }

            var tran = (Coord)UnitData[WorldSyncData.TransformCoord];

            // The creation position and angle are copied from the latest synced transform so the
            // object appears where the server last placed it; SpecialType gets 1 only when the
            // server sent none.
            UnitData[WorldSyncData.CreatePosition] = tran.Position;
            UnitData[WorldSyncData.CreateAngle] = tran.Angle;
            UnitData[WorldSyncData.SpecificType] = specificType;

            if (!UnitData.ContainsKey(WorldSyncData.SpecialType))
            {
                UnitData[WorldSyncData.SpecialType] = 1;
            }

            var keeper = GameObjectCreator.CreateUnit(UnitData);
            keeper.name = "AAMissile_" + HashCode + "[" + Camp + "]" + "[InfiniteCamp_" + InfiniteBattleCamp + "]";

            Bridge = new UnitBridge(this, keeper);
            Bridge.UpdateUnitData();

            // Only a parent whose keeper is a ShipHierarchyKeeper receives the new missile's
            // UnitManager as a weapon.
            UnitManager parentUnit = BattleContext.GetUnitManager(ParentHashCode);
            if (parentUnit)
            {
                var shipKeeper = parentUnit.Keeper as ShipHierarchyKeeper;
                if (shipKeeper != null)
                {
                    shipKeeper.SetWeapon(keeper.UnitManager);
                }
            }
            SyncReady = true;
        }
    }

    public SyncState GetSyncState()
    {
        _transformState.DieCount = DieCount;
        _transformState.Position = Bridge.Position;
        _transformState.EulerAngles = Bridge.EulerAngles;
        return _transformState;
    }

    public bool IsExtrapolation
    {
        get
        {
            // True only for mirrored units after more than the limit of back-to-back Extrapolation
            // calls; with the default 3, the fourth call in a row turns it on and the next
            // Interpolation turns it off.
            return IsMirror && _continuousExtrapolationTimes > ContinuousExtrapolationLimitTimes;
        }
    }

    public void Interpolation(SyncState lhs, SyncState rhs, float t)
    {
        _continuousExtrapolationTimes = 0;
        if (Bridge != null)
        {
            Vector3 position = Vector3.Lerp(lhs.Position, rhs.Position, t);
            Quaternion rotation = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);

            // The lhs/rhs blend at t is not applied directly: the bridge moves
            // InterpolationLerpValue of the remaining gap toward it, while rotation takes the
            // blend unsmoothed.
            Vector3 lerpPosition = Vector3.Lerp(Bridge.Position, position, _params.InterpolationLerpValue);
            Bridge.SetPositionAndRotation(lerpPosition, rotation);
        }
    }

    public void Extrapolation(SyncState last)
    {
        _continuousExtrapolationTimes++;
        if (Bridge != null)
        {
            // The factor scales with frame time, e.g. deltaTime 0.02 and a modulus of 5 give 0.1,
            // a tenth of the gap to the last sample per frame; Lerp and Slerp clamp factors above
            // 1 to a full snap.
            Vector3 position = Vector3.Lerp(Bridge.Position, last.Position, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Quaternion rotation = Quaternion.Slerp(Bridge.Rotation, last.Rotation, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Bridge.SetPositionAndRotation(position, rotation);
        }
    }

}
