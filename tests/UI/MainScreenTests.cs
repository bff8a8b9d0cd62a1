using Swift.Lib;
using UnityEngine;
using Xunit;
using static Tests.Shared.Ui;

namespace Tests.UI
{
    /// <summary>
    /// The bag (5) opens with condition 1 of the shipped tables; the hero tab (1) has no unlock row.
    /// </summary>
    [Collection("Engine")]
    public class MainScreenTests
    {
        [Fact]
        public void AnOpenTabShowsItsScreenAndALockedTabShowsItsConditionInstead()
        {
            using (MainScreen m = new MainScreen(20))
            {
                Assert.True(m.Selected("btnPractice"));
                Click(m.Dlg, "btnBag");
                Assert.False(MainScreen.Shown("PackDlg"));
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetCondInfo(1).desc, m.Game.Tip);
                Assert.True(m.Selected("btnPractice"));

                Click(m.Dlg, "btnHero");
                Assert.True(MainScreen.Shown("Hero/DlgHeroInfo"));
                Assert.Same(DlgMgr.Instance.BottomCanvas, DlgMgr.Instance.FindDlg("Hero/DlgHeroInfo").transform.parent);
                Assert.True(m.Selected("btnHero"));
                Assert.False(m.Selected("btnPractice"));
            }
        }

        [Fact]
        public void AFeatureStaysLockedUntilItsConditionIsMetThenUnlocks()
        {
            using (MainScreen m = new MainScreen(20))
            {
                Assert.True(m.Locked("btnBag"));
                Assert.False(FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgPack));

                m.Game.Give("growP", new Dbase("cond", new int[] { 0, 1 }));
                Assert.False(m.Locked("btnBag"));
                Assert.True(FuncActivateMgr.Instance.CheckFuncActive(DlgID.DlgPack));
                Click(m.Dlg, "btnBag");
                Assert.True(MainScreen.Shown("PackDlg"));
                Assert.True(m.Selected("btnBag"));
            }
        }

        [Fact]
        public void ARouteRunsItsRegisteredStepsUnlessLockedAndAnUnknownOneShowsItsError()
        {
            using (MainScreen m = new MainScreen(20))
            {
                GameObject tip = DlgMgr.Instance.ShowDlg("TipDlg");
                JumpMgr.Instance.JumpTo(DlgRoute.DlgPack);
                Assert.True(tip.activeSelf);
                Assert.False(MainScreen.Shown("PackDlg"));
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetCondInfo(1).desc, m.Game.Tip);

                JumpMgr.Instance.JumpTo(DlgRoute.DlgHero);
                Assert.False(tip.activeSelf);
                Assert.True(m.Selected("btnHero"));

                JumpMgr.Instance.JumpTo("0&9");
                Assert.Equal(LanguageMgr.Instance.GetText("JUMPMGR_26", "界面不存在或路径错误！"), m.Game.Tip);
            }
        }

        [Fact]
        public void ARedPointShowsForAnUnclaimedSignInDayAndHidesOnceItIsClaimed()
        {
            using (MainScreen m = new MainScreen(20, true))
            {
                Transform sign = DlgMgr.Instance.FindDlg("DlgPractice").transform.Find("Grid/btn304");
                Assert.True(sign.Find("redpoint").gameObject.activeSelf);
                m.Game.Give("playerP", new Dbase("sign", 1 << 1));
                Assert.False(sign.Find("redpoint").gameObject.activeSelf);
            }
        }
    }
}
