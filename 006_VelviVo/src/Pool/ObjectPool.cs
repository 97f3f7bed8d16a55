/*
 * Reuses instances of one MonoBehaviour prefab through a FIFO queue of inactive objects.
 * Instantiate takes a queued instance when there is one (detaching, positioning and activating it)
 * or clones the prefab. Recycle deactivates an object, parents it under the pool transform and
 * queues it. ActiveCount is handed-out minus returned objects, Count is the number waiting.
 * Release destroys only the queued objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pool
{
    //泛型同一类型多创建方法(不能存在 layer 参数)
    public class ObjectPool<T> where T : MonoBehaviour
    {
        private T _prefab;
        private Transform _parent;
        private readonly Queue<T> _pool;
        
        public int ActiveCount { get; private set; }
        public int Count { get { return _pool.Count; } }

        public ObjectPool(T prefab, Transform parent)
        {
            _parent = parent;
            _prefab = prefab;
            // Initial queue capacity of 10; the queue grows as needed.
            _pool = new Queue<T>(10);
        }

        public T Instantiate(Vector3 position, Quaternion rotation)
        {
            T instance;
            if (_pool.Count == 0)
            {
                // Fresh clones have no parent, matching reused instances, which are detached from
                // the pool transform.
                instance = GameObject.Instantiate(_prefab, position, rotation);
            }
            else
            {
                instance = _pool.Dequeue();
                instance.transform.parent = null;
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                instance.gameObject.SetActive(true);
            }
            ActiveCount++;
            return instance;
        }
        
        public void PreInstantiate(int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Warm-up clones are created inactive under the pool parent and queued; they do
                // not change ActiveCount.
                var instance = GameObject.Instantiate(_prefab, _parent);
                instance.gameObject.SetActive(false);
                _pool.Enqueue(instance);
            }
        }

        public T Instantiate(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // Scale is applied after the shared path, so a reused instance keeps its old scale
            // only when this overload is not used.
            T instance = Instantiate(position, rotation);
            instance.transform.localScale = scale;
            return instance;
        }

        public void Recycle(T obj)
        {
            if (obj.gameObject != null)
            {
                obj.gameObject.SetActive(false);
                obj.transform.SetParent(_parent);
            }
            _pool.Enqueue(obj);
            // Each call enqueues the object and decrements ActiveCount, so returning the same
            // object twice puts it in the queue twice.
            ActiveCount--;
        }
  
        public void Release()
        {
            while (_pool.Count > 0)
            {
                var pooled = _pool.Dequeue();
                // Entries already destroyed elsewhere are skipped.
                if (pooled != null && pooled.gameObject != null)
                {
                    GameObject.Destroy(pooled.gameObject);
                }
            }
        }
    }
}
