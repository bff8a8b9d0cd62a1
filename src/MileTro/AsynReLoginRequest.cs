/*
 * Drives a reconnect as a staged sequence: connect to the login server, send the credential check,
 * connect to the game server, authenticate, then wait for the SyncDataRes message. Start begins
 * it, and each asynchronous reply first checks CurState and LoginResult, so replies that are late,
 * out of stage or after a failure are dropped. A 10 second real timer and any connection loss end
 * the attempt as failed. Both end paths unregister the message handler, delete the timer and
 * detach the connection-lost handler. The Callback then gets null args on failure or the sync args
 * on success.
 */
using System;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using UnityEngine;

namespace MileTro
{
    public class AsynReLoginRequest
    {
        /// <summary>
        /// Values of LoginResult; PROCESSING is set by Start and stays until one of the End methods
        /// runs.
        /// </summary>
        public const int PROCESSING = 1;
        public const int FAILED = 2;
        public const int SUCCESSFULLY = 3;

        /// <summary>
        /// In seconds; Start multiplies by 1000 for the timer.
        /// </summary>
        private const int ReLoginTimeDelay = 10;

        /// <summary>
        /// Values of CurState, advanced in this order as each stage begins.
        /// </summary>
        public const int WAIT_STARTUP = 0;
        public const int WAIT_CONNECT_LS = 1;
        public const int WAIT_LOGIN_LS_RESULT = 2;
        public const int WAIT_CONNECT_GS = 3;
        public const int WAIT_LOGIN_GS_RESULT = 4;
        public const int WAIT_SYNC_DATA_SUCCESS = 5;

        public delegate void EndAsynReLoginRequest(AsynReLoginRequest request, Dbase args);

        private int reLoginTimerId = 0;
        public string Account { get; private set; }
        public string LSIp { get; private set; }
        public int LSPort { get; private set; }
        public string Ticket { get; private set; }
        public string Guid { get; private set; }
        public int LoginResult { get; private set; }
        public int CurErrType { get; private set; }
        public string CurErrDesc { get; private set; }
        public int CurState { get; private set; }
        public bool Custody { get; set; }

        public RpcClient CurClient { get; private set; }
        private EndAsynReLoginRequest Callback { get; set; }

        public AsynReLoginRequest(string account, string ticket, string lsIp, int lsPort, string guid, EndAsynReLoginRequest callback) {
            CurState = WAIT_STARTUP;
            Account = account;
            LSIp = lsIp;
            LSPort = lsPort;
            Ticket = ticket;
            Guid = guid;
            Callback = callback;
            // Registered at construction rather than in Start; only the two End methods unregister
            // it.
            MessageDispatcher.RegisterCallback((ushort)Pkt.InnerMessageId.SyncDataRes, OnSyncDataSuccess);
        }
        /// <summary>
        /// Reached only through callbacks set up by Start, after CurClient exists; it disposes the
        /// client and hands null args to Callback.
        /// </summary>
        private void EndRequestWhenFail(int errType, string errDesc) {
            MessageDispatcher.UnregisterCallback((ushort)Pkt.InnerMessageId.SyncDataRes, OnSyncDataSuccess);
            Global.DeleteRealTimer(ref reLoginTimerId);
            CurClient.OnConectionLost -= _OnConnectionLost;
            CurClient.Dispose(null);
            LoginResult = FAILED;
            CurErrType = errType;
            CurErrDesc = errDesc;
            MsgBoxMgr.Instance.ShowTipMessage("重连失败," + errDesc);
            LogManager.Instance.Info("重连失败,{0}", errDesc);
            if (Callback != null) {
                Callback(this, null);
            }
        }
        /// <summary>
        /// Unlike the failure path, the client is left open so the caller can keep using CurClient.
        /// </summary>
        private void EndRequestWhenSucc(Dbase args) {
            MessageDispatcher.UnregisterCallback((ushort)Pkt.InnerMessageId.SyncDataRes, OnSyncDataSuccess);
            Global.DeleteRealTimer(ref reLoginTimerId);
            CurClient.OnConectionLost -= _OnConnectionLost;
            LoginResult = SUCCESSFULLY;
            CurErrType = 0;
            CurErrDesc = "";
            if (Callback != null) {
                Callback(this, args);
            }
        }

        public void Start() {
            // Start runs once: after the first call CurState is no longer WAIT_STARTUP.
            if (CurState != WAIT_STARTUP) {
                return;
            }
            // Fires after 10000 ms and fails with type 1 only if the attempt is still PROCESSING
            // by then.
            reLoginTimerId = Global.SetRealTimer("ReloginTimer", ReLoginTimeDelay * 1000, (object state) =>
            {
                if (LoginResult == PROCESSING) {
                    EndRequestWhenFail(1, "重连超时");
                }
            }, null);

            CurClient = new RpcClient();
            CurClient.OnConectionLost += _OnConnectionLost;
            CurState = WAIT_CONNECT_LS;
            LoginResult = PROCESSING;
            LogManager.Instance.Debug("start reconnect login server {0}:{1}", LSIp, LSPort);
            // Moves on only if still in the login-server connect stage and not already ended; a
            // failed connect ends with type 2.
            CurClient.TryToConnect(LSIp, LSPort, (bool succ, RpcConnection conn, string errDesc) => {
                    if (CurState != WAIT_CONNECT_LS)
                        return;

                    if (LoginResult != PROCESSING)
                        return;

                    if (!succ)
                    {
                        EndRequestWhenFail(2, "无法连接到服务器，请检查网络状况");
                        return;
                    }
                    TryToReconnectLS();
                });
        }

