/*
 * Scene singleton that pools FakeBullet objects without pre-creating any. It builds the pool from
 * the loader under this transform. ActiveCount exposes the pool's live count, which
 * FakeBullet.Spawn uses as its cap. Creation returns null when there is no pool, and destruction
 * then falls back to destroying the GameObject.
 */
using Pool;
using UnityEngine;
using Dravinix;

/// <summary>
/// 假子弹对象池
/// </summary>
public class FakeBulletPool : Dravinix.MonoSingletonAC<FakeBulletPool>
{
    private ObjectPool<FakeBullet> _pool;

    protected override void Construct()
    {
        _pool = new ObjectPool<FakeBullet>(Loader.FakeBulletLoader(), transform);
        name = GetType().Name;
    }

    protected override void Release()
    {
        if (_pool != null)
        {
            _pool.Release();
        }
    }

    public static int ActiveCount => Inst._pool.ActiveCount;
    
    void Start()
    {
        transform.position = Vector3.forward * 5000;
    }
    
    public static FakeBullet CreatePooled(Vector3 position, Quaternion rotation)
    {
        if (Inst._pool != null)
        {
            return Inst._pool.Instantiate(position, rotation, Vector3.one);
        }
        return null;
    }

    public static void DestroyPooled(FakeBullet bullet)
    {
        if (Inst._pool != null)
        {
            Inst._pool.Recycle(bullet);
        }
        else
        {
            Destroy(bullet.gameObject);
        }
    }
}
