/// <summary>
/// Red-point ids checked by name: the daily group 4 (stage, tower and trial visits).
/// </summary>
public class RedPointType
{
    public const int RPT_Daily = 4;
}
