/*
 * Names the server's push ids, each equal to its MsgID constant; with the ushort base, every value
 * must fit 0 to 65535 or the enum will not compile.
 */
namespace ProjectS.Network.Protocol.Message
{
    /// <summary>
    /// Ids of the server pushes GameSessionListener handles (MsgID values).
    /// </summary>
    public enum TagRPCMSG : ushort
    {
        TAG_MSG_KICK_PLAYER = MsgID.MSG_KICK_PLAYER,
        TAG_MSG_LOGIN_IN_ANOTHER_CLIENT = MsgID.MSG_PLAYER_REPLACE_LOGIN,
        /// <summary>
        /// Both logout pushes take MsgID's CMD_ constants rather than MSG_ ones.
        /// </summary>
        TAG_MSG_BE_FORCE_LOGOUT = MsgID.CMD_PLAYER_LOGOUT,
        TAG_MSG_FORCE_LOGOUT_BYGM = MsgID.CMD_PLAYER_DISCONNECT,
        TAG_MSG_REFRESH_OBJ = MsgID.MSG_REFRESH_PLAYER,
        TAG_MSG_EXTRA_PUSH = MsgID.MSG_EXTRA_PUSH,
        TAG_MSG_REFRESH_DAILY = MsgID.MSG_REFRESH_DAILY,
    }
}
