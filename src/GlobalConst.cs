/*
 * Holds game-wide settings. Compile-time constants sit next to static fields that are filled from
 * a config table. LoadConstDb reads the "SCShare/GlobalConst" table through JsonHelper into
 * ConstDb, a Dbase, and then RefreshValue copies each named key into its static field. Until
 * LoadConstDb runs, those fields keep their defaults: 0, 0f or null. Calling it again reloads the
 * table and overwrites every loaded field.
 */
using Swift.Lib;

public static class GlobalConst
{
    /// <summary>
    /// const values are compiled into the code that uses them, so changing one means rebuilding
    /// that code too.
    /// </summary>
    public const int Ver = 208;
    /// <summary>
    /// A static field rather than a const, so it can be changed at runtime.
    /// </summary>
    public static LanguageType myLanguage = LanguageType.Wuxia;

    public static string QQ;
    public static string QQLink;
    public const int MaxHeroCount = 200;
    public const int StarValue = 5;
    public const int EndlessPlan = 15;
    /// <summary>
    /// Soup_N and Soup_N_Val pair up by the same N. The _Val numbers fall from 30 for N=1 to 1 for
    /// N=5.
    /// </summary>
    public const int Soup_1 = 3034;
    public const int Soup_2 = 3033;
    public const int Soup_3 = 3032;
    public const int Soup_4 = 3031;
    public const int Soup_5 = 3030;
    public const int Soup_1_Val = 30;
    public const int Soup_2_Val = 20;
    public const int Soup_3_Val = 10;
    public const int Soup_4_Val = 5;
    public const int Soup_5_Val = 1;
    public const int BagCapacity = 300;
    public const int GemRefreshCost = 3204;
    public const int rankNum = 50;
    public const int rankAllNum = 500;

    /// <summary>
    /// From here down, the fields are set only by RefreshValue. Read them only after LoadConstDb
    /// has run.
    /// </summary>
    public static int FrozenFlag;
    public static int LotteryOneCost;
    public static int LotteryTenCost;
    public static int LotteryCampOneCost;
    public static int LotteryCampTenCost;
    public static int AfkCycleTime;
    public static int AfkMaxTime;
    public static int SpeedUpStage;
    public static int SpeedUp4AmpStage;
    public static int SkipStage;
    public static int NormalShopRefresh;
    public static int DisbandShopRefresh;
    public static int NormalShopTime;
    public static int DisbandShopTime;
    public static int WineShopUnlock;
    public static int UpgradeUnlock;
    public static int MarketUnlock;
    public static int CampLotteryUnlock;
    public static int ForceShowUnlock;
    public static int TrainUnlock;
    public static int ResearchUnlock;
    /// <summary>
    /// The only float in the table, read with QueryFloat.
    /// </summary>
    public static float NpcPowerAmp;
    public static int AutoBatStage;
    public static int AutoBatCost;
    /// <summary>
    /// Null until it is loaded.
    /// </summary>
    public static int[] HeroSlotOpen;
    public static int NeiLiCycle;
    public static int FatigueRecoveryCycle;
    public static int NeiliStartAge;

    public static string LoginIp;
    /// <summary>
    /// RefreshValue uses this without a null check, so it must be loaded first.
    /// </summary>
    public static Dbase ConstDb = null;
    public static void LoadConstDb()
    {
        // JsonHelper turns this name into the path "Configs/SCShare/GlobalConst.txt" and reads it
        // as binary-serialized data.
        ConstDb = JsonHelper.ReadSingleConfig<Dbase>("SCShare/GlobalConst");
        // Must come after ConstDb is assigned, because it reads every field from it.
        RefreshValue();
    }

    private static void RefreshValue()
    {
        // The key names differ from the field names here: "Q" fills QQ and "QLink" fills QQLink.
        QQ = ConstDb.QueryString("Q");
        QQLink = ConstDb.QueryString("QLink");
        FrozenFlag = ConstDb.QueryInt("FrozenFlag");
        LotteryOneCost = ConstDb.QueryInt("LotteryOneCost");
        LotteryTenCost = ConstDb.QueryInt("LotteryTenCost");
        LotteryCampOneCost = ConstDb.QueryInt("LotteryCampOneCost");
        LotteryCampTenCost = ConstDb.QueryInt("LotteryCampTenCost");
        AfkCycleTime = ConstDb.QueryInt("AfkCycleTime");
        AfkMaxTime = ConstDb.QueryInt("AfkMaxTime");
        SpeedUpStage = ConstDb.QueryInt("SpeedUpStage");
        SpeedUp4AmpStage = ConstDb.QueryInt("SpeedUp4AmpStage");
        SkipStage = ConstDb.QueryInt("SkipStage");
        NormalShopRefresh = ConstDb.QueryInt("NormalShopRefresh");
        DisbandShopRefresh = ConstDb.QueryInt("DisbandShopRefresh");
        NormalShopTime = ConstDb.QueryInt("NormalShopTime");
        DisbandShopTime = ConstDb.QueryInt("DisbandShopTime");
        WineShopUnlock = ConstDb.QueryInt("WineShopUnlock");
        UpgradeUnlock = ConstDb.QueryInt("UpgradeUnlock");
        MarketUnlock = ConstDb.QueryInt("MarketUnlock");
        CampLotteryUnlock = ConstDb.QueryInt("CampLotteryUnlock");
        ForceShowUnlock = ConstDb.QueryInt("ForceShowUnlock");
        TrainUnlock = ConstDb.QueryInt("TrainUnlock");
        ResearchUnlock = ConstDb.QueryInt("ResearchUnlock");
        NpcPowerAmp = ConstDb.QueryFloat("NpcPowerAmp");
        AutoBatStage = ConstDb.QueryInt("AutoBatStage");
        AutoBatCost = ConstDb.QueryInt("AutoBatCost");
        // The only array value. QueryArray<int> gives it straight to the field.
        HeroSlotOpen = ConstDb.QueryArray<int>("HeroSlotOpen");
        NeiLiCycle = ConstDb.QueryInt("NeiLiCycle");
        FatigueRecoveryCycle = ConstDb.QueryInt("FatigueRecoveryCycle");
        NeiliStartAge = ConstDb.QueryInt("NeiliStartAge");
        LoginIp = ConstDb.QueryString("LoginIp");
    }
}