        private void TryToReconnectLS() {
            // Builds the credential check request from the stored account and ticket, plus device
            // id and the LT token.
            Dbase args = new Dbase();
            args.Add("account", Account);
            args.Add("channel", "test");
            args.Add("tkt", Ticket);
            args.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
            //托管状态下退出游戏后，再打开游戏，这时候的登录请传送custody参数，
            //登录服端判断账号登陆缓存是否存在，如果存在则说明如上情况，并调用custody模块
            if (Custody)
                args.Add("custody", true);
            args.Add("Ver", 208);
            args.Add("ltoken", Player.Instance.LTToken);
            args.Add("language", (int)GlobalConst.myLanguage);

            // The state changes before sending so the reply passes the guard in ReplyReconnectLS.
            CurState = WAIT_LOGIN_LS_RESULT;
            LogManager.Instance.Debug("start relogin login server");
            NetworkBehaviour.Instance.SendAsyn(CurClient, (ushort)Pkt.LsMessageId.PwdCheckReq, args, ReplyReconnectLS, 4000);
        }

        /// <summary>
        /// A non-zero errType ends the attempt with the server's own type and text; otherwise it
        /// takes the new account, ticket and game-server address and keeps cookie, seed and "wlw"
        /// for the auth step.
        /// </summary>
        private void ReplyReconnectLS(Dbase response) {
            if (CurState != WAIT_LOGIN_LS_RESULT) {
                return;
            }
            if (LoginResult != PROCESSING) {
                return;
            }
            int errType = response.QueryInt("errType");
            if (errType != 0) {
                string errDesc = response.QueryString("errDesc");
                EndRequestWhenFail(errType, errDesc);
                return;
            }
            Account = response.QueryString("account");
            string gsIp = response.QueryString("ip");
            int gsPort = response.QueryInt("port");
            string logincookie = response.QueryString("logincookie");
            string seed = response.QueryString("seed");
            Ticket = response.QueryString("tkt");
            Dbase Dbwallow = response.QueryDbase("wlw");
            LogManager.Instance.Debug("disconnect login server");
            // The handler is moved from the login-server client to the new game-server client, so
            // it stays attached only to the current client.
            CurClient.OnConectionLost -= _OnConnectionLost;
            CurClient.Dispose(null);
            CurClient = new RpcClient();
            CurClient.OnConectionLost += _OnConnectionLost;
            CurState = WAIT_CONNECT_GS;
            LogManager.Instance.Debug("start reconnect game server {0}:{1}", gsIp, gsPort);
            CurClient.TryToConnect(gsIp, gsPort, (bool succ, RpcConnection conn, string errDesc) => {
                if (CurState != WAIT_CONNECT_GS) {
                    return;
                }
                if (LoginResult != PROCESSING) {
                    return;
                }
                if (!succ) {
                    EndRequestWhenFail(2, "无法连接到服务器，请检查网络状况");
                    return;
                }
                // Set on the game-server client only, after its connection succeeds.
                CurClient.SetMaxRecvPktLen(16384);
                TryToAuthReconnect(logincookie, seed, Dbwallow);
            });
        }

        /// <summary>
        /// The "wlw" data from the login reply is passed through unchanged; the Guid sent is the
        /// one held before this reply.
        /// </summary>
        private void TryToAuthReconnect(string logincookie, string seed, Dbase Dbwallow = null) {
            Dbase args = new Dbase();
            args.Add("distId", Global.DistId);
            args.Add("logincookie", logincookie);
            args.Add("seed", seed);
            args.Add("account", Account);
            args.Add("guid", Guid);
            args.Add("channel", "test");
            args.Add("OS", SystemInfo.operatingSystem);
            args.Add("DevModel", SystemInfo.deviceModel);
            args.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
            args.Add("custody", Custody);
            args.Add("client", Game.Statistics.MibelorSDKHelper.GetSDKInfo());
            args.Add("wlw", Dbwallow);

            CurState = WAIT_LOGIN_GS_RESULT;
            LogManager.Instance.Debug("start relogin game server");
            NetworkBehaviour.Instance.SendAsyn(CurClient, (ushort)Pkt.GsMessageId.AuthReq, args, ReplyReconnectGs, 10000);
        }

        /// <summary>
        /// On success this sets server time, rebuilds player data and stores the returned guid, but
        /// Callback waits until SyncDataRes arrives.
        /// </summary>
        private void ReplyReconnectGs(Dbase response) {
            if (CurState != WAIT_LOGIN_GS_RESULT) {
                return;
            }
            if (LoginResult != PROCESSING) {
                return;
            }
            var code =response.QueryInt("errType");
            if(code !=0)
            {
                 var errDesc = response.QueryString("errDesc");
                 EndRequestWhenFail(code, errDesc);
                 return;
            }  

            CommonLayer.SetServerTimeInfo(response.QueryLong("serTime"), response.QueryLong("timeZone"));
            PlayerMgr.Instance.ReBuildPlayerData(response);
            //原来的player被destory了，guid需要重新赋值
            Guid = response.QueryString("guid");
            CurState = WAIT_SYNC_DATA_SUCCESS;
        }

        /// <summary>
        /// Any connection loss while the handler is attached fails the attempt with type 2, the
        /// same type as a failed connect.
        /// </summary>
        private void _OnConnectionLost() {
            EndRequestWhenFail(2, "网络异常断开，请检查网络状况");
        }

        /// <summary>
        /// A SyncDataRes arriving before authentication succeeds is ignored because CurState does
        /// not yet match.
        /// </summary>
        private void OnSyncDataSuccess(ushort msgId, Dbase args) {
            if (CurState != WAIT_SYNC_DATA_SUCCESS) {
                return;
            }
            if (LoginResult != PROCESSING) {
                return;
            }
            EndRequestWhenSucc(args);
        }
    }
}
