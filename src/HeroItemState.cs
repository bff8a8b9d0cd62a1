/// <summary>
/// The marker a hero tile shows (HeroItemCtrl.SetState).
/// </summary>
public enum HeroItemState
{
    Normal,
    Locked,
    SelGreen,
    SelYellow,
    UpArrow,
    PlusSign,
    RankMax,
    Highlight,
    RedPoint,
    Chief,
}
