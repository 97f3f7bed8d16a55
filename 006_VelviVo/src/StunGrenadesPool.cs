/*
 * Singleton pool of StunGrenadesTrace objects that pre-instantiates eight when constructed.
 * CreatePooled returns null while the pool is missing. DestroyPooled ignores null, recycles into
 * the pool when the singleton and its pool exist, and otherwise destroys the GameObject outright.
 */
using Dravinix;
using UnityEngine;

public class StunGrenadesPool : MonoSingletonAC<StunGrenadesPool>
{
    Pool.ObjectPool<StunGrenadesTrace> _pool;

    protected override void Construct()
    {
        name = GetType().Name;
        _pool = new Pool.ObjectPool<StunGrenadesTrace>(Loader.StunGrenadesTraceLoader(), transform);
        _pool.PreInstantiate(8);
    }

    protected override void Release()
    {
        if (_pool != null)
        {
            _pool.Release();
        }
    }

    private void Start()
    {
        // Moves the pool's own transform 5000 units along world z at start.
        transform.position = Vector3.forward * 5000f;
    }

    public static StunGrenadesTrace CreatePooled(Vector3 position, Quaternion rotation)
    {
        if (Inst._pool != null)
        {
            return Inst._pool.Instantiate(position, rotation, Vector3.one);
        }

        return null;
    }

    public static void DestroyPooled(StunGrenadesTrace stunGrenadesTrace)
    {
        if (stunGrenadesTrace == null)
        {
            return;
        }

        if (Exist() && Inst._pool != null)
        {
            Inst._pool.Recycle(stunGrenadesTrace);
        }
        else
        {
            Destroy(stunGrenadesTrace.gameObject);
        }
    }

}
