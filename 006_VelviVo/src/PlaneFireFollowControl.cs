/*
 * Pooled fire effect that follows a target. Play restarts its particle systems and starts copying
 * the target's position and rotation each frame. End runs when called directly or once the target
 * is gone, and returns the effect to the pool named in Play.
 */
using UnityEngine;
using Dravinix;

public class PlaneFireFollowControl : MonoBehaviour
{
    public Transform target;

    public ParticleSystem[] particleSystems;

    [HideInInspector] public string poolName;

    private bool isEnable = false;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(isEnable)
        {
            // A destroyed target compares equal to null in Unity, so destroying the target also
            // ends the effect.
            if (target != null)
            {
                transform.position = target.position;
                transform.rotation = target.rotation;
            }
            else
            {
                End();
            }
        }
    }

    public void End()
    {
       
        isEnable = false;
        PoolManager.Inst.Unspawn(poolName, gameObject);
        
    }

    public void Play(string poolName, Transform target)
    {
        isEnable = true;
        this.poolName = poolName;

        this.target = target;           //目标
        transform.position = target.position;
        transform.rotation = target.rotation;

        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.Clear();
            particleSystem.Play();        //播放
        }
    }

}
