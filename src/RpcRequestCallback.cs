using Swift.Lib;

/// <summary>
/// Receives the reply of a request: the server's Dbase, or {errType} when it failed.
/// </summary>
public delegate void RpcRequestCallback(Dbase response);
