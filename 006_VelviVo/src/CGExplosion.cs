/*
 * Restarts each active particle system and plays the sprite animation turned toward the camera. It
 * keeps the sprite facing the camera every frame and stops it after lastTime seconds.
 */
using UnityEngine;
using Dravinix;

public class CGExplosion : MonoBehaviour
{
    public float lastTime = 1f;

    public ParticleSystem[] particleSystems;
    public SpriteAnimationControl spriteAnim;

    void Awake()
    {
    }

    public void End()
    {
        if (spriteAnim != null)
        {
            spriteAnim.Stop();
        }
    }

    public void Play(string poolName)
    {
        // Invoke calls End by name; End stops only the sprite and leaves the particles to run out.
        Invoke("End", lastTime);
        foreach (ParticleSystem ps in particleSystems)
        {
            if (ps.gameObject.activeInHierarchy)
            {
                // Stopping and clearing first makes a replayed effect restart from empty.
                ps.Stop();
                ps.Clear();
                ps.Play();
            }
        }
        if (spriteAnim != null)
        {
            spriteAnim.transform.LookAt(GetCamera().transform);
            spriteAnim.Play();
        }
    }

    void Update()
    {
        if (spriteAnim != null)
        {
            spriteAnim.transform.LookAt(GetCamera().transform);
        }
    }

    Camera GetCamera()
    {
        if (MonoSingleton<CameraManager>.Exist())
        {
            return MonoSingleton<CameraManager>.Inst.CurrentCamera;
        }
        return Camera.main.GetComponent<Camera>();
    }



}
