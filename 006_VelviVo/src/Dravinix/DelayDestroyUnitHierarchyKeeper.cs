/*
 * A unit that shows a death material and is removed 3 seconds after it dies. OnValidate saves each
 * renderer's shared material by index, and Born puts them back so a revived or pooled unit looks
 * normal again.
 */
using UnityEngine;

namespace Dravinix
{
    public class DelayDestroyUnitHierarchyKeeper : EtcUnitHierarchyKeeper
    {
        public Material DieMaterial;
        public Material[] Materials;
        public Renderer[] Renderers;

        public BoxCollider Collider;


        void ChangeToDieMaterial()
        {
            // Airbase facilities keep their materials here. They only get the delayed removal.
            if (!(this is AirBaseFacilityHierarchyKeeper))
            {
                foreach (var renderer in Renderers)
                {
                    renderer.sharedMaterial = DieMaterial;
                }
            }
            Invoke(nameof(DestroyOrHideGameObject), 3);
        }

        public void RestoreMaterial()
        {
            // Relies on Materials and Renderers being paired by index, as OnValidate builds them.
            for (int i = 0; i < Renderers.Length; i++)
            {
                Renderers[i].sharedMaterial = Materials[i];
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            Renderers = GetComponentsInChildren<Renderer>();
            Materials = new Material[Renderers.Length];
            Collider = GetComponent<BoxCollider>();
            for (int i = 0; i < Renderers.Length; i++)
            {
                Materials[i] = Renderers[i].sharedMaterial;
            }
        }



        public override void Born(bool revive)
        {
            RestoreMaterial();
        }

        public override void Die()
        {
            base.Die();
            ChangeToDieMaterial();
        }
    }
}
