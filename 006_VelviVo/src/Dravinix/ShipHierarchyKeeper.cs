/*
 * Places a ship's attachments and plays its death. SetIsland and SetWeapon reparent other units
 * under the ship's Model at fixed local offsets. Weapons are placed on battery nodes found by
 * their type and slot number. On death, the base handling runs first. The listed objects are then
 * hidden, renderers switch to a ruined material, a break effect spawns, and the model sinks and
 * tilts randomly through DOTween.
 */
using DG.Tweening;
using UnityEngine;

namespace Dravinix
{
    public class ShipHierarchyKeeper : EtcUnitHierarchyKeeper
    {
        /// <summary>
        /// Local position given to the island unit under Model.
        /// </summary>
        public Vector3 islandLocalPos = new Vector3(28.0f, 26.5f, -6.0f);
        public Material ruinedMat;
        public MeshRenderer[] shipRenderers;
        [Header("沉没动画参数")] public float sinkOffsetPos = -10.0f;
        public float sinkTime = 5.0f;
        /// <summary>
        /// Each sink angle is drawn per axis between this value and sinkEulerEnd.
        /// </summary>
        [Tooltip("各轴角度随机开始值")] public Vector3 sinkEulerBegin = new Vector3(-10.0f, -5.0f, -5.0f);
        [Tooltip("各轴角度随机结束值")] public Vector3 sinkEulerEnd = new Vector3(10.0f, 5.0f, 5.0f);

        public ParticleSystem boadBrokenEffect;

        public GameObject[] needHideAfterDeadGos;

        /// <summary>
        /// Empty override, so being born or revived runs nothing here.
        /// </summary>
        public override void Born(bool revive)
        {
        }


        public virtual void SetIsland(UnitManager island)
        {
            Transform t = island.transform;
            // The island becomes a child of Model, so it moves and sinks with the hull.
            t.SetParent(Model);
            t.localScale = Vector3.one;
            t.localPosition = islandLocalPos;
            t.localRotation = Quaternion.identity;
        }

        public virtual void SetWeapon(UnitManager weapon)
        {
            // Slots are one-based in node names. A Cannon weapon with UnitFlag 0 binds to
            // "CannonBattery_1".
            Transform bindTarget = FindWeaponBindTarget(weapon.SpecificType, weapon.UnitFlag + 1);

            // With no matching node, the weapon is left where it is, not reparented.
            if (bindTarget)
            {
                Transform t = weapon.transform;
                t.SetParent(bindTarget);
                float scale = 1.0f;
                if (weapon.SpecificType == SpecificType.APECasingNot) //apeShip防空炮等比缩小
                {
                    // Weapons of this type are scaled to 0.2 of their size on the bind node, and
                    // every other weapon type stays at 1.
                    scale = 0.2f;
                }

                t.localScale = Vector3.one * scale;
                t.localRotation = Quaternion.identity;
                t.localPosition = Vector3.zero;
            }
        }

        private Transform FindWeaponBindTarget(SpecificType specificType, int siblingIndex)
        {
            string bindName = string.Empty;
            switch (specificType)
            {
                case SpecificType.Cannon:
                    bindName = string.Format("CannonBattery_{0}", siblingIndex);
                    break;
                case SpecificType.Missile:
                    bindName = string.Format("MissileBattery_{0}", siblingIndex);
                    break;
            }

            // Only Cannon and Missile weapons have bind nodes, and every other type returns null.
            return string.IsNullOrEmpty(bindName) ? null : Model.Find(bindName);
        }

        public override void Die()
        {
            // The steps below run right after the base death handling, in order: hide, material,
            // effect, sink.
            base.Die();
            HideGameObjects();
            ChangeToRuinMaterial();
            PlayEffect();
            Sink();
        }

        private void HideGameObjects()
        {
            // needHideAfterDeadGos must be assigned, and so must every element in it.
            foreach (GameObject go in needHideAfterDeadGos)
            {
                go.SetActive(false);
            }
        }

        private void ChangeToRuinMaterial()
        {
            if (!ruinedMat)
            {
                return;
            }

            foreach (MeshRenderer renderer in shipRenderers)
            {
                // Assigning through .material gives each renderer its own material instance.
                renderer.material = ruinedMat;
            }
        }

        private void PlayEffect()
        {
            if (!boadBrokenEffect)
            {
                return;
            }

            Transform effect = Instantiate(boadBrokenEffect, Model).transform;
            effect.localPosition = Vector3.zero;
            effect.localRotation = Quaternion.identity;
            // CarrierAdvanced ships get the effect at scale 20, and every other ship gets 50.
            effect.localScale = Vector3.one * (UnitManager.SpecificType == SpecificType.CarrierAdvanced ? 20.0f : 50.0f);
        }

        [InspectorButton]
        private void Sink()
        {
            // Example: with the defaults, the X tilt is a random angle from -10 to 10 degrees.
            float x = Random.Range(sinkEulerBegin.x, sinkEulerEnd.x);
            float y = Random.Range(sinkEulerBegin.y, sinkEulerEnd.y);
            float z = Random.Range(sinkEulerBegin.z, sinkEulerEnd.z);
            Vector3 sinkEuler = new Vector3(x, y, z);
            // The Y move and the rotation tweens both run for sinkTime seconds at the same time.
            // By default, the model moves to local Y -10 over 5 seconds.
            Model.DOLocalMoveY(sinkOffsetPos, sinkTime);
            Model.DOLocalRotate(sinkEuler, sinkTime);
        }
    }
}
