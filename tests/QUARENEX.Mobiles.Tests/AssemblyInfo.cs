using Xunit;

// The app keeps its state in singletons, as on a phone, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
