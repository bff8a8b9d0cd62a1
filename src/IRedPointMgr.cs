/// <summary>
/// What a red-point checker asks of its manager: the checkers of its sub ids, and showing a result.
/// </summary>
public interface IRedPointMgr
{
    RedPointChecker GetChecker(int id);
    void SetComp(Game.Config.RedPointInfo info, bool active);
}
