/*
 * Creates the client object for NPC, boss, pilotless and airbase drone planes. UpdateUnitData
 * starts InitBoot whenever NeedCreateObj holds and no bridge exists. InitBoot, which subclasses
 * may replace, waits for the battlefield, maps the unit type, fills the creation fields and builds
 * a PlaneBridge for the inherited PlaneAgent sync code.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

/// <summary>
/// Agent 类是服务端在线数据映射到客户端的一个关键类，原则上所有的数据同步、数据更新最好都在这个类上实现
/// </summary>
public class NPCPlaneAgent : PlaneAgent
{
    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        base.UpdateUnitData(data);
        if (NeedCreateObj)
        {
            if (Bridge == null)
            {
                StartCoroutine(InitBoot());
            }
        }
    }

    protected virtual IEnumerator InitBoot()
    {
        while (!GameRoomMgr.Inst.FinishLoadBattlefield)
        {
            yield return null;
        }

        // Several coroutines can be pending from repeated updates; the first to reach this check
        // builds the bridge and the rest skip it.
        if (Bridge == null)
        {
            var specificType = SpecificType.Default;
            switch (UnitType)
            {
                case PhotonUnitType.NPCPlane:
                    specificType = SpecificType.NPCPlane;
                    break;
                case PhotonUnitType.BossPlane:
                    specificType = SpecificType.BossPlane;
                    break;
                case PhotonUnitType.Pilotless:
                    specificType = SpecificType.Pilotless;
                    break;
                case PhotonUnitType.AirbaseDrone:
                    specificType = SpecificType.AirbaseDrone;
                    break;
                // An unexpected unit type is logged and built with SpecificType.Default.
                default:
                    Debug.LogErrorFormat("UnitType({0}) Not Correct", UnitType);
                    break;
            }

            var tran = (Coord)UnitData[WorldSyncData.TransformCoord];

            UnitData[WorldSyncData.CreatePosition] = tran.Position;
            UnitData[WorldSyncData.CreateAngle] = tran.Angle;
            UnitData[WorldSyncData.SpecificType] = specificType;
            // Component level is fixed at 1 for every plane built here, overwriting any server
            // value.
            UnitData[WorldSyncData.PlaneComponentLv] = 1;

            var keeper = GameObjectCreator.CreateUnit(UnitData);
            keeper.name = $"{this.UnitType}_{HashCode}[{Camp}][InfiniteCamp_{InfiniteBattleCamp}]";

            // Bridge and PlaneBridge hold the same instance, so PlaneAgent's PlaneBridge-based
            // sync acts on this object.
            Bridge = PlaneBridge = new PlaneBridge(this, keeper);
            Bridge.UpdateUnitData();
            SyncReady = true;
        }
    }
}
