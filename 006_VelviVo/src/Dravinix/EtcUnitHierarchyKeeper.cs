using UnityEngine;

namespace Dravinix
{
    public abstract class EtcUnitHierarchyKeeper : UnitHierarchyKeeper
    {
        public Vector3 ModelOffset;
        private bool _offsetAdded;
        void OnEnable()
		{
            // The offset is added every time the object is enabled and removed again when it is disabled,
            // so re-enabling a pooled object keeps the model in place. A subclass with its own
            // OnEnable never adds it, so nothing is removed then.
            Model.position += ModelOffset;
            _offsetAdded = true;
        }
        void OnDisable()
        {
            if (!_offsetAdded)
                return;
            Model.position -= ModelOffset;
            _offsetAdded = false;
        }
        public override void Die()
        {
            MonoSingleton<ExplosionManager>.Inst.GroundUnitExplosion(Model.position);
        }
    }
}
