/*
 * Scene singleton that pools BulletMove shells. Construct builds the pool from the loader under
 * this transform and pre-creates 15 shells. The static CreatePooled and DestroyPooled go through
 * Inst. With no pool, creation returns null and destruction falls back to destroying the
 * GameObject. Start places the pool object 5000 units along world forward.
 */
using Pool;
using UnityEngine;

/// <summary>
/// 炮弹对象池 for 战机
/// </summary>
public class BulletPool : Dravinix.MonoSingletonAC<BulletPool>
{
    private ObjectPool<BulletMove> _pool;

    protected override void Construct()
    {
        _pool = new ObjectPool<BulletMove>(Loader.BulletLoader(), transform);
        name = this.GetType().Name;
        _pool.PreInstantiate(15);
    }

    protected override void Release()
    {
        if (_pool != null)
        {
            _pool.Release();
        }
    }

    void Start()
    {
        transform.position = Vector3.forward * 5000;
    }
    
    public static BulletMove CreatePooled(Vector3 position, Quaternion rotation)
    {
        if (Inst._pool != null)
        {
            return Inst._pool.Instantiate(position, rotation, Vector3.one);
        }
        return null;
    }

    public static void DestroyPooled(BulletMove bulletMove)
    {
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
