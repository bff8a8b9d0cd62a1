/*
 * Tests the notice list and notice info dialogs for a player whose notice part holds one entry, n7
 * with id 7, flagged as read or unread. Each test instance points NoticeHelper.LogFileDir at a
 * fresh temp folder. Dispose deletes that folder and restores the old path, so a read-notice cache
 * written by one test can't leak into another. Requests 4501 to 4505 cover fetching, claiming,
 * deleting, claiming all and deleting all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Swift.Data.Log;
using Swift.Lib;
using Tests.Shared;
using UnityEngine;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Items
{
    /// <summary>
    /// The mail list as DlgPractice opens it after 4500, with notice 7 unread and carrying 100
    /// silver; read notices are kept in a cache folder.
    /// </summary>
    [Collection("Engine")]
    public class NoticeTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this captures the shared static
        /// path before the temp folder replaces it. Dispose can then put it back.
        /// </summary>
        readonly string savedDir = NoticeHelper.LogFileDir;

        public NoticeTests()
        {
            // xUnit builds a new instance for every test, so each test gets its own folder. The
            // Engine collection keeps these tests from running in parallel while the static is
            // swapped.
            NoticeHelper.LogFileDir = Path.Combine(Path.GetTempPath(), "notice-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            // The folder only exists if something wrote to the cache, so the delete is guarded.
            if (Directory.Exists(NoticeHelper.LogFileDir))
                Directory.Delete(NoticeHelper.LogFileDir, true);
            NoticeHelper.LogFileDir = savedDir;
        }

        static Dbase Entry(bool read, bool got)
        {
            // isR and isG carry the read and claimed flags that the tests vary. rT is set to the
            // current time.
            return new Dbase("n7", new Dbase("token", "n7", "id", 7, "isR", read, "isG", got, "rT", Swift.TimeUtil.GetTime(), "duration", 24.0));
        }

        static Client Login(bool read)
        {
            return Screens.Login("notice", Entry(read, false));
        }

        internal static void PutScreens()
        {
            // The list item starts inactive and has separate read and unread variants, each with
            // its own Limit and Title texts.
            GameObject item = Off(D("goItem", typeof(NoticeItemCtrl), typeof(UnityEngine.UI.Button), N("goRead", T("Limit"), T("Title")), N("goUnread", T("Limit"), T("Title")), N("goGift")));
            Put("NoticeListDlg", D("NoticeListDlg", typeof(NoticeListDlg), T("txtNum"), T("txtEmpty"), N("tfContent"), item, B("btnBack"), B("btnGet"), B("btnDelete")));
            Put("NoticeInfoDlg", D("NoticeInfoDlg", typeof(NoticeInfoDlg), T("txtTitle"), T("txtTime"), T("txtHaveReward"), B("btnBack"), B("btnGet"), B("btnDelete"), B("btnGo"),
                N("tfContainer"), N("tfMask"), Off(N("goMask")), N("goBonus"), N("goContent", N("text", typeof(HyperlinkText))), N("goContentNB", N("text", typeof(HyperlinkText)))));
        }

        static void Open()
        {
            PutScreens();
            DlgMgr.Instance.ShowDlg("NoticeListDlg").GetComponent<NoticeListDlg>().SetData();
        }

        static void TapNotice()
        {
            GameObject list = DlgMgr.Instance.FindDlg("NoticeListDlg");
            // Invokes the Button on the first NoticeItemCtrl, which is the single notice this
            // player has.
            Get<Transform>(list, "tfContent").GetComponentInChildren<NoticeItemCtrl>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        static Dbase Notice(string title = "Gift")
        {
            // The notice body that a 4501 reply or the cache supplies: 100 of reward type 3, with
            // the title as the only part the tests vary.
            return new Dbase("id", 7, "title", title, "content", "For you", "reward_type", "3", "reward_result_id", "0", "reward_count", "100");
        }

        [Fact]
        public void ANoticeIsReadAndItsAttachmentClaimed()
        {
            using (Client g = Login(false))
            {
                Open();
                Assert.Equal("1", Get<UnityEngine.UI.Text>(DlgMgr.Instance.FindDlg("NoticeListDlg"), "txtNum").text);
                g.Reply = (id, a) => Notice();
                TapNotice();
                Assert.Equal(7, g.Sent(4501).QueryInt("id"));
                GameObject info = DlgMgr.Instance.FindDlg("NoticeInfoDlg");
                Assert.Equal("Gift", Get<UnityEngine.UI.Text>(info, "txtTitle").text);
                // Opening an unread notice is expected to store it in the cache, which
                // HaveWritten(7) checks.
                Assert.True(NoticeHelper.HaveWritten(7));

                // The claim reply marks n7 as both read and claimed, after which btnDelete shows
                // and btnGet hides.
                g.Reply = (id, a) => Client.Update("notice", Entry(true, true));
                Click(info, "btnGet");
                Assert.Equal(7, g.Sent(4502).QueryInt("id"));
                Assert.NotNull(g.Tip);
                Assert.True(Get<UnityEngine.UI.Button>(info, "btnDelete").gameObject.activeSelf);
                Assert.False(Get<UnityEngine.UI.Button>(info, "btnGet").gameObject.activeSelf);
            }
        }

        [Fact]
        public void AReadNoticeOpensFromTheCacheAndIsDeleted()
        {
            using (Client g = Login(true))
            {
                Open();
                // Writing the notice into the cache before the tap lets the read notice open
                // without a 4501 request. The quoted title checks that the text survives the round
                // trip through the cache.
                NoticeHelper.WriteNotice(Notice("Say \"hi\""));
                TapNotice();
                Assert.Equal(0, Screens.Count(g, 4501));
                GameObject info = DlgMgr.Instance.FindDlg("NoticeInfoDlg");
                Assert.Equal("Say \"hi\"", Get<UnityEngine.UI.Text>(info, "txtTitle").text);

                Click(info, "btnDelete");
                Assert.Equal(7, g.Sent(4503).QueryInt("id"));
                Assert.False(info.activeSelf);
            }
        }

        [Fact]
        public void AllAttachmentsAreClaimedAndAllNoticesDeleted()
        {
            using (Client g = Login(true))
            {
                Open();
                GameObject list = DlgMgr.Instance.FindDlg("NoticeListDlg");
                g.Reply = (id, a) => new Dbase("bonusLst", new List<Dbase> { new Dbase("type", 3, "num", 100) });
                Click(list, "btnGet");
                g.Sent(4504);
                // The tip must equal the text bnRewardHelper builds for the same one-item reward
                // list.
                Assert.Equal(DraroTia.Business.bnRewardHelper.GetRewardStr(new List<Dbase> { new Dbase("type", 3, "num", 100) }), g.Tip);

                // Setting n7 to null removes the only notice, so the list is expected to show its
                // empty text.
                g.Reply = (id, a) => Client.Update("notice", new Dbase("n7", null));
                Click(list, "btnDelete");
                g.Sent(4505);
                Assert.True(Get<UnityEngine.UI.Text>(list, "txtEmpty").gameObject.activeSelf);
            }
        }
    }
}
