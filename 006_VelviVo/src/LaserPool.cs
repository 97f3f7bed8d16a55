/*
 * Scene singleton that pools Dravinix.Laser objects and pre-creates 2. Thanks to
 * null-conditionals, CreatePooled returns null when there is no pool. DestroyPooled ignores a null
 * laser; otherwise it recycles the laser, or destroys its GameObject when there is no pool.
 */
using Pool;
using UnityEngine;
using Dravinix;

/// <summary>
/// 激光对象池
/// </summary>
public class LaserPool : Dravinix.MonoSingletonAC<LaserPool>
{
    private ObjectPool<Dravinix.Laser> _pool;

    protected override void Construct()
    {
        name = GetType().Name;
        _pool = new ObjectPool<Dravinix.Laser>(Loader.LaserLoader(), transform);
        _pool.PreInstantiate(2);
    }

    protected override void Release()
    {
        _pool?.Release();
    }

    void Start()
    {
        transform.position = Vector3.forward * 5000;
    }
    
    public static Dravinix.Laser CreatePooled(Vector3 position, Quaternion rotation)
    {
        return Inst._pool?.Instantiate(position, rotation, Vector3.one);
    }

    public static void DestroyPooled(Dravinix.Laser laser)
    {
        if (laser == null)
        {
            return;
        }
        if (Inst._pool != null)
        {
            Inst._pool.Recycle(laser);
        }
        else
        {
            Destroy(laser.gameObject);
        }
    }
}
