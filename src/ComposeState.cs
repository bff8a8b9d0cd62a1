/// <summary>
/// The mark an item tile shows on the rank-up screen (RankUpItemCtrl.SetData).
/// </summary>
public enum ComposeState
{
    noSelect,
    mainSelect,
    matSelect,
    matNoSelect,
    locked,
    plus,
}
