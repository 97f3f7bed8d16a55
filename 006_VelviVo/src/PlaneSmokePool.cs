/*
 * Singleton pool of PlaneSmokeControl objects. CreatePooled hands them out, and DestroyPooled
 * recycles them or destroys the object when the pool is gone. ActiveCount reports how many are in
 * use.
 */
using Pool;
using UnityEngine;
using Dravinix;

public class PlaneSmokePool : MonoSingletonAC<PlaneSmokePool>
{
    private ObjectPool<PlaneSmokeControl> _pool;
    /// <summary>
    /// Reads the pool directly, without the null checks the other members make.
    /// </summary>
    public static int ActiveCount { get { return Inst._pool.ActiveCount; } }

    protected override void Construct()
    {
        _pool = new ObjectPool<PlaneSmokeControl>(Loader.PlaneSmokeLoader(), this.transform);
        name = GetType().Name;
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

    public static PlaneSmokeControl CreatePooled(Vector3 position, Quaternion rotation)
    {
        return Inst._pool != null ? Inst._pool.Instantiate(position, rotation, Vector3.one) : null;
    }

    public static void DestroyPooled(PlaneSmokeControl bullet)
    {
        if (Inst && Inst._pool != null)
            Inst._pool.Recycle(bullet);
        else
            Destroy(bullet.gameObject);
    }
}
