/*
 * Counts and a release hook shared by both managers and read by PoolAttach.
 */
namespace UnityObjectPool
{
    public interface IPoolManager
    {
        int ActiveCount { get;  }
        int TotalCount { get; }
        int AvailableCount { get; }

        /// <summary>
        /// 释放PoolManager持有的对象
        /// </summary>
        void Release();
    }
}
