/// <summary>
/// A main-line cell's progress flags: 0 is a passed cell (as the map's progress counts it), 1 an
/// opened cell with no level cleared yet; any other value is the last level cleared.
/// </summary>
public enum EmPassProgress
{
    PSS_PASSED = 0,
    PSS_OVER = 1,
}
