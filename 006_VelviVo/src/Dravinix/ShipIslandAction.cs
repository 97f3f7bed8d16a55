using System.Collections.Generic;

namespace Dravinix
{
    public class ShipIslandAction : UnitActionBase, INpcAction
    {
        /// <summary>
        /// Zero speed keeps the ship island stationary.
        /// </summary>
        public override float GetSpeed()
        {
            return 0;
        }
    
        public int AIId { get; }
        
        public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
        {
            base.InitUnitAction(parameters, unitManager);
            // Starts at full health after base init.
            HP = UnitProperty.TotalHP;
        }

        public override void Die()
        {
            base.Die();
        }
    }
}
