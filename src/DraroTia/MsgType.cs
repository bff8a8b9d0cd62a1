namespace DraroTia.Service
{
    /// <summary>
    /// Kind of server message that carries a data domain's updates.
    /// </summary>
    public enum MsgType
    {
        UserUpdate,
    }
}
