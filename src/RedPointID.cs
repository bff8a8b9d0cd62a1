/// <summary>
/// Red-point ids of single items: the bag's per-item dot (checker 501).
/// </summary>
public enum RedPointID
{
    BAG = 501,
}
