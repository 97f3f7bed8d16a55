/*
 * Singleton pool of MissileChunk objects. Construct builds the pool with eight chunks created in
 * advance, and CreatePooled hands chunks out. DestroyPooled returns them, or destroys the chunk's
 * object when no pool exists.
 */
using Pool;
using UnityEngine;
using Dravinix;

public class MissileChunkPool : MonoSingletonAC<MissileChunkPool>
{
    private ObjectPool<MissileChunk> _pool;

    protected override void Construct()
    {
        _pool = new ObjectPool<MissileChunk>(Loader.MissileChunkLoader(), this.transform);
        name = GetType().Name;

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

    public static MissileChunk CreatePooled(Vector3 position, Quaternion rotation)
    {
        // Returns null when the pool has not been built.
        return Inst._pool != null ? Inst._pool.Instantiate(position, rotation, Vector3.one) : null;
    }

    public static void DestroyPooled(MissileChunk chunk)
    {
        if (Inst._pool != null)
            Inst._pool.Recycle(chunk);
        else
            Destroy(chunk.gameObject);
    }
}
