/*
 * Pools instances of a component type T in a FIFO queue, handing back components rather than
 * GameObjects. PreInstantiate fills the queue with inactive copies under the holder transform.
 * Instantiate reuses a queued copy at the scene root, or clones the prefab when the queue is
 * empty. Recycle deactivates the object, reparents it to the holder and queues it. ActiveCount
 * counts objects given out and not yet recycled, Count the queued ones, and Release destroys the
 * queued objects and drops every reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityObjectPool
{
    /// <summary>
    /// 对象池
    /// </summary>
    public class ObjectPool<T> where T : Component
    {
        private Queue<T> _pool;
        private readonly bool _hideInHierarchy;
        private Transform _parent;
        private T _prefab;

        public int ActiveCount { get; private set; }
        public int Count => _pool.Count;

        public ObjectPool(T prefab, Transform parent, bool hideInHierarchy)
        {
            _parent = parent;
            _prefab = prefab;
            _hideInHierarchy = hideInHierarchy;
            _pool = new Queue<T>(10);
        }
        
        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public T Instantiate(Vector3 position, Quaternion rotation)
        {
            T target;
            if (_pool.Count == 0)
            {
                // A fresh clone is placed in world space with no parent; unlike GameObjectPool it
                // keeps Unity's "(Clone)" name suffix.
                target = Object.Instantiate(_prefab, position, rotation);
                
                if (_hideInHierarchy)
                {
                    target.gameObject.hideFlags = HideFlags.HideInHierarchy;
                }
            }
            else
            {
                target = _pool.Dequeue();
                // Detaching first makes the assigned position and rotation world values at the
                // root.
                target.transform.parent = null;
                target.transform.position = position;
                target.transform.rotation = rotation;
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
                T target = Object.Instantiate(_prefab, _parent);
                // Deactivated before queueing, so pooled copies stay hidden until Instantiate
                // reactivates them.
                target.gameObject.SetActive(false);

                if (_hideInHierarchy)
                {
                    target.gameObject.hideFlags = HideFlags.HideInHierarchy;
                }

                _pool.Enqueue(target);
            }
        }

        public T Instantiate(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            T target = Instantiate(position, rotation);
            target.transform.localScale = scale;
            return target;
        }

        public void Recycle(T obj)
        {
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(_parent);
            _pool.Enqueue(obj);

            ActiveCount--;
        }

        public void Release()
        {
            if (_pool != null)
            {
                while (_pool.Count > 0)
                {
                    var pooled = _pool.Dequeue();
                    // Unity's overloaded null check also skips objects already destroyed
                    // elsewhere.
                    if (pooled != null && pooled.gameObject != null)
                    {
                        Object.Destroy(pooled.gameObject);
                    }
                }
            }
            else
            {
                // Reached only on a second Release of the same pool, since only Release clears the
                // queue.
                Debug.LogError($"{typeof(T)}对象池已经提前销毁了");
            }

            _prefab = null;
            _parent = null;
            _pool = null;
        }
    }
}
