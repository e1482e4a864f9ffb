using Xunit;

// Split tests and Settings.Default.Offers are global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
