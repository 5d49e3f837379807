using Xunit;

// The scanner tests time their answers from the stand-in network; other test classes running beside them would slow them down.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
