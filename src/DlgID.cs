/// <summary>
/// Integer IDs for dialogs, sub-panels and functions; JumpMgr keys its jump actions by them, and
/// DlgRoute chains them into paths. Top-level screens use 0 to 6. A child panel takes its parent's
/// number times 100 plus an index, so 201 to 203 sit under DlgShop 2 and 301 to 310 sit under
/// DlgPractice 3.
/// </summary>
public class DlgID
{
    //主界面二级栏
    public const int DlgMain = 0;
    public const int DlgHero = 1;
    public const int DlgShop = 2;
    public const int DlgPractice = 3;
    public const int DlgMap = 4;
    public const int DlgPack = 5;
    public const int DlgHome = 6;

    //非界面
    public const int DlgProp = 1002; //属性
    public const int DlgMiLing = 1001; //秘令

    //道具商店
    public const int DlgMoney = 201;
    public const int DlgDisband = 202;
    public const int DlgGem = 203;

    //修炼
    public const int DlgNeili = 301; //内力
    public const int DlgWugong = 302;
    public const int DlgXinfa = 303; //心法
    public const int DlgSign = 304; //签到
    public const int DlgTask = 305; //任务
    public const int DlgTarget = 306; //目标
    public const int DlgPlan = 307; //攻略
    public const int DlgNotice = 308; //收藏夹
    public const int DlgCompose = 309; //残章合成
    public const int DlgRanking = 310; //排行榜

    //比试
    public const int DlgChallenge = 401;
    public const int DlgTower = 402;
    public const int DlgTrial = 403;

    //地图
    public const int DlgAFK = 404;
    public const int DlgSectionMap = 405;
    public const int DlgGridMap = 406;
    public const int DlgEnterMap = 407;

    //包裹
    public const int DlgAllpack = 501;
    public const int DlgItems = 502;
    public const int DlgEquip = 503;

    //道具帐篷
    public const int DlgMoneyTent = 601;
    public const int DlgGoldTent = 602;
    public const int DlgDisbandTent = 603;
    public const int DlgGfpTent = 604;
    public const int DlgBread = 605;

    //每日任务
    public const int DlgDailyTask = 30501;
    public const int DlgMainTask = 30502;

    //批量合成
    public const int DlgBatchCompose = 30901;

    //功能ID
    public const int FuncWeapon = 1003; //穿武器
    public const int FuncArmor = 1004; //穿衣服
    public const int FuncShoes = 1005; //穿鞋子
    public const int FuncTrousers = 1006; //穿裤子
    public const int FuncShoulderPad = 1007; //穿肩甲
    public const int FuncBelt = 1008; //穿腰带
    public const int FuncRing = 1009;
    public const int FuncBook = 1010; //看20级武学

    public const int Skill1 = 1011; //延伸解说
    public const int Skill2 = 1012; //点出手法
    public const int Skill3 = 1013; //解说过招

    public const int FuncEndlessPlan = 1014; //无尽计划
    public const int FuncAmp2 = 1015; //地图神速2倍
    public const int FuncAmp4 = 1016;

    public const int FuncSkipNeili = 1017;
    public const int FuncSkipBattle = 1018; //跳过战斗

    public const int LoseJumpNeili = 1019;
    public const int LoseJumpHero = 1020;
    public const int LoseJumpEquip = 1021;
    public const int LoseJumpCompose = 1022;
    public const int LoseJumpXinfa = 1023;

    //调戏和用药 提示
    public const int TiaoXiPanel = 30101;
    public const int DrugPanel = 30102;
}
