using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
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
        public void ThePracticeInfoButtonShowsItsRulePageFromTheLanguageTable()
        {
            using (MainScreen m = new MainScreen(20, true))
            {
                Put("RuleDlg", D("RuleDlg", typeof(RuleDlg), T("txtContent"), B("btnClose")));
                Click(DlgMgr.Instance.FindDlg("DlgPractice"), "btnInfo");
                GameObject rule = DlgMgr.Instance.FindDlg("RuleDlg");
                Assert.Equal("How the courses feature works.", Get<Text>(rule, "txtContent").text);
                Click(rule, "btnClose");
                Assert.False(rule.activeSelf);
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

        [Fact]
        public void RegainingFocusSendsTheActivateNoticeAndLosingItDoesNot()
        {
            using (MainScreen m = new MainScreen(20))
            {
                Engine.Focus(false);
                m.Game.Net.Run(0.2);
                Assert.DoesNotContain(m.Game.Requests, r => r.Key == MsgID.CMD_CLIENT_ACTIVATE);

                Engine.Focus(true);
                Assert.Empty(m.Game.Sent(MsgID.CMD_CLIENT_ACTIVATE));
            }
        }

        [Fact]
        public void TheGrowReplyOpensTheGrowTipWithItsNumbers()
        {
            Dbase grow = new Dbase("time", 5400000L, "age", 3, "agecycle", 45, "neili", 11, "qixue", 12, "gj", 13, "fy", 14, "bq", 15, "wg", 16, "ng", 17);
            using (MainScreen m = new MainScreen(20, false, (id, args) => id == MsgID.CMD_GROW ? grow : null))
            {
                m.Game.Sent(MsgID.CMD_GROW);
                GameObject tip = DlgMgr.Instance.FindDlg("GrowTipDlg");
                Assert.True(MainScreen.Shown("GrowTipDlg"));
                Assert.Equal(DlgHelper.GetTimeDescHM_CN(5400), Get<Text>(tip, "txtTime").text);
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("GROWTIPDLG_54", "{0}年{1}天"), 3, 45), Get<Text>(tip, "txtAge").text);
                string[] ctrls = { "txtNeili", "txtQixue", "txtGongji", "txtFangyu", "txtBingqi", "txtWaigong", "txtNeigong" };
                for (int i = 0; i < ctrls.Length; i++)
                    Assert.Equal((11 + i).ToString(), Get<Text>(tip, ctrls[i]).text);

                Click(tip, "btnOK");
                Assert.False(MainScreen.Shown("GrowTipDlg"));
                Assert.True(m.Selected("btnPractice"));
            }
        }

        [Fact]
        public void AnEmptyGrowReplyShowsNoTip()
        {
            using (MainScreen m = new MainScreen(20))
            {
                m.Game.Sent(MsgID.CMD_GROW);
                Assert.False(MainScreen.Shown("GrowTipDlg"));
                Assert.Null(m.Game.Tip);
            }
        }

        [Fact]
        public void TheInitialQuizResumesAtTheFirstOpenQuestionSendsEachAnswerAfterItsFeedbackAndClosesAfterTheLast()
        {
            using (MainScreen m = new MainScreen(20))
            {
                m.Game.Give("growP", new Dbase("ic", new[] { 1, -1, -1 }));
                Put("InitialDlg", D("InitialDlg", typeof(InitialDlg), Off(N("tip")), Question("Q1"), Question("Q2"), Question("Q3"), Feedback("FB1"), Feedback("FB2"), Feedback("FB3")));
                GameObject quiz = DlgMgr.Instance.ShowDlg("InitialDlg", DlgGroup.Top);
                Engine.Frame();
                Assert.False(Get<Transform>(quiz, "Q1").gameObject.activeSelf);
                Assert.True(Get<Transform>(quiz, "Q2").gameObject.activeSelf);

                Tap(Get<Transform>(quiz, "Q2").Find("option3/answer").gameObject);
                Assert.False(Get<Transform>(quiz, "Q2").gameObject.activeSelf);
                Assert.True(Get<Transform>(quiz, "FB2").Find("option3").gameObject.activeInHierarchy);
                Assert.True(Get<Transform>(quiz, "tip").gameObject.activeSelf);
                Engine.Frame(4f);
                Dbase sent = m.Game.Sent(MsgID.CMD_INIT_CHOICE);
                Assert.Equal(1, sent.QueryInt("index"));
                Assert.Equal(2, sent.QueryInt("answer"));
                Assert.False(Get<Transform>(quiz, "tip").gameObject.activeSelf);
                Assert.True(Get<Transform>(quiz, "Q3").gameObject.activeSelf);

                m.Game.Requests.Clear();
                Tap(Get<Transform>(quiz, "Q3").Find("option1/answer").gameObject);
                Engine.Frame(4f);
                sent = m.Game.Sent(MsgID.CMD_INIT_CHOICE);
                Assert.Equal(2, sent.QueryInt("index"));
                Assert.Equal(0, sent.QueryInt("answer"));
                Assert.False(quiz.activeSelf);
            }
        }

        static GameObject Question(string name)
        {
            return N(name, N("option1", T("answer")), N("option2", T("answer")), N("option3", T("answer")));
        }

        static GameObject Feedback(string name)
        {
            return Off(N(name, Off(N("option1")), Off(N("option2")), Off(N("option3"))));
        }
    }
}
