/*
 * Holds a balloon bomb's property and AI id: init reads both from the parameters, sets HP to the
 * property's TotalHP and hands itself to the keeper's control; the bomb reports zero speed.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;


public class BalloonBombAction : UnitActionBase, INpcAction
{
    public BalloonBombProperty BombProperty;
    
    private BalloonBombHierarchyKeeper _keeper;

    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        this.BombProperty = parameters.Get<BalloonBombProperty>((byte) DynamicKey.UnitProperty);
        AIId = parameters.Get<int>((byte)DynamicKey.AIId);
        HP = this.BombProperty.TotalHP;
        InitUnitProperty(this.BombProperty);

        // Hard cast: a Keeper of another type throws InvalidCastException here.
        _keeper = (BalloonBombHierarchyKeeper)Keeper;
        _keeper.Control.Action = this;
    }
    
    public int AIId { get; private set; }

    protected override void InitUnitProperty(UnitProperty unitProperty)
    {
        base.InitUnitProperty(unitProperty);
        // Keeps BombProperty pointing at the same property the base stores.
        this.BombProperty = (BalloonBombProperty)unitProperty;
    }

    public override float GetSpeed()
    {
        return 0f;
    }

}
