namespace Swift.Misc
{
    /// <summary>
    /// Request ids (MsgID values) of the lottery redraw and of using an item.
    /// </summary>
    public enum RpcOperCode
    {
        LOTTERY_NEW_PACK = MsgID.CMD_LOTTERY,
        USE_ITEM = MsgID.CMD_ITEM_USE,
    }
}
