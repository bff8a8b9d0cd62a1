/// <summary>
/// The inner-force contest's result as a battle report's "nlcamp" holds it: 1 the left camp won, 2 the right.
/// </summary>
public enum BiefieldResultType
{
    DUCE = 0,
    WIN = 1,
    LOST = 2,
}
