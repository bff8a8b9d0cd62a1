/*
 * Places TowerDlg with a TowerItem row template and opens it two ways: by exploring tower grid
 * 10103 directly, and by tapping the tower button of a hand-built DlgJianghu hub. The list is
 * filled a frame after opening, with one row for the tower's only floor. A row shows Fight while
 * its floor is open and Pass once playerP's tstage reaches it. Fighting the open row sends request
 * 3750 with stage 6101, type 2 and the cell.
 */
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>The tower: a tower grid opens TowerDlg, its current row's fight plays back and is reported.</summary>
    [Collection("Engine")]
    public class TowerTests
    {
        static void Tower()
        {
            // The row template that TowerLst's rows are built from.
            GameObject row = D("TowerItem", N("Pass"), N("Lock"), N("Fight"), N("BattleBtn", typeof(Image), typeof(Button), typeof(TweenScale)),
                Texts("StageTxt"), N("NpcLst"), Buttons("BonusBtn"), typeof(TowerItemCtrl));
            Put("TowerDlg", D("TowerDlg", row, N("TowerLst"), Buttons("BackBtn"), typeof(TowerDlg)));
        }

        [Fact]
        public void TowerGridFightIsReportedAndSummed()
        {
            using (Client g = StageTests.Fighter())
            {
                Tower();
                ExploreMgr.Instance.ExploreCell(10103);
                // Rows are built on a frame, so TowerLst is read after Engine.Frame.
                Engine.Frame();
                GameObject dlg = DlgMgr.Instance.FindDlg("TowerDlg");
                Transform rows = Get<Transform>(dlg, "TowerLst");
                Assert.Equal(1, rows.childCount);
                GameObject first = rows.GetChild(0).gameObject;
                Assert.True(Get<Transform>(first, "Fight").gameObject.activeSelf);
                Assert.False(Get<Transform>(first, "Pass").gameObject.activeSelf);

                // Only request 3750 is answered, and its bonus list is empty.
                g.Reply = (id, args) => id == 3750 ? new Dbase("bonusLst", new Dbase[0]) : null;
                Click(first, "BattleBtn");
                Dbase sent = g.Sent(3750);
                Assert.Equal(6101, sent.QueryInt("stage"));
                Assert.Equal(2, sent.QueryInt("type"));
                Assert.Equal(10103, sent.QueryInt("cid"));
                Assert.True(Get<Transform>(DlgMgr.Instance.FindDlg("SummaryDlg"), "Win").gameObject.activeSelf);
            }
        }
    
        [Fact]
        public void HubOpensTheTowerAtThePassedFloorOnceUnlocked()
        {
            using (Client g = StageTests.Fighter())
            {
                Tower();
                // Each hub button gets a redpoint child before DlgJianghu is added. Its button
                // fields are assigned by hand, because a component added at run time has no
                // serialized references.
                GameObject hub = N("DlgJianghu", Buttons("btnTower", "btnTrain"));
                foreach (Transform b in hub.transform)
                    N("redpoint").transform.SetParent(b, false);
                DlgJianghu jianghu = hub.AddComponent<DlgJianghu>();
                jianghu.btnTower = hub.transform.Find("btnTower").GetComponent<Button>();
                jianghu.btnTrain = hub.transform.Find("btnTrain").GetComponent<Button>();
                Put("DlgJianghu", hub);
                hub = DlgMgr.Instance.ShowDlg("DlgJianghu");

                // The fresh fighter has no mstage, so the tower is still locked: no TowerDlg
                // opens, and only a tip is set.
                hub.GetComponent<DlgJianghu>().btnTower.onClick.Invoke();
                Assert.Null(DlgMgr.Instance.FindDlg("TowerDlg"));
                Assert.NotNull(g.Tip);

                // The tower's only floor passed: its row shows passed, with no fight.
                g.Give("playerP", new Dbase("mstage", GlobalConst.ForceShowUnlock, "tstage", 6101));
                hub.GetComponent<DlgJianghu>().btnTower.onClick.Invoke();
                Engine.Frame();
                Transform row = Get<Transform>(DlgMgr.Instance.FindDlg("TowerDlg"), "TowerLst").GetChild(0);
                Assert.True(Get<Transform>(row.gameObject, "Pass").gameObject.activeSelf);
                Assert.False(Get<Transform>(row.gameObject, "Fight").gameObject.activeSelf);
            }
        }
    }
}
