/*
 * Explores story grid 10104 with DlgConversation placed and only request 3750 answered, with a
 * 100-money bonus. Four taps on the background read the conversation through. After that, exactly
 * one 3750 request carries stage 6201, the special type and the cell id, the dialog hides, and the
 * bonus list shows one row.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>A story grid: its conversation is read through, the stage is passed as a special one and its bonus shown.</summary>
    [Collection("Engine")]
    public class ConversationTests
    {
        [Fact]
        public void ReadConversationPassesItsStage()
        {
            using (Client g = StageTests.Fighter())
            {
                Put("DlgConversation", D("DlgConversation", Texts("desc", "next"), N("nexthint"), Buttons("bg"), typeof(DlgConversation)));
                g.Reply = (id, args) => id == 3750 ? new Dbase("bonusLst", new[] { new Dbase("type", BonusType.Money, "num", 100, "para", 0) }) : null;

                ExploreMgr.Instance.ExploreCell(10104);
                GameObject dlg = DlgMgr.Instance.FindDlg("DlgConversation");
                // The first tap moves past the opening line, so the text checked after it is the
                // conversation's second line.
                Click(dlg, "bg");
                Assert.Equal("Tap the map to travel", Get<Text>(dlg, "desc").text);
                Click(dlg, "bg");
                Click(dlg, "bg");
                Click(dlg, "bg");

                Dbase sent = g.Sent(3750);
                Assert.Single(g.Requests.FindAll(r => r.Key == 3750));
                Assert.Equal(6201, sent.QueryInt("stage"));
                Assert.Equal(StageType.Special, sent.QueryInt("type"));
                Assert.Equal(10104, sent.QueryInt("cid"));
                Assert.False(dlg.activeSelf);
                Assert.Equal(1, Get<Transform>(DlgMgr.Instance.FindDlg("BonusDlg"), "Lst").childCount);
            }
        }
    }
}
