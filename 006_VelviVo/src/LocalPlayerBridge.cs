/*
 * Plane bridge for the local player that answers the aerobatic and speed-up/down queries from the
 * unit's action. The action is cast to PlayerPlaneAction once at construction, and that cast
 * throws if it is another type.
 */
using UnityEngine;

public class LocalPlayerBridge : PlaneBridge
{
    private readonly PlayerPlaneAction _action;

    private PlayerAgent _playerAgent;

    public LocalPlayerBridge(PlayerAgent playerAgent, UnitHierarchyKeeper keeper) : base(playerAgent, keeper)
    {
        _playerAgent = playerAgent;
        _action = (PlayerPlaneAction)Action;
    }

    public override bool IsAerobatic()
    {
        return _action.IsAerobatic();
    }

    public override bool IsSpeedUp()
    {
        return _action.IsSpeedUp();
    }

    public override bool IsSpeedDown()
    {
        return _action.IsSpeedDown();
    }
}
