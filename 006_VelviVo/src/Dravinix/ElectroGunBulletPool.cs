/*
 * Holds a pool of electro gun bullets, five created up front, under a root parked 5000 units along
 * +Z; the static CreatePooled and DestroyPooled reach the pool through Inst.
 */
using Pool;
using UnityEngine;

namespace Dravinix
{
    public class ElectroGunBulletPool : MonoSingletonAC<ElectroGunBulletPool>
    {
        private ObjectPool<ElectroGunBulletMove> _pool;
        protected override void Construct() 
        {
            _pool = new ObjectPool<ElectroGunBulletMove>(Loader.ElectroGunBulletLoader(),transform);
            name = GetType().Name;
            _pool.PreInstantiate(5);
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

        public static void DestroyPooled(ElectroGunBulletMove bulletMove)
        {
            // Without a pool, the bullet is destroyed instead of recycled.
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
