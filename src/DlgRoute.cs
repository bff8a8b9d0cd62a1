/// <summary>
/// Dialog paths for JumpMgr.JumpTo. Each string lists the DlgID values to open, from the main
/// screen down, joined by '&amp;'. For example, 0&amp;3&amp;301 opens Main, then Practice, then
/// Neili, and every ID on a path needs a registered jump action.
/// </summary>
public class DlgRoute
{
    //Main
    public const string DlgMain = "0";
    public const string DlgHero = "0&1";
    public const string DlgShop = "0&2";
    public const string DlgPractice = "0&3";
    /// <summary>
    /// DlgBishi uses ID 4, which DlgID calls DlgMap; JumpMgr.JumpToGrid jumps here before it opens
    /// the map.
    /// </summary>
    public const string DlgBishi = "0&4";
    public const string DlgPack = "0&5";
    public const string DlgHome = "0&6";

    //Shop
    public const string DlgMoney = "0&2&201";
    public const string DlgDisband = "0&2&202";
    public const string DlgGem = "0&2&203";

    //Practice
    public const string DlgNeili = "0&3&301";
    public const string DlgSkillTree = "0&3&302";
    public const string DlgGongfa = "0&3&303";
    public const string DlgSign = "0&3&304";
    public const string DlgTask = "0&3&305";
    public const string DlgTarget = "0&3&306";
    public const string DlgPlan = "0&3&307";
    public const string DlgNotice = "0&3&308";
    public const string DlgCompose = "0&3&309"; //残章合成

    //Map
    public const string DlgAFK = "0&4&404";
    public const string DlgSection = "0&4&405";
    public const string DlgGrid = "0&4&406";

    //Pack
    public const string DlgAllpack = "0&5&501";
    public const string DlgItems = "0&5&502";
    public const string DlgEquip = "0&5&503";

    // dailyTask
    public const string DlgDailyTask = "0&3&305&30501";
    public const string DlgMainTask = "0&3&305&30502";
}
