/*
 * Unity components for airbase defence facilities that react to the base class's model-loaded hook
 * and to muzzle fire. Awake caches a VirtualBarrel found among the object's children and the
 * sibling control component. After the base handling, OnModelLoaded binds the loaded model to the
 * virtual barrel. Depending on the keeper, it picks a barrel model from a digit in the model's
 * name and attaches FollowRotation to the child transforms GUN and GUN/BARREL so they turn with
 * the virtual barrel. OnFire plays sound and particle effects at the muzzle, and two keepers also
 * play an explosion clip on Die.
 */
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// Gun variant: the barrel model index comes from the fourth character of the model name, and
    /// firing plays both a particle effect and an audio clip at the muzzle.
    /// </summary>
    public class AirbaseAntiAirGunHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
    {
        public VirtualBarrel VirtualBarrel { get; private set; }
        public AAGunControl Control { get; private set; }
        
        /// <summary>
        /// Both lookups run in Awake, before any model load, so FollowVirtualBarrel relies on a
        /// VirtualBarrel existing on this object or a child.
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

        private void UpdateVirtualBarrel()
        {
            // Reads the single character at index 3 of the model name as the index; e.g. a name
            // such as "xyz2_a" gives 2. int.Parse throws if that character is not a digit, and
            // Substring throws if the name is shorter than four characters.
            var modelIndex = int.Parse(ModelLoader.NormalModel.name.Substring(3, 1));
            VirtualBarrel.SetBarrelModel(modelIndex);
        }
        
        private void FollowVirtualBarrel()
        {
            // Unity's bool conversion makes this skip both a missing ModelLoader and a destroyed
            // or unassigned NormalModel, so nothing is bound until a model exists.
            if (ModelLoader && ModelLoader.NormalModel)
            {
                UpdateVirtualBarrel();
                
                // Transform.Find with a plain name searches direct children only, so GUN must sit
                // directly under the model root and BARREL directly under GUN.
                var gun = ModelLoader.NormalModel.Find("GUN");
                if (gun)
                {
                    // Turret and barrel follow the same barrelTrans but in different modes,
                    // SetTurretFollow for GUN and SetBarrelFollow for BARREL.
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.barrelTrans);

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
            // A destroyed or null muzzle fails Unity's bool check, so no effect or sound plays.
            if (!muzzle)
            {
                return;
            }

            PlayFireEffect(muzzle.position, muzzle.rotation);
        }
        
        private void PlayFireEffect(Vector3 position, Quaternion rotation)
        {
            // The particle key and the clip name are passed as-is as lookup keys to the effect and
            // audio managers.
            WorldParticleUnitMgr.Play("防空炮开火", position, rotation);
            UnitsAudioHelper.PlayClip("AirbaseAAGunFire", position);
        }
    }
    
    /// <summary>
    /// Missile launcher variant: same GUN/BARREL binding as the gun keeper, but the barrel model
    /// index is the last character of the model name, and firing plays the missile sound before the
    /// launch particle.
    /// </summary>
    public class AirbaseAntiAirMissileHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAMissileHierarchyKeeper
    {
        public VirtualBarrel VirtualBarrel { get; private set; }
        public AAMissileControl Control { get; private set; }

        private void Awake()
        {
            Control = GetComponent<AAMissileControl>();
            
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
        }
        
        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();

            FollowVirtualBarrel();
        }
        
        private void UpdateVirtualBarrel()
        {
            var name = ModelLoader.NormalModel.name; 
            // Takes the last character, e.g. a name ending in "_3" gives 3; an empty name makes
            // Substring throw, and a non-digit last character makes int.Parse throw.
            var modelIndex = int.Parse(name.Substring(name.Length - 1, 1));
            VirtualBarrel.SetBarrelModel(modelIndex);
        }
        
        private void FollowVirtualBarrel()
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

        public override void OnFire(Transform muzzle)
        {
            if (!muzzle)
            {
                return;
            }

            // The position is read once and shared by the clip and the particle effect.
            var position = muzzle.position;
            UnitsAudioHelper.PlayClip("AirbaseAAMissileFire", position);
            WorldParticleUnitMgr.Play("AntiAirMissileFire_1", position, muzzle.rotation);
        }
    }

    /// <summary>
    /// Anti-missile variant: only the barrel model index is set from the last character of the
    /// model name, no FollowRotation is attached, and Die adds an explosion clip.
    /// </summary>
    public class AirbaseAntiMissileSystemHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAMissileHierarchyKeeper
    {
        public VirtualBarrel VirtualBarrel { get; private set; }
        public AAMissileControl Control { get; private set; }

        private void Awake()
        {
            Control = GetComponent<AAMissileControl>();

            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
        }
        
        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();

            FollowVirtualBarrel();
        }

        private void UpdateVirtualBarrel()
        {
            var name = ModelLoader.NormalModel.name;
            var modelIndex = int.Parse(name.Substring(name.Length - 1, 1));
            VirtualBarrel.SetBarrelModel(modelIndex);
        }

        private void FollowVirtualBarrel()
        {
            if (ModelLoader && ModelLoader.NormalModel)
            {
                UpdateVirtualBarrel();
            }
        }

        public override void OnFire(Transform muzzle)
        {
            if (!muzzle)
            {
                return;
            }

            var position = muzzle.position;
            UnitsAudioHelper.PlayClip("AirbaseAAMissileFire", position);
            WorldParticleUnitMgr.Play("AntiAirMissileFire_1", position, muzzle.rotation);
        }

        public override void Die()
        {
            // base.Die runs first, and the clip then reads Model.position, so Model must still be
            // valid after the base call.
            base.Die();
            UnitsAudioHelper.PlayClip("AAMissile_exp", Model.position);            
        }
    }

    /// <summary>
    /// Bomb variant: no barrel model index is read from the name, the followers track
    /// VirtualBarrel.transform itself instead of barrelTrans, and firing plays only an audio clip.
    /// </summary>
    public class AirbaseBombHierarchyKeeper : AirBaseFacilityHierarchyKeeper, IAAMissileHierarchyKeeper
    {
        public VirtualBarrel VirtualBarrel { get; private set; }
        public AAMissileControl Control { get; private set; }

        private void Awake()
        {
            Control = GetComponent<AAMissileControl>();
            
            VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
        }
        
        protected override void OnModelLoaded()
        {
            base.OnModelLoaded();

            FollowVirtualBarrel();
        }

        private void FollowVirtualBarrel()
        {
            if (ModelLoader && ModelLoader.NormalModel)
            {
                var gun = ModelLoader.NormalModel.Find("GUN");
                if (gun)
                {
                    gun.gameObject.GetOrAddComponent<FollowRotation>().SetTurretFollow(VirtualBarrel.transform);

                    var barrel = gun.Find("BARREL");
                    if (barrel)
                    {
                        barrel.gameObject.GetOrAddComponent<FollowRotation>().SetBarrelFollow(VirtualBarrel.transform);
                        // The virtual barrel is moved to the visible BARREL's position only when
                        // BARREL exists, so the rotation origin matches the model; with no GUN or
                        // BARREL it keeps its own position.
                        VirtualBarrel.transform.position = barrel.transform.position;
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

            var position = muzzle.position;
            UnitsAudioHelper.PlayClip("AirbaseBombFire", position);
        }
        
        public override void Die()
        {
            base.Die();
            UnitsAudioHelper.PlayClip("AAMissile_exp", Model.position);
        }
    }
    
    /// <summary>
    /// The center facility keeps the base-class behaviour with nothing added.
    /// </summary>
    public class AirbaseCenterHierarchyKeeper : AirBaseFacilityHierarchyKeeper
    {
    }
}
