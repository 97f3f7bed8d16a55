/*
 * Init parents the trail 15 units behind its parent facing backward, clears it and picks its
 * material. DelayDestroy detaches the trail and returns it to MissileChunkPool once the trail's
 * time has elapsed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Ara;

public class MissileChunk : MonoBehaviour
{
    public List<Material> Materials;

    public AraTrail Trail;

    public void DelayDestroy(float speed)
    {
        // Unparenting leaves the trail in place to fade while the missile moves on.
        this.transform.SetParent(null);

        StartCoroutine(Fadeout());
    }

    IEnumerator Fadeout()
    {
        float leftTime = Trail.time;

        while (leftTime > 0)
        {
            leftTime -= Time.deltaTime;
            yield return null;
        }

        MissileChunkPool.DestroyPooled(this);
    }

    public void Init(Transform parent, MissileProperty property)
    {
        transform.SetParent(parent);
        transform.localPosition = new Vector3(0, 0, -15f);
        transform.localEulerAngles = new Vector3(0, -180, 0);

        Trail.Clear();
        // Materials are indexed by WeaponId minus one, so WeaponId 1 uses Materials[0].
        Trail.materials[0] = Materials[property.WeaponId - 1];
    }
}
