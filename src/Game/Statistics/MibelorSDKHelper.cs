using UnityEngine;
using Swift.Lib;
using Swift;
using DraroTia;

namespace Game.Statistics
{
    public static class MibelorSDKHelper
    {
        public const int Chanel_Pay = 1;//充值
        public const int Chanel_PayDoublePrice = 2;//双倍礼包
        public const int Chanel_RetainDoublePrice = 3;//挽留双倍礼包

        /// <summary>
        /// 完成注册事件上报
        /// “type”：adid(广告ID)
        /// </summary>
        /// <returns></returns>
        public static bool Register()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            try
            {
                Dbase db = new Dbase();
                db.Add("type", "register");

                MibelorSdk.Instance.Start("TouTiaoReport", db.ToString(), null);
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex.Message);
                return false;
            }
#else
            return false;
#endif
        }

        /// <summary>
        /// 充值事件上报
        /// “type”：类别，固定为pay
        /// “money”：支付的总金额，单位为“分”
        /// “mibelorNo”：支付的雷霆orderId
        /// “productName”：商品名称
        /// “productId”：商品ID
        /// “count”：购买商品个数，类型为int
        /// “payChannel”：支付宝，渠道类型，类型为int；固定1，充值，2，购买双倍充值礼包，3，挽留领双倍礼包
        /// “adid”：广告ID
        /// </summary>
        /// <returns></returns>
        public static bool Pay()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            try
            {
                Dbase db = new Dbase();
                db.Add("type", "pay");
                db.Add("money", 3000);
                db.Add("mibelorNo", "202930992388948973988");
                db.Add("productName", "人参");
                db.Add("productId", "com.mibelor.pid");
                db.Add("count", 1);
                db.Add("payChannel", 2);

                MibelorSdk.Instance.Start("TouTiaoReport", db.ToString(), null);
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex.Message);
                return false;
            }
#else
            return false;
#endif
        }

        //获取设备信息
        public static Dbase GetSDKInfo()
        {
            //平台
            Dbase db = new Dbase();
            db.Add("platform", "android");

            string deviceInfo1 = MibelorSdk.Instance.GetDeviceInfo("1");
            db.ImportJson(deviceInfo1);

            string deviceInfo2 = MibelorSdk.Instance.GetDeviceInfo("5");
            db.Add("extend", deviceInfo2);

            string adid = MibelorSdk.Instance.GetProperties(PropEnum.media);
            db.Add("media", adid);
            
            //玩家的客户端版本
            db.Add("ver", Application.version);

            //字段说明
            //ip:ip，
            //channel_id:渠道，    
            //jailbreak:root权限，
            //serial_number:序列号，
            //uid:激活uid（注意是激活uid），
            //reg_carrier:运营商，
            //packageName:包名，
            //channel:包名，
            //os_version:系统版本，
            //height:高，
            //adid:广告ID   
            //media:原始渠道
            //ver:玩家的客户端版本
            //app_id:应用ID

            LogHelper.Log("GetSDKInfo----" + db.ToString());
            return db;
        }

        //登陆
        public static void Login(System.Action<string> callback)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.Login(callback);
#endif
        }

        //账户中心
        public static void UserCenter()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.AccountCenter();
#endif
        }

        //隐私策略
        public static void Privacy()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.Start("Privacy", "", "");
#endif
        }

        //日志打点，加载成功后上报，防止延迟
        public static void ReportRegister(string userId)
        {
            Dbase data = new Dbase();
            data.Add("userId", userId);
            data.Add("type", "2");
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.EventReport("AF", "7quuae,Install", data.ToString());
#endif
        }
        //创建角色，注册后上报
        public static void ReportCreateRole(string userId, string nickname)
        {
            Dbase data = new Dbase();
            data.Add("userId", userId);
            data.Add("roleId", userId);
            data.Add("roleName", nickname);
            data.Add("serverId", "1");//这里使用雷霆分配的区服ID
            data.Add("serverName", "Sail");
            data.Add("type", "3");
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.EventReport("AF", "kifo2o,Character", data.ToString());
#endif
        }
        //登陆，登陆时上报
        public static void ReportLogin(string userId, string loginMode, string nickname, string age)
        {
            Dbase data = new Dbase();
            data.Add("userId", userId);
            data.Add("loginMode", loginMode);//使用雷霆分配的ID
            data.Add("loginType", "1");//使用雷霆分配的ID
            data.Add("newAccount", "1");//判断是否第一次登陆数据，1是，0不是
            data.Add("creditAccount", "0");//实名认证，暂时不免验证，默认传0
            data.Add("roleName", nickname);//玩家昵称
            data.Add("roleId", userId);//玩家id
            data.Add("roleLevel", age);//玩家等级？
            data.Add("serverName", "Sail");
            data.Add("serverId", "1");//这里使用雷霆分配的区服ID
            data.Add("type", "4");
#if UNITY_ANDROID && !UNITY_EDITOR
            MibelorSdk.Instance.EventReport("AF", "tuqvwd,Login", data.ToString());
#endif
        }

    }
}
