/*
 * Builds the scene object for a ship island unit on its first data update. The requestCreate flag
 * lets only one InitBoot start, and it is never cleared. InitBoot waits for the battlefield to
 * load and, when there is a parent hash code, for the parent's unit manager to exist. It then
 * creates the unit at the parent's position with zero rotation and wraps it in a UnitBridge. If
 * the parent's keeper is a ShipHierarchyKeeper, it registers the island there.
 */
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

public class ShipIslandAgent : Unit
{
    private bool requestCreate = false;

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

        // A hash code of 0 or less skips the wait for a parent.
        if (ParentHashCode > 0)
        {
            while (!BattleContext.GetUnitManager(ParentHashCode))
            {
                yield return null;
            }
        }

        if (Bridge == null)
        {
            SpecificType specificType = SpecificType.Unknown;
            // Other unit types are logged but still created with SpecificType.Unknown.
            if (UnitType == PhotonUnitType.ShipIsland)
            {
                specificType = SpecificType.ShipIsland;
            }
            else
            {
                Debug.LogErrorFormat("UnitType({0}) Not Correct", UnitType);
            }


            var parent = BattleContext.GetUnitManager(ParentHashCode);

            UnitData[(byte)UnitDataKeyCode.SpecificType] = specificType;
            UnitData[(byte)UnitDataKeyCode.StartPos] = parent.transform.position;
            UnitData[(byte)UnitDataKeyCode.StartAngle] = Vector3.zero;
            UnitHierarchyKeeper keeper = GameObjectCreator.CreateUnit(UnitData);
            keeper.name = "ShipIsland_" + HashCode + "[InfiniteCamp_" + InfiniteBattleCamp + "]";
            Bridge = new UnitBridge(this, keeper);
            Bridge.UpdateUnitData();

            // 设置航母岛
            if (parent)
            {
                var shipKeeper = parent.Keeper as ShipHierarchyKeeper;
                if (shipKeeper != null)
                {
                    shipKeeper.SetIsland(keeper.UnitManager);
                }
            }
        }
    }
}
