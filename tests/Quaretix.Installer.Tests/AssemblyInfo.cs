using Xunit;

// The program keeps its state in statics (logger, core, command line), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
