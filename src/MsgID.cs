/*
 * Defines the 16-bit message ids used with the server, adding to those inherited from
 * Swift.InnerMsgID. Ids are grouped by feature into numeric blocks. The shown managers send
 * CMD_AUTO_BATTLE, CMD_STAGE_PASS and CMD_CDKEY through GameSession.SendAsyn.
 */
using System;

/// <summary>
/// Every value must fit in UInt16, so no id can exceed 65535, and all ids declared here are
/// distinct.
/// </summary>
public class MsgID : Swift.InnerMsgID {
    // 心跳包
    public const UInt16 PING = 1;

    // 认证
    public const UInt16 CMD_INTERNAL_AUTH = 101;
    public const UInt16 CMD_INTERNAL_AUTH_FROM_SPA = 110;
    public const UInt16 MSG_TELL_SPA = 111;
    public const UInt16 CMD_FROM_SPA = 112;

    // LOGIN_SERVICE 200-299
    public const UInt16 CMD_INTERNAL_AUTH_FROM_LS = 200;
    public const UInt16 CMD_CONFIRM_NODE_AVALIABLE = 201;

    public const UInt16 CMD_INTERNAL_AUTH_FROM_GS = 250;
    public const UInt16 CMD_GS_CCS_ACTION = 251;
    public const UInt16 CMD_CCS_GS_ACTION = 252;
    public const UInt16 CMD_INTERNAL_AUTH_FROM_CCS = 253;

    // sql服务器交互
    public const UInt16 CMD_ACCESS_SQL_DB = 300;
    public const UInt16 CMD_INTERNAL_AUTH_FROM_OTHER_GS = 301;
    public const UInt16 CMD_INTERACTIVE_ACTION = 302;

    // GateSession服务 1000-1099
    // 登录帐号
    public const UInt16 CMD_PLAYER_LOGIN = 1000;
    // 直接连接重连
    public const UInt16 CMD_PLAYER_RECONNECT = 1001;
    // 使用已有Key重登
    public const UInt16 CMD_PLAYER_AUTHKEY_LOGIN = 1002;
    // 使用已有Key重连
    public const UInt16 CMD_PLAYER_AUTHKEY_RECONNECT = 1003;
    // 登出角色
    public const UInt16 CMD_PLAYER_LOGOUT = 1004;
    // 服务端通知踢人
    public const UInt16 MSG_KICK_PLAYER = 1005;
    // 断线
    public const UInt16 CMD_PLAYER_DISCONNECT = 1006;
    // 顶号
    public const UInt16 MSG_PLAYER_REPLACE_LOGIN = 1007;
    // 角色取名
    public const UInt16 CMD_PLAYER_NAMED = 1008;
    // 完成数据同步
    public const UInt16 MSG_RECONNECT_SYNC_DATA_SUCCESS = 1009;

    // 服务端推送
    public const UInt16 MSG_REFRESH_PLAYER = 1701;
    public const UInt16 MSG_EXTRA_PUSH = 1702;
    public const UInt16 MSG_COMBAT_RESULT = 1703;  //推送战况
    public const UInt16 MSG_STAGE_RANK = 1704;  //推送作业评级
    public const UInt16 MSG_SUBSTAGE_RESULT = 1705;  //推送探索事件的战况
    /// <summary>
    /// The daily refresh handler in DailyRefreshMgr expects a Dbase with optional profile, shop0,
    /// shop1 and shop2 sections.
    /// </summary>
    public const UInt16 MSG_REFRESH_DAILY = 1801;  //24时刷新
    public const UInt16 MSG_SYSTEM_MSG = 1802;

    //[2000,2099]聊天消息
    public const UInt16 CMD_PLAYER_HELLO = 2001;
    public const UInt16 CMD_SHOWMEMONEY = 2002;
    public const UInt16 CMD_CHAT = 2003;
    public const UInt16 CMD_CHAT_BROADCAST = 2004;
    public const UInt16 CMD_CHAT_OLDMSG = 2005;
    public const UInt16 CMD_CLIENT_ACTIVATE = 2006; //判断客户端是否还活着
    public const UInt16 CMD_TESTPAY = 2007; //测试充值
    // [3000,3100)特别玩家逻辑
    public const UInt16 CMD_CDKEY = 3000;
    public const UInt16 CMD_LOTTERY = 3001;
    public const UInt16 CMD_LOTTERY_SWITCH = 3002;// 开关老虎机
    public const UInt16 CMD_LOTTERY_FBONUS = 3003; // 免费轮换
    public const UInt16 CMD_RANKLIST_GET = 3004;
    public const UInt16 CMD_PLAYERINFO_GET = 3005;

