using Swift.Lib;
using Swift.Server;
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
        public void ANewPlayerLogsInAndTheMainScreenStartsOnThePracticeTab()
        {
            // The constructor logs in and runs one frame, so the start-up state checked below is
            // already in place.
            using (MainScreen m = new MainScreen())
            {
                Assert.True(m.Selected("btnPractice"));
                Assert.True(MainScreen.Shown("DlgPractice"));
                // A player of age 0 meets the first guide.
                Assert.True(MainScreen.Shown("GuideDlg"));
                // Game.Errors gathers failures the client sees during the session; the login must
                // add none.
                Assert.Empty(m.Game.Errors);
            }
        }

        [Fact]
        public void ALockedTabShowsItsConditionUntilTheServerMeetsItThenOpensItsScreen()
        {
            using (MainScreen m = new MainScreen())
            {
                Assert.True(m.Locked("btnBag"));
                // Clicking a locked tab opens nothing: condition 1's description goes to the tip,
                // and the selection stays on practice.
                Click(m.Dlg, "btnBag");
                Assert.False(MainScreen.Shown("PackDlg"));
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetCondInfo(1).desc, m.Game.Tip);
                Assert.True(m.Selected("btnPractice"));

                // The lock is lifted as soon as the data arrives, with no click or frame in
                // between.
                m.Game.Give("growP", new Dbase("cond", new[] { 0, 1, 0 }));
                Assert.False(m.Locked("btnBag"));
                Click(m.Dlg, "btnBag");
                Assert.True(MainScreen.Shown("PackDlg"));
                // A tab's screen is parented to DlgMgr's bottom canvas.
                Assert.Same(DlgMgr.Instance.BottomCanvas, DlgMgr.Instance.FindDlg("PackDlg").transform.parent);
                Assert.True(m.Selected("btnBag"));
                Assert.False(m.Selected("btnPractice"));
            }
        }

        /// <summary>
        /// Once the server has met the age and stage conditions, every tab and practice-hub button
        /// of a new player opens its screen, each built as its area's tests build it.
        /// </summary>
        [Fact]
        public void EachTabAndPracticeButtonOpensItsScreen()
        {
            using (MainScreen m = new MainScreen())
            {
                // Each screen must be registered before it is clicked; PutRule covers the hub's
                // btnInfo.
                HeroScreens.Screens.Place();
                Items.ShopTests.PutScreens();
                Map.MapTests.PutScreens();
                Items.BagTests.PutScreens();
                Platform.ChatTests.PutScreens();
                Items.TentTests.PutScreens();
                Practice.NeiliTests.PutScreens();
                Practice.SkillTreeTests.PutScreens();
                Practice.GongfaTests.PutScreens();
                Items.SignTests.PutScreens();
                Items.TaskTests.PutScreens();
                Practice.ExpectTests.PutScreens();
                Practice.PlanTests.PutScreens();
                Items.RankUpTests.PutScreens();
                Map.RankingTests.PutScreens();
                Items.NoticeTests.PutScreens();
                PutRule();
                Practice.CourseTests.PutScreens();
                // Setting both the age and the stage flags opens the tabs and hub buttons that
                // stay locked under {0,1,0}.
                m.Game.Give("growP", new Dbase("cond", new[] { 0, 1, 1 }));

                // Pairs of a control name and the screen it opens, hence the step of 2; a screen
                // name can carry a path, as in "Hero/DlgHeroInfo".
                string[] tabs = { "btnHero", "Hero/DlgHeroInfo", "btnShop", "ShopDlg", "btnFight", "MapDlg", "btnBag", "PackDlg", "btnChat", "ChatDlg",
                    "btnHome", "TentDlg", "btnPractice", "DlgPractice" };
                for (int i = 0; i < tabs.Length; i += 2)
                {
                    Click(m.Dlg, tabs[i]);
                    Assert.True(MainScreen.Shown(tabs[i + 1]), tabs[i + 1]);
                }
                string[] buttons = { "btnNeiLi", "NeiliDlg", "btnZhaoShi", "SkillTree", "btnXinFa", "GongfaListDlg", "btnSign", "SignDlg", "btnGift", "TaskDlg",
                    "btnExpect", "ExpectDlg", "btnPlan", "PlanDlg", "btnCompose", "ItemRankUpDlg", "btnRanking", "RankingDlg", "btnNotice", "NoticeListDlg",
                    "btnInfo", "RuleDlg", "btnLearn", "CourseLearnDlg" };
                for (int i = 0; i < buttons.Length; i += 2)
                {
                    // Buttons are clicked on the practice hub, not on the main screen.
                    Click(DlgMgr.Instance.FindDlg("DlgPractice"), buttons[i]);
                    // The notice list waits for the server's answer.
                    m.Game.Net.Pump(() => MainScreen.Shown(buttons[i + 1]));
                    // Going back to the practice tab shows the hub again before its next button is
                    // clicked.
                    Click(m.Dlg, "btnPractice");
                }
                Assert.Empty(m.Game.Errors);
            }
        }

        /// <summary>
        /// Registers a rule page with a content text and a close button.
        /// </summary>
        static void PutRule()
        {
            Put("RuleDlg", D("RuleDlg", typeof(RuleDlg), T("txtContent"), B("btnClose")));
        }

        [Fact]
        public void ThePracticeInfoButtonShowsItsRulePageFromTheLanguageTable()
        {
            using (MainScreen m = new MainScreen())
            {
                PutRule();
                Click(DlgMgr.Instance.FindDlg("DlgPractice"), "btnInfo");
                GameObject rule = DlgMgr.Instance.FindDlg("RuleDlg");
                // The page's text comes from the language table.
                Assert.Equal("How the courses feature works.", Get<Text>(rule, "txtContent").text);
                Click(rule, "btnClose");
                Assert.False(rule.activeSelf);
            }
        }

        [Fact]
        public void ARouteRunsItsRegisteredStepsUnlessLockedAndAnUnknownOneShowsItsError()
        {
            using (MainScreen m = new MainScreen())
            {
                // A tip is opened first to show whether a jump closes it.
                GameObject tip = DlgMgr.Instance.ShowDlg("TipDlg");
                // With the bag still locked, the jump does nothing but show condition 1: the tip
                // stays open and the pack stays hidden.
                JumpMgr.Instance.JumpTo(DlgRoute.DlgPack);
                Assert.True(tip.activeSelf);
                Assert.False(MainScreen.Shown("PackDlg"));
                Assert.Equal(Game.Config.ConfigMgr.Instance.GetCondInfo(1).desc, m.Game.Tip);

                m.Game.Give("growP", new Dbase("cond", new[] { 0, 1, 0 }));
                // A jump that goes through closes the open tip and selects its tab.
                JumpMgr.Instance.JumpTo(DlgRoute.DlgHero);
                Assert.False(tip.activeSelf);
                Assert.True(m.Selected("btnHero"));

                // Routes are '&'-separated step ids. An unregistered step shows the JUMPMGR_26
                // text, and the second argument makes the expectation hold even if the key is
                // missing from the language table.
                JumpMgr.Instance.JumpTo("0&9");
                Assert.Equal(LanguageMgr.Instance.GetText("JUMPMGR_26", "界面不存在或路径错误！"), m.Game.Tip);
            }
        }

        [Fact]
        public void ARedPointShowsForAnUnclaimedSignInDayAndHidesOnceItIsClaimed()
        {
            using (MainScreen m = new MainScreen())
            {
                Transform sign = DlgMgr.Instance.FindDlg("DlgPractice").transform.Find("Grid/btn304");
                m.Game.Give("growP", new Dbase("cond", new[] { 0, 1, 0 }));
                // Once sign-in is unlocked, the button under Grid/btn304 shows its dot while the
                // day is unclaimed.
                Assert.True(sign.Find("redpoint").gameObject.activeSelf);
                // The sign mask 1 << 1 = 2, with bit 1 set, counts as this day claimed.
                m.Game.Give("playerP", new Dbase("sign", 1 << 1));
                Assert.False(sign.Find("redpoint").gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheFightBagAndHomeTabsShowTheirDotsOnceTheyHoldSomethingToDo()
        {
            using (MainScreen m = new MainScreen())
            {
                // At 16 (condition 1) the fight, bag and home tabs open: the map's stages wait,
                // while the bag and the farm hold nothing to do yet.
                m.Game.Give("growP", new Dbase("cond", new[] { 0, 1, 0 }));
                // Age 16 is set together with the condition.
                m.Game.Give("playerP", new Dbase("age", 16));
                Assert.True(m.Dot("btnFight"));
                Assert.False(m.Dot("btnBag"));
                Assert.False(m.Dot("btnHome"));

                // A soup waits in the bag, and the farm, its cap raised, can pay its upgrade.
                m.Game.Give("stuffP", new Dbase("s1", new Dbase("token", "s1", "id", 3030, "count", 1)));
                // Item 3030, count 1, in stuffP turns the bag dot on.
                Assert.True(m.Dot("btnBag"));
                m.Game.Give("growP", new Dbase("bml", 2));
                // Raising bml to 2 alone does not light the home dot; it appears only after money
                // reaches 100.
                Assert.False(m.Dot("btnHome"));
                m.Game.Give("playerP", new Dbase("money", 100));
                Assert.True(m.Dot("btnHome"));
                Assert.Empty(m.Game.Errors);
            }
        }

        [Fact]
        public void RegainingFocusSendsTheActivateNoticeAndLosingItDoesNot()
        {
            using (MainScreen m = new MainScreen())
            {
                Engine.Focus(false);
                // Losing focus and letting 0.2 s of network time pass sends no activate request.
                m.Game.Net.Run(0.2);
                Assert.DoesNotContain(m.Game.Requests, r => r.Key == MsgID.CMD_CLIENT_ACTIVATE);

                Engine.Focus(true);
                // Sent returns the request's arguments; the activate notice goes out with none.
                Assert.Empty(m.Game.Sent(MsgID.CMD_CLIENT_ACTIVATE));
            }
        }

        [Fact]
        public void TheGrowReplyOpensTheGrowTipWithItsNumbers()
        {
            // time is in milliseconds: 5400000 becomes 5400 s on the tip. The values 11 to 17 map
            // in order onto the seven stat texts.
            Dbase grow = new Dbase("time", 5400000L, "age", 3, "agecycle", 45, "neili", 11, "qixue", 12, "gj", 13, "fy", 14, "bq", 15, "wg", 16, "ng", 17);
            // The reply answers only CMD_GROW; every other request gets null.
            using (MainScreen m = new MainScreen((id, args) => id == MsgID.CMD_GROW ? grow : null))
            {
                // The login already sent CMD_GROW, and its reply opened the tip checked below.
                m.Game.Sent(MsgID.CMD_GROW);
                GameObject tip = DlgMgr.Instance.FindDlg("GrowTipDlg");
                Assert.True(MainScreen.Shown("GrowTipDlg"));
                Assert.Equal(DlgHelper.GetTimeDescHM_CN(5400), Get<Text>(tip, "txtTime").text);
                // Age 3 and agecycle 45 fill the GROWTIPDLG_54 format, with its fallback used if
                // the key is absent.
                Assert.Equal(string.Format(LanguageMgr.Instance.GetText("GROWTIPDLG_54", "{0}年{1}天"), 3, 45), Get<Text>(tip, "txtAge").text);
                string[] ctrls = { "txtNeili", "txtQixue", "txtGongji", "txtFangyu", "txtBingqi", "txtWaigong", "txtNeigong" };
                for (int i = 0; i < ctrls.Length; i++)
                    Assert.Equal((11 + i).ToString(), Get<Text>(tip, ctrls[i]).text);

                // OK closes the tip and leaves the practice tab selected.
                Click(tip, "btnOK");
                Assert.False(MainScreen.Shown("GrowTipDlg"));
                Assert.True(m.Selected("btnPractice"));
            }
        }

        [Fact]
        public void AnEmptyGrowReplyShowsNoTip()
        {
            using (MainScreen m = new MainScreen())
            {
                // With the default reply the grow answer is empty: no tip opens, and no text is
                // shown either.
                m.Game.Sent(MsgID.CMD_GROW);
                Assert.False(MainScreen.Shown("GrowTipDlg"));
                Assert.Null(m.Game.Tip);
            }
        }

        [Fact]
        public void ANewPlayerMeetsTheInitialQuizAtLoginAndEachAnswerIsSentAfterItsFeedbackUntilTheLastClosesIt()
        {
            using (MainScreen m = new MainScreen())
            {
                GameObject quiz = DlgMgr.Instance.FindDlg("InitialDlg");
                // Each of Q1 to Q3 is answered with its third option, which is sent as answer 2
                // because the count starts at 0.
                for (int q = 0; q < 3; q++)
                {
                    Transform question = Get<Transform>(quiz, "Q" + (q + 1));
                    Assert.True(question.gameObject.activeSelf);
                    Tap(question.Find("option3/answer").gameObject);
                    Assert.False(question.gameObject.activeSelf);
                    Assert.True(Get<Transform>(quiz, "FB" + (q + 1)).Find("option3").gameObject.activeInHierarchy);
                    Assert.True(Get<Transform>(quiz, "tip").gameObject.activeSelf);
                    // Requests are cleared so that Sent finds only this answer.
                    m.Game.Requests.Clear();
                    // A 4 s frame lets the feedback's wait pass; the answer is sent then, not on
                    // the tap.
                    Engine.Frame(4f);
                    Dbase sent = m.Game.Sent(MsgID.CMD_INIT_CHOICE);
                    // index is the question's 0-based position.
                    Assert.Equal(q, sent.QueryInt("index"));
                    Assert.Equal(2, sent.QueryInt("answer"));
                    Assert.False(Get<Transform>(quiz, "tip").gameObject.activeSelf);
                }
                // The third answer closes the quiz.
                Assert.False(quiz.activeSelf);
            }
        }

        [Fact]
        public void ARefusedQuizAnswerShowsTheSameQuestionAgain()
        {
            using (MainScreen m = new MainScreen())
            {
                // The reply is swapped mid-test, so that only the answer gets an error response.
                m.Game.Reply = (id, a) => id == MsgID.CMD_INIT_CHOICE ? RpcResponseUtil.CommonError("bad") : null;
                Transform question = Get<Transform>(DlgMgr.Instance.FindDlg("InitialDlg"), "Q1");
                Tap(question.Find("option3/answer").gameObject);
                Engine.Frame(4f);
                m.Game.Sent(MsgID.CMD_INIT_CHOICE);
                // After a refusal, Q1 is shown again instead of moving on.
                Assert.True(question.gameObject.activeSelf);
            }
        }
    }
}
