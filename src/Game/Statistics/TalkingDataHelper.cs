using UnityEngine;
using Swift.Lib;
using Swift;
using DraroTia;

namespace Game.Statistics
{
    public class TalkingDataHelper : SingleInstance<TalkingDataHelper>
    {
        public bool Enable = true;
        TalkingDataHelper() : base()
        {
        }

        public void StartGame()
        {
            if (!Enable)
            {
                return;
            }
#if UNITY_ANDROID && !UNITY_EDITOR
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "自测");
#endif
            LogHelper.Log("OnStart调用完毕");
        }

        public void EndGame()
        {
            if (!Enable)
            {
                return;
            }
#if UNITY_ANDROID && !UNITY_EDITOR
            TalkingDataGA.OnEnd();
#endif
        }

        // 数据统计 创建、登陆账号
        ///<summary>
        ///id: 账户Id 唯一标识
        ///nickName: 昵称
        ///GameServer: 分服ID
        ///</summary>
        public void UserLogin(string id, string nickname, int GameServer)
        {
            if (!Enable)
            {
                return;
            }

#if UNITY_ANDROID && !UNITY_EDITOR
            TDGAAccount acc = TDGAAccount.SetAccount(id);
            acc.SetAccountName(nickname);
            acc.SetAccountType(AccountType.TYPE1);
            acc.SetGameServer(GameServer.ToString());
#endif
            LogHelper.Log("UserLogin调用完毕");
        }
    }
}
