/*
 * Singleton that owns one TCP connection. ConnectToServer starts a connect through TcpConnector,
 * and ConnectCallback then stores the session, hooks the receive and close handlers, starts
 * receiving and notifies all waiting callers. The pending state, connCallback and connecting, is
 * shared under connLock, so only one attempt runs at a time. Each received payload is decoded as
 * UTF-8 text, logged, and handed to MsgManager. Send encodes text the same way, and AllMessage
 * keeps a capped text log of both directions.
 */
using Base.Network;
using System;

namespace Net_Client
{
    public class NetManager
    {
        public static NetManager Instance = new NetManager();

        public const Int32 ProtocolVer = 100;// 协议版本号(协议比较等于，则兼容，否则是不兼容)

        #region 相关数据属性、变量声明...

        public const string ServerIP = "127.0.0.1";
        public const Int32 ServerPort = 5821;

        TcpConnector tcpConnector;

        TcpSession tcpSession;

        public string AllMessage = string.Empty;

        public Action OnConnect;

        public Action OnDisConnect;

        public bool Connected = false;
        #endregion

        private NetManager()
        {
            Init();
        }


        #region 初始方法

        public void Init()
        {
            tcpConnector = new TcpConnector();
            Connected = false;
        }


        public void Destroy()
        {
            Connected = false;
            tcpConnector.Dispose();
            if (tcpSession != null)
            {
                tcpSession.Close();
            }
        }
        #endregion


        #region 客户端数据发送、接收处理


        /// <summary>
        /// 连接服务端
        /// </summary>
        public void ConnectToServer(string ip, Int32 port, Action<bool, string> cb)
        {
            lock (connLock)
            {
                // Callers that arrive while an attempt is pending only add their callback; all of
                // them are invoked together when that attempt finishes.
                connCallback += cb;
                if (connecting)
                {
                    return;
                }
                connecting = true;
            }
            try
            {
                tcpConnector.ConnectServer(ip, port, ConnectCallback, false);
            }
            catch
            {
                // If starting the connect throws, the queued callbacks are dropped without being
                // called and the flag is cleared so a later call can retry; the exception still
                // reaches the caller.
                lock (connLock)
                {
                    connCallback = null;
                    connecting = false;
                }
                throw;
            }
        }

        public void ConnectToServer(Action<bool, string> cb)
        {
            ConnectToServer(ServerIP, ServerPort, cb);
        }

        void ConnectCallback(bool result, TcpSession tcpSession)
        {
            if (result)
            {
                this.tcpSession = tcpSession;
                this.tcpSession.OnMessageReceived += OnMessageReceived;
                this.tcpSession.OnSessionClosed += OnSessionClosed;
                this.tcpSession.StartReceive();
                Connected = true;
                OnConnect?.Invoke();
            }
            Action<bool, string> callbacks;
            // Callbacks are taken and cleared under the lock but invoked outside it; since
            // connecting is already false, a callback may start a new attempt.
            lock (connLock)
            {
                callbacks = connCallback;
                connCallback = null;
                connecting = false;
            }
            // On failure no session is stored and Connected is left as it was.
            callbacks?.Invoke(result, result ? "Connect Successful!" : "Failed to connect server!");
        }

        Action<bool, string> connCallback;

        bool connecting;

        readonly object connLock = new object();

        /// <summary>
        /// 服务器关闭的回调
        /// </summary>
        /// <param name="session"></param>
        void OnSessionClosed(INetSession session)
        {
            Connected = false;
            OnDisConnect?.Invoke();
        }


        /// <summary>
        /// 收到网络线程给的数(不在主线程)
        /// </summary>
        void OnMessageReceived(INetSession session, Byte[] data)
        {
            // The bytes are taken as UTF-8 JSON text; MsgManager only queues them, so no handler
            // runs on this thread.
            var json = System.Text.Encoding.UTF8.GetString(data);
            AddMessageLog(0, json);
            Net_Message.MsgManager.Instance.MsgIsComing(json);
        }

        public void Send(string str)
        {
            // Before the first successful connect there is no session, and the text is silently
            // not sent or logged.
            if (tcpSession != null)
            {
                var p = System.Text.Encoding.UTF8.GetBytes(str);
                tcpSession.SendMessage(p, 0);
                AddMessageLog(1, str);
            }
        }

        void AddMessageLog(Int32 type, string strLog)
        {
            // Any exception is swallowed so logging can never break sending or receiving.
            try
            {
                if (AllMessage.Length >= 4000) {
                    // Once the log reaches 4000 characters it keeps Length-3901 characters
                    // starting at index 3900; at length 4000 that leaves 99 characters.
                    AllMessage = AllMessage.Substring(3900, AllMessage.Length - 3900 - 1);
                }
                var flag = type == 0 ? "Receive:" : "Send:";
                AllMessage += "\n[" + DateTime.Now.ToString() + "]" + flag + strLog;
            }
            catch { }
        }
        #endregion
    }
}
