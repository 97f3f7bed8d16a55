/*
 * A cloud-bomb facility that ties its model to a VirtualBarrel. After the base model load, it
 * finds the VirtualBarrel child and sets the barrel model from the model name's last digit. It
 * then makes the model's GUN node and its BARREL child follow the barrel transform, and it plays
 * muzzle particles and sound on fire.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseCloudBombHierarchyKeeper : AirBaseFacilityHierarchyKeeper,IVirtualBarrelKeeper
    {
        public VirtualBarrel VirtualBarrel { get;private set; }

        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            FollowVirtualBarrel();
        }

        /// <summary>
        /// Unlike the base class's TryParse, int.Parse throws when the last character of the name
        /// is not a digit. A model named "X2", for example, selects barrel model 2.
        /// </summary>
        void UpdateVirtualBarrel()
        {
            var name = ModelLoader.NormalModel.name;
            var index = int.Parse(name.Substring(name.Length - 1, 1));
            VirtualBarrel.SetBarrelModel(index);
        }
        
        /// <summary>
        /// Runs only when a model was loaded. A missing GUN or BARREL node just skips that follow
        /// step.
        /// </summary>
        void FollowVirtualBarrel()
        {
            if (ModelLoader && ModelLoader.NormalModel)
            {
                UpdateVirtualBarrel();
                var gun = ModelLoader.NormalModel.Find("GUN");
                if (gun)
                {
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.barrelTrans);
                    var barrel = gun.Find("BARREL");
                    if (barrel)
                    {
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.barrelTrans);
                    }
                }
            }
        }

        /// <summary>
        /// A null muzzle plays no fire effect.
        /// </summary>
        public override void OnFire(Transform muzzle)
        {
            if (!muzzle) return;
            PlayFireEffect(muzzle.position,muzzle.rotation);
        }
        private void PlayFireEffect(Vector3 muzzlePos,Quaternion rotation)
        {
            WorldParticleUnitMgr.Play("云爆弹开火",muzzlePos,rotation);
            UnitsAudioHelper.PlayClip("AirbaseCloudBombFire", muzzlePos);
        }

        public override void Die()
        {
            // Adds the AAGun_exp sound on top of the base facility death sequence.
            base.Die();
            UnitsAudioHelper.PlayClip("AAGun_exp", Model.position);
        }


    }
}
