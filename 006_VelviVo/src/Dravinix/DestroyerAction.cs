/*
 * A stationary unit action: its speed is always zero, and its health is set to the configured
 * total after base initialisation.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class DestroyerAction : UnitActionBase, INpcAction
    {
        public override float GetSpeed()
        {
            return 0;
        }

        public int AIId { get; }
        
        public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
        {
            base.InitUnitAction(parameters, unitManager);
            
            // Starts the unit at full configured health.
            HP = UnitProperty.TotalHP;
        }
    }
}
