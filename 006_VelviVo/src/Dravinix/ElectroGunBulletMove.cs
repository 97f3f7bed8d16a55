/*
 * Makes the electro gun bullet ignore weapon and building colliders. On impact the bullet returns
 * itself to ElectroGunBulletPool and plays the hit sound and effect at its position.
 */
using UnityEngine;

namespace Dravinix
{
    public class ElectroGunBulletMove : BulletMove
    {
        protected override bool IsValidTrigger(Collider col)
        {
            var triggerLayer = col.gameObject.layer;
            //过滤不相关类型
            if (triggerLayer == LayerMgr.Layer_Weapon || triggerLayer == LayerMgr.Layer_Building)
            {
                return false;
            }
            return true;
        }
        
        protected override void Destroy()
        {
            // Disabling first stops the component's per-frame updates once it is recycled.
            enabled = false;
            ElectroGunBulletPool.DestroyPooled(this);
            UnitsAudioHelper.PlayClip("ElectroGunBulletExplode", transform.position);
            WorldParticleUnitMgr.Play("电磁炮击中爆炸", transform.position, transform.rotation);
        }
    }
}
