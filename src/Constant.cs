/*
 * Shared numeric and string codes used across the game: reward types, rule ids, hero attribute
 * keys, statistic keys and related tables. Most types hold only constants. BonusType also looks up
 * display text for a reward type in ConfigMgr's loot type table, and ActivityReward pairs activity
 * thresholds with ids. These values are matched against data held elsewhere, so changing one
 * changes the meaning of any data already keyed by it.
 */
using Swift.Lib;
using Game.Config;
using System.Collections.Generic;

public class SyncConst
{
    public const int PLAYER = 0;
    public const int SERVER = 1;
}

/// <summary>
/// Values are abbreviated strings that differ from the member names (StatisticProfile is
/// "staticP"), so match on the value.
/// </summary>
public class RefreshKeyConst
{
    public const string PlayerProfile = "playerP";
    public const string HeroProfile = "heroP";
    public const string SkillProfile = "skillP";
    public const string StuffProfile = "stuffP";
    public const string GrowProfile = "growP";
    public const string StatisticProfile = "staticP";
    public const string Shop0 = "shop0";
    public const string Shop1 = "shop1";
    public const string Shop2 = "shop2";
    public const string Notice = "notice";
}

public class ExtraResponseIds
{
    public const int RefreshSimpleData = 1;
    public const int RefreshMultiData = 2;
}

/// <summary>
/// Values 1, 2 and 4 are distinct powers of two.
/// </summary>
public class StageType
{
    public const int Main = 1;
    public const int Tower = 2;
    public const int Special = 4;
}

/// <summary>
/// Reward type ids, stored in a reward Dbase's "type" key; StackBonus treats only Item (22) as
/// stackable and reads the item id from "para". The ids are not contiguous: there are gaps between
/// 12 and 21 and between 35 and 60, and Bread (30) and neiliexp (99) sit apart from their
/// neighbours, so check every existing value before adding one.
/// </summary>
public class BonusType
{
    public const int Gem = 1;
    public const int FriendShip = 2;
    public const int Money = 3;
    public const int Prestige = 4;
    public const int SectExp = 5;
    public const int HeroExp = 6;
    public const int Soul = 7;
    public const int DisbandCoin = 8;
    public const int GuildCoin = 9;
    public const int PuzzleCoin = 10;
    public const int PvpCoin = 11;
    public const int GongfaPoint = 12;

    /// <summary>
    /// Hero through SkillExp are 21–24; the AFK_ entries are 31–34.
    /// </summary>
    public const int Hero = 21;
    public const int Item = 22;
    public const int ResourceByTime = 23;
    public const int SkillExp = 24;
    public const int AFK_Money = 31;
    public const int AFK_Gem = 32;
    public const int AFK_DisbandCoin = 33;
    public const int AFK_GongfaPoint = 34;

    public const int Activity_Daily = 35;
    /// <summary>
    /// Build_BreadLimit is 60, listed after 61–64 but below them in value.
    /// </summary>
    public const int Build_MoneyLimit = 61;
    public const int Build_GoldLimit = 62;
    public const int Build_DisbandCoinLimit = 63;
    public const int Build_GfPointLimit = 64;
    public const int Build_BreadLimit = 60;

    public const int Bread = 30;

    /// <summary>
    /// In the 100s block, the zizhi keys 101–106 follow the same order as the plain keys 111–116.
    /// </summary>
    public const int Fatigue = 100;
    public const int qixuezizhi = 101;
    public const int gongjizizhi = 102;
    public const int fangyuzizhi = 103;
    public const int bingqizizhi = 104;
    public const int waigongzizhi = 105;
    public const int neigongzizhi = 106;
    public const int qixue = 111;
    public const int gongji = 112;
    public const int fangyu = 113;
    public const int bingqi = 114;
    public const int waigong = 115;
    public const int neigong = 116;
    public const int neiliexp = 99;
    public const int neili = 200;
    public const int attackfirst = 201;
    public const int BQProtect = 202;
    public const int WGProtect = 203;
    public const int NGProtect = 204;
    public const int Hit = 205;
    public const int Dodge = 206;
    public const int Block = 207;
    public const int Critical = 208;
    public const int CriticalProtect = 209;

