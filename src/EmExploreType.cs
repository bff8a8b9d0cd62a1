using Game.Config;

/// <summary>
/// What exploring a map grid does, by the grid's category.
/// </summary>
public enum EmExploreType
{
    TYPE_STAGE = GridCataDefine.Challenge,
    TYPE_ELITE = GridCataDefine.Tower,
    TYPE_TRIAL = GridCataDefine.Trial,
    TYPE_TLK = GridCataDefine.Dialogue,
}
