/*
 * Builds the client object for an aircraft carrier unit. The first update with no bridge starts
 * InitBoot, which waits for the battlefield, copies the synced transform into the creation fields,
 * creates the object, wraps it in a UnitBridge and raises SyncReady.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

/// <summary>
/// Agent 类是服务端在线数据映射到客户端的一个关键类，原则上所有的数据同步、数据更新最好都在这个类上实现
/// </summary>
public class AircraftCarrierAgent : ShipAgent
{
    /// <summary>
    /// Set when the coroutine starts and never cleared, so InitBoot runs at most once per agent
    /// even if more updates arrive before the bridge exists.
    /// </summary>
    private bool requestCreate;
    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        base.UpdateUnitData(data);

        if (Bridge == null && !requestCreate)
        {
            StartCoroutine(InitBoot());
            requestCreate = true;
        }
    }

    private IEnumerator InitBoot()
    {
        while (!GameRoomMgr.Inst.FinishLoadBattlefield)
        {
            yield return null;
        }

        var specificType = SpecificType.Default;
        if (UnitType == PhotonUnitType.AircraftCarrier)
        {
            specificType = SpecificType.AircraftCarrier;
        }
        else
        {
            Debug.LogErrorFormat("UnitType({0}) Not Correct", UnitType);
        }

        var tran = (Coord)UnitData[WorldSyncData.TransformCoord];

        UnitData[WorldSyncData.CreatePosition] = tran.Position;
        UnitData[WorldSyncData.CreateAngle] = tran.Angle;
        UnitData[WorldSyncData.SpecificType] = specificType;

        var keeper = GameObjectCreator.CreateUnit(UnitData);
        keeper.name = "AircraftCarrier_" + HashCode + "[InfiniteCamp_" + InfiniteBattleCamp + "]";

        Bridge = new UnitBridge(this, keeper);
        Bridge.UpdateUnitData();

        SyncReady = true;
    }
}
