using Xunit;

// The stand-ins read one root folder from an environment variable, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
