using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 008: MonoSingleton as the scenes use it: a placed object is found, InstAC makes one when none is placed,
    // and a destroyed instance gives way to the next one.
    public class SingletonJobTests
    {
        public class Placed : MonoSingleton<Placed>
        {
            public int Constructed, InstConstructed, Released;
            protected override void Construct() { Constructed++; }
            protected override void OnInstConstruct() { InstConstructed++; }
            protected override void Release() { Released++; }
        }

        [Fact]
        public void PlacedInstanceIsFoundAutoCreatedWhenMissingAndReplacedAfterDestroy()
        {
            EngineLoop.Reset();
            if (MonoSingleton<Placed>.Exist()) MonoSingleton<Placed>.Destroy();
            EngineLoop.Step();
            Assert.Null(MonoSingleton<Placed>.Inst);  // Inst never creates one

            var placed = new GameObject("Placed").AddComponent<Placed>();
            Assert.Same(placed, MonoSingleton<Placed>.Inst);
            Assert.Same(placed, MonoSingleton<Placed>.InstAC);
            Assert.Same(placed, MonoSingleton<Placed>.InstAC);
            Assert.Equal(1, placed.Constructed);
            Assert.Equal(1, placed.InstConstructed);

            MonoSingleton<Placed>.Destroy();
            EngineLoop.Step();
            Assert.Equal(1, placed.Released);
            Assert.False(MonoSingleton<Placed>.Exist());

            var made = MonoSingleton<Placed>.InstAC;
            Assert.NotSame(placed, made);
            Assert.Equal(1, made.Constructed);
            Assert.Same(made, MonoSingleton<Placed>.Inst);
        }

        [Fact]
        public void ASecondCopyNeitherConstructsNorReleasesThePlacedInstance()
        {
            EngineLoop.Reset();
            if (MonoSingleton<Placed>.Exist()) MonoSingleton<Placed>.Destroy();
            EngineLoop.Step();
            var placed = new GameObject("Placed").AddComponent<Placed>();
            var copy = new GameObject("Placed copy").AddComponent<Placed>();
            Assert.Equal(1, placed.Constructed);

            Object.Destroy(copy.gameObject);
            EngineLoop.Step();
            Assert.Equal(0, placed.Released);
            Assert.Same(placed, MonoSingleton<Placed>.Inst);
        }

        public class PlacedAC : MonoSingletonAC<PlacedAC>
        {
            public int InstConstructed;
            protected override void Construct() { }
            protected override void OnInstConstruct() { InstConstructed++; }
            protected override void Release() { }
        }

        [Fact]
        public void APlacedAutoCreateSingletonRunsItsInstConstructOnFirstAccess()
        {
            EngineLoop.Reset();
            if (MonoSingletonAC<PlacedAC>.Exist()) MonoSingletonAC<PlacedAC>.Destroy();
            EngineLoop.Step();
            var placed = new GameObject("PlacedAC").AddComponent<PlacedAC>();
            Assert.Same(placed, MonoSingletonAC<PlacedAC>.Inst);
            Assert.Same(placed, MonoSingletonAC<PlacedAC>.Inst);
            Assert.Equal(1, placed.InstConstructed);
        }
    }
}
