/// <summary>
/// Keyed by sprite name; the UI player applies only the centre deltas.
/// </summary>
public class CartoonInfo
{
    public int oldWidth;
    public int oldHeight;
    public int newWidth;
    public int newHeight;
    public int centerDeltaX;
    public int centerDeltaY;
}
