namespace Swift
{
    /// <summary>
    /// Result of a connect: the connection on success, else null and the error text.
    /// </summary>
    public delegate void ConnectedCallback(bool succ, RpcConnection conn, string errDesc);
}
