/*
 * Extends the ship death sequence with a destroyer explosion at the unit's position, with no
 * rotation.
 */
using UnityEngine;

namespace Dravinix
{
    public class DestroyerHierarchyKeeper : ShipHierarchyKeeper
    {
        public override void Die()
        {
            base.Die();
            MonoSingleton<ExplosionManager>.Inst.DestroyerExplosion(transform.position, Quaternion.identity);
        }
    }
}
