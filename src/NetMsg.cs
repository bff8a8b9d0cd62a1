/// <summary>
/// Inner-force request ids (MsgID values), client to game server.
/// </summary>
public static class NetMsg
{
    public enum MSG_C2G
    {
        MSG_NEILI_BREAKOUT = MsgID.CMD_NEILI_BREAKOUT,
        MSG_NEILI_TAKE = MsgID.CMD_NEILI_DRUG,
        MSG_NEILI_BREATH = MsgID.CMD_NEILI_TIAOXI,
        MSG_NEILI_BREATHE_QUICK = MsgID.CMD_NEILI_TIAOXIQUICK,
    }
}
