using UnityEngine;
using UnityObjectPool;
using Xunit;

namespace Game.Tests
{
    // Part 021: pooled objects are handed out, returned and reused.
    public class ObjectPoolTests
    {
        [Fact]
        public void ReturnedObjectIsReusedAndCountsFollow()
        {
            EngineLoop.Reset();
            // PoolManager.Inst is shared, so pools left by other tests are cleared first.
            PoolManager.Inst.Release();
            // One object is made up front: the pool starts with one available and none active.
            PoolManager.Inst.Init("Explosion", new GameObject("Explosion"), 1);
            Assert.Equal(1, PoolManager.Inst.AvailableCount);

            var first = PoolManager.CreatePooled("Explosion", Vector3.one, Quaternion.identity, Vector3.one);
            Assert.True(first.activeSelf);
            Assert.Equal(Vector3.one, first.transform.position);
            Assert.Equal(1, PoolManager.Inst.ActiveCount);

            PoolManager.DestroyPooled("Explosion", first);
            Assert.False(first.activeSelf);
            Assert.Equal(0, PoolManager.Inst.ActiveCount);
            // With only one pooled object, the next request must hand back the one just returned.
            Assert.Same(first, PoolManager.CreatePooled("Explosion", Vector3.zero, Vector3.zero));
        }

        [Fact]
        public void UnknownKeyGivesNothingAndDestroysWhatIsReturned()
        {
            EngineLoop.Reset();
            PoolManager.Inst.Release();
            Assert.Null(PoolManager.CreatePooled("Missing", Vector3.zero, Vector3.zero));
            var stray = new GameObject("stray");
            // An object returned under an unknown key is destroyed instead. Unity carries out
            // Destroy at the end of the frame, hence the Step.
            PoolManager.DestroyPooled("Missing", stray);
            EngineLoop.Step();
            // Uses == because Unity's equality reports a destroyed object as null.
            Assert.True(stray == null);
        }
    }
}
