// The engine stand-in and the game keep static state (singletons, scenes): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
