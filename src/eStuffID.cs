/// <summary>
/// Item ids the item red point never counts as usable (RedPointChecker5 leaves out 7 and 8).
/// </summary>
public enum eStuffID
{
    七日乐 = 7,
    月卡 = 8,
}
