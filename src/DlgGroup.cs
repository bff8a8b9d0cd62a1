/// <summary>
/// The canvas layer a dialog is shown on, from the bottom up (DlgMgr).
/// </summary>
public enum DlgGroup
{
    Bottom,
    CurBottom,
    Normal,
    Middle,
    Top,
}
