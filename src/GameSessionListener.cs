/*
 * Routes server-pushed messages to game handlers through MessageDispatcher. GameSession registers
 * these at construction and removes them in Dispose. Four kick and forced-logout tags share one
 * handler that only shows a message with the tag number. Refresh and extra pushes update the
 * player and flush once, and the daily refresh is forwarded.
 */
using System;

using ProjectS.Network;
using ProjectS.Network.Protocol.Message;
using Swift.Lib;

public class GameSessionListener
{
    public static void RegisterAllCallback ()
    {
        // Each registration replaces any executor already bound to the same tag, since
        // MessageDispatcher keeps one per message number.
        MessageDispatcher.RegisterCallback((ushort)TagRPCMSG.TAG_MSG_KICK_PLAYER, OnPlayerLogout);
        MessageDispatcher.RegisterCallback((ushort)TagRPCMSG.TAG_MSG_LOGIN_IN_ANOTHER_CLIENT, OnPlayerLogout);
        MessageDispatcher.RegisterCallback((ushort)TagRPCMSG.TAG_MSG_BE_FORCE_LOGOUT, OnPlayerLogout);
        MessageDispatcher.RegisterCallback((ushort)TagRPCMSG.TAG_MSG_FORCE_LOGOUT_BYGM, OnPlayerLogout);

        MessageDispatcher.RegisterCallback((ushort)ProjectS.Network.Protocol.Message.TagRPCMSG.TAG_MSG_REFRESH_OBJ, OnRefreshPlayer);

        MessageDispatcher.RegisterCallback((ushort)ProjectS.Network.Protocol.Message.TagRPCMSG.TAG_MSG_EXTRA_PUSH, OnExtraPush);
        MessageDispatcher.RegisterCallback((ushort)TagRPCMSG.TAG_MSG_REFRESH_DAILY, OnMsgRefreshDaily);

    }

    /// <summary>
    /// Each call removes the tag's entry whichever executor is bound to it.
    /// </summary>
    public static void UnRegisterAllCallback ()
    {
        MessageDispatcher.UnregisterCallback((ushort)TagRPCMSG.TAG_MSG_KICK_PLAYER, OnPlayerLogout);
        MessageDispatcher.UnregisterCallback((ushort)TagRPCMSG.TAG_MSG_LOGIN_IN_ANOTHER_CLIENT, OnPlayerLogout);
        MessageDispatcher.UnregisterCallback((ushort)TagRPCMSG.TAG_MSG_BE_FORCE_LOGOUT, OnPlayerLogout);
        MessageDispatcher.UnregisterCallback((ushort)TagRPCMSG.TAG_MSG_FORCE_LOGOUT_BYGM, OnPlayerLogout);

        MessageDispatcher.UnregisterCallback((ushort)ProjectS.Network.Protocol.Message.TagRPCMSG.TAG_MSG_REFRESH_OBJ, OnRefreshPlayer);
        MessageDispatcher.UnregisterCallback((ushort)ProjectS.Network.Protocol.Message.TagRPCMSG.TAG_MSG_EXTRA_PUSH, OnExtraPush);
        MessageDispatcher.UnregisterCallback((ushort)TagRPCMSG.TAG_MSG_REFRESH_DAILY, OnMsgRefreshDaily);
    }


    // 登出类型
    private static void OnPlayerLogout (UInt16 msgId, Dbase args)
    {
        // Shows only the text and msgId; the session itself is not torn down here.
        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSIONLISTENER_35","服务器连接已断开 ：") + msgId.ToString(), null);
    }

    private static void OnRefreshPlayer(UInt16 msgId, Dbase args)
    {
        // All entries are refreshed first, then flushed once after the loop.
        var arr = args.QueryDbaseList ("arr");
        for( int i = 0; i < arr.Count; ++i ) {
            PlayerMgr.Instance.Player.Refresh (arr[i]);
        }
        PlayerMgr.Instance.Player.FlushDirtyObject ();
    }

    // 额外刷新消息
    private static void OnExtraPush(UInt16 msgId, Dbase args)
    {
        // The same processing the send loop applies to "extraResponse" entries, followed by a
        // flush.
        ExtraResponseMgr.Instance.ProcessExtraResponse (PlayerMgr.Instance.Player, args);
        PlayerMgr.Instance.Player.FlushDirtyObject ();
    }

    // 刷新日刷新
    private static void OnMsgRefreshDaily(UInt16 msgNo, Dbase args)
    {
        DailyRefreshMgr.Instance.OnMsgRefreshDaily (args);
    }
}
