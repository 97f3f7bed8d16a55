/*
 * A laser facility that ties its model to a VirtualBarrel. After the base model load, it finds the
 * VirtualBarrel child and sets the barrel model from the model name's last digit. It makes GUN
 * follow the turret transform and GUN/BARREL follow the barrel transform, and plays muzzle
 * particles on fire.
 */
using UnityEngine;

namespace Dravinix
{
    public class LaserHierarchyKeeper : AirBaseFacilityHierarchyKeeper,IVirtualBarrelKeeper
    {
        public VirtualBarrel VirtualBarrel { get;private set; }


        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            FollowVirtualBarrel();
        }

        /// <summary>
        /// int.Parse throws if the model name does not end in a digit. For example, "X1" selects
        /// barrel model 1.
        /// </summary>
        void UpdateVirtualBarrel()
        {
            var name = ModelLoader.NormalModel.name;
            var index = int.Parse(name.Substring(name.Length - 1, 1));
            VirtualBarrel.SetBarrelModel(index);
        }
        
        void FollowVirtualBarrel()
        {
            // Runs only when a model was loaded. A missing GUN or BARREL node just skips that
            // follow step.
            if (ModelLoader && ModelLoader.NormalModel)
            {
                UpdateVirtualBarrel();
                var gun = ModelLoader.NormalModel.Find("GUN");
                if (gun)
                {
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.turretTrans);
                    var barrel = gun.Find("BARREL");
                    if (barrel)
                    {
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.barrelTrans);
                    }
                }
            }
        }

        public override void OnFire(Transform muzzle)
        {
            // A null muzzle plays no fire effect.
            if (!muzzle) return;
            PlayFireEffect(muzzle.position, muzzle.rotation);
        }

        private void PlayFireEffect(Vector3 muzzlePos, Quaternion rotation)
        {
            WorldParticleUnitMgr.Play("激光开火", muzzlePos, rotation);
        }
        public override void Die()
        {
            // Adds the AAGun_exp sound on top of the base facility death sequence.
            base.Die();
            UnitsAudioHelper.PlayClip("AAGun_exp", Model.position);
        }


    }
}