    /// <summary>
    /// 300–314 form one contiguous run of ids.
    /// </summary>
    public const int NeiliSpeedAdd = 300;
    public const int TiaoXiEffectAdd = 301;
    public const int TiaoxiTimesAdd = 302;
    public const int DrugEffectAdd = 303;
    public const int DrugTimesAdd = 304;
    public const int FatigueLimitAdd = 305;
    public const int FatigueRecoverAdd = 306;
    public const int SkillExpAdd = 307;
    public const int EnemyPunishAdd = 308;
    public const int SelfPunishReduce = 309;
    public const int InitEnergyAdd = 310;
    public const int AttackEnergyAdd = 311;
    public const int HurtEnergyAdd = 312;
    public const int SkillEnergyAdd = 313;
    public const int AFKMaxTimeAdd = 314;

    /// <summary>
    /// Returns an empty string, not null, when no loot type info exists for btype, so callers can
    /// concatenate the result without a null check.
    /// </summary>
    public static string GetBonusName(int btype)
    {
        var info = ConfigMgr.Instance.GetLootTypeInfo(btype);
        if (info != null)
            return info.name;
        return string.Empty;
    }

    public static string GetBonusDesc(int btype)
    {
        var info = ConfigMgr.Instance.GetLootTypeInfo(btype);
        if (info != null)
            return info.desc;
        return string.Empty;
    }
}

/// <summary>
/// Ids 1–16, contiguous and unique.
/// </summary>
public class RuleType
{
    public const int Tower = 1;
    public const int Bonus = 2;
    public const int Arena = 3;
    public const int Reset = 4;
    public const int LotteryNorm = 5;
    public const int LotteryCamp = 6;
    public const int Skill = 7;
    public const int RankUp = 8;
    public const int TestDesc = 9;
    public const int Course = 10;
    public const int Challenge = 11;
    public const int Trial = 12;
    public const int Neili = 13;
    public const int Gongfa = 14;
    public const int Skilltree = 15;
    public const int AgeTip = 16;
}

/// <summary>
/// Values are Chinese display labels, unlike HeroAttribKey, whose values are lowercase keys.
/// </summary>
public class HeroPropType
{
    public const string Power = "战力";
    public const string LvMax = "上限";
    public const string GasSea = "气海";
    public const string HP = "气血";
    public const string Attack = "攻击";
    public const string Defence = "防御";
    public const string Agi = "兵器";
    public const string Str = "外功";
    public const string Mag = "内功";
}

/// <summary>
/// Scripts uses Str, Agi, Mag, Attack, Defence, Parry, Dodge and SkillAdd as keys into a buff's
/// attribs, each mapped to a DeltaData.
/// </summary>
public class HeroAttribKey
{
    public const string HP = "hp";
    public const string Str = "str";
    public const string Agi = "agi";
    public const string Mag = "mag";
    public const string Neili = "neili";
    public const string Quick = "quick";
    public const string Hit = "hit";
    public const string Block = "block";
    public const string Ctc = "ctc";
    public const string Ctcp = "ctcp";

    public const string Attack = "attack";
    public const string Defence = "defence";
    public const string Parry = "parry";
    public const string Dodge = "dodge";

    public const string Skill = "skill";
    public const string SkillAdd = "skilladd";
}

/// <summary>
/// BreadID is a separate value from BonusType.Bread (30); the two are not interchangeable.
/// </summary>
public class CommonConst
{
    public const int HeroResetCost = 20;
    public const int NormalMat = 7;
    public const int EliteMat = 8;
    public const int NormalMatVal = 10;
    public const int EliteMatVal = 1000;
    public const int BreadID = 3030;
}

/// <summary>
/// Codes 1–3; Gem shares the value 1 with BonusType.Gem, but the two sets are independent.
/// </summary>
public class LotteryCostType
{ 
    public const int Gem = 1;
    public const int NormTicket = 2;
    public const int CampTicket = 3;
}

