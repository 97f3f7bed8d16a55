/*
 * Binds an airbase electro-gun facility's model to its virtual barrel. After the model loads, it
 * looks up the VirtualBarrel and AAGunControl and picks the barrel model from the last character
 * of the model name. The GUN node then follows the virtual turret transform, and the BARREL node
 * follows the virtual barrel transform. Each OnFire with a live muzzle plays a particle effect and
 * a sound there, and Die adds an explosion sound.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseElectroGunHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
    {

        public VirtualBarrel VirtualBarrel { get; private set; }

        public AAGunControl Control { get; private set; }

        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            // These lookups happen here rather than in Awake. VirtualBarrel and Control therefore
            // stay null until the model has loaded at least once.
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            Control = GetComponent<AAGunControl>();
            FollowVirtualBarrel();
        }

        private void UpdateVirtualBarrel()
        {
            var model = ModelLoader.NormalModel;
            string modelName = model.name;
            // Takes the final character as the model number, so a name ending in '4' gives 4. An
            // empty name makes Substring throw, and a non-digit makes int.Parse throw.
            string modelNumber = modelName.Substring(modelName.Length - 1, 1);
            VirtualBarrel.SetBarrelModel(int.Parse(modelNumber));
        }

        private void FollowVirtualBarrel()
        {
            if (ModelLoader != null && ModelLoader.NormalModel != null)
            {
                UpdateVirtualBarrel();

                var gun = ModelLoader.NormalModel.Find("GUN");
                // In this keeper the turret follows turretTrans while the barrel follows
                // barrelTrans, so the two parts track two separate transforms.
                if (gun != null)
                {
                    //炮塔旋转
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.turretTrans);

                    //炮口旋转
                    var barrel = gun.Find("BARREL");
                    if (barrel != null)
                    {
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.barrelTrans);
                    }
                }
            }
        }

        public override void Die()
        {
            base.Die();
            // Runs after the base death handling and uses Model's position at that moment.
            UnitsAudioHelper.PlayClip("AAGun_exp", Model.position);
        }

        public override void OnFire(Transform muzzle)
        {
            // A destroyed muzzle transform also counts as missing here through Unity's bool
            // conversion.
            if (!muzzle)
            {
                return;
            }

            PlayFireEffect(muzzle.position, muzzle.rotation);
        }



        private void PlayFireEffect(Vector3 muzzlePos, Quaternion rotation)
        {
            // Both the effect and the sound are positioned at the muzzle, and only the effect uses
            // the rotation.
            WorldParticleUnitMgr.Play("电磁炮开火", muzzlePos, rotation);
            UnitsAudioHelper.PlayClip("AirbaseElectroGunFire", muzzlePos);
        }
    }
}
