/*
 * Routes the game's RPC traffic. It subscribes to RpcConnection's static connect, message, reply
 * and connection-lost callbacks and re-posts each one through MainLooper.Execute, so the handlers
 * run when StartUp.Update calls MainLooper.Scan. Each outgoing request is stored in requestDic
 * under a new cookie with a deadline. Whichever comes first, a reply with that cookie or the
 * deadline check in LateUpdate, removes the entry and invokes its callback, so each callback runs
 * at most once. Incoming server requests go to the overridable ProcessRpcRequest.
 */
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;


public class NetworkBehaviour : MonoBehaviour {
    public static NetworkBehaviour Instance {
        get;
        private set;
    }

    /// <summary>
    /// Pending requests keyed by cookie; an entry leaves only through OnRpcReply or RequestTimeout.
    /// </summary>
    protected Dictionary<int, RpcRequestInfo> requestDic;

    private int reqCookieSeed;

    public delegate void UpdateCallback();
    public event UpdateCallback OnUpdate;

    public event RpcConnection.ConnectionLostCallback OnConnectionLost;

    /// <summary>
    /// Sets the singleton that RpcClient's constructor and SendAsyn depend on, so this must run
    /// before any RpcClient is created.
    /// </summary>
    protected virtual void Awake() {
        requestDic = new Dictionary<int, RpcRequestInfo>();
        RpcConnection.OnConnectionLost += _OnConnectionLost;
        RpcConnection.OnMsgArrived += _OnRpcRequest;
        RpcConnection.OnResponseArrived += _OnRpcResponse;
        NetworkBehaviour.Instance = this;
    }

    //每帧更新
    protected virtual void LateUpdate() {
        // Timeouts are handled before the OnUpdate subscribers run in the same frame.
        CheckRequestTimeout();

        if (OnUpdate != null) {
            OnUpdate();
        }
    }

    public void Connnect( string host, int port, ConnectedCallback callback ) {
        NetClient newConn = new NetClient( host, port );

        newConn.ConnectAsyn( _OnClientConnected, callback );
    }


    /// <summary>
    /// The caller's ConnectedCallback arrives as the state object; on failure it receives a null
    /// connection and the error code.
    /// </summary>
    void _OnClientConnected( bool succ, RpcConnection conn, string errCode, object state ) {
        MainLooper.Instance.Execute( () => {
            ConnectedCallback callback = (ConnectedCallback)state;

            if (callback != null) {
                if (succ)
                    callback( true, conn, null );
                else
                    callback( false, null, errCode );
            }
        } );
    }

    void _OnConnectionLost( RpcConnection conn, bool passive, object desc ) {
        MainLooper.Instance.Execute( () => {
            if (this.OnConnectionLost != null)
                this.OnConnectionLost( conn, passive, desc );
        } );
    }

    void _OnRpcRequest( RpcConnection conn, int cookie, UInt16 msgID, Dbase args ) {
        MainLooper.Instance.Execute( () => {
            this.OnRpcRequest( conn, cookie, msgID, args );
        } );
    }

    void _OnRpcResponse( RpcConnection conn, int cookie, Dbase response ) {
        MainLooper.Instance.Execute( () => {
            this.OnRpcReply( conn, cookie, response );
        } );
    }



    protected void CheckRequestTimeout() {
        if (requestDic == null || requestDic.Count == 0) {
            return;
        }

        long curTime = TimeUtil.GetTime();

        // Expired cookies are collected first because RequestTimeout removes entries from
        // requestDic, which cannot change while it is being enumerated.
        LinkedList<int> timeoutList = null;

        foreach (KeyValuePair<int, RpcRequestInfo> item in requestDic) {
            // Only deadlines strictly in the past expire, so a request whose deadline equals now
            // waits one more frame.
            if (item.Value.Deadline < curTime) {
                if (null == timeoutList) {
                    timeoutList = new LinkedList<int>();
                }
                timeoutList.AddLast( item.Key );
            }
        }

        if (null != timeoutList) {
            foreach (int cookie in timeoutList) {
                this.RequestTimeout( cookie );
            }
        }
    }

    public void SendAsyn( RpcClient client, UInt16 reqID, Swift.Lib.Dbase args, RpcRequestCallback callback, long timeout = 4 * 1000 ) {
        RpcRequestInfo requestInfo = new RpcRequestInfo();

        requestInfo.RequestId = reqID;
        requestInfo.Callback = callback;
        requestInfo.RequestArgs = args;
        //生成Cookie
        requestInfo.Cookie = Instance.BuildCookie();

        // Without a client nothing is sent and the entry gets a 1 s deadline, so unless a reply
        // with its cookie arrives it ends through RequestTimeout.
        if (client != null) {
            requestInfo.Deadline = TimeUtil.GetTime() + timeout;
        } else {
            requestInfo.Deadline = TimeUtil.GetTime() + 1 * 1000;   //测试目的：本地数据，应该瞬间得到返回。
        }

        // Dictionary.Add throws if the cookie is still pending, which can happen only after
        // BuildCookie's counter wraps around.
        requestDic.Add( requestInfo.Cookie, requestInfo );

        if (client != null) {
            //优先网络
            client.SendMessage( requestInfo.Cookie, reqID, args );
        }

    }

    //超时请求
    protected void RequestTimeout( int cookie ) {
        RpcRequestInfo requestInfo;
        if (!requestDic.TryGetValue( cookie, out requestInfo )) {
            return;
        }

        requestDic.Remove( cookie );

        // The timeout reply carries only errType 1, the value that RpcClient.ErrType lists as a
        // timeout.
        Dbase dbRpcRequest = new Dbase();
        dbRpcRequest["errType"] = 1;

        requestInfo.Callback( dbRpcRequest );
    }

    //服务器返回收到Client返回收到请求
    private void OnRpcReply( RpcConnection conn, int cookie, Dbase response ) {
        // BuildCookie never issues cookie 0, so such replies match no request and are dropped.
        if (0 == cookie) {
            return;
        }

        RpcRequestInfo requestInfo;
        if (!requestDic.TryGetValue( cookie, out requestInfo )) {
            //没有请求信令，这意味应答失效，所有应答超时后不接受
            return;
        }

        requestDic.Remove( cookie );

        requestInfo.Callback( response );
    }

    //服务器请求:Client 收到Server请求
    private void OnRpcRequest( RpcConnection conn, int cookie, UInt16 msgID, Dbase args ) {
        // Message ID 1 is dropped, and requests on a connection that is no longer connected are
        // ignored.
        if (1 == msgID) {
            return;
        }

        if (conn.IsConnected) {
            ProcessRpcRequest( conn, cookie, msgID, args );
        }
    }

    //子类继承处理
    protected virtual void ProcessRpcRequest( RpcConnection conn, int cookie, UInt16 msgID, Dbase args ) {
        MessageDispatcher.ProcessCommand( msgID, args );
    }

    public class RpcRequestInfo {
        public long Deadline {
            get;
            set;
        }
        public UInt16 RequestId;
        public int Cookie;
        public Dbase RequestArgs;

        public RpcRequestCallback Callback;
    }

    //生成Cookie
    public int BuildCookie() {
        // Cookies start at 1 and count up. When the increment overflows past int.MaxValue into a
        // negative value, the seed restarts at 1, so 0 and negative values are never returned.
        this.reqCookieSeed++;
        if (reqCookieSeed < 1) {
            this.reqCookieSeed = 1;
        }

        return this.reqCookieSeed;
    }

}
