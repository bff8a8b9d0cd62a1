/*
 * Shows RankingDlg against a stubbed server and follows a ranked row into the other player's hero
 * screen and a duel. The dialog asks CMD_RANKLIST_GET for a list type and count, fills RankLst a
 * frame later from the reply's lst, and shows myrank. Tapping a row asks CMD_PLAYERINFO_GET by its
 * guid, and the hero screen's fight button sends request 3751, whose reply gives the opponent's
 * stats. The second test switches tabs and checks the text shown for a rank past
 * GlobalConst.rankAllNum.
 */
using System.Collections.Generic;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>PVP: the ranking lists players, a row shows one, and challenging him plays a duel.</summary>
    [Collection("Engine")]
    public class RankingTests
    {
        /// <summary>
        /// RankItem is a child template inside the dialog; the three toggles are the list tabs,
        /// with Tab2 asking for RankListType.PassedCells.
        /// </summary>
        internal static void PutScreens()
        {
            Put("RankingDlg", D("RankingDlg", D("RankItem", Texts("txtRank", "txtName", "txtScore"), typeof(Image), typeof(Button)), N("RankLst"), Texts("txtMyRank"), Buttons("BackBtn"),
                N("Tab0", typeof(Toggle)), N("Tab1", typeof(Toggle)), N("Tab2", typeof(Toggle)), typeof(RankingDlg)));
        }

        static GameObject Ranking()
        {
            PutScreens();
            return DlgMgr.Instance.ShowDlg("RankingDlg");
        }

        /// <summary>
        /// Two fixed rows, Wu with 900 then Li with 700, and the player's own rank as given.
        /// </summary>
        static Dbase Rows(int myRank)
        {
            return new Dbase("lst", new[] { new Dbase("guid", "g1", "name", "Wu", "score", 900), new Dbase("guid", "g2", "name", "Li", "score", 700) }, "myrank", myRank);
        }

        [Fact]
        public void RankedPlayerIsShownAndChallenged()
        {
            using (Client g = StageTests.Fighter())
            {
                // The hero screen's parts go into a list because its slots tf1 to tf8 are made in
                // a loop; the list is then turned into the array D takes.
                var parts = new List<object> { Texts("txtNeili", "txtName", "txtAge", "txtForce", "txtSC1", "txtSC2", "txtNlExp", "txtQixue", "txtGongji", "txtFangyu", "txtXiangong", "txtBing", "txtDian", "txtHuo") };
                for (int i = 1; i <= 8; i++)
                    parts.Add(N("tf" + i));
                parts.AddRange(new object[] { N("tfS1"), N("tfS2"), N("tfS3"), N("imgHero", typeof(Image)), N("imgCombol1", typeof(Image)), N("imgCombol2", typeof(Image)), Buttons("btnFight", "btnBack"), typeof(DlgOtherHeroInfo) });
                Put("DlgOtherHeroInfo", D("DlgOtherHeroInfo", parts.ToArray()));
                g.Reply = (id, args) =>
                    id == MsgID.CMD_RANKLIST_GET ? Rows(3) :
                    id == MsgID.CMD_PLAYERINFO_GET ? new Dbase("guid", "g2", "name", "Li", "age", 20, "nl", 1) :
                    id == 3751 ? new Dbase("id", 1001, "name", "Li", "hp", 10, "atk", 1, "dfd", 1, "quick", 1, "nlid", 1, "nl", 1) : null;

                GameObject dlg = Ranking();
                // Opening the All list sends its request at once, before any frame runs.
                dlg.GetComponent<RankingDlg>().SetData(RankListType.All);
                Dbase asked = g.Sent(MsgID.CMD_RANKLIST_GET);
                Assert.Equal(RankListType.All, asked.QueryInt("type"));
                Assert.Equal(GlobalConst.rankNum, asked.QueryInt("num"));
                // The rows appear only after a frame, so RankLst's child count is read after
                // Engine.Frame.
                Engine.Frame();
                Transform rows = Get<Transform>(dlg, "RankLst");
                Assert.Equal(2, rows.childCount);
                Assert.Equal("3", Get<Text>(dlg, "txtMyRank").text);
                GameObject second = rows.GetChild(1).gameObject;
                // The rank text is the row index plus one: the second row, index 1, shows 2.
                Assert.Equal("2", Get<Text>(second, "txtRank").text);

                second.GetComponent<Button>().onClick.Invoke();
                Assert.Equal("g2", g.Sent(MsgID.CMD_PLAYERINFO_GET).QueryString("guid"));
                GameObject other = DlgMgr.Instance.FindDlg("DlgOtherHeroInfo");
                Assert.Equal("Li", Get<Text>(other, "txtName").text);

                Click(other, "btnFight");
                Dbase fight = g.Sent(3751);
                Assert.Equal("g2", fight.QueryString("guid"));
                Assert.Equal(1, fight.QueryInt("type"));
                // The duel is computed here, played back by the battle screen, and summed up.
                Assert.False(DlgMgr.Instance.FindDlg("BattleDlg").activeSelf);
                Assert.True(DlgMgr.Instance.FindDlg("SummaryDlg").activeSelf);
            }
        }

        [Fact]
        public void TabAsksItsListAndPlacesPastTheKeptRanksAreUnranked()
        {
            using (Client g = StageTests.Fighter())
            {
                // Rank rankAllNum + 1 is one past the kept ranks, so txtMyRank shows the unranked
                // text instead of a number.
                g.Reply = (id, args) => id == MsgID.CMD_RANKLIST_GET ? Rows(GlobalConst.rankAllNum + 1) : null;
                GameObject dlg = Ranking();
                Get<Toggle>(dlg, "Tab2").isOn = true;
                Assert.Equal(RankListType.PassedCells, g.Sent(MsgID.CMD_RANKLIST_GET).QueryInt("type"));
                Assert.Equal("未上榜", Get<Text>(dlg, "txtMyRank").text);
            }
        }
    }
}
