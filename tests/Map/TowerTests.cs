using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Map.Ui;

namespace Tests.Map
{
    /// <summary>The tower: a tower grid opens TowerDlg, its current row's fight plays back and is reported.</summary>
    [Collection("Engine")]
    public class TowerTests
    {
        [Fact]
        public void TowerGridFightIsReportedAndSummed()
        {
            using (Game g = StageTests.Fighter())
            {
                GameObject row = D("TowerItem", N("Pass"), N("Lock"), N("Fight"), N("BattleBtn", typeof(Image), typeof(Button), typeof(TweenScale)),
                    T("StageTxt"), N("NpcLst"), B("BonusBtn"), typeof(TowerItemCtrl));
                Put("TowerDlg", D("TowerDlg", row, N("TowerLst"), B("BackBtn"), typeof(TowerDlg)));
                ExploreMgr.Instance.ExploreCell(10103);
                Engine.Frame();
                GameObject dlg = DlgMgr.Instance.FindDlg("TowerDlg");
                Transform rows = Get<Transform>(dlg, "TowerLst");
                Assert.Equal(1, rows.childCount);
                GameObject first = rows.GetChild(0).gameObject;
                Assert.True(Get<Transform>(first, "Fight").gameObject.activeSelf);
                Assert.False(Get<Transform>(first, "Pass").gameObject.activeSelf);

                g.Reply = (id, args) => id == 3750 ? new Dbase("bonusLst", new Dbase[0]) : null;
                Click(first, "BattleBtn");
                Dbase sent = g.Sent(3750);
                Assert.Equal(6101, sent.QueryInt("stage"));
                Assert.Equal(2, sent.QueryInt("type"));
                Assert.Equal(10103, sent.QueryInt("cid"));
                Assert.True(Get<Transform>(DlgMgr.Instance.FindDlg("SummaryDlg"), "Win").gameObject.activeSelf);
            }
        }
    }
}
