/// <summary>
/// Holds the PlayerPrefs key strings that red-point checkers and RedPointHelper read and write. The
/// Fail keys are read as known flags by checkers 40601 to 40605, where a stored 1 hides the point.
/// MainStage_Daily and TowerStage_Daily hold time strings that are compared with the player's last
/// morning refresh. Since these strings are persisted on the device, renaming one resets any flag
/// already stored under the old string.
/// </summary>
public class RedPointKey
{
    public const string WineRedpoint = "wineKnown";
    public const string MarketRedpoint = "marketKnown";
    public const string MarketRedpoint_Daily = "marketdaily";
    public const string WanderKnown = "WanderKnown";
    public const string TowerRedPoint = "towerKnown";
    public const string TrainRedPoint = "trainKnown";
    public const string UpgradeRedPoint = "upgradeKnown";
    public const string SkillRuleRedPoint = "SkillRuleKnown";
    public const string UpgradeRuleRedPoint = "UpgradeRuleKnown";
    public const string TowerRuleRedPoint = "TowerRuleKnown";
    public const string LotteryRuleRedPoint = "LotteryRuleKnown";

    public const string Amp2 = "Amp2";
    public const string Amp4 = "Amp4";
    public const string Skip = "Skip";
    public const string AutoBat = "AutoBat";
    public const string MainBat = "MainBat";
    public const string LoseBat = "LoseBat";

    public const string HeroUplevel = "HeroUplevel";

    public const string MainStage = "ChallengeKnown";
    public const string MainStage_Daily = "ChallengeDaily";
    public const string TowerStage = "TowerKnown";
    public const string TowerStage_Daily = "TowerDaily";
    public const string Trial = "TrialKnown";
    public const string ExpectKnown = "expectKnown";
    public const string Learn = "learnKnown";
    public const string Hero = "HeroKnown";
    public const string Guide1 = "guide1";
    public const string Guide2 = "guide2";

    public const string Enhance_QuickSelect = "enhanceQ";

    public const string SetSkill = "SetSkill";
    public const string SetEquip = "SetEquip";
    public const string UpgradeSkill = "UpgradeSkill";

    public const string EnterMainStage = "EnterMainStage";
    public const string EnterTower = "EnterTower";
    public const string EnterTrial = "EnterTrial";

    public const string GongfaDlg_Daily = "GongfaDlg_Daily";

    /// <summary>
    /// This string matches the literal key that checkers 405 and 406 pass to PlayerPrefs.
    /// </summary>
    public const string NewSection = "NewSection";
    /// <summary>
    /// This has the same string as MainStage_Daily, so both names read and write one PlayerPrefs
    /// entry.
    /// </summary>
    public const string Wander_Daily = "ChallengeDaily";

    /// <summary>
    /// 批量分解记录
    /// </summary>
    public const string BatchCompose = "BatchCompose";

    public const string FirstTower = "FirstTower";

    public const string FirstTrial = "FirstTrial";

    public const string Ranking = "rankingKnown";

    public const string FailToMl = "failMlKnown";

    public const string FailToEquip = "failEquipKnown";

    public const string FailToXinfa = "failXinfaKnown";

    public const string FailToSkill = "failSkillKnown";
    
    public const string FailToCompose = "failComposeKnown";
}
