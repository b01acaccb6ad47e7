using Xunit;

// The tests drive devices over pseudo-terminals with short reply time-outs: one test at a time keeps
// the time-outs free of other tests' load.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
