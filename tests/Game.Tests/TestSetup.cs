using Xunit;

// The Unity stand-in keeps one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
