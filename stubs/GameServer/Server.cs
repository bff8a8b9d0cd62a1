// Stands in for the game's login server and game server, both on one loopback port. It answers
// the login (1000, then 1002) and the relogin (1001, then 1003 and the 1009 sync push) and every
// other request with an empty success body; it holds no game rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Swift;
using Swift.Lib;
using Swift.Server;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 (port 0 takes a free one). Accounts, tickets and players live in
    /// memory only; a player's record is made from the request of its first game-server login.
    /// </summary>
    public class Server
    {
        private class Account
        {
            public string Ticket;
            public string Guid;
            public Dbase Player;
            public int LastCookie = -1;
        }

        private static readonly string[] PlayerParts =
            { "heroprofile", "skillprofile", "stuffprofile", "shop0", "shop1", "shop2", "growprofile", "notice", "statprofile" };

        private readonly TcpListener listener;
        private readonly List<Connection> connections = new List<Connection>();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> loginCookies = new Dictionary<string, string>();
        private int playerCount;

        /// <summary>
        /// Sees each request (msgID, args) first; a non-null result is sent as the reply instead of
        /// the stand-in's own.
        /// </summary>
        public Func<ushort, Dbase, Dbase> OnRequest;

        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            DropClients();
        }

        public void DropClients()
        {
            foreach (Connection conn in Connections())
                conn.Close();
        }

        /// <summary>
        /// Sends a push to every connection logged into the game server.
        /// </summary>
        public void Push(ushort msgID, Dbase args)
        {
            foreach (Connection conn in Connections())
            {
                if (conn.Account != null)
                    conn.Push(msgID, args);
            }
        }

        internal void Remove(Connection conn)
        {
            lock (connections)
                connections.Remove(conn);
        }

        internal void Handle(Connection conn, int cookie, ushort msgID, Dbase args)
        {
            Func<ushort, Dbase, Dbase> onRequest = OnRequest;
            Dbase reply = onRequest == null ? null : onRequest(msgID, args);
            lock (accounts)
            {
                if (reply == null)
                    reply = Answer(conn, msgID, args ?? new Dbase());
                // A request sent without a cookie expects no reply.
                if (cookie == 0 || !conn.Reply(cookie, reply) || conn.Account == null)
                    return;

                Account account = accounts[conn.Account];
                if (msgID == MsgID.CMD_PLAYER_AUTHKEY_RECONNECT)
                    conn.Push(MsgID.MSG_RECONNECT_SYNC_DATA_SUCCESS, new Dbase("lastCookie", account.LastCookie));
                else if (args != null && args.ContainsKey("_p1"))
                    account.LastCookie = args.QueryInt("_p1");
            }
        }

        private Dbase Answer(Connection conn, ushort msgID, Dbase args)
        {
            switch (msgID)
            {
                case MsgID.CMD_PLAYER_LOGIN:
                    return LoginServerReply(conn, args.QueryString("account") ?? "", null);
                case MsgID.CMD_PLAYER_RECONNECT:
                    return LoginServerReply(conn, args.QueryString("account") ?? "", args.QueryString("tkt") ?? "");
                case MsgID.CMD_PLAYER_AUTHKEY_LOGIN:
                case MsgID.CMD_PLAYER_AUTHKEY_RECONNECT:
                    return GameServerReply(conn, args);
                default:
                    return new Dbase();
            }
        }

        /// <summary>
        /// Sends the client on to this same server as its game server, with a one-time login cookie
        /// and a new ticket; a relogin must show the last ticket given.
        /// </summary>
        private Dbase LoginServerReply(Connection conn, string name, string ticket)
        {
            Account account;
            if (!accounts.TryGetValue(name, out account))
            {
                if (ticket != null)
                    return RpcResponseUtil.CommonError(StringConstUtil.LS_LOGIN_ACCOUNT_NO_EXIST);
                account = accounts[name] = new Account();
            }
            else if (ticket != null && ticket != account.Ticket)
            {
                return RpcResponseUtil.CommonError(StringConstUtil.LS_LOGIN_TICKET_WRONG);
            }

            account.Ticket = NewKey();
            string loginCookie = NewKey();
            loginCookies[loginCookie] = name;
            return new Dbase("account", name, "ip", conn.LocalIp, "port", Port, "logincookie", loginCookie,
                "seed", NewKey(), "tkt", account.Ticket, "wlw", new Dbase());
        }

        private Dbase GameServerReply(Connection conn, Dbase args)
        {
            string loginCookie = args.QueryString("logincookie") ?? "";
            string name;
            if (!loginCookies.TryGetValue(loginCookie, out name) || name != args.QueryString("account"))
                return RpcResponseUtil.CommonError(StringConstUtil.GS_LOGIN_INVALID_AUTHKEY);
            loginCookies.Remove(loginCookie);

            Account account = accounts[name];
            if (account.Player == null)
            {
                account.Guid = NewKey();
                account.Player = NewPlayer(name, args);
            }
            conn.Account = name;
            long timeZone = (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMilliseconds;
            return new Dbase("guid", account.Guid, "serTime", TimeUtil.GetTime(), "timeZone", timeZone, "player", account.Player);
        }

        /// <summary>
        /// The profile holds what the login request tells; every other part starts empty.
        /// </summary>
        private Dbase NewPlayer(string name, Dbase args)
        {
            Dbase profile = new Dbase("id", name, "name", args.QueryString("name"), "dvc", args.QueryString("deviceId"),
                "rt", TimeUtil.GetTime(), "nm", ++playerCount);
            Dbase player = new Dbase("profile", profile);
            foreach (string part in PlayerParts)
                player.Add(part, new Dbase());
            // A new player has answered none of the initial questions yet.
            player.QueryDbase("growprofile").Add("ic", Enumerable.Repeat(-1, (int)DraroTia.InnerCmd.Answer.EnumEnd).ToArray());
            return player;
        }

        private static string NewKey()
        {
            return System.Guid.NewGuid().ToString("N");
        }

        private List<Connection> Connections()
        {
            lock (connections)
                return new List<Connection>(connections);
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    lock (connections)
                        connections.Add(new Connection(this, socket));
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
