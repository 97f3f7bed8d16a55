/*
 * Builds the client object for a destroyer unit. An update with no bridge starts InitBoot once; it
 * waits for the battlefield, fills the creation fields from the synced transform, creates and
 * bridges the object, then raises SyncReady.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

/// <summary>
/// Agent 类是服务端在线数据映射到客户端的一个关键类，原则上所有的数据同步、数据更新最好都在这个类上实现
/// </summary>
public class DestroyerAgent : ShipAgent
{
    /// <summary>
    /// Guards against starting a second InitBoot from later updates; because only one coroutine can
    /// exist, InitBoot needs no Bridge re-check.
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
        if (UnitType == PhotonUnitType.Destroyer)
        {
            specificType = SpecificType.Destoryer;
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
        keeper.name = "Destroyer_" + HashCode + "[InfiniteCamp_" + InfiniteBattleCamp + "]";

        Bridge = new UnitBridge(this, keeper);
        Bridge.UpdateUnitData();

        SyncReady = true;
    }
}
