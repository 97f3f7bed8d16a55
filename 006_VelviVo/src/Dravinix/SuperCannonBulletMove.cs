/*
 * Disables a finished super cannon bullet and sends it back to SuperCannonBulletPool.
 */
namespace Dravinix
{
    /// <summary>
    /// 超级炮弹收集模块
    /// </summary>
    public class SuperCannonBulletMove : BulletMove
    {
        protected override void Destroy()
        {
            enabled = false;
            SuperCannonBulletPool.DestroyPooled(this);
        }
    }
}
