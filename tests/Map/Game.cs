using System;
using System.Collections.Generic;
using System.IO;
using Swift.Lib;
using Tests.Net;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Map
{
    /// <summary>
    /// A logged-in game for the map and combat screens: the scene's StartUp, the
    /// stand-in server on a loopback port, a player made by the project's own login, and the game
    /// requests the server gets, with their args. Reply answers a request (null: empty success).
    /// </summary>
    sealed class Game : IDisposable
    {
        readonly string savedPath = Application.persistentDataPath;
        readonly string dir = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid().ToString("N"));
        public readonly NetHarness Net;
        public readonly List<KeyValuePair<ushort, Dbase>> Requests = new List<KeyValuePair<ushort, Dbase>>();
        public Func<ushort, Dbase, Dbase> Reply = (id, args) => null;

        public Game()
        {
            Application.persistentDataPath = Directory.CreateDirectory(dir).FullName;
            Net = new NetHarness();
            // The scene's first object: it loads the tables and battle scripts and runs battle timings.
            new GameObject("StartUp").AddComponent<StartUp>();
            Net.Server.OnRequest = (id, args) =>
            {
                if (args == null || !args.ContainsKey("_p1"))
                    return null;
                Dbase a = args.QueryDbase("args");
                lock (Requests)
                    Requests.Add(new KeyValuePair<ushort, Dbase>(id, a));
                return Reply(id, a);
            };
            AsynLoginRequest login = new AsynLoginRequest("h11", "127.0.0.1", Net.Server.Port, "h11", r => { });
            login.Start();
            Net.Pump(() => login.LoginResult != AsynLoginRequest.PROCESSING);
            Assert.Equal(AsynLoginRequest.SUCC, login.LoginResult);
            new GameSession(login.CurClient);
            FuncActivateMgr.Instance.Init();
            SystemUnlockMgr.Instance.Init();
            RedPointMgr.Instance.Init();

            string[] atlases = { "Buff", "Skill", "Item", "Bonus", "HeroNum", "HeroFrame", "ComFrame", "Camp", "Rankbg", "RankIcon", "Probability", "Hero", "Npc", "Trial", "SkillTag", "Drawing", "Building" };
            object[] parts = new object[atlases.Length + 1];
            parts[0] = typeof(IconMgr);
            for (int i = 0; i < atlases.Length; i++)
                parts[i + 1] = Ui.N(atlases[i], typeof(SpriteAtlas));
            Ui.D("IconMgr", parts).SetActive(true);
            Ui.Put("NoticePopup", Ui.N("NoticePopup", typeof(Animation), Ui.N("Content", Ui.N("Bg", Ui.N("Text", typeof(Text))))));
        }

        /// <summary>The text of the last passing tip (MsgBoxMgr.ShowTipMessage), or null.</summary>
        public string Tip
        {
            get
            {
                GameObject tip = DlgMgr.Instance.FindDlg("NoticePopup");
                return tip == null ? null : tip.transform.Find("Content/Bg/Text").GetComponent<Text>().text;
            }
        }

        public DraroTia.PlayerData Player
        {
            get { return PlayerMgr.Instance.Player; }
        }

        /// <summary>Changes one part of the player as a server update does.</summary>
        public void Give(string rKey, Dbase rInfo)
        {
            Player.Refresh(new Dbase("rKey", rKey, "rInfo", rInfo));
            Player.FlushDirtyObject();
        }

        /// <summary>
        /// Runs frames until the server has had a request with this id and its reply is handled;
        /// returns the request's args.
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
            Application.logMessageReceived -= LogHelper.LogFromUnity;
            GameSession.Instance.Dispose();
            DlgMgr.Instance.Destroy();
            Net.Dispose();
            PlayerPrefs.DeleteAll();
            Application.persistentDataPath = savedPath;
            Directory.Delete(dir, true);
        }
    }
}
