/*
 * Flies a pooled bird along its local forward axis and returns it to the pool after Duration
 * seconds; Play must run after each spawn to reset the timer and pick a texture offset.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using UnityObjectPool;

namespace Dravinix.BattleEfx
{
public class BirdAnimal : MonoBehaviour
{
    private float _time;
    public float Duration = 14f;
    public float FlySpeed = 10;
    public MeshRenderer[] MeshRenderers;

    private MaterialPropertyBlock _block;
    private static readonly int MainTexSTID = Shader.PropertyToID("_MainTex_ST");

    private void OnValidate()
    {
        MeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    public void Play()
    {
        _time = 0;
        _block ??= new MaterialPropertyBlock();
        // x is 0, 0.25 or 0.5 and y is 0.25 or 0.5; tiling stays 1,1, so only the offset shifts.
        float x = Random.Range(0, 3) * 0.25f;
        float y = Random.Range(1, 3)*0.25f;
        _block.SetVector(MainTexSTID, new Vector4(1, 1, x, y));

        foreach (var renderer in MeshRenderers)
        {
            renderer.SetPropertyBlock(_block);
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        _time += deltaTime;
        transform.Translate(0, 0, FlySpeed * deltaTime, Space.Self);

        // With the defaults, the bird flies 140 units.
        if (_time >= Duration)
        {
            GenericPoolManager<BirdAnimal>.DestroyPooled(this);
        }
    }
}
}
