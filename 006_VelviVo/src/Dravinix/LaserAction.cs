/*
 * Drives a stationary laser facility that finds, tracks and fires at enemy units. Only the master
 * client runs Update. Every three seconds it drops a target hidden behind terrain; while a target
 * is tracked it aims and fires once the reload time has passed, and otherwise it searches for the
 * nearest visible, unobstructed enemy. Each shot is sent through the message bridge with an
 * incrementing fire id and drawn locally through one reused laser object. LaserFire(LaserFireData)
 * draws shots received from elsewhere.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Dravinix
{
    public class LaserAction : AirBaseFacilityAction, ILaserMirrorAction
    {
        /// <summary>
        /// A raycast buffer shared by all instances. HasObstacle only needs to know whether
        /// anything was hit, so a small buffer is enough.
        /// </summary>
        private static readonly RaycastHit[] RaycastHits = new RaycastHit[5];
        public UnitManager curTarget;
        public VirtualBarrel VirtualBarrel = null;
        public float _lastFireTime;
        public short _lastLaserFireId;
        public LaserProperty LaserProperty;
        private LaserFireData _laserFireData;
        public bool DamageAddByAttackSupporter;
        /// <summary>
        /// The last flag value passed to the keeper, so the keeper is notified only when the flag
        /// changes.
        /// </summary>
        private bool _preAddDamageByAS;
        
        private float _lastCheckTime;
        
        private Laser _laser = null;

        public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
        {
            base.InitUnitAction(parameters, unitManager);
            
            UpdateUnitAction(parameters);
            
            // Awake turned Update off, and it is turned on only here, so no search or firing runs
            // before the properties are set.
            enabled = true;

            var virtualbarrelKeeper = Keeper as IVirtualBarrelKeeper;
            if (virtualbarrelKeeper != null)
            {
                VirtualBarrel = virtualbarrelKeeper.VirtualBarrel;
            }
        }
        
        public override void UpdateUnitAction(IDictionary<byte, object> parameters)
        {
            base.UpdateUnitAction(parameters);
            // The fire data is created once, on the first update that carries laser properties,
            // and is then reused for every shot.
            if (parameters.ContainsKey((byte)ParameterKey.LaserProp))
            {
                LaserProperty= parameters.Get<LaserProperty>( (byte)ParameterKey.LaserProp);
                if (_laserFireData == null)
                {
                    _laserFireData = new LaserFireData()
                    {
                        HashCode = this.HashCode
                    };
                }
            }
            // The flag defaults to false when its key is missing, and that default can also
            // trigger a change notification.
            DamageAddByAttackSupporter = parameters.Get((byte)ParameterKey.DamageAddByAttackSupporter, false);
            if (_preAddDamageByAS != DamageAddByAttackSupporter)
            {
               var keeper= Keeper as AirBaseFacilityHierarchyKeeper;
               if (keeper != null)
               {
                   keeper.OnDamageByAttackSupporter(DamageAddByAttackSupporter);
               }
               _preAddDamageByAS = DamageAddByAttackSupporter;
            }
        }

        public override float GetSpeed()
        {
            return 0;
        }
        
        public override void Die()
        {
            base.Die();
            if (_laser != null)
            {
               Destroy(_laser.gameObject);
            }
        }
        protected void Awake()
        {
            enabled = false;
        }

        public void Update()
        {
            if (!PhotonNetwork.IsMasterClient)
            {
                return;       
            }
            if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
                return;        
            if (!IsAlive)
            {
                return;
            }
        
            // The obstacle check is limited to once every three seconds of scaled game time.
            if (Time.time - _lastCheckTime > 3)
            {
                CheckObstacleBetweenTarget();
                _lastCheckTime = Time.time;
            }
        
            // Fire timing uses unscaled real time. With the last shot at t=10, the target is
            // cleared between t=12 and t=12.1 so a fresh search runs. From t=12.1 the beam is
            // hidden each frame until a new shot resets _lastFireTime.
            var time = Time.realtimeSinceStartup;
            if (_lastFireTime + 2.1f <= time)
            {
                StopFire();
            }
            else if (_lastFireTime + 2f <= time)
            {
                curTarget = null;
            }

            // A target whose object has been deactivated is dropped, and a replacement is searched
            // for in the same frame.
            if(curTarget !=null && curTarget.gameObject.activeSelf)
            {
                AimTarget();
                LaserFire();
                return;
            }
        
            curTarget = null;
            SearchTarget();
        }
        
        private void AimTarget()
        {
            var targetModelPos = curTarget.Keeper.Model.position;
            // Range is tested as a squared distance from the muzzle against DistanceSqr, which
            // avoids a square root. An out-of-range target is cleared.
            var distanceSqr = Vector3.SqrMagnitude(VirtualBarrel.muzzleTrans.position - targetModelPos);

            if (distanceSqr <= LaserProperty.DistanceSqr)
            {
                VirtualBarrel.AimAtTargetPos(targetModelPos);
            }
            else
            {
                curTarget = null;
            }
        }
        
        private void CheckObstacleBetweenTarget()
        {
            var hasObstacle = false;
            if (curTarget != null)
            {
                hasObstacle = HasObstacle(curTarget.transform);  
            }

            if (hasObstacle)
            {
                curTarget = null;
            }
        }

        /// <summary>
        /// Skips units of the same camp, units outside the barrel's view and units behind terrain,
        /// then keeps the one with the smallest squared distance. curTarget stays null if no unit
        /// qualifies.
        /// </summary>
        private void SearchTarget()
        {
            var allUnits = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
            if (allUnits == null)
            {
                return;       
            }
            float curMinDistance = float.MaxValue;
            foreach (var u in allUnits)
            {
                if (UnitManager.Camp == u.Camp)
                {
                    continue;
                }
                if (!VirtualBarrel.IsInView(u.transform.position))
                {
                    continue;
                }
                var targetTransform = u.Keeper.Root;
                if (HasObstacle(targetTransform))
                {
                    continue;
                }
                var distanceSqr = Vector3.SqrMagnitude(targetTransform.position - transform.position);
                if (distanceSqr < curMinDistance)
                {
                    curMinDistance = distanceSqr;
                    curTarget = u;
                }
            }
        }
        
        private void LaserFire()
        {
            // Returns until ReloadTime has passed since the last shot, or if AimTarget cleared the
            // target earlier in this frame.
            if (_lastFireTime + LaserProperty.ReloadTime > Time.realtimeSinceStartup || curTarget == null)
            {
                return;
            }
            var targetModelPos = curTarget.Keeper.Model.position;
            VirtualBarrel.AimAtTargetPos(targetModelPos);
            
            // The short id increases by one per shot; in an unchecked context it wraps from 32767
            // to -32768.
            _lastLaserFireId++;
            _laserFireData.FireId = _lastLaserFireId;
            _laserFireData.ClientTime =  Time.realtimeSinceStartup;
            _laserFireData.TargetPos = curTarget.transform.position;
            // The shot is sent before the local beam is drawn, and both use the same fire id.
            Game.CloudContainer.MsgBridge.LaserFire(_laserFireData);
            _lastFireTime = Time.realtimeSinceStartup;
            Fire(targetModelPos);
        }

        private void StopFire()
        {
            if (_laser != null && _laser.gameObject.activeSelf)
            {
                _laser.gameObject.SetActive(false);
                _laser.StopShot();
            }
        }

        private void Fire(Vector3 targetPos)
        {
            var laserFireTrans = VirtualBarrel.muzzleTrans;
            // The first shot creates the laser through LaserFire_Base. Later shots reuse it,
            // updating only its id and target.
            if (_laser == null)
            {
                  _laser = LaserFire_Base(_lastLaserFireId, targetPos,LaserProperty,VirtualBarrel,
                    laserFireTrans.position, laserFireTrans.rotation);
            }
            else
            {
                _laser.FireId = _lastLaserFireId;
                _laser.Fire(UnitManager, targetPos, VirtualBarrel, LaserProperty.Distance);
            }
            _laser.gameObject.SetActive(true);
            var keeper = Keeper as LaserHierarchyKeeper;
            if (keeper != null)
            {
                keeper.OnFire(laserFireTrans);
            }
        }
      
        private bool HasObstacle(Transform targetTrans)
        {
            // A missing transform is treated as blocked, so that unit is neither chosen nor kept.
            if (targetTrans == null)
            {
                return true;
            }
            
            var fromPos = transform.position;
            var diff = targetTrans.position - fromPos;
            var distance = diff.magnitude;
            var ray = new Ray(fromPos, diff);
            var mask = LayerMgr.LayerMask_Terrain;
            // Only terrain layers block, and triggers are ignored. The ray stops at the target's
            // distance, so terrain behind the target does not count.
            var hitCount = Physics.RaycastNonAlloc(ray, RaycastHits, distance, mask, QueryTriggerInteraction.Ignore);
            return hitCount >= 1;
        }
        
        public void LaserFire(LaserFireData data)
        {
            var laserFireTrans = VirtualBarrel.muzzleTrans;
            _lastLaserFireId = data.FireId;
            // Draws a received shot: it adopts that shot's fire id and creates a beam through
            // LaserFire_Base without storing it in _laser.
            LaserFire_Base(_lastLaserFireId, data.TargetPos, LaserProperty, VirtualBarrel, laserFireTrans.position,
                laserFireTrans.rotation);
        }
        
        /// <summary>
        /// Destroys the reused beam along with this component, just as Die does when the unit dies.
        /// </summary>
        private void OnDestroy()
        {
            if (_laser != null)
            {
                Destroy(_laser.gameObject);
            }
        }
    }
}
