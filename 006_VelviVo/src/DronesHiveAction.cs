/*
 * Drone hive facility: the component stays disabled from Awake until InitUnitAction has read its
 * properties, then it enables itself and stores the keeper by hard cast.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

public class DronesHiveAction : AirBaseFacilityAction
{
    private AirbaseDronesHiveHierarchyKeeper _keeper;

    void Awake()
    {
        enabled = false;
    }
    
    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        //读取属性
        UpdateUnitAction(parameters);
        enabled = true;

        _keeper = (AirbaseDronesHiveHierarchyKeeper) Keeper;
    }
}
