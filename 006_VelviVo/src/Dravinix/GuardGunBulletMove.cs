/*
 * Disables a finished guard gun bullet and returns it to GuardGunBulletPool.
 */
namespace Dravinix
{
    public class GuardGunBulletMove : BulletMove
    {
        protected override void Destroy()
        {
            enabled = false;
            GuardGunBulletPool.DestroyPooled(this);
        }
    }
}
