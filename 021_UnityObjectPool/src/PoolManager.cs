/*
 * Manages named GameObjectPools, one per string key, all sharing a single holder GameObject whose
 * PoolAttach points back here. Init registers a prefab under a key, CreatePooled and DestroyPooled
 * look the key up through Inst, and the count properties add up every pool. Release empties each
 * pool and forgets all keys, so the same keys can be initialised again.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace UnityObjectPool
{
    /// <summary>
    /// 对象池管理
    /// </summary>
    public class PoolManager : Singleton<PoolManager>, IPoolManager
    {
        private readonly Dictionary<string, GameObjectPool> _pools = new Dictionary<string, GameObjectPool>();
        private GameObject _attachedGo;

        public void Release()
        {
            foreach (var pool in _pools.Values)
            {
                pool.Release();
            }
            _pools.Clear();
        }

        public int ActiveCount
        {
            get
            {
                int count = 0;
                // Sums handed-out objects over all pools; with no pools it is 0.
                foreach (var pool in _pools)
                {
                    count += pool.Value.ActiveCount;
                }

                return count;
            }
        }

        public int TotalCount => ActiveCount + AvailableCount;

        public int AvailableCount
        {
            get
            {
                int count = 0;
                
                foreach (var pool in _pools)
                {
                    count += pool.Value.Count;
                }

                return count;
            }
        }

        public void Init(string key, GameObject prefab, int preInitCount = 0, bool hideInHierarchy = true)
        {
            // Unity's null check treats a destroyed holder as null, so a new one is built on the
            // next Init.
            if (_attachedGo == null)
            {
                _attachedGo = new GameObject("GameObjectPool");
                _attachedGo.AddComponent<PoolAttach>().PoolManager = this;
                _attachedGo.transform.position = Vector3.forward * 5000;
                _attachedGo.transform.localScale = Vector3.one;
            }

            // A repeated key logs an error and keeps the first prefab's pool.
            if (_pools.ContainsKey(key))
            {
                Debug.LogError($"{key}Already Inited");
                return;
            }
            
            _pools[key] = new GameObjectPool(prefab, _attachedGo.transform, hideInHierarchy);
            if (preInitCount > 0)
            {
                _pools[key].PreInstantiate(preInitCount);
            }
        }

        public static GameObject CreatePooled(string key, Vector3 position, Vector3 angle)
        {
            // Takes Euler angles in degrees, unit scale and no parent, so the object sits at the
            // scene root.
            return CreatePooled(key, position, Quaternion.Euler(angle), Vector3.one);
        }

        public static GameObject CreatePooled(string key, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null)
        {
            if (Inst._pools.ContainsKey(key))
            {
                return Inst._pools[key].Instantiate(position, rotation, scale, parent);
            }

            // An unknown key yields null.
            return default(GameObject);
        }

        public static void DestroyPooled(string key, GameObject obj)
        {
            if (Inst._pools.ContainsKey(key))
            {
                Inst._pools[key].Recycle(obj);
            }
            else
            {
                // Objects under an unknown key are destroyed rather than pooled.
                Object.Destroy(obj.gameObject);
            }
        }
    }
}
