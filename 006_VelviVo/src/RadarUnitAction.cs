/*
 * Action for a stationary radar tower: it adds an AI id to the shared unit initialisation and
 * starts at full health.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;

/// <summary>
/// 雷达塔
/// </summary>
public class RadarUnitAction : UnitActionBase, INpcAction
{
    #region UnitActionBase Implementation

    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);
        AIId = parameters.Get((byte)192, 0);
        // HP can only be set after base init, because that is where UnitProperty is loaded from
        // the parameters.
        HP = (ObscuredFloat)UnitProperty.TotalHP;
        InitUnitProperty(UnitProperty);
    }

    public override float GetSpeed()
    {
        return 0;
    }

    #endregion

    #region INpcAction Implementation
    public int AIId { get; private set; }
    #endregion

}
