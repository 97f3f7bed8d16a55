/*
 * Represents one of the player's own airbase facilities on the client and syncs its transform
 * through the shared SerializeCenter. Facility details such as level, slot, shield and nickname
 * are read live from UnitData with defaults. The facility type is derived from FacilityId.
 * UpdateUnitData starts InitBoot, which waits for the battlefield, any parent and the end of a
 * frame. It then builds the facility object, keeps it in Keeper and wraps it in a UnitBridge. The
 * sync members work as in the other agents, with Interpolation resetting the extrapolation run and
 * Extrapolation extending it.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

/// <summary>
/// 自身基地设施Agent
/// </summary>
public class AirBaseFacilityAgent : Unit, ISerializeModel<SyncState>
{
    private PhotonParams _params;
    public bool SyncReady { get; protected set; }

    public UnitHierarchyKeeper Keeper;

    public int FacilityId;

    [ShowInInspector]
    public AirbaseFacilityType FacilityType => FacilityId.GetFacilityType();

    public int FacilityCfgId => (int)FacilityType;

    [ShowInInspector]
    public int Level => UnitData.Get(WorldSyncData.AbsLevel, 1);
    [ShowInInspector]
    public int Slot => UnitData.Get(WorldSyncData.Slot, 0);
    [ShowInInspector]
    public float Shield => UnitData.Get(WorldSyncData.Shield, 0f);
    [ShowInInspector]
    public float OrgShield => UnitData.Get(WorldSyncData.OrgShield, 0f);
    [ShowInInspector]
    public string NickName => UnitData.Get(WorldSyncData.NickName, "");
    public bool IsCenter()
    {
        return FacilityType == AirbaseFacilityType.C_Center;
    }
    public bool NeedRadar()
    {
        // Facilities that the airbase facility config marks as defense, plus the center, need a
        // radar; all others return false.
        if (CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(FacilityCfgId) || IsCenter())
        {
            return true;
        }

        return false;
    }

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
                // Repeated updates before the bridge exists can start several InitBoot coroutines;
                // the Bridge check after the waits keeps creation to one.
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

        if (ParentHashCode > 0)
        {
            // 可能别的玩家飞机先创建好了，这时候父物体还未生成
            while (!BattleContext.GetUnitManager(ParentHashCode))
            {
                yield return null;
            }
        }

        // Creation is deferred once more, to the end of the current frame, after the battlefield
        // and any parent are ready.
        yield return new WaitForEndOfFrame();

        if (Bridge == null)
        {
            var specificType = SpecificType.Default;
            if (UnitType == PhotonUnitType.AirBaseFacility)
            {
                specificType = SpecificType.AirbaseFacility;
            }
            else
            {
                Debug.LogErrorFormat("UnitType({0}) Not Correct",UnitType);
            }
            UnitData[WorldSyncData.SpecificType] = specificType;
            // FacilityId must be set before the creator call below, because FacilityType is
            // derived from it; the unboxing cast requires the stored value to be a boxed int.
            FacilityId = (int) UnitData[WorldSyncData.AbsAirbaseFacilityID];

            var tran = (Coord)UnitData[WorldSyncData.TransformCoord];

            UnitData[WorldSyncData.CreatePosition] = tran.Position;
            UnitData[WorldSyncData.CreateAngle] = tran.Angle;
            UnitData[WorldSyncData.SpecificType] = specificType;

            // The returned keeper is kept in the public Keeper field as well as wrapped by the
            // bridge.
            Keeper = GameObjectCreator.CreateAirBaseFacility(FacilityId,FacilityType,Level,Slot,HashCode, UnitData);
            Bridge = new UnitBridge(this,Keeper);
            Bridge.UpdateUnitData();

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

    public void Interpolation(SyncState lhs, SyncState rhs, float t)
    {
        _continuousExtrapolationTimes = 0;
        if (Bridge != null)
        {
            Vector3 position = Vector3.Lerp(lhs.Position, rhs.Position, t);
            Quaternion rotation = Quaternion.Slerp(lhs.Rotation, rhs.Rotation, t);

            // The bridge moves InterpolationLerpValue of the way toward the lhs/rhs blend at t;
            // rotation takes the blend directly.
            Vector3 lerpPosition = Vector3.Lerp(Bridge.Position, position, _params.InterpolationLerpValue);
            Bridge.SetPositionAndRotation(lerpPosition, rotation);
        }
    }

    public void Extrapolation(SyncState last)
    {
        _continuousExtrapolationTimes++;
        if (Bridge != null)
        {
            // The per-frame factor is deltaTime times ExtrapolationLerpModulus, clamped to 1 by
            // Lerp and Slerp.
            Vector3 position = Vector3.Lerp(Bridge.Position, last.Position, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Quaternion rotation = Quaternion.Slerp(Bridge.Rotation, last.Rotation, Time.deltaTime * _params.ExtrapolationLerpModulus);
            Bridge.SetPositionAndRotation(position, rotation);
        }
    }

}