    // [3100,3200)武者管理
    public const UInt16 CMD_HERO_UPLEVEL = 3100;
    public const UInt16 CMD_HERO_UPGRADE = 3101;
    public const UInt16 CMD_HERO_SETEQUIP = 3102;
    public const UInt16 CMD_HERO_SETSKILL = 3103;
    public const UInt16 CMD_HERO_TAKEOFFSKILL = 3104;
    public const UInt16 CMD_HERO_TAKEOFFEQUIP = 3105;
    public const UInt16 CMD_HERO_TAKEOFFEQUIPALL = 3106;
    public const UInt16 CMD_HERO_RESET = 3107;
    public const UInt16 CMD_HERO_EXCHANGESKILL = 3108;
    public const UInt16 CMD_HERO_SHARESLOGAN = 3109;
    public const UInt16 CMD_HERO_BATCHUPGRADE = 3110;
    // [3200,3300)装备属性道具管理
    public const UInt16 CMD_EQUIP_ENHANCE = 3200;
    public const UInt16 CMD_EQUIP_UPCOMBINE = 3201;
    public const UInt16 CMD_ITEM_BATCHCOMBINE = 3202;
    public const UInt16 CMD_EQUIP_COMBINE = 3203;

    // [3300,3350)角色任务管理
    public const UInt16 CMD_TASK_RECEIVE = 3300;
    public const UInt16 CMD_ACTIVITY_RECEIVE = 3301;

    // [3350,3400)终端用户使用装备/道具
    public const UInt16 CMD_ITEM_USE = 3350;
    public const UInt16 CMD_ITEM_BATCHUSE = 3351;
    public const UInt16 CMD_ITEM_DROP = 3352;
    // 打坐，冲关令界面，修炼
    public const UInt16 CMD_AFK_GET = 3500;
    public const UInt16 CMD_SHOP_BUY = 3501;
    public const UInt16 CMD_SHOP_FEFRESH = 3502;
    public const UInt16 CMD_TRIAL = 3503;
    public const UInt16 CMD_SIGN = 3504;
    public const UInt16 CMD_GROW = 3505;
    // 一键快速打坐,守成机关
    public const UInt16 CMD_AFK_GETFAST = 3506;
    public const UInt16 CMD_BUILD_UPGRADE = 3507;
    // [3700,3800)挑战关卡,探索
    public const UInt16 CMD_STAGE_PASS = 3700;
    /// <summary>
    /// Sent once with empty args before an auto-battle chain; only the reply's success is checked,
    /// and each stage is then reported through CMD_STAGE_PASS.
    /// </summary>
    public const UInt16 CMD_AUTO_BATTLE = 3701;
    public const UInt16 CMD_EXPLORE = 3750; // 空间中格子
    public const UInt16 CMD_PVP = 3751;      // 切磋

    // [3800,3900)计划
    public const UInt16 CMD_PLAN_EXECUTE = 3800;

    public const UInt16 CMD_NEILI_BREAKOUT = 3810;
    public const UInt16 CMD_NEILI_DRUG = 3811;
    public const UInt16 CMD_NEILI_TIAOXI = 3812;
    public const UInt16 CMD_NEILI_TIAOXIQUICK = 3813;

    public const UInt16 CMD_COURSE_LEARN = 3910;
    public const UInt16 CMD_EXPECT_RECEIVE = 3920;
    public const UInt16 CMD_GONGFA_ACTIVATE = 3930;
    public const UInt16 CMD_INIT_CHOICE = 3940;

    public const UInt16 CMD_QUICK_TAKEITEM = 3950;

    // [4000,4100)心法裂谷
    public const UInt16 CMD_SKILL_ACTIVATEFLOOR = 4000;
    public const UInt16 CMD_SKILL_LEARN = 4010;

    // [4500,4600)公告系统
    public const UInt16 CMD_NOTICE_UPDATE = 4500;
    public const UInt16 CMD_NOTICE_READ = 4501;    //阅读公告
    public const UInt16 CMD_NOTICE_GETREWARD = 4502;    //领取公告奖励
    public const UInt16 CMD_NOTICE_DELETE = 4503;   //删除公告
    public const UInt16 CMD_NOTICE_GETALLREWARDS = 4504;   //领取所有奖励
    public const UInt16 CMD_NOTICE_DELETEALL = 4505;   //删除所有公告

    //[9000,?) 管理系统
    public const UInt16 CMD_SYSTEM_RESET = 9000;
    public const UInt16 CMD_SYSTEM_DONERESEARCH = 9001;
    public const UInt16 CMD_SYSTEM_FIX = 9002;
}
