/*
 * Sends client RPC requests over one RpcClient one at a time and restores the connection when it
 * drops. SendAsyn wraps the arguments, stamps the request with an increasing cookie under "_p1"
 * and queues it. A single coroutine on NetworkBehaviour sends only the queue head and waits for
 * its reply. The head is dequeued only on a final answer, so requests reach the server in order.
 * After a timeout, I/O error or simulated disconnect, the client is destroyed and TryToConnect
 * logs in again before the same head is resent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Swift.Lib;

public class GameSession
{
    /// <summary>
    /// A queued unit of work. The same object stays at the queue head across retries, and
    /// ResendRequest can queue it again.
    /// </summary>
    public class Request
    {
        public ushort ReqID;
        /// <summary>
        /// A wrapper built by SendAsyn that holds the caller's data under "args". SendRequest
        /// writes the cookie into it under "_p1", and this whole wrapper is what gets sent.
        /// </summary>
        public Dbase Args;
        /// <summary>
        /// The timeout value passed to NetworkBehaviour.SendAsyn on every send attempt of this
        /// request.
        /// </summary>
        public long Timeout;
        /// <summary>
        /// When true, each retry after a lost connection gets a fresh cookie; otherwise the retry
        /// keeps the cookie it was first sent with.
        /// </summary>
        public bool RenewCookie;

        /// <summary>
        /// The cookie returned by the last SendRequest for this request; retries inside the send
        /// loop update only Args["_p1"], not this field.
        /// </summary>
        public int cookie;

        public RpcRequestCallback Callback;
    }

    #region MemberVars
    /// <summary>
    /// Set by the constructor and cleared by Dispose; the send coroutine checks it after callbacks
    /// to notice that the session ended while it was running.
    /// </summary>
    public static GameSession Instance = null;

    RpcClient curRpcClient;
    /// <summary>
    /// Requests waiting to be sent; the head is the one in flight and is removed only after a final
    /// response.
    /// </summary>
    private Queue<Request> sendQueue;
    /// <summary>
    /// True while a send coroutine is running, so SendRequest does not start a second one.
    /// </summary>
    private bool isInSend;
    /// <summary>
    /// The coroutine started by SendRequest, kept so Dispose can stop it.
    /// </summary>
    private IEnumerator sendRoutine;
    /// <summary>
    /// The reason the RpcClient reported when it was last destroyed; null while a live client is
    /// attached.
    /// </summary>
    public string disposeDesc = null;
    #endregion MemberVars

    #region Constructors
    /// <summary>
    /// Listeners are registered and Instance is claimed even with a null client; in that case Post
    /// is dropped, and the first queued send goes through reconnection.
    /// </summary>
    public GameSession (RpcClient client)
    {
        Instance = this;
        GameSessionListener.RegisterAllCallback ();
        sendQueue = new Queue<Request> ();
        isInSend = false;

        if (client != null) {
            curRpcClient = client;
            disposeDesc = null;
            curRpcClient.OnConectionLost += _OnConnectionLost;
        }

        onSendAsynWaitEndEvt += OnHandleSendAsynWaitEndEvt;
    }
    #endregion Constructors

    #region IDisposable
    /// <summary>
    /// Stops the running send coroutine before destroying the client, then drops queued requests
    /// without invoking their callbacks. Afterwards sendQueue is null, so this session must not be
    /// used to send again.
    /// </summary>
    public void Dispose ()
    {
        onSendAsynWaitEndEvt -= OnHandleSendAsynWaitEndEvt;
        if (isInSend && null != sendRoutine && null != NetworkBehaviour.Instance) {
            NetworkBehaviour.Instance.StopCoroutine (sendRoutine);
        }
        GameSessionListener.UnRegisterAllCallback ();
        DestroyCurClient ("BACK_TO_LOGIN");
        sendQueue.Clear ();
        sendQueue = null;
        sendRoutine = null;
        Instance = null;
    }
    #endregion IDisposable

    #region GameSessionInterface
    /// <summary>
    /// Disposes the client with the given reason and keeps the reason the client reports back; once
    /// curRpcClient is null, further calls do nothing.
    /// </summary>
    private void DestroyCurClient(string disposeDesc)
    {
        if (null != curRpcClient) {
            curRpcClient.Dispose (disposeDesc);
            this.disposeDesc = curRpcClient.LastDisposeDesc;
            curRpcClient = null;
        }
    }

    public void DebugDestoryCurClient()
    {
        DestroyCurClient("DEBUG_DESTROY");
    }

    /// <summary>
    /// Sends outside the queue, with no cookie, no ordering against queued requests and no
    /// reconnect. Without a callback the message goes out through SendMessage. With a callback, the
    /// reply comes through NetworkBehaviour with a fixed 4000 timeout, and the callback is skipped
    /// on EEnd or EIOError. If no client exists, the message is only logged and dropped.
    /// </summary>
    public void Post(UInt16 reqID, Dbase args, RpcRequestCallback callback = null, int timeout = 8000)
    {
        if (curRpcClient == null) {
            Swift.LogManager.Instance.Debug ("curRpcClient is not exist");
            return;
        }

        var completeArgs = new Dbase ();
        completeArgs ["args"] = args;
        completeArgs ["post"] = true;
        if (callback == null) {
            curRpcClient.SendMessage (0, reqID, completeArgs);
        } else {
            NetworkBehaviour.Instance.SendAsyn (curRpcClient, reqID, completeArgs, (Dbase response) => {
                int ret = response.QueryInt ("errType");
                if (ret == (int)RpcClient.ErrType.EEnd || ret == (int)RpcClient.ErrType.EIOError) {
                    Swift.LogManager.Instance.Debug ("post asyn msg failed, reqId: {}", reqID);
                } else {
                    callback (response);
                }
            }, 4000);
        }
    }

    /// <summary>
    /// Returns the queued Request so the caller can keep its cookie for CommandProcessedByServer or
    /// pass it to ResendRequest.
    /// </summary>
    public Request SendAsyn(UInt16 reqID, Dbase args, RpcRequestCallback callback, bool enableWait = true, long timeout = 4000, bool renewCookie = false)
    {
        var newArgs = new Dbase ();
        newArgs ["args"] = args;
        Request request = new Request(){ ReqID = reqID, Args = newArgs, Callback = callback, Timeout = timeout, RenewCookie = renewCookie };
        request.cookie = SendRequest (request);
        return request;
    }

    // 加个锁，同请求并发时不会发出后一个请求
    public Request SendAsyn_Lock(UInt16 reqID, Dbase args, RpcRequestCallback callback) {
        // Only the queue head is compared, so a request with the same ID waiting behind another
        // one does not block a new one. Null is returned when the head already has this reqID.
        if (sendQueue.Count > 0) {
            var request = sendQueue.Peek ();
            if (null != request && request.ReqID == reqID) {
                // 本请求已发送完成,还没收到回应
                return null;
            }
        }

        var newArgs = new Dbase ();
        newArgs ["args"] = args;
        // Uses the same defaults as SendAsyn: timeout 4000 and no cookie renewal.
        Request newRequest = new Request(){ ReqID = reqID, Args = newArgs, Callback = callback, Timeout = 4000, RenewCookie = false };
        newRequest.cookie = SendRequest (newRequest);
        return newRequest;
    }

    /// <summary>
    /// Starts a send coroutine without setting isInSend. With an empty queue that coroutine ends
    /// before TryToConnect, so a reconnect happens only when requests are pending.
    /// </summary>
    public void ReConnect() {
        if (IsConnected ()) {
            return;
        }

        NetworkBehaviour.Instance.StartCoroutine (CoroutineSendRequest ());
    }

    /// <summary>
    /// Queues the same object again at the tail with a new cookie, which overwrites Args["_p1"].
    /// </summary>
    public Request ResendRequest(Request request) {
        request.cookie = SendRequest (request);
        return request;
    }

    /// <summary>
    /// The cookie is written and the request enqueued before StartCoroutine because Unity runs a
    /// coroutine up to its first yield at once, and an empty queue at that point would end it
    /// immediately.
    /// </summary>
    private int SendRequest(Request request)
    {
        int cookie = TakeNewCookie ();
        request.Args ["_p1"] = cookie;  // 客户端命令编号
        sendQueue.Enqueue (request);
        // 发送线程不存在的话就启动
        if (!isInSend && sendQueue.Count != 0) {
            isInSend = true;
            sendRoutine = CoroutineSendRequest();
            NetworkBehaviour.Instance.StartCoroutine (sendRoutine);
        }
        return cookie;
    }

    /// <summary>
    /// Post-increments cmdCookie, so cookies run 0, 1, 2 and so on; a negative value after the
    /// counter wraps past int.MaxValue is clamped to 0.
    /// </summary>
    int TakeNewCookie() {
        int cookie = cmdCookie++;
        if( cookie < 0 ) cookie = 0;// 处理上溢
        return cookie;
    }

    // cookie是客户端发送命令的编号
    // 对于命令是否已经被服务器处理过了，是在判断服务器命令处理编号
    public bool CommandProcessedByServer(int cookie) {
        // Meant to be called from an onEvEndReloginSucc handler, the only window where this flag
        // is true; elsewhere it logs an error but still answers.
        if (!allowCheckCommandHasProcessed) {
            Swift.LogManager.Instance.Error ("only excute this func in reconnect event!");
        }

        // lastServerProcessCmdCookie stays -1 until a successful relogin supplies "lastCookie".
        if (lastServerProcessCmdCookie < 0) {
            return false;
        }

        // Example: with lastCookie 41, cookies 40 and 41 give true and cookie 42 gives false.
        return lastServerProcessCmdCookie >= cookie;
    }

    public bool LastCommandProcessedByServer() {
        if (!allowCheckCommandHasProcessed) {
            Swift.LogManager.Instance.Error ("only excute this func in reconnect event!");
        }

        if (lastServerProcessCmdCookie < 0) {
            return false;
        }

        // Compares against the "_p1" of the request the send loop sent most recently.
        return lastServerProcessCmdCookie >= lastClientSendCmdCookie;
    }

    /// <summary>
    /// Works through the queue one request at a time. Each pass reconnects if needed, sends the
    /// head and polls every frame for the reply. It then either retries the head after a dropped
    /// link or dequeues it and runs its callback, hooks and dirty-object flush. The waits sit
    /// between separate try blocks because C# forbids yield return inside a try that has a catch.
    /// </summary>
    protected IEnumerator CoroutineSendRequest ()
    {
        while (true) {
            try {
                // Fires on every pass, including the last one, which finds the queue empty.
                if (null != onSendAsynWaitEvt) {
                    onSendAsynWaitEvt();
                }

                if (0 == sendQueue.Count) {
                    // Clearing both fields before leaving lets the next SendRequest start a fresh
                    // coroutine.
                    sendRoutine = null;
                    isInSend = false;
                    if( null != onSendAsynWaitEndEvt ) {
                        onSendAsynWaitEndEvt();
                    }
                    yield break;
                }
            } catch (Exception e) {
                Swift.LogManager.Instance.Exception (e);
                sendRoutine = null;
                isInSend = false;
                yield break;
            }

            // TryToConnect reports through this array because an iterator cannot have out
            // parameters. Index 0 is set on cancel or a failed relogin; index 1 is set when a
            // reconnect was attempted.
            bool[] results = { false /*isCanceled*/, false /*isSucc*/ };
            yield return NetworkBehaviour.Instance.StartCoroutine (TryToConnect (results));
            // Stopping here leaves pending requests in the queue with no reply.
            if (results [0]) {
                sendRoutine = null;
                if (null != onSendAsynWaitEndEvt) {
                    onSendAsynWaitEndEvt();
                }
                yield break;
            }

            Request request = null;

            bool responseDone = false;
            Dbase response = null;
            try {
                // Listeners learn through the "relogin" flag whether this send follows a
                // reconnect.
                if (results [1]) {
                    if( null != onSendAsynEvent ) {
                        onSendAsynEvent(new Dbase("relogin", true));
                    }
                } else {
                    if (null != onSendAsynEvent) {
                        onSendAsynEvent (new Dbase ("relogin", false));
                    }
                }

                // Peek rather than Dequeue, because the head must stay queued to be resent after a
                // disconnect.
                request = sendQueue.Peek ();
                lastClientSendCmdCookie = request.Args.QueryInt ("_p1");
                NetworkBehaviour.Instance.SendAsyn (curRpcClient, request.ReqID, request.Args, _response => {
                    response = _response;
                    responseDone = true;
                }, request.Timeout);
            } catch (Exception e) {
                LogHelper.LogError (string.Format("Exception:[Info]{0}\n[StackTrace]:{1}", e.Message, e.StackTrace));
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_352","网络处理异常2"), null);//352
                sendRoutine = null;
                isInSend = false;
                yield break;
            }

            // Polled once per frame; the wait ends only when the SendAsyn callback runs.
            while (!responseDone) {
                yield return 0;
            }

            try {
                if( null != onReceivedResponse ) {
                    onReceivedResponse(response);
                }

                int errType = response.QueryInt ("errType");
                // A simulated disconnect is handled before "extraResponse" is read, so any extra
                // data in that reply is ignored.
                if (errType == (int)RpcClient.ErrType.ESimuDisconnect) {
                    // 测试错误，超过时间解析异常使得 连接通道断开
                    Swift.LogManager.Instance.Debug ("simulate disconnected.", request.Args);

                    DestroyCurClient ("SIMU_DISCONNECT");

                    Request tmpRequest = sendQueue.Peek();
                    if (tmpRequest.RenewCookie) {
                        tmpRequest.Args ["_p1"] = TakeNewCookie ();
                    }
                    // The head stays queued, and the next pass finds no client, so TryToConnect
                    // logs in again before resending it.
                    continue;
                }

                // Extra updates are applied to the player and then removed, so the callbacks below
                // do not see "extraResponse".
                Dbase[] responses = response.QueryDbaseArray ("extraResponse");
                if (null != responses) {
                    for (int i = 0; i < responses.Length; i++) {
                        ExtraResponseMgr.Instance.ProcessExtraResponse (PlayerMgr.Instance.Player, responses [i]);
                    }
                }
                response.Remove ("extraResponse");
                // EIOError and EEnd both lead to a reconnect and a resend of the same head; only
                // the reason given to the client differs.
                if (errType == (int)RpcClient.ErrType.EIOError || errType == (int)RpcClient.ErrType.EEnd) {
                    // 服务器端连接已经断开，连接通道自动会断开，通知连接管理者进行处理
                    Swift.LogManager.Instance.Debug ("Command {0} has timeout.", request.Args);

                    if( errType == (int)RpcClient.ErrType.EIOError ) {
                        DestroyCurClient ("NET_EXCEPTION");
                    } else {
                        DestroyCurClient ("TIMEOUT");
                    }

                    Request tmpRequest = sendQueue.Peek();
                    // Example: a head sent with _p1 7 is resent with the next cookie from
                    // TakeNewCookie if RenewCookie is set, and with 7 otherwise.
                    if (tmpRequest.RenewCookie) {
                        tmpRequest.Args ["_p1"] = TakeNewCookie ();
                    }
                    continue;
                } else if( errType == (int)RpcClient.ErrType.EServiceError || errType == (int)RpcClient.ErrType.ERequestError ){
                    sendQueue.Dequeue ();
                    try {
                        request.Callback (response);
                    } catch (Exception e) {
                        Swift.LogManager.Instance.Exception (e);
                    }
                    continue;
                }
                // Dequeued before the callback, so code run from the callback sees the next
                // request as the head.
                sendQueue.Dequeue ();
                try {
                    request.Callback?.Invoke (response);
                } catch (Exception e) {
                    Swift.LogManager.Instance.Exception (e);
                }

                // The callback, the hooks and the flush may each dispose the session, so each is
                // followed by an Instance check; going on would reach the nulled queue.
                if ( null == GameSession.Instance ) {   // 有可能需要退出登陆了
                    sendRoutine = null;
                    yield break;
                }

                // Hooks registered in MessageDispatcher under this request ID run after the
                // callback.
                MessageDispatcher.CallHook (request.ReqID);
                if ( null == GameSession.Instance ) {   // 有可能发生退出登陆事件了
                    sendRoutine = null;
                    yield break;
                }

                try {
                    PlayerMgr.Instance.Player.FlushDirtyObject ();
                } catch ( Exception e ) {
                    Swift.LogManager.Instance.Exception (e);
                }

                if( null == GameSession.Instance ) {    // 有可能发生退出登陆事件了
                    sendRoutine = null;
                    yield break;
                }
            } catch (Exception e) {
                LogHelper.LogError (string.Format("Exception:[Info]{0}\n[StackTrace]:{1}", e.Message, e.StackTrace));
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_483", "网络处理异常3"), null);//483
                sendRoutine = null;
                isInSend = false;
                yield break;
            }
        }
    }

    #endregion GameSessionInterface

    #region EventHandler
    /// <summary>
    /// Raised by the client's OnConectionLost; dropping the client sends the next pass through
    /// TryToConnect.
    /// </summary>
    void _OnConnectionLost()
    {
        DestroyCurClient (null);
    }

    private static void OnHandleSendAsynWaitEndEvt()
    {
    }
    #endregion EventHandler

    #region Helper
    private bool IsConnected()
    {
        return null != curRpcClient && curRpcClient.IsConnected;
    }

    // 当掉线后检查是否网络是否连通
    private bool IsReachable() {
        return true;
    }

    // 不断尝试重连，连接不成功不返回
    /// <summary>
    /// 尝试重新连接
    /// </summary>
    /// <param name="results">results[0]为是否发生了取消; results[1]为是否重新连接成功</param>
    /// <returns></returns>
    protected IEnumerator TryToConnect(bool[] results)
    {
        bool connectable;
        // 有可能是断网了, 需要要检查连接是否可达
        while (!(connectable = IsReachable ()) || !IsConnected ()) {
            bool isDone = false;
            bool isCancel = true;
            try {
                // Set as soon as a reconnect is attempted, so it stays false only when the client
                // was already connected on entry.
                results [1] = true;// 重连成功
                if( !connectable ) {
                    DestroyCurClient ("UN_REACH");
                } else {
                    DestroyCurClient (null);
                }

                // 第一次失去连接时自动重连
                if( 0 == reconnectTimes ) {
                    isDone = true;
                    isCancel = false;
                    ++reconnectTimes;
                } else {
                    Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage("", LanguageMgr.Instance.GetText("GAMESESSION_545","网络异常，是否重连？"), () =>
                    {
                        isDone = true;
                        isCancel = false;
                    }, () =>
                    {
                        isDone = true;
                        isCancel = true;
                    });//545
                }
            } catch( Exception e ) {
                Swift.LogManager.Instance.Exception( e );
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_561","处理网络重连异常1"), null);//561
                yield break;
            }

            // Waits for the dialog's OK or Cancel; the automatic first attempt is already marked
            // done.
            while(!isDone) {
                yield return 0;
            }

            if (isCancel) {
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_572", "网络异常断开，请检查网络状况"), null);//572
                results [0] = true;
                ResetReconnectTimes ();
                yield break;
            }

            bool reLoginFinish = false;
            Dbase reloginArgs = null;
            MileTro.AsynReLoginRequest reLoginRequest = null;
            try {
                // Relogin reuses the credentials saved in PlayerMgr.LoginData by the last login or
                // relogin.
                var loginData = PlayerMgr.Instance.LoginData;
                string account = loginData.QueryString("account");
                string ticket = loginData.QueryString("ticket");
                string guid = loginData.QueryString("guid");
                string lsIp = loginData.QueryString("lsIp");
                int lsPort = loginData.QueryInt("lsPort");
                bool custody = loginData.QueryBoolean("custody");

                if( null != onEvStartRelogin ) {
                    onEvStartRelogin();
                }
                reLoginRequest = new MileTro.AsynReLoginRequest (account, ticket, lsIp, lsPort, guid, (_reLoginRequest, _args) => {
                    reLoginFinish = true;
                    reloginArgs = _args;
                    Swift.SingleInstance<Game.Statistics.TalkingDataHelper>.Instance.UserLogin(ProjectS.Game.Player.Instance.PlayerID, PlayerMgr.Instance.Player.Profile.Name, 0);
                });
                if (custody) {
                    reLoginRequest.Custody = true;
                }
                reLoginRequest.Start ();
            } catch( Exception e ) {
                Swift.LogManager.Instance.Exception( e );
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_614", "处理网络重连异常2"), null);//614
                yield break;
            }

            while(!reLoginFinish) {
                yield return 0;
            }

            try {
                if( null != onEvEndRelogin ) {
                    onEvEndRelogin();
                }

                // The branch for LoginResult 3 adopts the new client and stores the server's
                // "lastCookie", which CommandProcessedByServer compares against.
                if (3 == reLoginRequest.LoginResult) {
                    ResetReconnectTimes ();
                    curRpcClient = reLoginRequest.CurClient;
                    disposeDesc = null;
                    curRpcClient.OnConectionLost += _OnConnectionLost;

                    lastServerProcessCmdCookie = reloginArgs.QueryInt ("lastCookie");

                    // 保存重要的登录信息
                    var loginData = PlayerMgr.Instance.LoginData;
                    // Values are written back from the relogin request so the next relogin starts
                    // from what this one ended with.
                    loginData.Set ("account", reLoginRequest.Account);
                    loginData.Set ("ticket", reLoginRequest.Ticket);
                    loginData.Set ("lsIp", reLoginRequest.LSIp);
                    loginData.Set ("lsPort", reLoginRequest.LSPort);
                    loginData.Set ("guid", reLoginRequest.Guid);
                    loginData.Set ("custody", reLoginRequest.Custody);

                    // True only while onEvEndReloginSucc handlers run, the window in which the
                    // processed-command checks are meant to be called.
                    allowCheckCommandHasProcessed = true;
                    if( null != onEvEndReloginSucc ) {
                        onEvEndReloginSucc();
                    }
                    allowCheckCommandHasProcessed = false;
                    yield break;
                } else {
                    // I/O errors and end-of-connection restart the loop; reconnectTimes is already
                    // nonzero, so the user is asked again.
                    if (reLoginRequest.CurErrType == (int)RpcClient.ErrType.EIOError || reLoginRequest.CurErrType == (int)RpcClient.ErrType.EEnd) {
                        continue;
                    } else {
                        // Other failures send the user to the login dialog and set results[0],
                        // which stops the send coroutine with the queue left as it is.
                        Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage (LanguageMgr.Instance.GetText ("GAMESESSION_669", "重连失败:") + reLoginRequest.CurErrDesc);//669
                        DlgMgr.Instance.ShowDlg ("DlgLogin", DlgGroup.Middle);
                        results [0] = true;
                        yield break;
                    }
                }
            } catch( Exception e) {
                Swift.LogManager.Instance.Exception( e );
                Swift.SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage ("", LanguageMgr.Instance.GetText ("GAMESESSION_678", "处理网络重连异常3"), null);//678
                yield break;
            }
        }
    }

    private void ResetReconnectTimes() {
        reconnectTimes = 0;
    }

   
    #endregion Helper

    #region EventHanlde
    /// <summary>
    /// Static hooks shared across sessions; Dispose removes only its own onSendAsynWaitEndEvt
    /// handler.
    /// </summary>
    static public Action<Dbase> onSendAsynEvent = null;
    static public Action<Dbase> onReceivedResponse = null;
    //时间点
    static public Action onSendAsynWaitEvt = null;
    static public Action onSendAsynWaitEndEvt = null;// 当前sendQueue中的请求为空
    static public Action onEvStartRelogin = null;
    static public Action onEvEndRelogin = null;
    static public Action onEvEndReloginSucc = null;
    static public Action onEvStartDisposePlayer = null;
    static public Action onEvEndDisposePlayer = null;
    static public Action< string > onEvBackToLogin = null;
    #endregion EventHanlde

    // 发起网络请求的命令编号
    int lastClientSendCmdCookie = -1;
    // 服务器已经处理的命令编号
    int lastServerProcessCmdCookie = -1;

    /*
     * cookie 发送命令的编号
     */
    public int cmdCookie = 0;
    private bool allowCheckCommandHasProcessed = false;

    /// <summary>
    /// 0 means the next drop reconnects without asking; it is reset only after a successful relogin
    /// or a cancel.
    /// </summary>
    private int reconnectTimes = 0; // 重连次数
}
