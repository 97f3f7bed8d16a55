/*
 * Singleton pool of MissileTrace objects, with eight created in advance in Construct. CreatePooled
 * hands them out and DestroyPooled returns them.
 */
using Pool;
using UnityEngine;
using Dravinix;

public class MissilePool : MonoSingletonAC<MissilePool>
{
    private ObjectPool<MissileTrace> _pool;

    protected override void Construct()
    {
        name = GetType().Name;
        _pool = new ObjectPool<MissileTrace>(Loader.MissileTraceLoader(), this.transform);
        _pool.PreInstantiate(8); // 预设8
    }

    protected override void Release()
    {
        if (_pool != null)
            _pool.Release();
    }

    void Start()
    {
        transform.position = Vector3.forward * 5000.0f; // 本类实例挂在主场景下，但避免轰炸机空中过场时遮挡，初始设定略远些
    }

    public static MissileTrace CreatePooled(Vector3 position, Quaternion rotation)
    {
        return Inst._pool != null ? Inst._pool.Instantiate(position, rotation, Vector3.one) : null;
    }

    public static void DestroyPooled(MissileTrace misile)
    {
        // A null missile is ignored. If the singleton or its pool is gone, the missile's object is
        // destroyed instead of recycled.
        if (misile == null)
        {
            return;
        }

        if (Exist() && Inst._pool != null)
            Inst._pool.Recycle(misile);
        else
            Destroy(misile.gameObject);
    }
}
