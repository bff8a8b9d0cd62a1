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
using Game.Config;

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
        /// The profile holds what the login request tells; the rest is a new player's starting
        /// record, its lists holding an entry for each row of the shipped table they follow.
        /// </summary>
        private Dbase NewPlayer(string name, Dbase args)
        {
            MileTro.ResourceMgr.Instance.InitApk();
            // The first chapter and its first section, the one being explored (2), whose cells all
            // wait to be played (1).
            int chapter = Table<MapChapterInfo>("map_chapter").Keys.Min();
            int section = Table<MapSectionInfo>("map_section").Values.Where(s => s.chapter_id == chapter).Min(s => s.id);
            Dbase cells = new Dbase();
            foreach (MapGridInfo cell in Table<MapGridInfo>("map_grid").Values.Where(c => c.section_id == section))
                cells.Add(cell.id.ToString(), 1);
            // The first phase and inner-force level, no course learnt, no task done (the task
            // list is indexed by task id).
            Dbase profile = new Dbase("id", name, "name", args.QueryString("name"), "dvc", args.QueryString("deviceId"),
                "rt", TimeUtil.GetTime(), "nm", ++playerCount, "phase", Table<PhaseInfo>("stage").Keys.Min(), "neili", Table<NeiliInfo>("neili").Keys.Min(),
                "course", new Dbase(), "task", new int[Table<TaskInfo>("task").Keys.Max() + 1], "cpt", chapter, "sts", new Dbase(section.ToString(), 2), "cls", cells);
            Dbase player = new Dbase("profile", profile);
            foreach (string part in PlayerParts)
                player.Add(part, new Dbase());
            // The role hero: the first hero of the hero table, wearing nothing.
            player.Set("heroprofile", new Dbase("h0", new Dbase("token", "h0", "id", Table<HeroInfo>("hero").Keys.Min(), "level", 1, "role", true,
                "s1", "", "s2", "", "s3", "", "equip", new Dbase())));
            // No initial question answered, no condition met (the list is indexed by condition
            // id), every skill floor, technique and goal locked, each building at its first level.
            Dbase floors = new Dbase(), techniques = new Dbase(), goals = new Dbase();
            foreach (int floor in Table<SkillTreeFloorInfo>("skill_tree_floor").Keys)
                floors.Add(floor.ToString(), 0);
            foreach (int technique in Table<GongfaInfo>("gongfa").Keys)
                techniques.Add(technique.ToString(), 0);
            foreach (int goal in Table<ExpectInfo>("expect").Keys)
                goals.Add(goal.ToString(), new Dbase("s", ExpectStateDefine.Lock));
            int level = Table<TentUpgradeInfo>("tent_upgrade").Values.Min(t => t.level);
            player.Set("growprofile", new Dbase("ic", Enumerable.Repeat(-1, (int)DraroTia.InnerCmd.Answer.EnumEnd).ToArray(),
                "cond", new int[Table<CondInfo>("condition").Keys.Max() + 1], "skf", floors, "gf", techniques, "eplist", goals,
                "bmlvl", level, "bglvl", level, "bdlvl", level, "bgflvl", level, "brdlvl", level));
            return player;
        }

        /// <summary>
        /// A shipped table (Configs/SCShare), read as the game reads it.
        /// </summary>
        private static Dictionary<int, T> Table<T>(string name) where T : class, new()
        {
            return CsvHelper.ReadIntCsv<T>("SCShare/" + name);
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
