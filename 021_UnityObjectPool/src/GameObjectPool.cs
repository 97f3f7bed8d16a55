/*
 * Recycles GameObject instances of one prefab through a FIFO queue: PreInstantiate fills the queue
 * with inactive copies under the holder transform, Instantiate takes one from the queue or clones
 * the prefab when the queue is empty, and Recycle deactivates an object, moves it back under the
 * holder and queues it again. ActiveCount rises on each Instantiate and falls on each Recycle,
 * while Count is the number of queued objects. Release destroys the queued objects and clears
 * every reference, after which the pool cannot be used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityObjectPool
{
    /// <summary>
    /// GameObject对象池
    /// </summary>
    public class GameObjectPool
    {
        private Queue<GameObject> _pool;
        private readonly bool _hideInHierarchy;
        private Transform _parent;
        private GameObject _prefab;
        /// <summary>
        /// Example: PreInstantiate(3) gives Count 3 and ActiveCount 0; two Instantiate calls give
        /// Count 1 and ActiveCount 2; one Recycle then gives Count 2 and ActiveCount 1.
        /// </summary>
        public int ActiveCount { get; private set; }
        public int Count => _pool.Count;

        public GameObjectPool(GameObject prefab, Transform parent, bool hideInHierarchy)
        {
            _parent = parent;
            _prefab = prefab;
            _hideInHierarchy = hideInHierarchy;
            _pool = new Queue<GameObject>(10);
        }

        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public GameObject Instantiate(Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject target;
            if (_pool.Count == 0)
            {
                target = Object.Instantiate(_prefab, parent);
                // Unity appends "(Clone)" to cloned names, so the prefab name is copied back.
                target.name = _prefab.name;
                
                if (_hideInHierarchy)
                {
                    target.hideFlags = HideFlags.HideInHierarchy;
                }
                
                target.transform.SetPositionAndRotation(position, rotation);
            }
            else
            {
                target = _pool.Dequeue();
                // Reparenting before placing makes the given position and rotation the final world
                // values.
                target.transform.parent = parent;
                target.transform.SetPositionAndRotation(position, rotation);
                target.gameObject.SetActive(true);
            }

            ActiveCount++;
            return target;
        }

        /// <summary>
        /// 预先实例化对象
        /// </summary>
        /// <param name="count">预先实例化数量</param>
        public void PreInstantiate(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject target = Object.Instantiate(_prefab, _parent);
                target.name = _prefab.name;
                if (_hideInHierarchy)
                {
                    target.hideFlags = HideFlags.HideInHierarchy;
                }
                
                target.gameObject.SetActive(false);

                _pool.Enqueue(target);
            }
        }

        public GameObject Instantiate(Vector3 position, Quaternion rotation, Vector3 scale, Transform parent)
        {
            GameObject target = Instantiate(position, rotation, parent);
            target.transform.localScale = scale;
            return target;
        }

        public void Recycle(GameObject obj)
        {
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(_parent);
            _pool.Enqueue(obj);

            ActiveCount--;
        }

        public void Release()
        {
            while (_pool.Count > 0)
            {
                var pooled = _pool.Dequeue();
                if (pooled != null)
                {
                    // Only queued objects are destroyed here; objects still handed out are left
                    // alone.
                    Object.Destroy(pooled);
                }
            }

            _prefab = null;
            _parent = null;
            _pool = null;
        }
    }
}
