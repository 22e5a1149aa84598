using Xunit;

// Mono's assembly loader has been seen to crash when test classes load assemblies on several
// threads at once, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
