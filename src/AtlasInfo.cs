/// <summary>
/// An integer rectangle given as a position plus a width and height.
/// </summary>
public class AtlasInfo
{
    public int x;
    public int y;
    public int width;
    public int height;
}
