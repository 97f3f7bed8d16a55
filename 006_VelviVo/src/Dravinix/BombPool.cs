/*
 * Keeps a pool of BombTrace objects, so callers can take and return bombs without instantiating
 * them each time.
 */
using Pool;
using UnityEngine;

namespace Dravinix
{
    public class BombPool : MonoSingletonAC<BombPool>
    {
        private ObjectPool<BombTrace> _pool;

        protected override void Construct()
        {
            name = GetType().Name;
            // Eight bombs are created up front, under the pool's transform.
            _pool = new ObjectPool<BombTrace>(Loader.BombLoader(), transform);
            _pool.PreInstantiate(8);
        }

        protected override void Release()
        {
            _pool?.Release();
        }

        private void Start()
        {
            // The pool object is moved 5000 units forward, so idle pooled bombs sit there.
            transform.position = Vector3.forward * 5000.0f;
        }

        public static BombTrace CreatePooled(Vector3 position, Quaternion rotation)
        {
            // Returns null if the pool has not been built.
            return Inst._pool?.Instantiate(position, rotation, Vector3.one); 
        }

        /// <summary>
        /// Ignores null. If the pool is gone, the bomb is destroyed instead of recycled.
        /// </summary>
        public static void DestroyPooled(BombTrace bombTrace)
        {
            if (bombTrace == null)
            {
                return;
            }

            if (Inst._pool != null)
            {
                Inst._pool.Recycle(bombTrace);
            }
            else
            {
                Destroy(bombTrace.gameObject); 
            }
        }
    }
}
