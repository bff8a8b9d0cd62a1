using Xunit;

/// <summary>Tests that touch the engine stand-in, the game's singletons or files run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
