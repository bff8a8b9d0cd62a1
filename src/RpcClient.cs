/*
 * Holds one RpcConnection for a client. TryToConnect replaces any existing connection through
 * NetworkBehaviour.Connnect; on success it keeps the new connection and enables receiving. It
 * listens to NetworkBehaviour's connection-lost event and raises its own OnConectionLost only for
 * passive losses of its own connection. Dispose closes the connection, records its description and
 * unsubscribes.
 */
using Swift;
using Swift.Lib;
using Swift.Server;
using System;

public class RpcClient {
    /// <summary>
    /// Values of a reply's "errType": 1 the request timed out, 2 the network failed, 3 the server
    /// failed to serve it, 4 the request was in error, 5 a simulated disconnect.
    /// </summary>
    public enum ErrType {
        EEnd = 1,
        EIOError = 2,
        EServiceError = 3,
        ERequestError = 4,
        ESimuDisconnect = 5,
    }

    public RpcConnection Conn {
        get;
        protected set;
    }

    public event Action OnConectionLost;
    public bool IsConnected {
        get {
            return Conn != null && Conn.IsConnected;
        }
    }
    public string LastDisposeDesc;

    /// <summary>
    /// NetworkBehaviour.Instance must already be set, or this line throws a NullReferenceException.
    /// </summary>
    public RpcClient() {
        NetworkBehaviour.Instance.OnConnectionLost += OnClientConnectionLost;
    }

    public void Dispose( string desc = null ) {
        this.Dispose( true, desc );
    }

    /// <summary>
    /// The unsubscribe runs even when disposing is false or there is no connection; OnConectionLost
    /// subscribers are cleared only together with the connection.
    /// </summary>
    public void Dispose( bool disposing, string desc ) {
        if (true == disposing && null != this.Conn) {
            this.Conn.Dispose( desc );
            this.LastDisposeDesc = this.Conn.GetLastDisposeDesc();
            this.Conn = null;

            this.OnConectionLost = null;
        }

        NetworkBehaviour.Instance.OnConnectionLost -= OnClientConnectionLost;
    }

    /// <summary>
    /// Post and SendMessage use Conn directly, so they need a successful TryToConnect first.
    /// </summary>
    public void Post( UInt16 reqID, Dbase args ) {
        this.Conn.SendMessage( reqID, args, true );
    }

    //重载
    public void SendMessage( Int32 cookie, UInt16 reqID, Dbase args ) {
        this.Conn.SendMessage( cookie, reqID, args, true );
    }

    //设置最大发送包长
    public void SetMaxSendPktLen( int len ) {
        if (this.Conn != null) {
            this.Conn.SetMaxSendPktLen( len );
        }
    }

    //设置最大接收包长
    public void SetMaxRecvPktLen( int len ) {
        if (this.Conn != null) {
            this.Conn.SetMaxRecvPktLen( len );
        }
    }

    //尝试连接
    public void TryToConnect( string host, int port, ConnectedCallback callback ) {
        if (Conn != null) {
            Conn.Dispose( null );
            Conn = null;
        }

        NetworkBehaviour.Instance.Connnect( host, port, (_succ, conn, _errDesc) => {
            if (_succ) {
                Conn = conn;

                //完成连接后，开启接收和发包
                Conn.CanReceive = true;
            }

            // The caller is told the outcome either way; on failure Conn stays null because the
            // old connection was disposed above.
            callback( _succ, conn, _errDesc );
        } );
    }

    private void OnClientConnectionLost( RpcConnection conn, bool passive, object desc ) {
        // Losses of other connections are ignored. For this client's connection the description is
        // recorded even for non-passive losses, but only passive losses notify subscribers.
        if (Conn == null || Conn != conn) {
            return;
        }

        this.LastDisposeDesc = conn.GetLastDisposeDesc();  //记录连接描述信息

        if (!passive) {
            return;
        }

        if (null != this.OnConectionLost) {
            this.OnConectionLost();
        }

    }
}
