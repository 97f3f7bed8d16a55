/*
 * A balloon bomb that gives all its renderers one material picked at random from Materials each
 * time it is enabled. On death it plays the ground explosion and a pop sound, then removes or
 * hides itself at once. Born does nothing, so a revived balloon only gets a new material when it
 * is enabled again.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    public class BalloonBombHierarchyKeeper : EtcUnitHierarchyKeeper
    {
        public Material[] Materials;
        public Renderer[] Renderers;
        public CapsuleCollider Collider;
        public BalloonBombControl Control;

        void OnEnable()
        {
            SetRandomMat();
        }

        void SetRandomMat()
        {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can
            // be chosen. Materials must not be empty.
            var mat = Materials[UnityEngine.Random.Range(0, Materials.Length)];
            foreach (var rd in Renderers)
            {
                rd.material = mat;
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            Renderers = GetComponentsInChildren<Renderer>();
            Collider = GetComponent<CapsuleCollider>();
            Control = GetComponent<BalloonBombControl>();
        }

        public override void Born(bool revive)
        {
        }

        public override void Die()
        {
            base.Die();
            UnitsAudioHelper.PlayClip("BalloonBomb_exp", Model.position);
            DestroyOrHideGameObject();
        }
    }
}
