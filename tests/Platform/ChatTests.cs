/*
 * Drives ChatMgr and the chat dialog components inside a logged-in Client. The constructor sets
 * the reply handler, starts a fresh ChatMgr and puts the two chat windows in place. The handler
 * turns each CMD_CHAT into a CMD_CHAT_BROADCAST push carrying the player's own name and the sent
 * text, and answers CMD_CHAT_OLDMSG with the history list. Tests push broadcasts, pump until
 * ChatMgr's message count reaches the expected number, then compare rows read out of a window.
 * Dispose destroys and replaces the ChatMgr singleton, so messages from one test never reach the
 * next.
 */
using System;
using System.Collections.Generic;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Platform
{
    /// <summary>
    /// Chat in a logged-in game: the server answers a sent message by pushing it to every player,
    /// as a chat server does, and serves the old messages.
    /// </summary>
    [Collection("Engine")]
    public class ChatTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Client and history.
        /// </summary>
        readonly Client game = new Client();
        /// <summary>
        /// Tests fill this list before fetching; the reply copies it into an array when the request
        /// comes in.
        /// </summary>
        readonly List<Dbase> history = new List<Dbase>();

        public ChatTests()
        {
            game.Reply = (id, args) =>
            {
                // The echo carries the logged-in player's name, which is why a sent message later
                // shows as a MyItem row.
                if (id == MsgID.CMD_CHAT)
                    game.Net.Server.Push(MsgID.CMD_CHAT_BROADCAST, new Dbase("name", game.Player.Profile.Name, "msg", args.QueryString("msg")));
                if (id == MsgID.CMD_CHAT_OLDMSG)
                    return new Dbase("msglist", history.ToArray());
                return null;
            };
            ChatMgr.Instance = new ChatMgr();
            // As DlgLogin does once the login is through.
            ChatMgr.Instance.Init();
            PutScreens();
        }

        internal static void PutScreens()
        {
            // Both names get a window with a ChatBigDlg component.
            Ui.Put("ChatDlg", Window<ChatBigDlg>("ChatDlg"));
            Ui.Put("ChatBigWnd", Window<ChatBigDlg>("ChatBigWnd"));
        }

        public void Dispose()
        {
            ChatMgr.Instance.Destroy();
            ChatMgr.Instance = new ChatMgr();
            game.Dispose();
        }

        static GameObject Row(string name)
        {
            // Each row template holds the NameTxt and InfoTxt texts that Rows reads back.
            return Ui.Off(Ui.N(name, Ui.T("NameTxt"), Ui.T("InfoTxt")));
        }

        static GameObject Window<T>(string name, params object[] more) where T : Component
        {
            // Every window has the same base parts; a caller can add parts through "more", as the
            // small strip does with its buttons.
            var parts = new List<object> { Ui.N("Content"), Ui.B("btnSend"), Ui.N("InputBox", typeof(InputField)), Row("MyItem"), Row("OtherItem"), Ui.N("scrollrect", typeof(ScrollRect)) };
            parts.AddRange(more);
            GameObject go = Ui.D(name, parts.ToArray());
            go.AddComponent<T>();
            return go;
        }

        /// <summary>The rows shown in a chat window, top to bottom: the row's kind, name and text.</summary>
        static List<string> Rows(GameObject window)
        {
            var rows = new List<string>();
            foreach (Transform row in Ui.Get<Transform>(window, "Content"))
                rows.Add(row.name.Replace("(Clone)", "") + " " + row.Find("NameTxt").GetComponent<Text>().text + ": " + row.Find("InfoTxt").GetComponent<Text>().text);
            return rows;
        }

        /// <summary>
        /// Push sends a broadcast as if from another player, without any request from this client.
        /// </summary>
        void Push(string name, string msg)
        {
            game.Net.Server.Push(MsgID.CMD_CHAT_BROADCAST, new Dbase("name", name, "msg", msg));
        }

        [Fact]
        public void ASentMessageComesBackAndIsDrawnAsTheSendersOwn()
        {
            // As MainDlg's chat tab opens it.
            GameObject chat = DlgMgr.Instance.ShowDlg("ChatDlg", DlgGroup.Bottom, null);
            chat.GetComponent<ChatBigDlg>().ShowData();
            Push("Wang", "hello");
            // The pushed message is awaited before sending, so Wang's row is fixed as the first
            // one.
            game.Net.Pump(() => ChatMgr.Instance.GetMsgCount() == 1);

            InputField input = Ui.Get<InputField>(chat, "InputBox");
            input.text = "hi all";
            Ui.Click(chat, "btnSend");
            // The input box is emptied once the message is sent.
            Assert.Equal("", input.text);
            Assert.Equal("hi all", game.Sent(MsgID.CMD_CHAT).QueryString("msg"));
            game.Net.Pump(() => ChatMgr.Instance.GetMsgCount() == 2);
            // The window gets a tenth of a second of frames after the count reaches 2, before its
            // rows are read.
            game.Net.Run(0.1);

            string me = game.Player.Profile.Name;
            Assert.Equal(new[] { "OtherItem Wang: hello", "MyItem " + me + ": hi all" }, Rows(chat));
        }

        [Fact]
        public void TheOldMessagesAreFetchedIntoTheList()
        {
            history.Add(new Dbase("name", "A", "msg", "1"));
            history.Add(new Dbase("name", "B", "msg", "2"));

            ChatMgr.Instance.GetOldMsg();
            game.Sent(MsgID.CMD_CHAT_OLDMSG);

            // GetMsg lists the newest message first, so the history A then B comes back as B, A.
            Assert.Equal(new[] { "B", "A" }, ChatMgr.Instance.GetMsg(5).ConvertAll(m => m.name));
        }

        [Fact]
        public void PastFiftyMessagesTheTwentyOldestAreDropped()
        {
            // After 51 pushes the count passes 50, messages 1 to 20 are dropped, and 21 to 51
            // remain: 31 messages.
            for (int i = 1; i <= 51; i++)
                Push("P", i.ToString());
            // The wait lasts until the newest message is "51", so every push has been handled.
            game.Net.Pump(() => ChatMgr.Instance.GetMsg(1).Count == 1 && ChatMgr.Instance.GetMsg(1)[0].msg == "51");

            Assert.Equal(31, ChatMgr.Instance.GetMsgCount());
            List<ChatData> all = ChatMgr.Instance.GetMsg(100);
            // The last entry is the oldest message kept, which is "21".
            Assert.Equal("21", all[all.Count - 1].msg);
        }

        [Fact]
        public void TheSmallStripShowsTheLatestTwoAndOpensTheFullWindow()
        {
            GameObject strip = Window<ChatSmallDlg>("ChatSmallDlg", Ui.B("OutBtn"), Ui.B("InBtn"), Ui.B("ChatBtn"));
            Ui.Get<Button>(strip, "ChatBtn").gameObject.AddComponent<TweenPosition>();
            strip.SetActive(true);
            foreach (string msg in new[] { "a", "b", "c" })
                Push("Wang", msg);
            game.Net.Pump(() => ChatMgr.Instance.GetMsgCount() == 3);
            game.Net.Run(0.1);

            // Of the three messages the strip shows only b and c, the older of the two on top.
            Assert.Equal(new[] { "OtherItem Wang: b", "OtherItem Wang: c" }, Rows(strip));
            Ui.Click(strip, "ChatBtn");
            GameObject big = DlgMgr.Instance.FindDlg("ChatBigWnd");
            Assert.True(big.activeSelf);
            game.Net.Run(0.1);
            // The full window lists all three messages.
            Assert.Equal(3, Rows(big).Count);
        }
    }
}
