/// <summary>
/// How far the player has come on one progress node of a cultivation technique.
/// </summary>
public enum GongfaPointState
{
    Notyet,
    Doing,
    Done,
}
