/*
 * Base action for stationary air-base facilities: init sets HP to the unit's TotalHP and maps the
 * sent integer to an AirbaseFacilityType, updates apply a new UnitProperty only when one is sent,
 * and speed is always zero.
 */
using System.Collections.Generic;
using Dravinix;


public class AirBaseFacilityAction : UnitActionBase
{
    public AirbaseFacilityType FacilityType;

    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);

        HP = UnitProperty.TotalHP;
        int tmpFacilityType = parameters.Get<int>((int) DynamicKey.FacilityType);
        FacilityType = AirbaseFacilityUtils.GetFacilityType(tmpFacilityType);
    }

    public override void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
        var newProperty = parameters.Get<UnitProperty>((int)DynamicKey.UnitProperty);
        if (newProperty != null)
        {
            UpdateUnitProperty(newProperty);
        }
    }

    public override float GetSpeed()
    {
        return 0f;
    }
}
