namespace MileTro
{
    /// <summary>
    /// Ids of the relogin steps (MsgID values): the login server's ticket check, the game server's
    /// key auth and the push that ends the data sync.
    /// </summary>
    public static class Pkt
    {
        public enum LsMessageId : ushort
        {
            PwdCheckReq = MsgID.CMD_PLAYER_RECONNECT,
        }

        public enum GsMessageId : ushort
        {
            AuthReq = MsgID.CMD_PLAYER_AUTHKEY_RECONNECT,
        }

        public enum InnerMessageId : ushort
        {
            SyncDataRes = MsgID.MSG_RECONNECT_SYNC_DATA_SUCCESS,
        }
    }
}
