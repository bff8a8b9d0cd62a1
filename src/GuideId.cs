/// <summary>
/// Guide groups (GuideInfo.group) GuideDlg.SetData plays; the main screen plays 1 at birth and 2 at age 10.
/// </summary>
public enum GuideId
{
    MainLine = 3,
    Tower = 4,
    Trial = 5,
    GuideSkillRule = 6,
}
