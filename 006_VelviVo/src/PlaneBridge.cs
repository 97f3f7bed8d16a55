/*
 * Base plane bridge whose aerobatic and speed queries all return false; LocalPlayerBridge
 * overrides them with the player action's state.
 */
using UnityEngine;
using Dravinix;

/// <summary>
/// 飞机控制器
/// </summary>
public class PlaneBridge : UnitBridge
{
    public PlaneBridge(PlaneAgent planeAgent, UnitHierarchyKeeper keeper) : base(planeAgent, keeper)
    {
    }

    public virtual bool IsAerobatic()
    {
        return false;
    }

    public virtual bool IsSpeedUp()
    {
        return false;
    }

    public virtual bool IsSpeedDown()
    {
        return false;
    }
}
