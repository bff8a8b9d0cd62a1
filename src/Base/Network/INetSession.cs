namespace Base.Network
{
    /// <summary>
    /// One open connection, as the session's events name their sender.
    /// </summary>
    public interface INetSession
    {
    }
}
