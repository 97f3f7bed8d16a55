/*
 * Binds an airbase guard gun's model to its virtual barrel and plays its fire effects. Awake
 * caches the VirtualBarrel and AAGunControl. After the model loads, the barrel model is picked
 * from a fixed position in the model name, and the GUN and BARREL nodes both follow the virtual
 * barrel transform. OnFire alternates on a flag, so the particle effect and sound play on every
 * other shot.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseGuardGunHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
    {

        public VirtualBarrel VirtualBarrel { get; private set; }

        public AAGunControl Control { get; private set; }

        private void Awake()
        {
            // Filled once here, so FollowVirtualBarrel can use VirtualBarrel whenever the model
            // loads later.
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            Control = GetComponent<AAGunControl>();
        }

        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            FollowVirtualBarrel();
        }

        private void UpdateVirtualBarrel()
        {
            var model = ModelLoader.NormalModel;
            string modelName = model.name;
            // Reads the single character at index 3, so a name whose fourth character is '2'
            // selects barrel model 2. Names shorter than four characters make Substring throw
            // ArgumentOutOfRangeException.
            string modelNumber = modelName.Substring(3, 1);
            VirtualBarrel.SetBarrelModel(int.Parse(modelNumber));
        }

        private void FollowVirtualBarrel()
        {
            if (ModelLoader != null && ModelLoader.NormalModel != null)
            {
                UpdateVirtualBarrel();

                var gun = ModelLoader.NormalModel.Find("GUN");
                // The turret and barrel are both driven by barrelTrans, through different
                // FollowRotation setup calls.
                if (gun != null)
                {
                    //炮塔旋转
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.barrelTrans);

                    //炮口旋转
                    var barrel = gun.Find("BARREL");
                    if (barrel != null)
                    {
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.barrelTrans);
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

            // fireFlag starts false, so the first call plays the effect and the second only resets
            // the flag.
            if (!fireFlag)
            {
                PlayFireEffect(muzzle.position, muzzle.rotation);
            }

            fireFlag = !fireFlag;

        }

        private bool fireFlag;

        private void PlayFireEffect(Vector3 position, Quaternion rotation)
        {
            // The rotation orients the particle effect, and the sound only needs the position.
            WorldParticleUnitMgr.Play("近防炮开火", position, rotation);
            UnitsAudioHelper.PlayClip("AirbaseGuardGunFire", position);
        }
    }
}
