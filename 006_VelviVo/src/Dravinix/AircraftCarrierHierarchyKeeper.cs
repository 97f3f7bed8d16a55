/*
 * Extends the ship death sequence with a carrier explosion at the unit's position, with no
 * rotation.
 */
using UnityEngine;

namespace Dravinix
{
    public class AircraftCarrierHierarchyKeeper : ShipHierarchyKeeper
    {

        public override void Die()
        {
            base.Die();

            MonoSingleton<ExplosionManager>.Inst.CarrierExplosion(transform.position, Quaternion.identity);
        }
    }
}
