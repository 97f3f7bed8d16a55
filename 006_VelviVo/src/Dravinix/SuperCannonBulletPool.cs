/*
 * Holds a pool of super cannon bullets, fifteen created up front, under a root parked 5000 units
 * along +Z; the static CreatePooled and DestroyPooled reach the pool through Inst.
 */
using Pool;
using UnityEngine;

namespace Dravinix
{
    public class SuperCannonBulletPool : MonoSingletonAC<SuperCannonBulletPool>
    {
        private ObjectPool<SuperCannonBulletMove> _pool;
        protected override void Construct() 
        {
            _pool = new ObjectPool<SuperCannonBulletMove>(Loader.SuperCannonBulletLoader(), transform);
            name = GetType().Name;
            _pool.PreInstantiate(15);
        }
        protected override void Release()
        {
            _pool?.Release();
        }

        private void Start()
        {
            transform.position = Vector3.forward * 5000;
        }

        public static BulletMove CreatePooled(Vector3 position,Quaternion rotation)
        {
            // Gives null when the pool has not been built.
            return Inst._pool?.Instantiate(position, rotation);
        }

        public static void DestroyPooled(SuperCannonBulletMove bulletMove)
        {
            // Falls back to destroying the bullet's GameObject when there is no pool to recycle
            // into.
            if (Inst._pool != null)
            {
                Inst._pool.Recycle(bulletMove);
            }
            else
            {
                Destroy(bulletMove.gameObject);
            }
        }
        
        
    }
}
