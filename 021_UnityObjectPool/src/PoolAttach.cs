/*
 * Shows a pool manager's counts on the holder GameObject and releases that manager when the holder
 * is destroyed; every count reads 0 until PoolManager is assigned.
 */
using UnityEngine;

namespace UnityObjectPool
{
    public class PoolAttach: MonoBehaviour
    {
        public IPoolManager PoolManager;

        [ShowInInspector("", ShowInInspector.AttributeColor.Purple)]
        public int TotalCount => PoolManager != null ? PoolManager.TotalCount : 0;

        [ShowInInspector("", ShowInInspector.AttributeColor.Purple)]
        public int ActiveCount => PoolManager != null ? PoolManager.ActiveCount : 0;

        [ShowInInspector("", ShowInInspector.AttributeColor.Purple)]
        public int AvailableCount => PoolManager != null ? PoolManager.AvailableCount : 0;

        void OnDestroy()
        {
            if (PoolManager != null)
            {
                // Destroying the holder therefore empties the manager's pools too.
                PoolManager.Release();
            }
        }
    }
}
