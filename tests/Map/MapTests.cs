using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Tests.Shared;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.Map
{
    /// <summary>The map: the fight tab's grid map shows the cells' states and an open cell is explored by its category.</summary>
    [Collection("Engine")]
    public class MapTests
    {
        /// <summary>
        /// A new player, in section 101 of chapter 1 as the server starts one, whose cell progress
        /// is the given one.
        /// </summary>
        static Client Explorer(Dbase cells)
        {
            Client g = StageTests.Fighter();
            g.Give("playerP", new Dbase("cls", cells));
            Screens.StageView();
            return g;
        }

        internal static void PutScreens()
        {
            GameObject cell = D("goGMItem", N("imgIcon", typeof(Image)), N("imgBg", typeof(Image)), Texts("txtSign", "txtName", "txtTip"), typeof(Image), typeof(Button), typeof(GridCell));
            Put("MapDlg", D("MapDlg", Texts("txtTitle", "txtProgress", "txtGold", "txtMoney", "txtCard", "txtGongfa", "txtTrialTip", "txtTowerTip"),
                N("goSectionMap"), N("goGridMap"), N("goSectionContent"), N("goGridContent"), N("goSMBigItem"), N("goSMSmallItem"), cell,
                Buttons("btnEnter", "btnGet", "btnInfo"), typeof(MapDlg)));
        }

        static string StageShown()
        {
            GameObject view = DlgMgr.Instance.FindDlg("StageViewDlg");
            return view == null || !view.activeSelf ? null : Get<Text>(view, "NameTxt").text;
        }

        [Fact]
        public void OpenGridOfTheMapOpensItsStage()
        {
            // A section just entered: each of its cells holds 1, none of its levels played; a passed cell would hold 0.
            using (Client g = Explorer(new Dbase("10101", 1, "10102", 1, "10103", 1, "10104", 1, "10105", 1)))
            {
                PutScreens();
                // As MainDlg's fight tab opens it.
                GameObject map = DlgMgr.Instance.ShowDlg("MapDlg", DlgGroup.Bottom);
                map.GetComponent<MapDlg>().SetData(-1, -1);

                Transform grids = Get<Transform>(map, "goGridContent");
                Assert.Equal(global::Game.Config.ConfigHelper.GetCellsListBySectID(101).Count, grids.childCount);
                Assert.Equal("Village", Get<Text>(grids.GetChild(0).gameObject, "txtName").text);
                // The bridge is locked until the village is cleared: drawn locked, and a tap neither opens it nor tells it passed.
                GameObject bridge = grids.GetChild(1).gameObject;
                Color locked;
                ColorUtility.TryParseHtmlString("#292C42", out locked);
                Assert.Equal(locked, Get<Image>(bridge, "imgBg").color);
                bridge.GetComponent<Button>().onClick.Invoke();
                Assert.Null(StageShown());
                Assert.Null(g.Tip);
                grids.GetChild(0).GetComponent<Button>().onClick.Invoke();
                Assert.Equal("Village Road", StageShown());
            }
        }

        [Fact]
        public void CellProgressDecidesTheStageExplored()
        {
            // A cell holding its last cleared level opens the next one; a passed cell (0) and an
            // unknown level only tell the player.
            using (Client g = Explorer(new Dbase("10101", 6001)))
            {
                ExploreMgr.Instance.MainLine(10101, "6001&6002");
                Assert.Equal("Old Bridge", StageShown());
            }
            using (Client g = Explorer(new Dbase("10101", 0)))
            {
                ExploreMgr.Instance.ExploreCell(10101);
                Assert.Null(StageShown());
                Assert.Equal("该关卡已经通过！", g.Tip);
            }
            using (Client g = Explorer(new Dbase("10101", 6002)))
            {
                ExploreMgr.Instance.ExploreCell(10101);
                Assert.Null(StageShown());
                Assert.Equal("关卡进度信息错误！", g.Tip);
            }
        }
    }
}
