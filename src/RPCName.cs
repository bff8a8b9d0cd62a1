/// <summary>
/// Chat message ids (MsgID values): send, fetch the old messages, and the new-message push.
/// </summary>
public enum RPCName
{
    SendMsg = MsgID.CMD_CHAT,
    NewMsgRet = MsgID.CMD_CHAT_BROADCAST,
    GetMsgList = MsgID.CMD_CHAT_OLDMSG,
}
