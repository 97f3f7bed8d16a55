using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 008: the singletons the rest of the game is built on, run on the Unity stand-in's loop.
    public class SingletonTests
    {
        public class Counter : MonoSingletonAC<Counter>
        {
            public int Constructed, Released;
            protected override void Construct() { Constructed++; }
            protected override void Release() { Released++; }
        }

        [Fact]
        public void AutoCreatedSingletonIsConstructedOnceAndReleasedOnDestroy()
        {
            EngineLoop.Reset();
            Assert.False(MonoSingletonAC<Counter>.Exist());
            // The first read creates the instance; the second read returns it without constructing
            // again.
            Counter first = MonoSingletonAC<Counter>.Inst;
            Assert.Same(first, MonoSingletonAC<Counter>.Inst);
            Assert.Equal(1, first.Constructed);
            Object.Destroy(first.gameObject);
            // Release runs only when the destroy is carried out on the step, not at the call.
            EngineLoop.Step();
            Assert.Equal(1, first.Released);
            Assert.False(MonoSingletonAC<Counter>.Exist());
        }
    }
}
