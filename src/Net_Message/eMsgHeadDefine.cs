namespace Net_Message
{
    /// <summary>
    /// Message types of the JSON channel, sent as the header's msgtype. The server's error message
    /// (msgtype 999) is handled apart by NetMessageHandler.
    /// </summary>
    public enum eMsgHeadDefine
    {
        msgLogin,
        msgTest,
    }
}
