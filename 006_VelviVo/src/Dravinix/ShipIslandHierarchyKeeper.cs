/*
 * A ship's island unit does nothing on birth, revival or death. It moves and sinks only as a child
 * of the ship's model.
 */
namespace Dravinix
{
    public class ShipIslandHierarchyKeeper : UnitHierarchyKeeper
    {
        public override void Born(bool revive)
        {
        }

        public override void Die()
        {
        }
    }
}
