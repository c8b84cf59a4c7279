// The game keeps static state: tests run one at a time.
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]
