using Xunit;
using Xunit.Abstractions;

// The Unity stand-in keeps one world per process: tests run one at a time, and the garage run (the host's whole start
// in this process, to its map battle) goes first, as on an app started afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.GarageRunFirst", "Game.Tests")]

namespace Game.Tests
{
    public sealed class GarageRunFirst : ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections) =>
            System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName.Contains("GarageTests") ? 0 : 1);
    }
}
