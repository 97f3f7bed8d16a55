/*
 * Drives the gun of an airbase drone-hive facility. Awake caches the child VirtualBarrel and the
 * AAGunControl on this object. Once the model loads, the model's GUN and BARREL nodes are bound to
 * follow the virtual barrel's transform. Every frame, Update aims the virtual barrel at the player
 * unit, and the visible parts then rotate through their FollowRotation components. OnFire flips a
 * flag on each call and plays sound only on every other call.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseDronesHiveHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
    {

        public VirtualBarrel VirtualBarrel { get; private set; }

        public AAGunControl Control { get; private set; }

        private AirbaseDronesHiveModel _dronesHiveModel;

        public AirbaseDronesHiveModel DronesHiveModel
        {
            get
            {
                // Lazily finds the model component in the children and caches it. If none exists
                // the result stays null, so each later access searches again.
                return _dronesHiveModel ?? (_dronesHiveModel = GetComponentInChildren<AirbaseDronesHiveModel>());
            }
        }

        /// <summary>
        /// Both lookups must succeed before Update or OnModelLoaded run, because both use
        /// VirtualBarrel without a null check.
        /// </summary>
        private void Awake()
        {
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
            Control = GetComponent<AAGunControl>();
        }

        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();
            FollowVirtualBarrel();
        }

        private void Update()
        {
            // The player unit may be absent, for example before spawning or after death. In that
            // case the virtual barrel keeps its last aim.
            UnitManager player = BattlefieldUnitsMgr.Inst.PlayerUnitManager;
            if (player != null)
            {
                VirtualBarrel.AimAtTargetPos(player.transform.position);
            }
        }


        private void UpdateVirtualBarrel()
        {
            var model = ModelLoader.NormalModel;
            string modelName = model.name;
            // Uses the last character of the loaded model's name as the sector ID, so a name
            // ending in '3' selects barrel model 3. int.Parse throws FormatException if that
            // character is not a digit.
            int sectorID = int.Parse(modelName[modelName.Length - 1].ToString());
            
            VirtualBarrel.SetBarrelModel(sectorID);
        }

        private void FollowVirtualBarrel()
        {
            // Without a loaded normal model there is nothing to bind, so the barrel model and the
            // follow setup are both skipped.
            if (ModelLoader != null && ModelLoader.NormalModel != null)
            {
                UpdateVirtualBarrel();

                // Only a child named exactly GUN, and a BARREL child under it, are bound. A model
                // lacking either keeps those parts still.
                var gun = ModelLoader.NormalModel.Find("GUN");
                // Both the turret and the barrel follow the same barrelTrans. They differ only in
                // calling SetTurretFollow versus SetBarrelFollow on FollowRotation.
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
            // The implicit bool conversion of a Unity object treats a destroyed transform as
            // missing, just like null.
            if (!muzzle)
            {
                return;
            }

            // _fireFlag starts false, so calls 1, 3, 5 play the sound and calls 2, 4, 6 are
            // silent.
            if (!_fireFlag)
            {
                PlayFireEffect(muzzle.position, muzzle.rotation);
            }

            _fireFlag = !_fireFlag;

        }

        private bool _fireFlag;

        private void PlayFireEffect(Vector3 position, Quaternion rotation)
        {
            UnitsAudioHelper.PlayClip("AirbaseGuardGunFire", position);
        }
    }
}
