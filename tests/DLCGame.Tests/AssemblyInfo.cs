using Xunit;

// The game is built on singletons and static state (the trial, save folders, managers), so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