/// <summary>
/// Keys are numeric strings assigned out of member order ("31" and "34" sit after "48", and "33"
/// sits among the 40s), and "40" is not used. Check every existing value before adding a key, to
/// avoid reuse.
/// </summary>
public class StatisticKey
{
    public const string Force = "18";                           //战力   

    public const string GongfaPointCost = "19";                 //武学点消耗 
    public const string GongfaActivateTimes = "20";             //激活武功书次数    
    public const string NeiliTiaoxiTimes = "21";                //内力调息次数    
    public const string DrugTimes = "22";                       //使用武功书次数    
    public const string ExpectCompleteTimes = "23";             //预计突破日程完成    
    public const string ScheduleTimes = "24";                   //突破日程完成次数    
    public const string SkillTrialTimes = "25";                 //武技试炼次数

    public const string GongfaActivateTimes_Daily = "26";       //每日激活武功书次数    
    public const string NeiliTiaoxiTimes_Daily = "27";          //每日内力调息次数    
    public const string DrugTimes_Daily = "28";                 //每日使用武功书次数    
    public const string ExpectCompleteTimes_Daily = "29";       //每日预计突破日程完成    
    public const string ScheduleTimes_Daily = "30";             //每日突破日程完成次数    
    public const string Activity_Daily = "32";                  //每日活跃度    
    public const string Chickens = "47";                        //鸡的数量  
    public const string AFKGetTimes = "48";                     //放置奖励获取次数
    public const string SkillTrialTimes_Daily = "31";           //每日武技试炼次数
    public const string AutoBattleTimes_Daily = "34";           //每日自动挑战关卡次数
    /// <summary>
    /// Per its comment, this value is a ratio in ten-thousandths, unlike the counters around it.
    /// </summary>
    public const string TowerPassTime_Daily = "103";            //每日挑战试炼塔时间消耗比（万分比）

    public const string EquipComCount = "35";                   //打造普通装备次数
    public const string EquipComCount_Elite = "36";             //打造精良装备次数
    public const string EquipComCount_Epic = "37";              //打造史诗装备次数
    public const string EquipComCount_Legend = "38";            //打造英雄装备次数
    public const string EquipComCount_Myth = "39";              //打造神话装备次数
    public const string EquipComCount_Daily = "41";             //打造普通装备次数日鲁
    public const string EquipComCount_Elite_Daily = "42";       //打造精良装备次数日鲁
    public const string EquipComCount_Rare = "43";              //打造上古装备次数
    public const string MoneyShopRefreshTimes_Daily = "33";     //每日银币商店刷新次数
    public const string GemShopRefreshTimes_Daily = "44";       //每日钻石商店刷新次数
    public const string ShopBuyTimes = "45";                    //商店购买次数
    public const string TotalGemPurchase = "101";               //钻石购买总额
    public const string TotalMoneyPurchase = "102";             //现金购买总额
    public const string MoneyShopRefreshTimes = "46";           //银币商店刷新次数
}

/// <summary>
/// Item and SkillExp share names with BonusType members but have different values here.
/// </summary>
public class GMType
{
    public const int Common = 0;
    public const int Item = 1;
    public const int Prop = 2;
    public const int SkillExp = 3;
}

/// <summary>
/// All is 0, and the specific lists start at 1.
/// </summary>
public class RankListType
{
    public const int All = 0;
    public const int ForceScore = 1;
    public const int PassedCells = 2;
}

/// <summary>
/// lst and dic hold the same thresholds: lst keeps them in ascending order for iteration, while dic
/// maps each threshold to a paired id. readonly fixes only the references, so the contents of both
/// can still change at run time, and they must be kept in step.
/// </summary>
public class ActivityReward
{
    public readonly static List<int> lst = new List<int>()
    {
        20, 40, 60, 80, 100,
    };

    public readonly static Dictionary<int, int> dic = new Dictionary<int, int>()
    {
        { 20, 3101 },
        { 40, 3102 },
        { 60, 3103 },
        { 80, 3104 },
        { 100, 3105 },
    };
}
