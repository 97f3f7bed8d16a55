/*
 * Plays a pooled explosion effect. Play restarts each active particle system, points each sprite
 * animation at the current camera and schedules End after lastTime seconds. End stops the sprites
 * and returns the object to the pool named in Play. While the effect runs, Update keeps it on the
 * optional bound transform and turns visible sprite animations toward the camera.
 */
using UnityEngine;
using Dravinix;

public class ExplosionParticlesControl : MonoBehaviour
{
    public ParticleSystem[] particleSystems;
    public SpriteAnimationControl[] spriteAnims;

    [HideInInspector] public string poolName;

    private Transform bindTrans;

    private float startPlayTime;

    public void End()
    {
        for (int i = 0; i < spriteAnims.Length; i++)
        {
            SpriteAnimationControl spriteAnim = spriteAnims[i];
            if (spriteAnim != null)
            {
                spriteAnim.Stop();
            }
        }

        PoolManager.Inst.Unspawn(poolName, gameObject);
    }

    public float lastTime = 1f;

    public void Play(string poolName, Transform bindTrans = null)
    {
        this.bindTrans = bindTrans;
        // End is scheduled by name through Invoke, so renaming End stops the object from returning
        // to its pool; lastTime is read at the moment of this call.
        Invoke("End", lastTime);
        this.poolName = poolName;
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            // Systems that are inactive are skipped.
            if (particleSystem != null && particleSystem.gameObject.activeInHierarchy)
            {
                // Stop and Clear before Play make a system that is still emitting from an earlier
                // use start over instead of continuing.
                particleSystem.Stop();
                particleSystem.Clear();
                particleSystem.Play(); //播放
            }
        }

        for (int i = 0; i < spriteAnims.Length; i++)
        {
            SpriteAnimationControl spriteAnim = spriteAnims[i];
            if (spriteAnim != null)
            {
                Camera cam = GetCamera();
                if (cam != null)
                {
                    spriteAnim.transform.LookAt(cam.transform);
                }

                // Sprites whose renderer is not visible to any camera are turned toward the camera
                // but not started.
                if (spriteAnim.GetComponent<Renderer>().isVisible)
                {
                    spriteAnim.Play();
                }
            }
        }

        startPlayTime = Time.time;
        // Calling Update directly puts the effect on the bound transform in this same frame
        // instead of waiting for the next one.
        Update();
    }

    private void Update()
    {
        if (bindTrans)
        {
            transform.position = bindTrans.position;
        }

        for (int i = 0; i < spriteAnims.Length; i++)
        {
            SpriteAnimationControl spriteAnim = spriteAnims[i];
            if (spriteAnim != null && spriteAnim.GetComponent<Renderer>().isVisible)
            {
                if (bindTrans != null && Time.time - startPlayTime < 0.1f)
                {
                    transform.position = bindTrans.position;
                }

                Camera cam = GetCamera();
                if (cam != null)
                {
                    spriteAnim.transform.LookAt(cam.transform, spriteAnim.transform.up);
                }
            }
        }
    }

    private Camera GetCamera()
    {
        if (CameraManager.Exist())
        {
            return CameraManager.Inst.CurrentCamera;
        }

        return null;
    }
}
