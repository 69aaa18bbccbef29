using Xunit;

// The jobs change the current folder and share static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
