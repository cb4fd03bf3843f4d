using Xunit;

// The tests share static host state (the feature flag and AimDependencyResolver.Resolver).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
