using System;
using System.Collections.Generic;
using System.IO;
using Swift.Lib;
using Tests.Net;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
    /// <summary>
    /// A logged-in game: the tables loaded, the stand-in server on a loopback port, a player made
    /// by the project's own login, and every game request the server gets kept with its args.
    /// Reply decides the answer to a request (null: the server's own empty success). Errors holds
    /// every exception and error the game logs.
    /// </summary>
    sealed class Client : IDisposable
    {
        readonly string savedPath = Application.persistentDataPath;
        readonly string dir = Path.Combine(Path.GetTempPath(), "practice-" + Guid.NewGuid().ToString("N"));
        public readonly NetHarness Net;
        public readonly List<KeyValuePair<ushort, Dbase>> Requests = new List<KeyValuePair<ushort, Dbase>>();
        public Func<ushort, Dbase, Dbase> Reply = (id, args) => null;
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Given a scene (its objects and prefabs, placed once the engine is fresh), logs in as a
        /// player does, through the login screen's button, and DlgLogin opens the main screen;
        /// reply answers from the login on.
        /// </summary>
        public Client(Func<ushort, Dbase, Dbase> reply = null, Action scene = null)
        {
            Application.logMessageReceived += OnLog;
            if (reply != null)
                Reply = reply;
            Application.persistentDataPath = Directory.CreateDirectory(dir).FullName;
            Net = new NetHarness();
            LoadTables();
            Net.Server.OnRequest = (id, args) =>
            {
                if (args == null || !args.ContainsKey("_p1"))
                    return null;
                Dbase a = args.QueryDbase("args");
                lock (Requests)
                    Requests.Add(new KeyValuePair<ushort, Dbase>(id, a));
                return Reply(id, a);
            };
            // The scene's icon manager, with empty atlases.
            string[] atlases = { "Buff", "Skill", "Item", "Bonus", "HeroNum", "HeroFrame", "ComFrame", "Camp", "Rankbg", "RankIcon", "Probability", "Hero", "Npc", "Trial", "SkillTag", "Drawing", "Building" };
            object[] parts = new object[atlases.Length + 1];
            parts[0] = typeof(IconMgr);
            for (int i = 0; i < atlases.Length; i++)
                parts[i + 1] = Ui.N(atlases[i], typeof(SpriteAtlas));
            Ui.D("IconMgr", parts).SetActive(true);
            Ui.Put("NoticePopup", Ui.N("NoticePopup", typeof(Animation), Ui.N("Content", Ui.N("Bg", Ui.T("Text")))));
            Ui.Put("NormalConfirmDlg", ConfirmBox<ConfirmDlg>("NormalConfirmDlg"));
            if (scene != null)
            {
                scene();
                LogIn();
                return;
            }
            AsynLoginRequest login = Net.Login("h9", "h9");
            Assert.Equal(AsynLoginRequest.SUCC, login.LoginResult);
            new GameSession(login.CurClient);
            FuncActivateMgr.Instance.Init();
            SystemUnlockMgr.Instance.Init();
            RedPointMgr.Instance.Init();
        }

        void OnLog(string text, string stack, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
                Errors.Add(text);
        }

        /// <summary>
        /// Clicks the login screen's button and runs frames until the screen closes on success.
        /// </summary>
        void LogIn()
        {
            int port = Global.LoginPort;
            Global.LoginPort = Net.Server.Port;
            DlgLogin dlg = Prefabs.Login();
            dlg.gameObject.SetActive(true);
            Engine.Frame();
            dlg.btnLogin.onClick.Invoke();
            Net.Pump(() => !dlg.gameObject.activeSelf);
            Global.LoginPort = port;
        }

        /// <summary>
        /// Loads the package and the game's tables, as the first scene does.
        /// </summary>
        public static void LoadTables()
        {
            MileTro.ResourceMgr.Instance.InitApk();
            GlobalConst.LoadConstDb();
            Game.Config.ConfigMgr.Instance = new Game.Config.ConfigMgr();
            Game.Config.ConfigMgr.Instance.Init();
        }

        /// <summary>
        /// A message box (ConfirmDlg or a kind of it) as its prefab holds it, its fields set.
        /// </summary>
        public static GameObject ConfirmBox<T>(string name) where T : ConfirmDlg
        {
            GameObject box = Ui.N(name, Ui.T("title"), Ui.T("content"), Ui.B("ok", Ui.T("Text")), Ui.B("cancel", Ui.T("Text")), Ui.N("input", typeof(UnityEngine.UI.InputField)));
            T confirm = box.AddComponent<T>();
            confirm.txtTitle = box.transform.Find("title").GetComponent<UnityEngine.UI.Text>();
            confirm.txtContent = box.transform.Find("content").GetComponent<UnityEngine.UI.Text>();
            confirm.btnConfirm = box.transform.Find("ok").GetComponent<UnityEngine.UI.Button>();
            confirm.btnCancel = box.transform.Find("cancel").GetComponent<UnityEngine.UI.Button>();
            confirm.inputField = box.transform.Find("input").GetComponent<UnityEngine.UI.InputField>();
            return box;
        }

        /// <summary>
        /// The message of the open message box (MsgBoxMgr.ShowOKMessage and the like), or null.
        /// </summary>
        public string Box
        {
            get
            {
                GameObject box = DlgMgr.Instance.FindDlg("NormalConfirmDlg");
                return box == null || !box.activeSelf ? null : box.GetComponent<ConfirmDlg>().txtContent.text;
            }
        }

        /// <summary>
        /// The text of the last passing tip (MsgBoxMgr.ShowTipMessage), or null.
        /// </summary>
        public string Tip
        {
            get
            {
                GameObject tip = DlgMgr.Instance.FindDlg("NoticePopup");
                return tip == null ? null : tip.transform.Find("Content/Bg/Text").GetComponent<UnityEngine.UI.Text>().text;
            }
        }

        /// <summary>
        /// A success reply whose extraResponse refreshes one part of the player (rKey growP,
        /// playerP, ...), as the server sends changes.
        /// </summary>
        public static Dbase Update(string rKey, Dbase rInfo)
        {
            return new Dbase("extraResponse", new[] { new Dbase("erId", 1, "para1", new Dbase("rKey", rKey, "rInfo", rInfo)) });
        }

        /// <summary>
        /// Changes one part of the player as a server update does.
        /// </summary>
        public void Give(string rKey, Dbase rInfo)
        {
            Player.Refresh(new Dbase("rKey", rKey, "rInfo", rInfo));
            Player.FlushDirtyObject();
        }

        public DraroTia.PlayerData Player
        {
            get { return PlayerMgr.Instance.Player; }
        }

        /// <summary>
        /// Runs frames until the server has had a game request with this id, then until its reply
        /// has been handled; returns the request's args.
        /// </summary>
        public Dbase Sent(ushort id)
        {
            Dbase args = null;
            Net.Pump(() =>
            {
                lock (Requests)
                    foreach (KeyValuePair<ushort, Dbase> r in Requests)
                        if (r.Key == id)
                            args = r.Value ?? new Dbase();
                return args != null;
            });
            Net.Run(0.2);
            return args;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            GameSession.Instance.Dispose();
            DlgMgr.Instance.Destroy();
            Net.Dispose();
            PlayerPrefs.DeleteAll();
            Application.persistentDataPath = savedPath;
            Directory.Delete(dir, true);
        }
    }
}
