/*
 * Binds an airbase super cannon's model and its matching effect object to the virtual barrel.
 * Awake caches the VirtualBarrel and AAGunControl. After the model loads, the barrel model is set
 * from the inherited ModelNumber, the GUN and BARREL nodes follow barrelTrans, and then one child
 * under Effect whose name ends in the same number follows too. Each OnFire with a live muzzle
 * plays a particle effect and sound.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseSuperCannonHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
    {

        public VirtualBarrel VirtualBarrel { get; private set; }

        public AAGunControl Control { get; private set; }

        private void Awake()
        {
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            Control = GetComponent<AAGunControl>();
        }

        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            FollowVirtualBarrel();
            // EffectFollow runs even when the ModelLoader or its model is null, because it
            // searches this object's own Effect child rather than the model.
            EffectFollow();
        }

        private void UpdateVirtualBarrel()
        {
            // ModelNumber comes from the base class, so unlike the sibling keepers no name parsing
            // happens here.
            VirtualBarrel.SetBarrelModel(ModelNumber);
        }

        private void FollowVirtualBarrel()
        {
            if (ModelLoader != null && ModelLoader.NormalModel != null)
            {
                UpdateVirtualBarrel();

                var gun = ModelLoader.NormalModel.Find("GUN");
                if (gun != null)
                {
                    //炮塔旋转
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.barrelTrans);

                    //炮口旋转
                    var barrel = gun.Find("BARREL");
                    if (barrel != null)
                    {
                        // The barrel uses the same barrelTrans that the turret follows.
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.barrelTrans);
                    }
                }
            }
        }
        /// <summary>
        /// Matches effect children to the current model by the last character of their names. For
        /// example, with ModelNumber 2, a child whose name ends in '2' is bound. Only the first
        /// match gets a FollowRotation, and any child whose name does not end in a digit makes
        /// int.Parse throw before it is compared.
        /// </summary>
        private void EffectFollow()
        {
            // Searched under this object's transform, not under the loaded model.
            var effect = transform.Find("Effect");
            if (effect != null)
            {
                foreach (Transform item in effect)
                {
                    string ItemName = item.name;
                    int sectorID = int.Parse(ItemName.Substring(ItemName.Length - 1));
                    if (sectorID== ModelNumber)
                    {
                        item.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.barrelTrans);
                        break;
                    }
                }
            }
        }
        public override void OnFire(Transform muzzle)
        {
            if (!muzzle)
            {
                return;
            }

            // Unlike the guard gun, every call with a live muzzle plays the effect.
            PlayFireEffect(muzzle.position, muzzle.rotation);
        }

        private void PlayFireEffect(Vector3 muzzlePos, Quaternion rotation)
        {
            WorldParticleUnitMgr.Play("巨加开火", muzzlePos, rotation);
            UnitsAudioHelper.PlayClip("AirbaseSuperCannonFire", muzzlePos);
        }
    }
}
