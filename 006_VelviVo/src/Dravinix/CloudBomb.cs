/*
 * Drives one pooled area bomb through two phases. InitBullet sets the flight time from the
 * distance to the target and the time at which the bomb ends. Update moves the bomb forward until
 * that flight time runs out or a trigger hit calls Explode, which hides the model, starts the
 * smoke effect and registers the bomb with CloudBombPool. During the smoke phase, in airbase mode,
 * the master client damages enemy units in range at a fixed interval. Once the end time passes,
 * Destroy stops the smoke and hands the bomb back to the pool.
 */
using Photon.Pun;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class CloudBomb : MonoBehaviour
    {
        private readonly CloudBombDamageData _damageData = new CloudBombDamageData();

        public BoxCollider MyCollider;

        public GameObject Model;

        private float _flyTime;

        private CloudBombProperty _bombProperty;

        private short _fireId;

        /// <summary>
        /// 攻击者
        /// </summary>
        private UnitManager _attacker;

        /// <summary>
        /// 是否为机场首脑模式（用于优化计算）
        /// </summary>
        private bool _isAirbaseMode;

        private bool _isReleasingSmoke;

        /// <summary>
        /// Unscaled realtime after which Update ends the bomb, whichever phase it is in.
        /// </summary>
        private float _smokeEndTime;

        private float _lastDamageTime;

        private WorldParticleUnit smokeParticle = null;

        private void Update()
        {
            // Every client moves the bomb and checks its lifetime. Only the master client applies
            // damage.
            var isMaster = PhotonNetwork.IsMasterClient;
            
            var nowTime = Time.realtimeSinceStartup;
            // This check comes first, so it also ends a bomb that is still in flight.
            if (nowTime > _smokeEndTime)
            {
                Destroy();
                return;
            }
            if (_isReleasingSmoke)
            {
                //机场烟雾存在阶段检测伤害
                if (isMaster)
                    CheckDamageInFrame(nowTime);
            }
            else
            {
                //飞行阶段
                _flyTime -= Time.deltaTime;
                if (_flyTime <= 0)
                {
                    Explode();
                }
                else
                {
                    //前进
                    transform.Translate(0f, 0f, _bombProperty.Speed * Time.deltaTime);
                }
            }
        }
        
        /// <summary>
        /// 烟雾存在阶段检测伤害
        /// </summary>
        private void CheckDamageInFrame(float nowTime)
        {
            // Damage passes run only in airbase mode and only while the attacker's current Action
            // is a CloudBombAction.
            if (!_isAirbaseMode)
                return;
            
            if (_attacker == null)
                return;

            if (!(_attacker.Action is CloudBombAction))
            {
                return;
            }

            //检测伤害
            if (nowTime < (_lastDamageTime + AirbaseFacilityUtils.CloudBombDamageInterval))
                return;
            
            // With an interval of 1 and a last pass at 10.0, a check at 10.6 has already returned
            // above and one at 11.0 reaches here; each unit of another camp in range gets one
            // ApplyDamage call per pass.
            var units = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
            foreach (var unit in units)
            {
                if (unit.Camp != _attacker.Camp)
                {
                    var unitPos = unit.transform.position;
                    var inRange = InDamageRange(unitPos);
                    if (inRange)
                    {
                        ApplyDamage(unit);
                    }
                }
            }
            
            //更新最近一次伤害时间
            _lastDamageTime = nowTime;
        }

        /// <summary>
        /// Compares squared distances, so no square root is needed, and the edge counts as inside:
        /// with RangeSqr 100, a point at offset (6, 0, 8) has squared distance 100 and is in range.
        /// </summary>
        public bool InDamageRange(Vector3 pos)
        {
            var bombPos = transform.position;
            return (pos - bombPos).sqrMagnitude <= _bombProperty.RangeSqr;
        }

        private void OnTriggerEnter(Collider col)
        {
            if (BattleManager.IsGameOver) return;
            
            // The collider is enabled only when InitBullet gets isLocal, so only that copy
            // explodes on contact; colliders in the attacker's own hierarchy and on the weapon
            // layer are ignored.
            if (_attacker && _attacker.Keeper && 
                col.transform.root == _attacker.Keeper.transform.root)
            {
                //忽略发射者本身的体积碰撞
                return;
            }

            if (col.gameObject.layer == LayerMgr.Layer_Weapon)
                return;
            
            Explode();
        }

        /// <summary>
        /// One CloudBombDamageData instance is refilled for each target, with the bomb's position
        /// as the explosion center, and passed to MsgBridge.ApplyDamage.
        /// </summary>
        private void ApplyDamage(UnitManager targetUnitManager)
        {
            var damage = GetDamage();
            _damageData.Damage = damage;
            _damageData.HashCode = targetUnitManager.HashCode;
            _damageData.AttackerHashCode = _attacker.HashCode;
            _damageData.ExplodeCenter = transform.position;
            _damageData.ClientTime = Time.realtimeSinceStartup;
            _damageData.FireId = _fireId;
            
            Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
        }

        private void Explode()
        {
            if (Model)
            {
                // 隐藏子弹 等烟雾消失后再销毁
                Model.SetActive(false);
            }

            var pos = transform.position;
            UnitsAudioHelper.PlayClip("CloudBombExplode", pos);
            
            // 停止组件中的烟雾
            StopSmoke();
            
            // 获取特效开始烟雾
            smokeParticle = WorldParticleUnitMgr.Play(
                "云爆弹击中爆炸", pos, Quaternion.identity, Vector3.one * 1.25f);
           
            // 进入烟雾释放阶段
            _isReleasingSmoke = true;
            
            // Registering here lets CloudBombPool.IsInAnyCloudBombDamageRange include this bomb
            // until DestroyPooled removes it.
            MonoSingletonAC<CloudBombPool>.Inst.StartDamage(this);
        }

        // 烟雾释放后开始销毁处理
        private void Destroy()
        {
            StopSmoke();
            MonoSingletonAC<CloudBombPool>.Inst.DestroyPooled(this, false);
        }
        
        private void OnDestroy()
        {
            StopSmoke();
            // When the object is destroyed outright, the pool, if it still exists, drops the bomb
            // from its damage set and destroys the GameObject rather than recycling it.
            if (MonoSingletonAC<CloudBombPool>.Exist())
            {
                MonoSingletonAC<CloudBombPool>.Inst.DestroyPooled(this, true);
            }
        }
        
        private void StopSmoke()
        {
            smokeParticle?.StopAndRecycle();
            smokeParticle = null;
        }

        private float GetDamage()
        {
            return _bombProperty.Damage;
        }

        /// <summary>
        /// Flight time is distance over speed, and the end time adds StayTime to it: with a target
        /// 60 away, Speed 20 and StayTime 5, _flyTime is 3 and the bomb ends 8 seconds after this
        /// call.
        /// </summary>
        public void InitBullet(UnitManager attacker, CloudBombProperty bombProperty, Vector3 targetPos, short fireId, bool isLocal)
        {
            _bombProperty = bombProperty;
            MyCollider.enabled = isLocal;
            _attacker = attacker;
            _fireId = fireId;
            MyCollider.size = Vector3.one * bombProperty.ColliderSize;
            _flyTime = Vector3.Distance(targetPos, transform.position) / bombProperty.Speed;
            
            _isAirbaseMode = BattleContext.GameMode == GameMode.Airbase;
            
            if (Model)
            {
                Model.SetActive(true);
            }

            _isReleasingSmoke = false;
            _smokeEndTime = Time.realtimeSinceStartup + (float)_bombProperty.StayTime + _flyTime;
        }
    }
}
