/*
 * Covers claiming goal 1 from the goal list and from the target brief control, and opening the
 * progress dialog for a goal still under way. Open sets the goal's state s in growP's eplist. The
 * tests use 2 for a done goal and 1 for one under way, and a reply setting 3 takes it off the
 * list. Each claim sends CMD_EXPECT_RECEIVE with id 1, and the Client records the resulting tip
 * text.
 */
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Practice
{
    /// <summary>
    /// Goal 1 of the shipped tables: rewards 7001 (100 silver and an item), finished by condition
    /// group 2.
    /// </summary>
    [Collection("Engine")]
    public class ExpectTests
    {
        internal static void PutScreens()
        {
            Put("ExpectDlg", D("ExpectDlg", typeof(ExpectDlg), N("tfList"), D("goItem", typeof(ExpectItem), typeof(Image), typeof(Button), T("txtName"), T("txtDesc"),
                B("btnReceive"), N("goTime"), T("txtTime")), T("txtExpect"), B("btnClose")));
            Put("Ctrl/TargetBrief", D("TargetBrief", typeof(TargetItemCtrl), T("txtTip"), T("txtComplete"), T("txtProgress"), N("sldProgress", typeof(Slider)),
                B("btnReceive"), N("goCompleteBG")));
            Put("TargetInfoDlg", D("TargetInfoDlg", typeof(TargetInfoDlg), T("txtDesc"), T("txtProgress"), T("txtFinalExpect"), N("sldProgress", typeof(Slider)),
                N("tfBonusLst"), B("btnGo"), B("btnBack")));
            // Also registers the bonus prefab; TargetInfoDlg's reward list ends up with two
            // entries from it.
            Prefabs.Bonus();
        }

        static Client Open(int state)
        {
            Client g = new Client();
            PutScreens();
            g.Give("playerP", new Dbase("age", 10));
            g.Give("growP", new Dbase("eplist", new Dbase("1", new Dbase("s", state))));
            return g;
        }

        static GameObject Brief()
        {
            // The brief is loaded as a control with no parent instead of being shown as a dialog.
            return DlgMgr.Instance.LoadDlg("Ctrl/TargetBrief", null);
        }

        [Fact]
        public void ADoneGoalIsClaimedFromTheGoalList()
        {
            using (Client g = Open(2))
            {
                // The reply moves the goal to state 3, after which the list has no row for it.
                g.Reply = (id, a) => Client.Update("growP", new Dbase("eplist", new Dbase("1", new Dbase("s", 3))));
                GameObject dlg = DlgMgr.Instance.ShowDlg("ExpectDlg");
                dlg.GetComponent<ExpectDlg>().SetData();
                Transform list = Get<Transform>(dlg, "tfList");
                Click(list.GetComponentInChildren<ExpectItem>().gameObject, "btnReceive");

                Assert.Equal(1, g.Sent(MsgID.CMD_EXPECT_RECEIVE).QueryInt("id"));
                Assert.Null(list.GetComponentInChildren<ExpectItem>());
                // The tip is the reward text built from reward 7001.
                Assert.Equal(DraroTia.Business.bnRewardHelper.GetRewardStr(DraroTia.Business.bnRewardHelper.GetRewards(7001)), g.Tip);
            }
        }

        [Fact]
        public void TheTargetBriefClaimsByTheRepliesVerdict()
        {
            using (Client g = Open(2))
            {
                // CommonError makes the reply a failure; its message becomes the tip instead of
                // the reward text.
                g.Reply = (id, a) => RpcResponseUtil.CommonError("expired");
                GameObject brief = Brief();
                Assert.True(Get<Text>(brief, "txtComplete").gameObject.activeSelf);
                Click(brief, "btnReceive");
                Assert.Equal(1, g.Sent(MsgID.CMD_EXPECT_RECEIVE).QueryInt("id"));
                Assert.Equal("expired", g.Tip);

                // Cleared so the next Sent check sees only the second click's request.
                g.Requests.Clear();
                // A null reply counts as success, so the reward text is shown.
                g.Reply = (id, a) => null;
                Click(brief, "btnReceive");
                g.Sent(MsgID.CMD_EXPECT_RECEIVE);
                Assert.Equal(DraroTia.Business.bnRewardHelper.GetRewardStr(DraroTia.Business.bnRewardHelper.GetRewards(7001)), g.Tip);
            }
        }

        [Fact]
        public void AGoalUnderWayOpensItsProgressAndRewards()
        {
            using (Client g = Open(1))
            {
                // For a goal under way the brief's button opens the info dialog without sending
                // anything, which the empty request list confirms.
                Click(Brief(), "btnReceive");
                GameObject info = DlgMgr.Instance.FindDlg("TargetInfoDlg");
                Assert.Equal("10/6001", Get<Text>(info, "txtProgress").text);
                // Two reward rows, the silver and the item of reward 7001.
                Assert.Equal(2, Get<Transform>(info, "tfBonusLst").childCount);
                Assert.Empty(g.Requests);
            }
        }
    }
}
