/*
 * Frames, sends and receives RPC packets over a connected TCP socket, keeps a static registry of
 * live connections, and runs an optional background keep-alive scan. Each packet starts with two
 * sync bytes, a 4-byte cookie and a control byte; a request then carries a 2-byte message ID, and
 * both kinds then carry a 2-byte argument length and the argument bytes. Receiving is a loop of
 * ReceiveAsync into a sliding window, parsed by a three-state machine that hands each complete
 * packet to ProcessPacket and on to the static OnMsgArrived or OnResponseArrived callbacks.
 * Sending keeps one SendAsync outstanding and batches packets queued meanwhile; bodies too large
 * for one packet are split into a prepare packet plus chunk packets. Create registers a
 * connection, setting CanReceive starts its receive loop, and DoDispose closes it once and raises
 * OnConnectionLost.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Text;

using Swift.Lib;

namespace Swift
{
    public class RpcConnection
    {
        /// <summary>
        /// Bit flags in Attrib. The socket constructor sets the keep-alive bit, which makes the
        /// scan thread ping this connection. The debug bit makes sends and receives log hex dumps.
        /// </summary>
        public const int ATTRIB_KEEP_ALIVE  = 0x00000001;
        public const int ATTRIB_DEBUG_CLIENT  = 0x00000002;

        /// <summary>
        /// Every packet begins with these two bytes. ParseReceivedData disposes the connection when
        /// a packet start does not match them.
        /// </summary>
        public const byte SYN_CODE1         = (byte)'M';
        public const byte SYN_CODE2         = (byte)'Z';
        /// <summary>
        /// Used when a constructor is given a length of zero or less. Both limits bound one framed
        /// packet, header included.
        /// </summary>
        public const int DEFAULT_MAX_PACKET_LEN  = 8192;
        public const int ALLOWED_MAX_PACKET_LEN  = 131072; // 允许解析的数据包长度
        /// <summary>
        /// Limit for a whole argument body. PacketAndSend drops longer bodies before compressing
        /// them, and the receiver rejects multi-packet announcements whose total exceeds it.
        /// </summary>
        public const int MAX_BODY_LEN       = 1048576;
        public const int INVALID_CONNECTION_ID = -1;

        /// <summary>
        /// passive is false only when Dispose was called. It is true for socket errors, parse
        /// failures and the keep-alive scan. desc is a string or a SocketError.
        /// </summary>
        public delegate void ConnectionLostCallback(RpcConnection conn, bool passive, object desc);

        /// <summary>
        /// Static, so one handler receives the losses of all connections. It is invoked outside the
        /// connection lock, at most once per connection.
        /// </summary>
        public static ConnectionLostCallback OnConnectionLost;

        #region 控制字
        /// <summary>
        /// Control byte flags. Bit 0 marks a response, which has no message ID in its header, and
        /// bit 1 marks a compressed argument body; a compressed response has control byte 3.
        /// </summary>
        private const byte CTRL_WORD_RESPONSE_BIT   = (byte)(1);
        private const byte CTRL_WORD_COMPRESS_BIT   = (byte)(1 << 1);

        /// <summary>
        /// Message IDs from 65435 up are handled inside this class by ProcessReserverdMsg and never
        /// reach OnMsgArrived, so application message IDs must stay below it.
        /// </summary>
        private const ushort MSG_ID_BASIC_START = 65435;
        private const ushort MSG_ID_PREAPARE_MULTI_PACKET = 65435;
        private const ushort MSG_ID_SEND_MULTI_PACKET = 65436;
        private const ushort MSG_ID_KEEP_ALIVE = 65437;
        private const ushort MSG_ID_RECV_KEEP_ALIVE = 65438;

        #endregion

        #region 连接属性
        protected Socket socket = null;
        public IPEndPoint LocalAddr { get; protected set; }
        public IPEndPoint RemoteAddr { get; protected set; }
        private bool isConnected = false;
        public bool IsConnected
        {
            get { return isConnected; }
            protected set { isConnected = value; }
        }

        /// <summary>
        /// Guards IsConnected, socket and the start of each async receive or send. This keeps
        /// DoDispose from closing the socket between the connected check and ReceiveAsync or
        /// SendAsync.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Set by DoDispose to the close reason and returned by GetLastDisposeDesc. A reset by the
        /// peer is recorded as "ex".
        /// </summary>
        protected string disposeDesc = "";

        //是否需要发送心跳包
        public int Attrib;

        #region 保活机制
        /// <summary>
        /// Zero means no ping has been sent yet. KeepAlive uses it to tell the first scan from
        /// later ones. All tick fields hold GetTickCount values.
        /// </summary>
        public int LastSendKeepAliveTick = 0;
        /// <summary>
        /// Updated when the peer answers a ping. KeepAlive declares the connection dead when this
        /// value is more than NETWORK_DEAD_TIME ticks old.
        /// </summary>
        public int LastRecvKeepAliveRespTick;
        public int LastRecvKeepAliveTick;

        /// <summary>
        /// Global switch that the scan thread reads each cycle. KEEP_ALIVE_INTERVAL is the pause
        /// between scans in seconds, since it is multiplied by 1000 for Thread.Sleep.
        /// </summary>
        public static bool IsKeepAliveEnabled = false;
        public static int KEEP_ALIVE_INTERVAL = 10;
        public static int NETWORK_DEAD_TIME = 180;
        private static Thread scanThread = null;

        #endregion

        public string GetLastDisposeDesc()
        {
            return disposeDesc;
        }

        #endregion

        protected RpcConnection()
        {

        }

        protected RpcConnection(Socket socket, int maxSendPktLen, int maxRecvPktLen)
        {
            this.socket = socket;

            // IDs come from a process-wide counter, so they differ between connections until the
            // counter wraps.
            ConnID = GetNextConnID();

            this.RemoteAddr = (IPEndPoint)socket.RemoteEndPoint;
            this.LocalAddr = (IPEndPoint)socket.LocalEndPoint;

            // Both the receiver and the sender are set up here, but nothing is read until
            // CanReceive is set to true.
            InitReceiver(maxRecvPktLen);
            InitSender(maxSendPktLen);
            InitKeepAlive();

            this.IsConnected = true;
            // Socket-backed connections take part in keep-alive by default. Clearing this bit in
            // Attrib makes KeepAlive treat the connection as always alive.
            Attrib |= ATTRIB_KEEP_ALIVE;
            LogDebug("created rpc connect: " + ConnID);
        }

        public static RpcConnection Create(Socket socket)
        {
            return Create(socket, 0, 0);
        }

        /// <summary>
        /// Returns null instead of throwing when the registry is full or construction fails, for
        /// example when the socket has no endpoints. The socket is not closed here in either case.
        /// </summary>
        public static RpcConnection Create(Socket socket, int maxSendPktLen, int maxRecvPktLen)
        {
            // The capacity check and the insertion both happen under the registry lock, so
            // concurrent Create calls cannot both pass the check on the same count.
            lock (allConn)
            {
                if (allConn.Count > MAX_CONNECTION)
                {
                    LogManager.Instance.Info("超过最大连接数:{0}", MAX_CONNECTION);
                    return null;
                }

                RpcConnection conn = null;
                try
                {
                    conn = new RpcConnection(socket, maxSendPktLen, maxRecvPktLen);
                }
                catch (System.Exception e)
                {
                    LogManager.Instance.Exception(e);
                    return null;
                }

                allConn[conn.ConnID] = conn;

                return conn;
            }
        }

        /// <summary>
        /// Active close: the reason is logged, and OnConnectionLost receives passive = false.
        /// </summary>
        public void Dispose(string desc)
        {
            this.DoDispose(false, desc);
        }

        private static int connectionIdSeed = 1;
        public static int MAX_CONNECTION = 100;
        public static Dictionary<int, RpcConnection> allConn = new Dictionary<int, RpcConnection>();

        public int ConnID { get; protected set; }

        /// <summary>
        /// Increment returns the new value, so with the seed at 1 the first ID issued is 2. The
        /// loop skips zero if the counter wraps around to it.
        /// </summary>
        protected internal static int GetNextConnID()
        {
            int n;
            do
            {
                n = Interlocked.Increment(ref connectionIdSeed);
            }
            while (n == 0);

            return n;
        }

        /// <summary>
        /// Only the first call, under syncRoot, finds IsConnected true and tears down the receiver,
        /// sender and socket. Later calls return at once, so OnConnectionLost fires at most once
        /// per connection. Removal from allConn sits in finally, so a failed teardown still
        /// unregisters the connection. Recording the reason, logging and the callback all run after
        /// the lock is released.
        /// </summary>
        protected virtual void DoDispose(bool passive, object desc)
        {
            lock (syncRoot)
            {
                if (!IsConnected) return;

                IsConnected = false;

                try
                {
                    UninitReceiver();
                    UninitSender();

                    if (socket != null)
                    {
                        socket.Close();
                        socket = null;
                    }
                }
                catch (System.Exception e)
                {
                    LogManager.Instance.Exception(e);
                }
                finally
                {
                    lock (allConn)
                    {
                        allConn.Remove(ConnID);
                    }
                }
            }

            if (!passive)
            {
                if (desc != null)
                    disposeDesc = desc.ToString();
                LogDebug(string.Format("关闭RPC:{0} 连接,原因:{1}", ConnID, desc));
            }
            else
            {
                // For socket failures, a reset by the peer is recorded as "ex"; any other error
                // records the SocketError name.
                if (desc is SocketError)
                {
                    SocketError se = (SocketError)desc;
                    if (se == SocketError.ConnectionReset)
                    {
                        disposeDesc = "ex";
                        LogDebug(string.Format("关闭RPC:{0} 连接，可能远端已先关闭", ConnID));
                    }
                    else
                    {
                        LogDebug(string.Format("关闭RPC:{0} 连接，原因({1})", ConnID, se));
                        disposeDesc = se.ToString();
                    }
                }
                else
                {
                    if (desc != null)
                        disposeDesc = desc.ToString();
                    LogDebug(string.Format("关闭RPC:{0} 连接，原因({1})", ConnID, desc));
                }
            }

            if (OnConnectionLost != null)
            {
                OnConnectionLost(this, passive, desc);
            }
        }

        /// <summary>
        /// Control byte helpers: the Set methods OR a flag in and the Is methods test one. Other
        /// bits are left unchanged.
        /// </summary>
        private static void SetResponse(ref byte ctrlWord)
        {
            ctrlWord = (byte)(ctrlWord | CTRL_WORD_RESPONSE_BIT);
        }

        private static void SetCompress(ref byte ctrlWord)
        {
            ctrlWord = (byte)(ctrlWord | CTRL_WORD_COMPRESS_BIT);
        }

        private static bool IsResponse(byte ctrlWord)
        {
            return (ctrlWord & CTRL_WORD_RESPONSE_BIT) != 0;
        }

        private static bool IsCompressed(byte ctrlWord)
        {
            return (ctrlWord & CTRL_WORD_COMPRESS_BIT) != 0;
        }

        /// <summary>
        /// Null args give a null body, which PacketAndSend passes on without size checks. Otherwise
        /// the Dbase is written through the shared PacketWriter.CurWriter and returned via ToArray.
        /// </summary>
        public static byte[] SerializeArgs(Dbase args, bool sharestring = true)
        {
            if (args == null)
                return (null);
            PacketWriter pw = PacketWriter.CurWriter;
            JsonBinary.Serialize(pw, args, sharestring);
            return pw.ToArray();
        }

        /// <summary>
        /// A zero length yields null without reading anything. Otherwise len bytes from offset are
        /// decoded as a Dbase.
        /// </summary>
        public static Dbase DeserializeArgs(byte[] bs, int offset, int len)
        {
            if (len == 0) return (null);

            var reader = new PacketReader(bs, offset, len);
            return JsonBinary.Deserialize<Dbase>(reader);
        }

        /// <summary>
        /// Each log line is prefixed with the remote and local endpoints. The methods are virtual
        /// so subclasses can redirect them.
        /// </summary>
        public virtual void LogDebug(string msg)
        {
            LogManager.Instance.Debug("[{0}=>{1}]{2}", RemoteAddr, LocalAddr, msg);
        }
        public virtual void LogInfo(string msg)
        {
            LogManager.Instance.Info("[{0}=>{1}]{2}", RemoteAddr, LocalAddr, msg);
        }
        public virtual void LogWarning(string msg)
        {
            LogManager.Instance.Warning("[{0}=>{1}]{2}", RemoteAddr, LocalAddr, msg);
        }

        /// <summary>
        /// Hex dump for debug logging: two hex digits per byte, a space between bytes and a newline
        /// after every 16th byte. For example, 20 bytes give one full line of 16 and a second line
        /// of 4.
        /// </summary>
        private string BuildPacketString(byte[] pkt, int offset, int len)
        {
            StringBuilder sb = new StringBuilder(len * 3);

            for (int i = 0; i < len; ++i)
            {
                sb.Append(string.Format("{0:X2}", pkt[offset + i]));
                if ((i + 1) % 16 != 0)
                {
                    sb.Append(" ");
                }
                else
                {
                    sb.Append("\n");
                }
            }

            return sb.ToString();
        }

        #region 保活机制
        /// <summary>
        /// Starts the receive-side clock when the connection is created.
        /// </summary>
        private void InitKeepAlive()
        {
            LastRecvKeepAliveTick = GetTickCount();
        }

        public static int GetTickCount()
        {
            return TimeUtil.GetTimeInSecs();
        }

        /// <summary>
        /// Handler for an incoming ping. It records when the ping came and answers with
        /// MSG_ID_RECV_KEEP_ALIVE, cookie 0 and no arguments.
        /// </summary>
        public bool CMD_KEEP_ALIVE()
        {
            LastRecvKeepAliveTick = GetTickCount();
            SendMessage(MSG_ID_RECV_KEEP_ALIVE, (byte[])null);
            return true;
        }

        /// <summary>
        /// Handler for the peer's answer to our ping. KeepAlive compares this time with
        /// NETWORK_DEAD_TIME.
        /// </summary>
        private bool MSG_KEEP_ALIVE()
        {
            LastRecvKeepAliveRespTick = GetTickCount();
            return true;
        }

        //保活检测
        private bool KeepAlive()
        {
            // Called from the scan thread once per KEEP_ALIVE_INTERVAL. It returns false only when
            // a ping has gone unanswered too long, and DoScan then disposes the connection.
            // Connections without the keep-alive bit, or already closed, count as alive.
            if ((Attrib & ATTRIB_KEEP_ALIVE) == 0) return true;
            if (!isConnected) return true;

            int now = GetTickCount();
            // On the first scan it waits until receiving has started, then seeds both ticks with
            // now. The dead-time window therefore starts from the first ping.
            if (LastSendKeepAliveTick == 0)
            {
                if (!canReceive) return true;

                LastSendKeepAliveTick = now;
                LastRecvKeepAliveRespTick = now;
                SendMessage(MSG_ID_KEEP_ALIVE, (byte[])null);

                return true;
            }
            else
            {
                // Example with the defaults: if the last answer came at tick 1000, the scan at
                // tick 1181 gives 181 > 180 and the connection is reported dead. At tick 1180 it
                // still pings.
                if (now - LastRecvKeepAliveRespTick > NETWORK_DEAD_TIME) return false;
                LastSendKeepAliveTick = now;
                SendMessage(MSG_ID_KEEP_ALIVE, (byte[])null);
            }
            return (true);
        }

        /// <summary>
        /// The scan thread is started on an enable call that finds scanThread still null. Disabling
        /// only makes the loop sleep; the thread keeps running.
        /// </summary>
        public static void SetKeepAlive(bool enabled)
        {
            IsKeepAliveEnabled = enabled;
            if (enabled && scanThread == null)
            {
                scanThread = ThreadUtil.NewBg("keepAlive", DoScan, ThreadPriority.Normal);
                scanThread.Start();
            }
        }

        /// <summary>
        /// Runs forever on a background thread. The registry is copied under its lock and the copy
        /// is walked, because DoDispose removes entries from allConn during the walk. Walking the
        /// copy also keeps the registry lock free while pings are sent.
        /// </summary>
        private static void DoScan()
        {
            while (true)
            {
                if (!IsKeepAliveEnabled)
                {
                    Thread.Sleep(KEEP_ALIVE_INTERVAL * 1000);
                    continue;
                }

                try
                {
                    Dictionary<int, RpcConnection> all;
                    lock (allConn)
                    {
                        all = new Dictionary<int, RpcConnection>(allConn);
                    }

                    foreach (KeyValuePair<int, RpcConnection> pair in all)
                    {
                        RpcConnection conn = pair.Value;
                        if (conn == null) continue;
                        if (!pair.Value.KeepAlive())
                        {
                            conn.DoDispose(true, "Connection has be dead.");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception is logged and the loop continues, so one failing connection
                    // does not stop scanning.
                    LogManager.Instance.Exception(e);
                }

                Thread.Sleep(KEEP_ALIVE_INTERVAL * 1000);
            }
        }
        #endregion

        #region 接收机制

        /// <summary>
        /// Setting this property also tries to start a receive. Receive does nothing unless the
        /// value is true, the connection is open and no receive is already pending.
        /// </summary>
        public virtual bool CanReceive
        {
            get { return this.canReceive; }
            set { canReceive = value; Receive(); }
        }

        /// <summary>
        /// Sliding receive buffer. Bytes in [PktStart, Seek) are received but not yet consumed,
        /// ReceiveAsync writes from Seek up to WindowLen, and each consumed packet advances
        /// PktStart.
        /// </summary>
        private class RecvWindow
        {
            public int WindowLen { get; private set; }

            public int Seek { get; set; }

            public int PktStart { get; set; }

            public int ReceivedLength
            {
                get { return (Seek - PktStart); }
            }

            public byte[] Buffer { get; private set; }

            public bool CanCapacity(int len)
            {
                if (PktStart + len <= Buffer.Length) return true;
                FilterInvalidContent();
                return (PktStart + len <= Buffer.Length);
            }

            /// <summary>
            /// Compacts the buffer by moving unconsumed bytes to the front. Example: PktStart 100
            /// and Seek 130 copy 30 bytes to indices 0 to 29, leaving Seek 30 and PktStart 0.
            /// </summary>
            public void FilterInvalidContent()
            {
                if (PktStart == 0) return;

                // copy memory
                for (int i = 0; i < Seek - PktStart; ++i)
                {
                    Buffer[i] = Buffer[PktStart + i];
                }
                Seek -= PktStart;
                PktStart = 0;
            }

            /// <summary>
            /// Resizes the buffer after compacting, keeping unconsumed bytes. It throws when more
            /// than newWindowLen bytes are pending, and _OnReceived catches that and disposes the
            /// connection.
            /// </summary>
            public void ReplaceWindowCapacity(int newWindowLen)
            {
                FilterInvalidContent();

                if (Seek > newWindowLen)
                    throw new System.Exception("新窗口的大小无法装下已有数据.");

                byte[] newWin = new byte[newWindowLen];
                System.Buffer.BlockCopy(Buffer, 0, newWin, 0, Seek);

                Buffer = newWin;
                WindowLen = newWindowLen;
            }

            public byte this[int index]
            {
                get { return Buffer[index]; }
                set { Buffer[index] = value; }
            }

            public RecvWindow(int windowLen)
            {
                Seek = 0;
                PktStart = 0;
                WindowLen = windowLen;
                Buffer = new byte[windowLen];
            }
        }
        /// <summary>
        /// The callbacks are static and shared by all connections. cookie is the value from the
        /// packet header, which is 0 for messages sent without one.
        /// </summary>
        public delegate void RpcMessageCallback(RpcConnection conn, int cookie, ushort msgID, Dbase args); //收到请求

        public delegate void RpcResponseCallback(RpcConnection conn, int cookie, Dbase response); //收到答复

        public static RpcMessageCallback OnMsgArrived;
        public static RpcResponseCallback OnResponseArrived;

        private SocketAsyncEventArgs recvSAEA;
        private RecvWindow recvWindow;
        /// <summary>
        /// isReceiving ensures only one ReceiveAsync is pending on recvSAEA. Receive sets it under
        /// syncRoot, and _OnReceived clears it at the end of a successful pass.
        /// </summary>
        private bool isReceiving = false;
        private bool canReceive = false;

        /// <summary>
        /// maxRecvPktLen is the current window size and packet limit. _replacedMaxRecvPktLen is the
        /// requested size, applied by _OnReceived after the next completed receive.
        /// </summary>
        private int maxRecvPktLen;
        private int _replacedMaxRecvPktLen; // 可以在消息处理时修改缓冲大小

        #region 信息解析
        /// <summary>
        /// State 1 reads the sync (2), cookie (4) and control (1) bytes plus 2 more: the message ID
        /// for a request, or the argument length for a response. State 2 adds the request's 2-byte
        /// argument length.
        /// </summary>
        private const int LEN_STATE_1 = (2 + 4 + 1 + 2);
        private const int LEN_STATE_2 = 2;

        public enum STATE
        {
            LOST_SYN,
            RECV_STATE_1,
            RECV_STATE_2,
            RECV_STATE_3
        }

        /// <summary>
        /// curState and waitRecvLen persist across receives, so a header or body split over several
        /// reads resumes where it stopped. waitRecvLen is the packet length known so far, counted
        /// from PktStart.
        /// </summary>
        private STATE curState;
        private int waitRecvLen;
        #endregion
        ///////////////////////预约信息接收/////////////////////////////////

        class MultiPacketInfo
        {
            /// <summary>
            /// These come from the prepare packet and describe the reassembled message, not the
            /// carrier packets, whose own cookie is 0.
            /// </summary>
            public int cookie;
            public byte ctrlWord;
            public ushort msgID;

            /// <summary>
            /// totalTimes is the announced chunk count and totalLen the body size. curTimes and
            /// curPosition count the chunks and bytes received so far.
            /// </summary>
            public int totalTimes;
            public int totalLen;

            public int curTimes;
            public int curPosition;

            public byte[] datas;
        }

        /// <summary>
        /// Only one reassembly runs per connection. A second prepare packet before completion fails
        /// the parse and closes the connection.
        /// </summary>
        private MultiPacketInfo multiInfo = null;

        #endregion

        #region 接收处理

        /// <summary>
        /// Clamps the receive limit to the allowed range, with zero or less selecting the default.
        /// The window is sized to this limit, so any accepted packet fits once the window is
        /// compacted. Parsing starts in state 1, waiting for 9 header bytes.
        /// </summary>
        private void InitReceiver(int _maxRecvPktLen)
        {
            maxRecvPktLen = _maxRecvPktLen;
            
            if (maxRecvPktLen <= 0) maxRecvPktLen = DEFAULT_MAX_PACKET_LEN;
            if (maxRecvPktLen > ALLOWED_MAX_PACKET_LEN)
                maxRecvPktLen = ALLOWED_MAX_PACKET_LEN;

            this._replacedMaxRecvPktLen = maxRecvPktLen;

            recvSAEA = new SocketAsyncEventArgs();
            recvSAEA.Completed += OnReceived;
            recvWindow = new RecvWindow(maxRecvPktLen);

            curState = STATE.RECV_STATE_1;
            waitRecvLen = LEN_STATE_1;
        }

        private void UninitReceiver()
        {
            recvSAEA.Completed -= OnReceived;
            recvSAEA.Dispose();
        }

        /// <summary>
        /// The new size is not clamped here. It takes effect in _OnReceived, before the next parse.
        /// </summary>
        public void SetMaxRecvPktLen(int maxRecvPktLen)
        {
            this._replacedMaxRecvPktLen = maxRecvPktLen;
        }

        /// <summary>
        /// Starts one asynchronous read into the free tail of the window. When ReceiveAsync
        /// completes synchronously no Completed event is raised, so the completion is queued to the
        /// thread pool instead of handled on this stack. Any failure closes the connection.
        /// </summary>
        private void Receive()
        {
            try
            {
                bool willRaiseEvent;
                lock (syncRoot)
                {
                    if (!canReceive || !IsConnected || isReceiving) return;
                    isReceiving = true;

                    recvSAEA.SetBuffer(recvWindow.Buffer, recvWindow.Seek, recvWindow.WindowLen - recvWindow.Seek);
                    recvSAEA.SocketFlags = SocketFlags.None;
                    willRaiseEvent = socket.ReceiveAsync(recvSAEA);
                }

                if (!willRaiseEvent)
                {
                    Socket sock = this.socket;
                    ThreadPool.QueueUserWorkItem(state => OnReceived(sock, recvSAEA));
                }
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.Exception(ex);
                DoDispose(true, ex.Message);
            }
        }

        /// <summary>
        /// Completion handler. A socket error or zero bytes (the peer closed) disposes the
        /// connection. Otherwise the new bytes extend Seek, a pending resize is applied, all
        /// complete packets are parsed, the window is compacted and the next receive starts. The
        /// error fields are read under syncRoot so a concurrent dispose is noticed.
        /// </summary>
        private void _OnReceived(object sender, SocketAsyncEventArgs args)
        {
            try
            {
                SocketError socketError;
                int bytesTransferred;

                lock (syncRoot)
                {
                    if (!IsConnected) return;

                    socketError = args.SocketError;
                    bytesTransferred = args.BytesTransferred;
                }

                if ((socketError != SocketError.Success) || bytesTransferred <= 0)
                {
                    DoDispose(true, recvSAEA.SocketError);
                    return;
                }

                recvWindow.Seek += bytesTransferred;

                // 调整接收buffer的大小
                if (_replacedMaxRecvPktLen != maxRecvPktLen)
                {
                    recvWindow.ReplaceWindowCapacity(_replacedMaxRecvPktLen);
                    this.maxRecvPktLen = _replacedMaxRecvPktLen;
                }

                if (!ParseReceivedData())
                {
                    DoDispose(true, "处理数据包异常");
                    return;
                }

                // Compacting after each parse leaves any partial packet at index 0, so the next
                // read has WindowLen minus that partial length of room.
                recvWindow.FilterInvalidContent();
            }
            catch (System.Exception ex)
            {
                LogInfo(ex.ToString());
                LogManager.Instance.Exception(ex);
                DoDispose(true, ex.Message);
                return;
            }

            // Reached only on success. Every failure path above returns after disposing, which
            // ends the receive loop.
            isReceiving = false;
            Receive();
        }

        private void OnReceived(object sender, SocketAsyncEventArgs args)
        {
            _OnReceived(sender, args);
        }

        /// <summary>
        /// Header fields are decoded from the current packet in the window, and the hex dump covers
        /// the given range. Used only for log text when a packet is too long.
        /// </summary>
        private string PrintPacket(byte[] bs, int offset, int count)
        {
            PacketReader pr = new PacketReader(recvWindow.Buffer, recvWindow.PktStart, recvWindow.ReceivedLength);
            pr.Seek += 2; // 跳过同步头
            int cookie = pr.ReadInt32();
            byte ctrlWord = (byte)(pr.ReadUint8());
            ushort msgID = 0;
            if (!IsResponse(ctrlWord))
            {
                msgID = (ushort)pr.ReadUint16();
                return System.String.Format("Msg:{0}, cookie:{1}\n", msgID, cookie) + this.BuildPacketString(bs, offset, count);
            }
            else
            {
                return System.String.Format("Response:{0}, cookie:{1}\n", cookie, cookie) + this.BuildPacketString(bs, offset, count);
            }
        }

        /// <summary>
        /// Loops while the window holds at least waitRecvLen bytes, advancing one state per pass,
        /// and returns true to wait for more data. Example, a request with 100 argument bytes:
        /// state 1 needs 9 bytes, sees a request and waits for 11. State 2 reads length 100 and
        /// waits for 111. State 3 processes those 111 bytes. Returns false on a bad sync header, an
        /// oversized packet or a failed packet.
        /// </summary>
        private bool ParseReceivedData()
        {
            // 状态有3种
            // State_1:固定信息包长度LEN_DATA_1，描述了完整数据包长度
            // State_2: 固定信息包长度LEN_DATA_2，描述了完整数据包长度
            // State_3： DATAPACKET, 可变长的数据包长度
            while (true)
            {
                if (recvWindow.ReceivedLength < waitRecvLen)
                {
                    return true;
                }

                switch (curState)
                {
                    case STATE.RECV_STATE_1:
                        {
                            PacketReader reader = new PacketReader(recvWindow.Buffer, recvWindow.PktStart, recvWindow.ReceivedLength);
                            // syncheader
                            if (reader.ReadUint8() != SYN_CODE1 || reader.ReadUint8() != SYN_CODE2)
                            {
                                LogWarning("同步消息头'MZ'失败。");
                                curState = STATE.LOST_SYN;

                                DoDispose(true, "数据包失序");
                                return false;
                            }
                            else
                            {
                                // For a response the two bytes after the control byte are already
                                // the argument length, so state 2 is skipped.
                                int cookie = reader.ReadInt32();
                                byte ctrlWord = (byte)(reader.ReadUint8());
                                if (!IsResponse(ctrlWord))
                                {
                                    waitRecvLen = LEN_STATE_1 + LEN_STATE_2;
                                    curState = STATE.RECV_STATE_2;
                                }
                                else
                                {
                                    // A zero length still means one trailing byte follows, which
                                    // ProcessPacket consumes with ReadInt8. The packet length
                                    // therefore counts at least one body byte.
                                    int argLen = (int)reader.ReadUint16();
                                    if (argLen == 0)
                                        argLen = 1;

                                    waitRecvLen = LEN_STATE_1 + argLen;
                                    curState = STATE.RECV_STATE_3;

                                    // A packet larger than the window could never be completed in
                                    // it, so the parse fails instead of waiting.
                                    if (waitRecvLen > maxRecvPktLen)
                                    {
                                        LogInfo(string.Format("XX接收到的数据包长度为{0}, 超过了允许接收最大长度{1}[{2}]。", waitRecvLen, maxRecvPktLen, PrintPacket(recvWindow.Buffer,recvWindow.PktStart,recvWindow.ReceivedLength)));
                                        return false;
                                    }
                                }
                            }
                        }
                        break;
                    case STATE.RECV_STATE_2:
                        {
                            // Reads from the packet start again and skips the 9 bytes already
                            // examined to reach the request's length field.
                            PacketReader reader = new PacketReader(recvWindow.Buffer, recvWindow.PktStart, waitRecvLen);
                            reader.Seek += LEN_STATE_1;
                            int argLen = (int)reader.ReadUint16();
                            if (argLen == 0)
                                argLen = 1;
                            waitRecvLen = LEN_STATE_1 + LEN_STATE_2 + argLen;
                            curState = STATE.RECV_STATE_3;

                            if (waitRecvLen > maxRecvPktLen)
                            {
                                LogInfo(string.Format("YY接收到的数据包长度为{0}, 超过了允许接收最大长度{1}[{2}]。", waitRecvLen, maxRecvPktLen, PrintPacket(recvWindow.Buffer, recvWindow.PktStart, recvWindow.ReceivedLength)));
                                return false;
                            }
                        }
                        break;
                    case STATE.RECV_STATE_3:
                        {
                            // PktStart moves only after the packet is handled. The next pass then
                            // reads the following header from the same window.
                            if (!ProcessPacket(recvWindow.Buffer, recvWindow.PktStart, this.waitRecvLen)) return false;
                            recvWindow.PktStart += waitRecvLen;
                            waitRecvLen = LEN_STATE_1;
                            curState = STATE.RECV_STATE_1;
                        }
                        break;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Reads the announcement that follows the reserved header: the real cookie and control
        /// byte, a message ID for requests, then the chunk count and total length. It then
        /// allocates the full body buffer. The outer cookie and control byte go unused.
        /// </summary>
        private bool CMD_PREPARE_MULTI_PACKET(byte ctrlWord, int cookie, int argLen, PacketReader reader)
        {
            if (multiInfo != null)
            {
                LogInfo(string.Format("上一次的批量包发送尚未完成"));
                return false;
            }

            multiInfo = new MultiPacketInfo();
            multiInfo.cookie = reader.ReadInt32();
            multiInfo.ctrlWord = (byte)reader.ReadUint8();

            if (!IsResponse(multiInfo.ctrlWord))
            {
                multiInfo.msgID = (ushort)reader.ReadUint16();
            }

            multiInfo.totalTimes = reader.ReadInt32();
            multiInfo.totalLen = reader.ReadInt32();

            if (multiInfo.totalLen < 0 || multiInfo.totalLen > MAX_BODY_LEN)
            {
                LogInfo(string.Format("批量包的长度为:{0} ，直接丢弃", multiInfo.totalLen));
                multiInfo = null;
                return false;
            }

            multiInfo.datas = new byte[multiInfo.totalLen];
            multiInfo.curTimes = 0;
            multiInfo.curPosition = 0;

            return true;
        }

        /// <summary>
        /// Appends one chunk of argLen bytes from the reader's current position, just past the
        /// header. A chunk that would overflow the announced total fails the parse. When the
        /// announced number of chunks has arrived, the body is dispatched and the state cleared.
        /// </summary>
        private bool CMD_SEND_MULTI_PACKET(byte ctrlWord, int cookie, int argLen, PacketReader reader)
        {
            if (multiInfo == null)
            {
                LogInfo("CMD_PREPARE_MULTI_PACKET尚未接收到");
                return false;
            }

            multiInfo.curTimes += 1;

            if (multiInfo.curPosition + argLen > multiInfo.totalLen)
            {
                LogInfo(string.Format("无法保存长度为:{0}的数据包，抛弃数据。（当前位置:{1}，总长度:{2}）",
                    argLen, multiInfo.curPosition, multiInfo.totalLen));
                return false;
            }

            System.Buffer.BlockCopy(reader.GetArray(), reader.Seek, multiInfo.datas, multiInfo.curPosition, argLen);
            multiInfo.curPosition += argLen;

            if (multiInfo.curTimes == multiInfo.totalTimes)
            {
                ProcessLongData(multiInfo);
                multiInfo = null;
            }

            return true;
        }

        /// <summary>
        /// Unknown reserved IDs are logged and ignored with true, so the connection stays open.
        /// </summary>
        private bool ProcessReserverdMsg(ushort msgID, byte ctrlWord, int cookie, int argLen, PacketReader reader)
        {
            switch (msgID)
            {
                case MSG_ID_PREAPARE_MULTI_PACKET:
                    return CMD_PREPARE_MULTI_PACKET(ctrlWord, cookie, argLen, reader);
                case MSG_ID_SEND_MULTI_PACKET:
                    return CMD_SEND_MULTI_PACKET(ctrlWord, cookie, argLen, reader);
                case MSG_ID_KEEP_ALIVE:
                    return CMD_KEEP_ALIVE();
                case MSG_ID_RECV_KEEP_ALIVE:
                    return MSG_KEEP_ALIVE();
                default:
                    LogInfo(string.Format("预留MsgID:{0}尚未注册。", msgID));
                    break;
            }
            return true;
        }
        /// <summary>
        /// Decodes the header of one complete packet. A request with an ID of 65435 or more goes to
        /// ProcessReserverdMsg; responses carry no ID and always reach OnResponseArrived.
        /// Compressed bodies are inflated before decoding. Callback exceptions are logged and
        /// swallowed so a failing handler does not close the connection; decoding failures
        /// propagate to _OnReceived.
        /// </summary>
        private bool ProcessPacket(byte[] bs, int offset, int len)
        {
            PacketReader pr = new PacketReader(bs, offset, len);
            pr.Seek += 2; // 跳过同步头
            int cookie = pr.ReadInt32();
            byte ctrlWord = (byte)(pr.ReadUint8());
            ushort msgID = 0;
            if (!IsResponse(ctrlWord))
            {
                msgID = (ushort)pr.ReadUint16();
            }

            int argLen = (int)pr.ReadUint16();
            if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
            {
                LogInfo("Receive:");
                LogInfo(BuildPacketString(bs, offset, len));
            }

            if (msgID >= MSG_ID_BASIC_START)
            {
                return ProcessReserverdMsg(msgID, ctrlWord, cookie, argLen, pr);
            }

            Dbase args;
            // An empty body still holds one byte, read here to keep the reader aligned. The result
            // is null either way.
            if (argLen == 0)
            {
                if (pr.ReadInt8() == 1)
                {
                    args = null;
                }
                else
                {
                    args = null;
                }
            }
            else
            {
                if (!IsCompressed(ctrlWord))
                    args = DeserializeArgs(pr.GetArray(), pr.Seek, argLen);
                else
                {
                    byte[] argsDecompressed = CompressUtil.SharpZipDecompress(pr.GetArray(), pr.Seek, argLen);
                    args = DeserializeArgs(argsDecompressed, 0, argsDecompressed.Length);
                }
            }

            if (IsResponse(ctrlWord))
            {
                if (OnResponseArrived != null)
                {
                    try
                    {
                        OnResponseArrived(this, cookie, args);
                    }
                    catch (System.Exception e)
                    {
                        LogInfo(string.Format("执行答复：{0}异常(args:{1})", cookie, args));
                        LogManager.Instance.Exception(e);
                    }
                }
            }
            else
            {
                if (OnMsgArrived != null)
                {
                    try
                    {
                        OnMsgArrived(this, cookie, msgID, args);
                    }
                    catch (System.Exception e)
                    {
                        LogInfo(string.Format("执行请求：{0}异常(args:{1})", msgID, args));
                        LogManager.Instance.Exception(e);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Dispatches a reassembled multi-packet body the same way ProcessPacket does, using the
        /// cookie, message ID and flags from the prepare packet. Compression covers the whole body,
        /// so it is inflated in one piece.
        /// </summary>
        private void ProcessLongData(MultiPacketInfo info)
        {
            byte[] buffer = info.datas;
            if (IsCompressed(info.ctrlWord))
            {
                // compressed
                buffer = CompressUtil.SharpZipDecompress(buffer, 0, buffer.Length);
            }
            Dbase args = DeserializeArgs(buffer, 0, buffer.Length);

            if (IsResponse(info.ctrlWord))
            {
                if (OnResponseArrived != null)
                {
                    try
                    {
                        OnResponseArrived(this, info.cookie, args);
                    }
                    catch (System.Exception e)
                    {
                        LogInfo(string.Format("执行答复：{0}异常(args:{1})", info.cookie, args));
                        LogManager.Instance.Exception(e);
                    }
                }
            }
            else
            {
                if (OnMsgArrived != null)
                {
                    try
                    {
                        OnMsgArrived(this, info.cookie, info.msgID, args);
                    }
                    catch (System.Exception e)
                    {
                        LogInfo(string.Format("执行请求：{0}异常(args:{1})", info.msgID, args));
                        LogManager.Instance.Exception(e);
                    }
                }
            }

            return;
        }
        #endregion

        #region 发送处理

        /// <summary>
        /// Read-only IList view over the buffers of one SendAsync, in the form BufferList takes.
        /// interOffset hides buffers already fully sent, so index 0 is the first unsent one. The
        /// mutating members throw.
        /// </summary>
        public sealed class SendingQueue : IList<ArraySegment<byte>>
        {
            private int count;
            private ArraySegment<byte>[] sendList;
            private int interOffset = 0; // 已发完的报文数目
            public SendingQueue(ArraySegment<byte>[] sendList)
            {
                this.sendList = sendList;
                this.interOffset = 0;
                this.count = sendList.Length;
            }

            public SendingQueue(byte[] bs)
            {
                this.sendList = new ArraySegment<byte>[1] { new ArraySegment<byte>(bs) };
                this.interOffset = 0;
                this.count = 1;
            }

            public bool IsReadOnly { get { return true; } }
            public int Count { get { return count - interOffset; } }

            public int IndexOf(ArraySegment<byte> item)
            {
                throw new NotSupportedException();
            }

            public void Insert(int index, ArraySegment<byte> item)
            {
                throw new NotSupportedException();
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public ArraySegment<byte> this[int index]
            {
                get
                {
                    index = interOffset + index;
                    return sendList[index];
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public void Add(ArraySegment<byte> item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            public bool Contains(ArraySegment<byte> item)
            {
                throw new NotSupportedException();
            }

            public void CopyTo(ArraySegment<byte>[] array, int arrayIndex)
            {
                for (int i = 0; i < Count; ++i)
                {
                    array[arrayIndex + i] = this[i];
                }
            }

            public bool Remove(ArraySegment<byte> item)
            {
                throw new NotSupportedException();
            }

            public IEnumerator<ArraySegment<byte>> GetEnumerator()
            {
                for (int i = 0; i < Count; ++i)
                {
                    yield return sendList[this.interOffset + i];
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Advances past sentLen bytes after a partial send and returns true when nothing is
            /// left. Example: segments of 100 and 50 bytes with sentLen 120 drop the first and
            /// shrink the second to its last 30 bytes, starting 20 bytes in; the call returns
            /// false.
            /// </summary>
            public bool Trim(int sentLen) // 调整队列，返回是否发送完毕
            {
                int acc = 0;
                int i = 0;
                int num = Count;
                while (i < num)
                {
                    ArraySegment<byte> node = sendList[interOffset];
                    acc += node.Count;
                    if (acc <= sentLen) // 完全之内
                    {
                        interOffset += 1;
                    }
                    else // 部分残留
                    {
                        int remain = acc - sentLen;
                        sendList[interOffset] = new ArraySegment<byte>(node.Array, node.Offset + node.Count - remain, remain);
                        return false;
                    }
                    i += 1;
                }

                return true;
            }
        }

        /// <summary>
        /// sendSAEA is shared by all sends, so only one SendAsync may be outstanding. isSending,
        /// guarded by the toBeSendQueue lock, records that one is, and packets arriving meanwhile
        /// wait in toBeSendQueue.
        /// </summary>
        private SocketAsyncEventArgs sendSAEA;
        private Queue<System.ArraySegment<byte>> toBeSendQueue;
        private int maxSendPktLen;
        private bool isSending = false;

        /// <summary>
        /// Clamps the send limit the same way as the receive limit. A receiver running this code
        /// closes the connection when a packet exceeds its receive limit, so this must not exceed
        /// the peer's.
        /// </summary>
        private void InitSender(int _maxSendPktLen)
        {
            maxSendPktLen = _maxSendPktLen;

            if (maxSendPktLen <= 0) maxSendPktLen = DEFAULT_MAX_PACKET_LEN;
            if (maxSendPktLen > ALLOWED_MAX_PACKET_LEN)
                maxSendPktLen = ALLOWED_MAX_PACKET_LEN;

            sendSAEA = new SocketAsyncEventArgs();
            sendSAEA.Completed += OnSent;
            toBeSendQueue = new Queue<ArraySegment<byte>>();
        }

        private void UninitSender()
        {
            lock (toBeSendQueue)
            {
                toBeSendQueue.Clear();
            }

            sendSAEA.Completed -= OnSent;
            sendSAEA.Dispose();
        }

        /// <summary>
        /// Not clamped. It changes the split threshold for later PacketAndSend calls only.
        /// </summary>
        public void SetMaxSendPktLen(int maxSendPktLen)
        {
            this.maxSendPktLen = maxSendPktLen;
        }

        /// <summary>
        /// Send completion. On error the connection is closed, and a partly sent batch has its rest
        /// resent. Once a batch completes, everything queued meanwhile is dequeued into one new
        /// batch, or isSending is cleared if the queue is empty. isSending is cleared under the
        /// same lock Send uses to check it, so no packet is left queued with no send in flight.
        /// </summary>
        private void _OnSent(object sender, SocketAsyncEventArgs args)
        {
            SocketError socketError;
            SendingQueue queue;
            lock (syncRoot)
            {
                if (!IsConnected) return;
                socketError = sendSAEA.SocketError;
                queue = (SendingQueue)args.UserToken;
            }

            if (socketError != SocketError.Success)
            {
                DoDispose(true, sendSAEA.SocketError);
                return;
            }

            if (queue.Trim(args.BytesTransferred)) // 发完了一个报文
            {
                // construct sendingList
                ArraySegment<byte>[] sendingList;
                lock (toBeSendQueue)
                {
                    int num = toBeSendQueue.Count;
                    if (num == 0)
                    {
                        if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
                            LogInfo("all has been send");
                        isSending = false;
                        return;
                    }

                    sendingList = new ArraySegment<byte>[num];
                    for (int i = 0; i < num; ++i)
                    {
                        sendingList[i] = this.toBeSendQueue.Dequeue();
                    }
                }

                SendToSocket(new SendingQueue(sendingList));
            }
            else
            {
                LogDebug("尚未发送完毕，继续发送");
                SendToSocket(queue);
            }
        }

        private void OnSent(object sender, SocketAsyncEventArgs args)
        {
            _OnSent(sender, args);
        }

        /// <summary>
        /// Buffer is reset to null before BufferList is assigned, because SocketAsyncEventArgs does
        /// not allow both to be set. On synchronous completion Completed is not raised, so OnSent
        /// is called directly on this thread.
        /// </summary>
        private void SendToSocket(SendingQueue queue)
        {
            try
            {
                bool willRaiseEvent;
                lock (syncRoot)
                {
                    if (!IsConnected) return;

                    this.sendSAEA.UserToken = queue;
                    sendSAEA.SetBuffer(null, 0, 0);
                    sendSAEA.BufferList = queue;
                    willRaiseEvent = socket.SendAsync(sendSAEA);
                }

                if (!willRaiseEvent)
                {
                    if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
                        this.LogInfo("SendOK");
                    OnSent(null, sendSAEA);
                }
                else
                {
                    if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
                        this.LogInfo("SendAsync");
                }
            }
            catch (System.Exception ex)
            {
                LogManager.Instance.Exception(ex);
                DoDispose(true, ex.Message);
            }
        }

        /// <summary>
        /// Either claims the sender and sends at once, or enqueues the packet behind the send in
        /// flight. _OnSent then picks queued packets up in order.
        /// </summary>
        private void Send(byte[] bs)
        {
            if (!isConnected) return;

            if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
            {
                this.LogInfo("Send:");
                this.LogInfo(BuildPacketString(bs, 0, bs.Length));
            }

            lock (this.toBeSendQueue)
            {
                if (isSending)
                {
                    toBeSendQueue.Enqueue(new ArraySegment<byte>(bs));
                    if ((this.Attrib & ATTRIB_DEBUG_CLIENT) != 0)
                        this.LogInfo("Enqueue for send.");
                    return;
                }
                isSending = true;
            }

            var queue = new SendingQueue(bs);
            SendToSocket(queue);
        }

        #endregion

        #region 公开接口

        /// <summary>
        /// A response needs a positive cookie that matches the request. The message ID is passed as
        /// 0 and never written, because the response bit removes it from the header.
        /// </summary>
        public virtual void SendResponse(int cookie, byte[] response, bool compress = true)
        {
            if (!IsConnected) return;
            if (cookie <= 0) throw new System.Exception("cookie > 0");

            byte ctrlWord = 0;
            SetResponse(ref ctrlWord);

            PacketAndSend(ctrlWord, cookie, 0, response, compress);
        }

        public virtual void SendResponse(int cookie, Dbase response, bool compress = true)
        {
            if (!IsConnected) return;

            if (cookie <= 0) throw new System.Exception("cookie > 0");

            SendResponse(cookie, SerializeArgs(response), compress);
        }

        /// <summary>
        /// The overloads without a cookie use 0, and so do keep-alive packets.
        /// </summary>
        public virtual void SendMessage(int cookie, ushort msgID, byte[] args, bool compress = true)
        {
            if (!IsConnected) return;

            byte ctrlWord = 0;

            PacketAndSend(ctrlWord, cookie, msgID, args, compress);
        }

        public virtual void SendMessage(int cookie, ushort msgID, Dbase args, bool compress = true)
        {
            if (!IsConnected) return;
            SendMessage(cookie, msgID, SerializeArgs(args, true), compress);
        }

        public virtual void SendMessage(ushort msgID, byte[] args, bool compress = true)
        {
            if (!IsConnected) return;
            this.SendMessage(0, msgID, args, compress);
        }

        public virtual void SendMessage(ushort msgID, Dbase args, bool compress = true)
        {
            if (!IsConnected) return;
            SendMessage(0, msgID, SerializeArgs(args, true), compress);
        }

        /// <summary>
        /// Bodies over MAX_BODY_LEN are dropped with a log. Bodies over 1000 bytes are compressed
        /// when asked, and the flag is set. If the result still exceeds maxSendPktLen minus the 11
        /// header bytes (8181 at the default 8192), it goes through SendLongData. Otherwise one
        /// packet is framed, with a 2-byte message ID for requests only.
        /// </summary>
        private void PacketAndSend(byte ctrlWord, int cookie, ushort msgID, byte[] args, bool compress)
        {
            if (args != null)
            {
                if (args.Length > MAX_BODY_LEN)
                {
                    LogManager.Instance.Info("数据过长，直接丢弃({0}=>{1})", this.LocalAddr, this.RemoteAddr);
                    return;
                }

                if (compress && args.Length > 1000)
                {
                    int size = args.Length;
                    args = CompressUtil.SharpZipCompress(args, 0, args.Length);

                    if (size > 6000)
                    {
                        LogManager.Instance.Info("信息为(MsgID:{0}, cookie:{1}, ctrlWord:{2}, dataLen:{3})的数据包已压缩{4}",
                            msgID, cookie, ctrlWord, size, args.Length);
                    }
                    SetCompress(ref ctrlWord);
                }
                if (args.Length > maxSendPktLen - LEN_STATE_1 - 2)
                {
                    LogManager.Instance.Info("信息为(MsgID:{0}, cookie:{1}, ctrlWord:{2}, dataLen:{3}, maxLen:{4})的数据包将采用分包发送方式",
                        msgID, cookie, ctrlWord, args.Length, this.maxSendPktLen
                    );
                    SendLongData(ctrlWord, cookie, msgID, args);
                    return;
                }
            }

            PacketWriter pw = PacketWriter.CurWriter;
            pw.WriteUint8(SYN_CODE1);
            pw.WriteUint8(SYN_CODE2);
            pw.WriteInt32(cookie);
            pw.WriteUint8(ctrlWord);
            if (!IsResponse(ctrlWord))
            {
                pw.WriteUint16(msgID);
            }
            // The receiver expects a 2-byte argument length at this point, followed by the body.
            pw.WriteBuffer2(args);

            Send(pw.ToArray());
        }


        /// <summary>
        /// Splits args into chunks of maxSendPktLen minus 11 bytes, preceded by a prepare packet.
        /// Example at 8192: 8181-byte chunks, so 20000 bytes give 3 chunks of 8181, 8181 and 3638,
        /// or 4 packets with the prepare packet. Carrier packets are requests with cookie 0 and
        /// reserved IDs; the real cookie and flags travel inside the prepare packet.
        /// </summary>
        private void SendLongData(byte ctrlWord, int cookie, ushort msgID, byte[] args)
        {
            int argsLen = args.Length;
            int numberPerPacket = maxSendPktLen - LEN_STATE_1 - 2;
            int numPacket = (argsLen + numberPerPacket - 1) / (numberPerPacket);
            byte[][] datas = new byte[numPacket + 1][];
            PacketWriter pw = PacketWriter.CurWriter;

            pw.WriteUint8(SYN_CODE1);
            pw.WriteUint8(SYN_CODE2);
            pw.WriteInt32(0);
            pw.WriteUint8(0);
            pw.WriteUint16(MSG_ID_PREAPARE_MULTI_PACKET);
            // A placeholder length is written here and patched once the announcement is written.
            // The patched value excludes the 2 length bytes themselves.
            int startPos = pw.Seek;
            pw.WriteUint16(0);

            pw.WriteInt32(cookie);
            pw.WriteUint8(ctrlWord);
            if (!IsResponse(ctrlWord))
            {
                pw.WriteUint16(msgID);
            }
            pw.WriteInt32(numPacket);
            pw.WriteInt32(args.Length);

            int endPos = pw.Seek;
            pw.Seek = (startPos);
            pw.WriteUint16((uint)(endPos - startPos - 2));

            datas[0] = pw.ToArray();

            for (int i = 0; i < numPacket; ++i)
            {
                int start = i * numberPerPacket;
                int end = start + numberPerPacket;

                if (end > argsLen) end = argsLen;

                pw.WriteUint8(SYN_CODE1);
                pw.WriteUint8(SYN_CODE2);
                pw.WriteInt32(0);
                pw.WriteUint8(0);
                pw.WriteUint16(MSG_ID_SEND_MULTI_PACKET);
                pw.WriteBuffer2(args, start, end - start);

                datas[i + 1] = pw.ToArray();
            }

            if (!isConnected) return;

            bool startSend = false;
            // All pieces are queued together under the lock, so no other packet from this side can
            // land between the prepare packet and its chunks.
            lock (this.toBeSendQueue)
            {
                if (isSending)
                {
                    for (int k = 0, num = datas.Length; k < num; ++k)
                    {
                        toBeSendQueue.Enqueue(new ArraySegment<byte>(datas[k]));
                    }
                }
                else
                {
                    isSending = true;
                    startSend = true;
                }
            }

            if (startSend)
            {
                ArraySegment<byte>[] sendingList = new ArraySegment<byte>[datas.Length];
                for (int k = 0, num = datas.Length; k < num; ++k)
                {
                    sendingList[k] = new ArraySegment<byte>(datas[k]);
                }
                SendToSocket(new SendingQueue(sendingList));
            }
        }
        #endregion
    }
}
