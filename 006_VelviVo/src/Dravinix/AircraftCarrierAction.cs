/*
 * A stationary unit action that always reports zero speed and starts the unit at full health once
 * base initialisation has run.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class AircraftCarrierAction : UnitActionBase, INpcAction
    {
        public override float GetSpeed()
        {
            return 0;
        }
    
        public int AIId { get; }
        
        public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
        {
            base.InitUnitAction(parameters, unitManager);
            // Runs after the base call and starts the unit at its configured total health.
            HP = UnitProperty.TotalHP;
        }
    }
}
