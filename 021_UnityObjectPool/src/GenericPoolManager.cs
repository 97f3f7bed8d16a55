/*
 * Keeps one ObjectPool per component type T behind a holder GameObject named after T. The holder's
 * PoolAttach points back at this manager, so its counts can be shown and its pool released when
 * the holder is destroyed. Init must run first, because the static CreatePooled and DestroyPooled
 * work through Inst and its pool.
 */
using UnityEngine;
using Dravinix;

namespace UnityObjectPool
{
    /// <summary>
    /// 泛型对象池管理器
    /// </summary>
    public class GenericPoolManager<T> : Singleton<GenericPoolManager<T>>, IPoolManager where T : Component
    {
        /// <summary>
        /// Counts read through Inst rather than this, so any instance reports the singleton's pool;
        /// they are 0 while there is no pool, before Init or after Release.
        /// </summary>
        public int ActiveCount => Inst._pool?.ActiveCount ?? 0;
        public int TotalCount => ActiveCount + AvailableCount;
        public int AvailableCount => Inst._pool?.Count ?? 0;

        private GameObject _attachedGo;
        private bool _inited;
        private ObjectPool<T> _pool;

        public void Release()
        {
            _pool?.Release();
            _pool = null;
        }

        public void Init(T prefab, int preInitCount = 0, bool hideInHierarchy = true)
        {
            // A scene object already carrying the holder's name makes the call log and stop, which
            // blocks a second Init.
            var find = GameObject.Find($"{typeof(T)}Pool");
            if (find != null)
            {
                Debug.LogError(typeof(T) + "泛型对象池重复初始化");
                return;
            }
            
            _attachedGo = new GameObject($"{typeof(T)}Pool");
            _attachedGo.AddComponent<PoolAttach>().PoolManager = this;
            // Puts the holder at (0, 0, 5000).
            _attachedGo.transform.position = Vector3.forward * 5000;

            _pool = new ObjectPool<T>(prefab, _attachedGo.transform, hideInHierarchy);
            if (preInitCount > 0)
            {
                _pool.PreInstantiate(preInitCount);
            }

            _inited = true;
        }

        public static T CreatePooled(Vector3 position, Quaternion rotation)
        {
            if (!Inst._inited)
            {
                Debug.LogError("Not Init");
                return null;
            }
            
            // Release does not reset _inited, so after it this call returns null through the
            // null-conditional rather than logging; new objects get unit scale.
            return Inst._pool?.Instantiate(position, rotation, Vector3.one);
        }

        public static T CreatePooled(Vector3 position, Vector3 angle)
        {
            return CreatePooled(position, Quaternion.Euler(angle));
        }

        public static void DestroyPooled(T obj)
        {
            if (Inst._pool != null)
            {
                Inst._pool.Recycle(obj);
            }
            else
            {
                // Without a pool the object is destroyed outright instead of being queued.
                if (obj != null && obj.gameObject != null)
                {
                    Object.Destroy(obj.gameObject);
                }
            }
        }
    }
}
