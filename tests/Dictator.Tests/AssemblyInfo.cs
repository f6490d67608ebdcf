using Xunit;

// The engine stand-in and the game keep static state (one player, Game.inst): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
