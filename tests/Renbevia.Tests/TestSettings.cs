using Xunit;

// The tests swap process-wide services (ClientServiceManager.Current), so they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
