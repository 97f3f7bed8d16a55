using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 006's explosion pools (Dravinix.PoolManager over ObjectPool): prefabs pre-made, handed out, returned late, taken back on leaving.
    public class PoolJobTests
    {
        [Fact]
        public void ExplosionsAreReusedReturnedAfterTheirDelayAndAllTakenBackOnLeaving()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            var pools = new GameObject("PoolManager").AddComponent<Dravinix.PoolManager>();
            var first = pools.Spawn("CannonExplosionPool", Vector3.one, Quaternion.identity);
            Assert.True(first.activeSelf);
            Assert.Equal(Vector3.one, first.transform.position);
            var second = pools.Spawn("CannonExplosionPool", Vector3.zero, Quaternion.identity);
            Assert.NotSame(first, second);
            Assert.Equal(2, pools.GetActiveCount("CannonExplosionPool"));
            // An unknown pool name gives null.
            Assert.Null(pools.Spawn("NoSuchPool", Vector3.zero, Quaternion.identity));

            // Returned with a 0.5 s delay: it is still active at 0.3 s and gone by 0.6 s.
            pools.Unspawn("CannonExplosionPool", first, 0.5f);
            EngineLoop.Run(0.3f);
            Assert.True(first.activeSelf);
            EngineLoop.Run(0.3f);
            Assert.False(first.activeSelf);
            // The returned explosion is handed out again rather than a new one being made.
            Assert.Same(first, pools.Spawn("CannonExplosionPool", Vector3.zero, Quaternion.identity));

            // Leaving the battlefield takes back every active object at once, with no delay.
            pools.UnspawnObjectPoolWhenLeaveBattlefield();
            Assert.Equal(0, pools.GetActiveCount("CannonExplosionPool"));
            Assert.False(second.activeSelf);
        }
    }
}
