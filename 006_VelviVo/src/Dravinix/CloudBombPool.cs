/*
 * Keeps a pool of CloudBomb objects and the set of bombs that are in their smoke phase, so other
 * code can ask whether a point lies inside any active cloud. CloudBomb calls StartDamage when it
 * explodes and DestroyPooled when it ends, and DestroyPooled drops the bomb from the set before
 * recycling or destroying it.
 */
using System.Collections.Generic;
using Pool;
using UnityEngine;

namespace Dravinix
{
    public class CloudBombPool : MonoSingletonAC<CloudBombPool>
    {

        readonly HashSet<CloudBomb> _damagingBombs = new HashSet<CloudBomb>();
        
        private ObjectPool<CloudBomb> _pool;
        protected override void Construct() {
            _pool = new ObjectPool<CloudBomb>(Loader.CloudBombBulletLoader(), transform);
            name = GetType().Name;
            _pool.PreInstantiate(3);
        }

        protected override void Release() {
            _damagingBombs.Clear();
            _pool?.Release();
        }

        private void Start() {
            // Parks the pool root 5000 units along +Z.
            transform.position = Vector3.forward * 5000;
        }

        public CloudBomb CreatePooled(Vector3 position, Quaternion rotation) {
            return Inst._pool.Instantiate(position, rotation);
        }

        public void DestroyPooled(CloudBomb bomb, bool isDestroy) {
            Inst._damagingBombs.Remove(bomb);
            
            // isDestroy set, or a missing pool, destroys the GameObject instead of recycling it.
            if (Inst._pool != null && !isDestroy) {
                Inst._pool.Recycle(bomb);
            } else {
                Destroy(bomb.gameObject);
            }
        }
        
        // 添加云爆弹到检测集合
        public void StartDamage(CloudBomb bomb) {
            _damagingBombs.Add(bomb);
        }
        
        // 检测是否在任何云爆弹执行伤害的范围内
        public bool IsInAnyCloudBombDamageRange(Vector3 position) {
            // Returns true at the first bomb whose range holds the point; an empty set gives
            // false.
            if (_damagingBombs != null && _damagingBombs.Count > 0) {
                foreach (var bomb in _damagingBombs) {
                    if (bomb?.InDamageRange(position) == true) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
