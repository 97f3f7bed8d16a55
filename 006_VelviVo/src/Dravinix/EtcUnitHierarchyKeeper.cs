using UnityEngine;

namespace Dravinix
{
    public abstract class EtcUnitHierarchyKeeper : UnitHierarchyKeeper
    {
        public Vector3 ModelOffset;
        void OnEnable()
		{
            // The offset is added every time the object is enabled, so re-enabling a pooled object
            // keeps shifting the model.
            Model.position += ModelOffset;
        }
        public override void Die()
        {
            MonoSingleton<ExplosionManager>.Inst.GroundUnitExplosion(Model.position);
        }
    }
}
