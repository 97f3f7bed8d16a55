/*
 * Scene singleton that pools TargetRect objects without pre-creating any. Static CreatePooled and
 * DestroyPooled go through Inst. With no pool, creation returns null and destruction destroys the
 * GameObject. Start places the pool object 5000 units along world forward.
 */
using Pool;
using UnityEngine;
using Dravinix;

/// <summary>
/// 目标框对象池
/// </summary>
public class TargetRectPool : Dravinix.MonoSingletonAC<TargetRectPool>
{
    private ObjectPool<TargetRect> _pool;

    protected override void Construct()
    {
        _pool = new ObjectPool<TargetRect>(Loader.TargetRectLoader(), transform);
        name = GetType().Name;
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

    public static TargetRect CreatePooled(Vector3 position, Quaternion rotation)
    {
        if (Inst._pool != null)
        {
            return Inst._pool.Instantiate(position, rotation, Vector3.one);
        }
        return null;
    }

    public static void DestroyPooled(TargetRect targetRect)
    {
        if (Inst._pool != null)
        {
            Inst._pool.Recycle(targetRect);
        }
        else
        {
            Destroy(targetRect.gameObject);
        }
    }
}
